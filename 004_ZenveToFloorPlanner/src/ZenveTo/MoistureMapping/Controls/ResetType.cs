/*
 * Modes for resetting: plain reset, full recreate, or resetting a segment.
 */
namespace ZenveTo.MoistureMapping.Controls
{
    public enum ResetType
    {
        RESET,   
        RECREATE,
        RESETSEGMENT
    }
}
