/*
 * Defines the table of stairway objects on a floor and the stairway row, whose properties read and
 * write named string values through the base row. Unset values have fixed defaults: each of the
 * four side thicknesses is 1, the degree is 0, there are ten steps, footage is -1 and the
 * percentages are 100. The background colour follows the same precedence as for rooms. The stair
 * style is stored as its enum name and parsed back without regard to case.
 */
using System;
using System.Drawing;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	public class StairTable : FloorObjectTable<StairRow>
	{
		/// <summary>
		/// Hands the base table the fixed object type "Stairway" along with the floor id.
		/// </summary>
		public StairTable(string floorId, GenericDataFactory dbFactory) 
			: base(floorId, "Stairway", dbFactory)
		{
		}
	}

	public class StairRow : FloorObjectDataRow
	{

    #region Constructors
    public StairRow() : base()
    {
    }

    public StairRow(string id, GenericDataFactory dbFactory) : base(id, dbFactory)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Each side has its own key, "0-Thickness" through "3-Thickness", and every side reads 1 when
    /// unset.
    /// </summary>
    public int Thickness0
    {
      get { return GetPropertyValue("0-Thickness", 1); }
      set { SetPropertyValue("0-Thickness", value.ToString()); }
    }

    public int Thickness1
    {
      get { return GetPropertyValue("1-Thickness", 1); }
      set { SetPropertyValue("1-Thickness", value.ToString()); }
    }

    public int Thickness2
    {
      get { return GetPropertyValue("2-Thickness", 1); }
      set { SetPropertyValue("2-Thickness", value.ToString()); }
    }

    public int Thickness3
    {
      get { return GetPropertyValue("3-Thickness", 1); }
      set { SetPropertyValue("3-Thickness", value.ToString()); }
    }

    public int Degree
    {
      get { return GetPropertyValue("Degree", 0); }
      set { SetPropertyValue("Degree", value.ToString()); }
    }

    /// <summary>
    /// A BackGroundColor other than Transparent wins; otherwise the stored ARGB integer is
    /// converted by GetColor, falling back to Transparent.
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
    /// Stored under the key "Id", defaulting to 0.
    /// </summary>
    public long LongId
    {
        get
        {
            return GetPropertyValue("Id", (long)0);
        }
        set
        {
            SetPropertyValue("Id", value.ToString());
        }
    }



    /// <summary>
    /// The key is the singular "Step", not "Steps".
    /// </summary>
    public int Steps
    {
      get { return GetPropertyValue("Step", 10); }
      set { SetPropertyValue("Step", value.ToString()); }
    }

    /// <summary>
    /// With nothing stored, the footage properties below report -1 and the percentages report 100.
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
    /// Any failure to parse the stored "Type" text as a StairType is logged and the getter returns
    /// Both, so reading this property never throws from parsing. The parse ignores case, so "both"
    /// and "Both" give the same value. The setter writes value.ToString(), which is the enum name
    /// for a defined value.
    /// </summary>
    public StairType StairStyle
    {
      get
      {
        var t = StairType.Both;
        try
        {
          var sType = GetPropertyValue("Type");
          t = (StairType) Enum.Parse(typeof(StairType), sType, true);
        }
        catch (Exception ex)
        {
          ex.LogThis();
        }
        return t;
      }
      set { SetPropertyValue("Type", value.ToString()); }
    }
    #endregion

  }

}
