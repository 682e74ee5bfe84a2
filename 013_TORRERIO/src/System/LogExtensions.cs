/*
 * Extension methods let strings and exceptions call Logger directly, plus a bit-flag test on
 * enums. Overloads without a level use LogLevel.General, and LogInfo uses LogLevel.Info.
 */
using System;
using TORRERIO.InstallDB;

namespace System
{
    public static class LogExtensions
    {
        public static void LogThis(this Exception ex)
        {
            Logger.LogThis(ex);
        }
        public static void LogThis(this string message, TORRERIO.InstallDB.LogLevel level)
        {
            Logger.LogThis(message, level);
        }
        public static void LogEventLog(this Exception ex)
        {
            Logger.LogEventLog(ex);
        }
        public static void LogEventLog(this string message, TORRERIO.InstallDB.LogLevel level)
        {
            Logger.LogEventLog(message, level);
        }
        public static void LogThis(this string message)
        {
            Logger.LogThis(message, TORRERIO.InstallDB.LogLevel.General);
        }
        public static void LogInfo(this string message)
        {
            Logger.LogThis(message, TORRERIO.InstallDB.LogLevel.Info);
        }
        public static void LogEventLog(this string message)
        {
            Logger.LogEventLog(message, TORRERIO.InstallDB.LogLevel.General);
        }
        /// <summary>
        /// Both values are widened to ulong, so the flag counts as contained only when all its bits
        /// are set in keys. For example, keys 7 with flag 6 gives 7 &amp; 6 = 6, which is true. A
        /// flag of 0 is always contained.
        /// </summary>
        public static bool Contains(this Enum keys, Enum flag)
        {
            ulong numKeys = Convert.ToUInt64(keys);
            ulong numFlag = Convert.ToUInt64(flag);

            return ((numKeys & numFlag) == numFlag);
        }
        
    }

}
