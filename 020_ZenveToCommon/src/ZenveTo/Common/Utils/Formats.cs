namespace ZenveTo.Common.Utils
{
    /// <summary>
    /// The display and storage formats of dates; text in these formats reads back with Convert.ToDateTime.
    /// </summary>
    public static class Formats
    {
        public static string Date
        {
            get { return "MM/dd/yyyy"; }
        }

        public static string DateTime
        {
            get { return "MM/dd/yyyy hh:mm:ss tt"; }
        }
    }
}
