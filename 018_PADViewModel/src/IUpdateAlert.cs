namespace PADViewModel
{
    /// <summary>
    /// What a screen changes, so that the host refreshes the alerts of that kind; the screens use each of these names.
    /// </summary>
    public enum UpdateType
    {
        All,
        BOTH,
        Both,
        DATESTIMES,
        IMAGE,
        LGROrMoisture,
        LogReading,
        MOISTUREMAP,
        Moisture,
        MoistureAndPsych,
        MoistureDirty,
        MoistureMap,
        NONE,
        None,
        Notes,
        OnAny,
        PSYCHROM,
        PadUI,
        Psychrometric,
        PsychrometricDirty,
        RoomName,
        TabContent,
        Unknown
    }

    /// <summary>
    /// A screen whose changes raise or clear alerts of the loss: it says which kind.
    /// </summary>
    public interface IUpdateAlert
    {
        UpdateType Type { get; }
    }
}
