/*
 * Holds shared drawing settings for the floor planner: a small point struct, process-wide static
 * switches and colors, and constant tables of image, toolbar and equipment codes. Static
 * properties such as IsRunningOnServer, WallColor and FloorColor can be changed and are shared by
 * every caller in the process. A change made in one place is therefore seen everywhere until it is
 * set again. The constant groups only name fixed integers and strings; nothing here checks them.
 */
using System.Drawing;

namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// A value-type wrapper around PointF that converts implicitly in both directions, so code can
    /// pass a PointType where a PointF is expected and back again. Because it is a struct, setting
    /// X or Y on a copy, such as one read from a property, leaves the original unchanged.
    /// </summary>
    public struct PointType
    {
        private PointF _point;

        public PointType(PointF p)
        {
            _point = p;
        }

        public PointType(float x, float y)
        {
            _point = new PointF(x, y);
        }

        public float X
        {
            get { return _point.X; }
            set { _point.X = value; }
        }

        public float Y
        {
            get { return _point.Y; }
            set { _point.Y = value; }
        }

        public static implicit operator PointF(PointType p)
        {
            return p._point;
        }

        public static implicit operator PointType(PointF d)
        {
            return new PointType(d);
        }

        /// <summary>
        /// Adds the points component by component: (1, 2) + (3, 4) gives (4, 6).
        /// </summary>
        public static PointType operator +(PointType p1, PointType p2)
        {
            return new PointType(p1.X + p2.X, p1.Y + p2.Y);
        }
    }

	public class FloorPlannerConstants
	{
        /// <summary>
        /// Defaults to true until a caller sets it otherwise.
        /// </summary>
        private static bool _isRunningOnServer = true;
        public static bool IsRunningOnServer
        {
            get { return _isRunningOnServer; }
            set { _isRunningOnServer = value; }
        }

        public const int WallWidth = 3;

        //Shared by all objects to text
        public const string NewLine = "\r\n";

        #region "Degree"
        public static class Degree
        {
            public const int ZeroDegree = 0;
            public const int NinetyDegree = 90;
            public const int OneEightyDegree = 180;
            public const int TwoSeventyDegree = 270;
        }
        #endregion

        /// <summary>
        /// Static, so every caller shares one value, which starts at 0.
        /// </summary>
        public static int DragSeed { get; set; }

		/// <summary>
		/// A public field that is not a constant, so any code can replace the caption used for
		/// later message boxes.
		/// </summary>
		public static string MessageBoxCaption = "Floor Planner Message";

        #region "Colors"

        /// <summary>
        /// Always returns black and has no setter, unlike the wall and floor colors.
        /// </summary>
        public static Color TextColor
        {
            get
            {
                return Color.Black;
            }
        }

        /// <summary>
        /// Starts gray; assigning WallColor changes it for all later code in the process.
        /// </summary>
        private static Color _wallColor = Color.Gray;
        public static Color WallColor
        {
            get
            {
                return _wallColor;                
            }
            set
            {
                _wallColor = value;
            }
        }

        /// <summary>
        /// Starts beige and is shared across the process in the same way as the wall color.
        /// </summary>
        private static Color _floorColor = Color.Beige;
        public static Color FloorColor
        {
            get
            {
                return _floorColor;
            }
            set
            {
                _floorColor = value;
            }
        }

        #endregion


        /// <summary>
        /// Off by default.
        /// </summary>
        public static bool FloorTracing { get; set; }


		#region "ImageIndexes"

		public static class ImageIndexes
		{
			public const int WaterSource = 0;
			public const int OkButton = 1;
			public const int CloseButton = 2;
            public const int Lock = 3;
		}

		#endregion

		#region "ToolBarImageIndexes"

		/// <summary>
		/// A selected image is not always the plain image plus one. Text is 14 but SelectedText is
		/// 21, and DragModeOn is 22 while DragModeOff is 17, so always look up the named constant.
		/// </summary>
		public static class ToolBarImageIndexes
		{
			public const int IrregularShape = 0;
			public const int SelectedIrregularShape = 1;
			public const int Room = 2;
			public const int SelectedRoom = 3;
			public const int Stairway = 4;
			public const int SelectedStairway = 5;
			public const int Offset = 6;
			public const int SelectedOffset = 7;
			public const int Door = 8;
			public const int SelectedDoor = 9;
			public const int RemoveWall = 10;
			public const int SelectedRemoveWall = 11;
			public const int Line = 12;
			public const int SelectedLine = 13;
			public const int Text = 14;
			public const int SelectedText = 21;
            public const int DragModeOn = 22;
            public const int DragModeOff = 17;
			public const int MenuOn = 18;
            public const int MenuOff = 19;
            public const int SelectLine = 20;
			public const int Wall = 15;
			public const int SelectedWall = 16;
			public const int AirMoverAxial = 31;
			public const int SelectedAirMoverAxial = 32;
			public const int AirMoverCentrifugal = 41;
			public const int SelectedAirMoverCentrifugal = 42;
            public const int AirMoverOther = 43;
            public const int SelectedAirMoverOther = 44;
			public const int Dehumidifier = 33;
			public const int SelectedDehumidifier = 34;
			public const int RescueMat = 35;
			public const int SelectedRescueMat = 36;
			public const int AirScrubber = 37;
			public const int SelectedAirScrubber = 38;
			public const int Other = 39;
			public const int SelectedOther = 40;
			public const int Desiccant = 45;
			public const int SelectedDesiccant = 46;
            public const int Window = 47;
            public const int SelectedWindow = 48;
		}
		#endregion

		#region "ToolbarButtonsIndexes"

		public static class ToolbarButtonsIndexes
		{
			public const int UndoInactive = 0;
			public const int UndoActive = 1;
			public const int PenInactive = 2;
			public const int PenActive = 3;
		}
		#endregion
		
		#region "EquipmentType"

        /// <summary>
        /// Upper-case code strings. EquipmentTable.GetAirMovers passes the same "AIRMOVER" text as
        /// an EquipmentType value.
        /// </summary>
        public const string CON_WIDTH = "WIDTH";
        public const string CON_LENGTH = "LENGTH";
        public const string CON_HEIGHT = "HEIGHT";
        public const string CON_OTHER = "OTHER";
        public const string CON_AIRMOVER = "AIRMOVER";
		public const string CON_DEHU = "DEHUMIDIFIER";
		public const string CON_DESI = "DESICCANT";
		public const string CON_RESCUEMAT = "RESCUEMAT";
		public const string CON_AIRSCRUBBER = "AIRSCRUBBER";
		/// <summary>
		/// A separate code from CON_AIRSCRUBBER; a string test against one of them does not match
		/// the other.
		/// </summary>
		public const string CON_AIRSCRUBBER_ALTERNATE = "ASCR";
        public const string CON_HYDROSENSORS = "HYDROSENSERS";
        public const string CON_HYGROMETERS = "HYGROMETERS";
        public const string CON_AIRWOLF = "AIRWOLF";

		#endregion

		/// <summary>
		/// A public constructor, although every member shown is static or constant, so an instance
		/// carries no state.
		/// </summary>
		public FloorPlannerConstants()
		{
		}
	}

	public class MoistureMappingConstants
	{
		#region "ToolbarButtonsIndexes"

        /// <summary>
        /// Repeats the four undo and pen values of FloorPlannerConstants.ToolbarButtonsIndexes and
        /// adds Save, Forward and Backward as 4 to 6. Unlike the other index groups, this nested
        /// class is not static.
        /// </summary>
        public class ToolbarButtonsIndexes
		{
            public const int UndoInactive = 0;
            public const int UndoActive = 1;
            public const int PenInactive = 2;
            public const int PenActive = 3;
            public const int Save = 4;
            public const int Forward = 5;
            public const int Backward = 6;
		}
		#endregion

	}

    /// <summary>
    /// Short labels for each kind of equipment. Desiccant is "C", not "D", which is the
    /// Dehumidifier label.
    /// </summary>
    public class EquipmentText
    {
        public const string AirMover = "A";
        public const string Dehumidifier = "D";
        public const string RescueMat = "R/M";
        public const string AirScrubber = "S";
        public const string Other = "O";
        public const string Desiccant = "C";
    }
}
