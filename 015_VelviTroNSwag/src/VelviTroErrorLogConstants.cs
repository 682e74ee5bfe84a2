/*
 * Keeps one internal string key constant defined in a single place.
 */
namespace VelviTro.NSwag
{
    internal static class VelviTroErrorLogConstants
    {
        public const string ErrorIdDictionaryKey = "NGS.SourceErrorID";
    }
}
