namespace PADViewModel
{
    /// <summary>
    /// Where a psychrometric log reads: outside, an unaffected area, or inside a chamber (room, HVAC or dehumidifier).
    /// </summary>
    public enum LogType
    {
        Outside,
        Unaffected,
        Inside,
        HVAC,
        Dehumidifier
    }
}
