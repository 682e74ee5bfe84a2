/*
 * Reads an error ID from a JSON response body without ever throwing.
 */
using Newtonsoft.Json;

namespace VelviTro.NSwag
{
    internal static class ErrorResponseUtils
    {
        public static string DecodeErrorID(string responseContent)
        {
            try
            {
                var responseDetail = Newtonsoft.Json.JsonConvert.DeserializeObject<LoggedErrorDetails>(responseContent);

                return responseDetail.ErrorID;
            }
            catch
            {
                // Any failure returns null, including a JSON null body, whose null result makes
                // reading ErrorID throw.
                return null;
            }
        }
    }
}
