using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Diagnostics;

namespace TORRERIO.InstallDB
{
    /// <summary>
	/// The Level by which we want to log (Useful for debugging)
	/// </summary>
    [Flags]
	public enum LogLevel
	{
        /// <summary>
        /// No logging
        /// </summary>
        None        = 0,
        /// <summary>
        /// The general flag for logging purposes
        /// </summary>
        General     = 1,
        /// <summary>
        /// For records info messages
        /// </summary>
		Info        = 2, 
        /// <summary>
        /// For recording error messages
        /// </summary>
		Error       = 4,
        /// <summary>
        /// For recording errors that stop a job
        /// </summary>
        Fatal       = 8

    }

    public class Logger 
    {
        #region constants
        /// <summary>
        /// The StringBuilder which we use for storing messages for later logging
        /// </summary>
        private static StringBuilder builder = null;
        #endregion

        #region static variables
        /// <summary>
        /// Default directory for storing logs
        /// </summary>
        private static string logDirectory = "Logs";
        #endregion

        #region static properties

        /// <summary>
        /// Gets the current log level state
        /// </summary>
        private static LogLevel CurrentLogLevel
        {
            get
            {
                try
                {
                    return (LogLevel.General | LogLevel.Error | LogLevel.Info);
                }
                catch
                {
                    return LogLevel.None;
                }
            }
        }
        #endregion

        #region static members
        /// <summary>
        /// Initializes the static members of the <see cref="Logger"/> class.
        /// </summary>
		static Logger()
		{
			builder = new StringBuilder();
		}
        /// <summary>
        /// Logs the event log.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="level">The level.</param>
		public static void LogEventLog(string message, TORRERIO.InstallDB.LogLevel level)
		{
            try
            {

                // check whether the current report level contains this logging.
                if (CurrentLogLevel.Contains(level))
                {
                    EventLogEntryType entry = EventLogEntryType.Information;

                    switch (level)
                    {
                        case LogLevel.Error:
                            entry = EventLogEntryType.Error;
                            break;
                        case LogLevel.Info:
                            entry = EventLogEntryType.Information;
                            break;
                        case LogLevel.Info | LogLevel.Error:
                            entry = EventLogEntryType.Warning;
                            break;
                    }

                    string Source = "TORRERIO";
                    string Log = "Application";
                    string Events = message;

                    if (!EventLog.SourceExists(Source))
                        EventLog.CreateEventSource(Source, Log);
                    EventLog.WriteEntry(Source, Events, entry, 234);


                }
            }
            catch
            { }
		}
        /// <summary>
        /// Logs the event log.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void LogEventLog(System.Exception ex)
        {
            LogEventLog(ex.ToString(), LogLevel.Error);
            Console.WriteLine(ex.Message);
        }
        /// <summary>
        /// Logs the event log.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="originalMessage">The original message.</param>
        public static void LogEventLog(System.Exception ex, string originalMessage)
        {
            originalMessage = string.Format("Original Message : {1}, Error : {0}", ex.ToString(), originalMessage);
            LogEventLog(originalMessage, LogLevel.Error);
        }
        /// <summary>
        /// Logs this.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="level">The level.</param>
        public static void LogThis(string message, LogLevel level)
        {


            DateTime now = DateTime.Now;

            builder.AppendLine(string.Format("{0} | {1} {2}", now.ToString("yyyy-MM-dd HH:mm:ss"), message, Environment.NewLine));


            Console.WriteLine(message);
        }
        /// <summary>
        /// Writes the data.
        /// </summary>
        public static void WriteData()
        {
            DateTime now = DateTime.Now;

            string appFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            string appDirectory = Path.Combine(appFolder, logDirectory);

            Uri dir = new Uri(appDirectory);

            string dirPath = dir.LocalPath;


            if (!Directory.Exists(dirPath))
                Directory.CreateDirectory(dirPath);


            string fileName = Path.Combine(dirPath, "DatabaseLog.txt");

            try
            {
                FileStream fs = new FileStream(fileName, FileMode.Append, FileAccess.Write);

                using (StreamWriter writer = new StreamWriter(fs))
                {
                    writer.WriteLine(builder.ToString());
                    Clear(builder); // Empty the buffer.
                    writer.Flush();
                    writer.Close();
                }
                fs.Close();
            }
            catch (System.Exception ex)
            {

                LogEventLog(ex);
            }

        }

        /// <summary>
        /// Clears the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public static void Clear(StringBuilder value)
        {
            value.Length = 0;
            value.Capacity = 0;
        }
        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void LogThis(System.Exception ex)
        {
            LogThis(ex.ToString(), LogLevel.Error);

        }
        #endregion


    }
}
