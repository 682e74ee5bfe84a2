using System;

namespace PAD.Mitigation
{
    /// <summary>
    /// The modules and options of a loss (flags, stored as Loss.Setting): which floor plan and moisture map it uses.
    /// MoistureModuleClassic and MoistureModuleModern are the moisture screens' names of MOISTUREMAPCLASSIC and
    /// MOISTUREMAPMODERN, which the window factory reads.
    /// </summary>
    [Flags]
    public enum Setting
    {
        NONE = 0,
        FLOORPLANCLASSIC = 1,
        SKETCHPLAN = 2,
        MOISTUREMAPCLASSIC = 4,
        MOISTUREMAPMODERN = 8,
        MoistureModuleClassic = MOISTUREMAPCLASSIC,
        MoistureModuleModern = MOISTUREMAPMODERN,
        Moisture = 16,
        Moisture_Was_Used = 32,
        Drying = 64,
        IAP_HrsEditAccess = 128
    }
}
