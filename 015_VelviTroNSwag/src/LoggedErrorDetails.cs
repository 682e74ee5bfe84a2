/*
 * Target shape for deserializing an error body, carrying only its error ID.
 */
namespace VelviTro.NSwag
{
    internal class LoggedErrorDetails
    {
        public string ErrorID
        {
            get;
            set;
        }
    }
}
