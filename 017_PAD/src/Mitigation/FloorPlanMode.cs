using System;

namespace PAD.Mitigation
{
    /// <summary>
    /// Declare the Floor Plan types
    /// </summary>
    public enum FloorPlanMode : int
    {
        /// <summary>
        /// Enum for Mode to be a floor plan
        /// </summary>
        FloorPlan,
        /// <summary>
        /// Enum for Mode to be a sketch pad
        /// </summary>
        SketchPad,
        /// <summary>
        /// Enum for Mode to be room definitions
        /// </summary>
        RoomDefinitions
    };
}
