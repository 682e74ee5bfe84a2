using System;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// How detailed a message of the program's log is.
    /// </summary>
    public enum LogTypes
    {
        Trace,
        Debug,
        Info
    }

    public partial class LoggerUtils
    {
        /// <summary>
        /// Writes a message of a part of the program (source) to the program's log, with its level and detail.
        /// </summary>
        public void SaveNewLoggerValue(string message, string level, string source, LogTypes type)
        {
            string.Format("{0} {1} [{2}] {3}", level, source, type, message).LogInfo();
        }
    }
}
