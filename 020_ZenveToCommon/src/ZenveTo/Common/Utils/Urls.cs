using System;

namespace ZenveTo.Common.Utils
{
    /// <summary>
    /// Web addresses as the programs open them.
    /// </summary>
    public static class Urls
    {
        /// <summary>
        /// The address with https in place of http.
        /// </summary>
        public static string HttpToHttps(this string url)
        {
            return url != null && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ? "https://" + url.Substring("http://".Length) : url;
        }
    }
}
