namespace ZenveTo.Common.Utils
{
    public static class Strings
    {
        /// <summary>
        /// The address with https in place of http.
        /// </summary>
        public static string HttpToHttps(this string url)
        {
            return url != null && url.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase) ? "https://" + url.Substring("http://".Length) : url;
        }

        /// <summary>
        /// True for the forms in which the services and the database write "true": 1, true, t, yes, y (any case).
        /// </summary>
        public static bool IsTrue(string value)
        {
            switch ((value ?? string.Empty).Trim().ToUpperInvariant())
            {
                case "1":
                case "TRUE":
                case "T":
                case "YES":
                case "Y":
                    return true;
                default:
                    return false;
            }
        }
    }
}
