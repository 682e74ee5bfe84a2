using System;

namespace PAD.Mitigation
{
    /// <summary>
    /// Declare the Shape types
    /// </summary>
    public enum ShapeType : int { FreeHand, Line, Rectangle, StraightLine }
    /// <summary>
    /// Declare the color representations
    /// </summary>
    public enum ColorRepresentation : int { sRGB, Uncalibrated }
    /// <summary>
    /// Whitebalance mode options
    /// </summary>
    public enum WhiteBalanceMode : int
    {
        /// <summary>
        /// White Balance Enum: Daylight 
        /// </summary>
        Daylight,
        /// <summary>
        /// White Balance Enum: Fluorescent 
        /// </summary>
        Fluorescent,
        /// <summary>
        /// White Balance Enum: Tungsten
        /// </summary>
        Tungsten,
        /// <summary>
        /// White Balance Enum: Flash
        /// </summary>
        Flash,
        /// <summary>
        /// White Balance Enum: Standard LightA
        /// </summary>
        StandardLightA,
        /// <summary>
        /// White Balance Enum: Standard LightB
        /// </summary>
        StandardLightB,
        /// <summary>
        /// White Balance Enum: Standard LightC
        /// </summary>
        StandardLightC,
        /// <summary>
        /// White Balance Enum: D55
        /// </summary>
        D55,
        /// <summary>
        /// White Balance Enum: D65
        /// </summary>
        D65,
        /// <summary>
        /// White Balance Enum: D75
        /// </summary>
        D75,
        /// <summary>
        /// White Balance Enum: Other
        /// </summary>
        Other,
        /// <summary>
        /// White Balance Enum: Unknown
        /// </summary>
        Unknown
    }
    /// <summary>
    /// Flash mode options
    /// </summary>
    public enum FlashMode : int
    {
        /// <summary>
        /// Flash fired
        /// </summary>
        FlashFired,

        /// <summary>
        /// Flash did not fire
        /// </summary>
        FlashDidNotFire,

    }
    /// <summary>
    /// Exposure mode options
    /// </summary>
    public enum ExposureMode : int
    {
        /// <summary>
        /// Manual exposure mode
        /// </summary>
        Manual,
        /// <summary>
        /// Normal program mode
        /// </summary>
        NormalProgram,
        /// <summary>
        /// Aperture priority mode
        /// </summary>
        AperturePriority,
        /// <summary>
        /// Shutter priority mode
        /// </summary>
        ShutterPriority,
        /// <summary>
        /// Low speed mode
        /// </summary>
        LowSpeedMode,
        /// <summary>
        /// High speed mode
        /// </summary>
        HighSpeedMode,
        /// <summary>
        /// Portrait mode
        /// </summary>
        PortraitMode,
        /// <summary>
        /// Landscope mode
        /// </summary>
        LandscapeMode,
        /// <summary>
        /// Unknown mode
        /// </summary>
        Unknown
    }
}
