namespace PredictADry.BizLogic
{
    /// <summary>
    /// The outcome of a piece of work that runs on behalf of a screen: whether it succeeded, the text to show,
    /// the error's text, and the value it produced.
    /// </summary>
    /// <typeparam name="T">the value produced</typeparam>
    public class ReturnMessage<T>
    {
        public bool Status { get; set; }

        public string TextMessage { get; set; }

        public string ExceptionMessage { get; set; }

        public T ReturnValue { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// A message of the server meant for the user (e.g. about the licence).
        /// </summary>
        public string ServerMessage { get; set; }
    }
}
