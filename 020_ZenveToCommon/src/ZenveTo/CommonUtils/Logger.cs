using System;

namespace ZenveTo.CommonUtils
{
    /// <summary>
    /// Writes the program's log.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Lets the module's log be noted (saveLogData), then writes the messages gathered since the last write to the
        /// program's log file.
        /// </summary>
        public static void WriteData(Action<string> saveLogData, string moduleName)
        {
            try
            {
                saveLogData(moduleName);
            }
            finally
            {
                TORRERIO.InstallDB.Logger.WriteData();
            }
        }
    }
}
