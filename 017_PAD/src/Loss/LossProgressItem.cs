/*
 * Holds a data row with its name and type, plus a date and a time kept as separate strings that
 * CON_DATE recombines into one DateTime on each read.
 */
using System;
using System.Data;

namespace PAD.Loss
{
    internal class LossProgressItem
    {
        public DataRow ItemRow { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string CON_STRING_DT { get; set; }
        public string CON_STRING_TM { get; set; }

        public DateTime CON_DATE
        {
            get
            {
                try
                {
                    // Joins date and time with a space and parses the result with the current
                    // culture; if both strings are empty, " " fails to parse and the catch returns
                    // DateTime.MinValue.
                    return DateTime.Parse(string.Format("{0} {1}", CON_STRING_DT, CON_STRING_TM));
                }
                catch
                {
                    return default(DateTime);
                }
            }
        }
    }
}
