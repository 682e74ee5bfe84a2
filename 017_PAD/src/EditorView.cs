namespace PAD
{
    /// <summary>
    /// enum declaration for switching modes between editor and alternate views
    /// </summary>
    public enum EditorView : int
    {
        Alternate = 0,
        Main = 1
    }
}

namespace PAD.Loss
{
    public enum ModeEnum : int
    {
        New = 0,
        Edit = 1
    }

    internal enum Module : int
    {
        Mitigation=0,
        Asset=1,
        Content=2
    }

    internal enum MitigationModule : int
    {
        EQUIPMENT = 0,
        FLOORPLANNER = 1,
        MOISTUREMAPPING = 2,
        NOTES = 3,
        ITEM = 4
    }
}
