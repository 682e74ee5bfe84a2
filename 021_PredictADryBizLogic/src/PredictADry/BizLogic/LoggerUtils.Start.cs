namespace PredictADry.BizLogic
{
    public partial class LoggerUtils
    {
        /// <summary>
        /// Notes in the program's log that the module's work was left, before the log is written out.
        /// </summary>
        public void SaveLogData(string moduleName)
        {
            SaveNewLoggerValue("Left " + moduleName, "Info", moduleName, LogTypes.Info);
        }
    }
}
