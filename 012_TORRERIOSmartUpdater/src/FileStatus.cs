/*
 * Event payloads that carry a progress value and status text from the downloader to its listeners,
 * plus an error variant that also holds the exception behind the failure.
 */
namespace TORRERIOSmartUpdater
{
    using ZenveTo.ServiceUtils.TORRERIOUpdaterService;

    public class ProgressEventArgs : System.EventArgs
    {
        public ProgressEventArgs()
        {
        }

        public int ProgressValue { get; set; }

        public string StatusText { get; set; }
         
        public ProgressEventArgs(int progress, string status)
            : this()
        {
            this.ProgressValue = progress;
            this.StatusText = status;
        }

    }

    public class ProgressErrorEventArgs : ProgressEventArgs
    {
        public System.Exception InnerException { get; set; }

        /// <summary>
        /// Progress and status are set by the base constructor, which first chains to the
        /// parameterless one.
        /// </summary>
        public ProgressErrorEventArgs(int progress, string status, System.Exception exception)
            : base(progress, status)
        {
            this.InnerException = exception;
        }
    }

}
