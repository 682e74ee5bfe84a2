using System;

namespace PAD.Mitigation
{
    /// <summary>
    /// The floor-plan and moisture-map screens a loss may use (Loss.Setting); NONE allows all.
    /// </summary>
    [Flags]
    public enum Setting
    {
        NONE = 0,
        FLOORPLANCLASSIC = 1,
        SKETCHPLAN = 2,
        MOISTUREMAPCLASSIC = 4,
        MOISTUREMAPMODERN = 8
    }
}
