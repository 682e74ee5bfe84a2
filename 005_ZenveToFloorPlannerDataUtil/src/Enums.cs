/*
 * Declares the shared enums and one interface of the floor planner's data layer: wall widths, drag
 * modes, wall faces and sides, floor object kinds, angles, directions, door, window and stair
 * kinds, water categories and classes, and equipment types. Several members carry a Description
 * attribute from System.ComponentModel, which holds a display string apart from the member name.
 */
using System.ComponentModel;

namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// Each value from Zero to Twenty equals the inch count in its description, so casting Nine to
    /// int gives 9 for "9''"; MinusOne is the one value with no width.
    /// </summary>
    public enum etWallWidths
    {

        [Description("[---]")]
        MinusOne = -1,
        [Description("0''")]
        Zero = 0,
        [Description("1''")]
        One = 1,
        [Description("2''")]
        Two = 2,
        [Description("3''")]
        Three = 3,
        [Description("4''")]
        Four = 4,
        [Description("5''")]
        Five = 5,
        [Description("6''")]
        Six = 6,
        [Description("7''")]
        Seven = 7,
        [Description("8''")]
        Eight = 8,
        [Description("9''")]
        Nine = 9,
        [Description("10''")]
        Ten = 10,
        [Description("11''")]
        Eleven = 11,
        [Description("12''")]
        Twelve = 12,
        [Description("13''")]
        Thirteen = 13,
        [Description("14''")]
        Fourteen = 14,
        [Description("15''")]
        Fifteen = 15,
        [Description("16''")]
        Sixteen = 16,
        [Description("17''")]
        Seventeen = 17,
        [Description("18''")]
        Eighteen = 18,
        [Description("19''")]
        Nineteen = 19,
        [Description("20''")]
        Twenty = 20,
    }

    public enum DragType
    {
        /// <summary>
        /// Move and MOVE, like Inside and INSIDE in WallFace, are separate members with different
        /// underlying numbers, so a comparison only matches the exact one stored.
        /// </summary>
        Drag,
        ResizeLeft,
        ResizeRight,
        ResizeTop,
        ResizeBottom,
        All,
        Normal,
        Move,
        MOVE,
        LeftTop,
        Width,
        Length,
        Scale,
        Rotate,
        DOOR_WIDTH,
        RIGHTBOTTOMRESIZEPT
    }
    
    
    public enum WallFace
    {
        Inner,
        Outer,
        Inside,
        INSIDE,
        OUTSIDE,
        Horizontal,
        Vertical,
        Height
    }

    public enum WallSide
    {
        /// <summary>
        /// The explicit numbers make None the default value, so an unset side reads as None.
        /// </summary>
        None = 0,
        Left = 1,
        Top = 2,
        Right = 3,
        Bottom = 4
    }

    public enum FloorObjectType
    {
        /// <summary>
        /// The numbers are implicit by position, so the default value is Room rather than None
        /// (which is 4), and inserting a member shifts every stored number after it.
        /// </summary>
        Room,
        Text,
        Line,
        Door,
        None,
        Stairway,
        RemoveWall,
        IrregularShape,
        MoistureArea,
        Image,
        SquareBracket,
        PartitionWall,
        Equipment,
        DryingChamber,
        Window,
        Wall,
        OpeningArea,
        Opening,
        Fixture,
        POWEROUTLET,
        RollUpDoor,
        ChamberArea,
        Building,
        BoxInfo,
        CeilingHeight,
        OverlappedObjects,
        All
    }

    public enum Angles
    {
        /// <summary>
        /// Each underlying number is the rotation in degrees, so casting NinetyDegree to int gives
        /// 90.
        /// </summary>
        [Description("0 Degree")]
        ZeroDegree = 0,
        [Description("90 Degree")]
        NinetyDegree = 90,
        [Description("180 Degree")]
        OneEightyDegree = 180,
        [Description("270 Degree")]
        TwoSeventyDegree = 270
    }

    public enum Direction
    {
        Both=0,
        Horizontal=1,
        Vertical=2,
        XAxis=3,
        YAxis=4,
        None=5,
        Undefined=6
    }

    public enum AirMoverTypes
    {
        /// <summary>
        /// Other is 0 and is therefore the default value.
        /// </summary>
        [Description("Other")]
        Other=0,

        [Description("Axial")]
        Axial=1,

        [Description("Centrifugal")]
        Centrifugal=2,

        [Description("Standard")]
        Standard=3,

        [Description("Normal")]
        Normal=4,

        [Description("LGR")]
        LGR=5,

        [Description("Injectidry")]
        Injectidry=6,
    }


    public enum OffsetType
    {
        Rectangular=0,
        Triangular=1,
        RightAngular=2,
        Circular=3
    }

    public enum DoorType
    {
        Standard=0,
        Dutch=1,
        Overhead=2,
        Pocket=3,
        Sliding=4,
        Bifold=5,
        French=6
    }

    public enum WindowType
    {
        Standard=0,
        Bay=1,
        Box=2,
        Bow=3
    }

    public enum DoorAndWindowTypes
    {
        /// <summary>
        /// Standard through French reuse the numbers of DoorType, while Bay, Box and Bow sit 6
        /// above their WindowType values, so WindowType.Bay (1) matches Bay here (7).
        /// </summary>
        Standard=0,
        Dutch=1,
        Overhead=2,
        Pocket=3,
        Sliding=4,
        Bifold=5,
        French=6,
        Bay=7,
        Box=8,
        Bow=9,
        Door=10,
        Window=11
    }

    public enum StairType
    {
        Up=0,
        Down=1,
        Both=2
    }

    public enum StairDirection
    {
        Horizontal=0,
        Vertical=1
    }

    /// <summary>
    /// Category refer to IICRC S500-06
    /// </summary>
    public enum Categories
    {
        /// <summary>
        /// None is 0 and the later members count up from it, so Category1_clear_water is 1 and its
        /// number matches its category.
        /// </summary>
        [Description("[None]")]
        None=0,

        [Description("[Category-1]")]
        Category1_clear_water,

        [Description("[Category-2]")]
        Category2_grey_water,

        [Description("[Category-3]")]
        Category3_black_water,

        [Description("[Category-4]")]
        Category4_special_hazard
    }

    /// <summary>
    /// Class refer to IICRC S500-06
    /// </summary>
    public enum Classes
    {
        /// <summary>
        /// As with Categories, None is 0 and Class1_Floor_Only is 1, so each member's number equals
        /// its class.
        /// </summary>
        [Description("[None]")]
        None=0,

        [Description("[Class-1]")]
        Class1_Floor_Only,

        [Description("[Class-2]")]
        Class2_Floor_and_Walls,

        [Description("[Class-3]")]
        Class3_Floor_Walls_and_Ceiling,

        [Description("[Class-4]")]
        Class4_Non_Permeable,
    }
    
    /// <summary>
    /// Names one dehumidifier entry by id and name, with how many units of it are counted.
    /// </summary>
    public interface IDehuItem
    {
        long DehumidifierId { get; set; }
        string DehumidifierName { get; set; }
        int DehumidifierCount { get; set; }
    }

    public enum MoistureMappingType
    {
        Floor,
        Ceiling,
        InsideWall
    }

    public enum BasicEquipmentTypes
    {
        /// <summary>
        /// Other is first, so it is 0 and the default value.
        /// </summary>
        Other,
        AirMover,
        Dehumidifier,
        RescueMat,
        AirScrubber,
        Desiccant
    }
}
