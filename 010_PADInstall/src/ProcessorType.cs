namespace PAD.Install
{
    /// <summary>
    /// Enum used to distinguish between 32 bit and 64 bit.
    /// </summary>
    public enum ProcessorType
    {
        BIT32,
        BIT64
    }
}
