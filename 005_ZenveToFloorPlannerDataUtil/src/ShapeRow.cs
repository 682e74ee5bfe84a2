/*
 * Exposes a room or area on a floor plan as typed properties over named string values: each getter
 * supplies a default when nothing usable is stored, and each setter writes a string back. Colours
 * are stored as ARGB integers and the closed flag as "1" or "0". The doors, missing walls and
 * walls collections are each built on first access and then kept in a private field for the life
 * of the row, so every later read returns the same instance.
 */
using System.Drawing;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	public class ShapeRow : FloorObjectDataRow
	{
		private FloorObjectWalls _walls;
		private DoorTable _doors;
		private MissingWallTable _missingWalls;

		public ShapeRow() : base()
		{
		}

		public ShapeRow(string id, GenericDataFactory dbFactory) : base(id, dbFactory)
		{
		}


		/// <summary>
		/// Built from FloorId, Id and DBFactory on the first read only, so a change to Id after
		/// that does not produce a new DoorTable.
		/// </summary>
		public DoorTable Doors
		{
			get
			{
				if(_doors == null)
					_doors = new DoorTable(FloorId, Id, DBFactory);
				return _doors;
			}
		}

		public MissingWallTable MissingWalls
		{
			get
			{
				if(_missingWalls == null)
					_missingWalls = new MissingWallTable(FloorId, Id, DBFactory);
				return _missingWalls;
			}
		}
		public string AreaType
		{
			get
			{
				return GetPropertyValue("AreaType", "Room");
			}
			set
			{
				SetPropertyValue("AreaType", value); 
			}
		}

		/// <summary>
		/// A BackGroundColor other than Color.Transparent takes precedence; otherwise the stored
		/// "BackColor" value is converted by GetColor, with Transparent as the fallback. The setter
		/// stores the ARGB integer as text, e.g. Color.Red becomes "-65536".
		/// </summary>
		public Color BackColor
		{
			get
			{
				var c = this.BackGroundColor;
				if(!Color.Transparent.Equals(c)) return c;
				return GetColor(GetPropertyValue("BackColor"), Color.Transparent);
			}
			set
			{
				SetPropertyValue("BackColor", value.ToArgb().ToString());				
			}
		}

		/// <summary>
		/// A row with no stored value counts as closed. After trimming, only the exact text "1"
		/// reads as true, so a value such as "true" or "yes" reads as false.
		/// </summary>
		public bool Closed
		{
			get
			{
				return GetPropertyValue("Closed", "1").Trim().Equals("1");
			}
			set
			{
				SetPropertyValue("Closed", value ? "1" : "0");				
			}
		}

		/// <summary>
		/// Read from and written to the key "Id" as a number, defaulting to 0.
		/// </summary>
		public long LongId
		{
			get
			{
				return GetPropertyValue("Id",(long)0);
			}
			set
			{
				SetPropertyValue("Id", value.ToString());
			}
		}

		/// <summary>
		/// With nothing stored, the footage properties report -1 and the two percentages report
		/// 100.
		/// </summary>
		public float AffectedLinearFeet
		{
			get
			{
				return GetPropertyValue("AffectedLinearFeet", (float)-1);
			}
			set
			{
				SetPropertyValue("AffectedLinearFeet", value.ToString());
			}

		}

        public float AffectedSquareFeet
        {
            get
            {
                return GetPropertyValue("AffectedSquareFeet", (float)-1);
            }
            set
            {
                SetPropertyValue("AffectedSquareFeet", value.ToString());
            }

        }

        public float AffectedLinearFeetPercent
        {
            get
            {
                return GetPropertyValue("AffectedLinearFeetPercent", (float)100);
            }
            set
            {
                SetPropertyValue("AffectedLinearFeetPercent", value.ToString());
            }

        }

        public float AffectedSquareFeetPercent
        {
            get
            {
                return GetPropertyValue("AffectedSquareFeetPercent", (float)100);
            }
            set
            {
                SetPropertyValue("AffectedSquareFeetPercent", value.ToString());
            }

        }

        /// <summary>
        /// Unlike Doors and MissingWalls, this collection is built from Id and DBFactory alone,
        /// without FloorId.
        /// </summary>
        public FloorObjectWalls Walls
        {
            get
            {
                if (_walls == null)
                    _walls = new FloorObjectWalls(Id, DBFactory);
                return _walls;

            }

        }


	}
}
