/*
 * Defines the table of text labels on a floor and the label row. The row stores its colours as
 * ARGB integers and its font as one "name/size/style" string. When no value is stored, the
 * background is Transparent and the border and text are Black. A font that is missing or cannot be
 * parsed falls back to Verdana 7 bold.
 */
using System;
using System.Drawing;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
	public class TextsTable : FloorObjectTable<TextRow>
	{
		public TextsTable(string floorId, GenericDataFactory dbFactory) 
			: base(floorId, "Text", dbFactory)
		{
		}
	}

	public class TextRow : FloorObjectDataRow
	{
        #region Constructors

        public TextRow() : base()
        {
        }

        public TextRow(string id, GenericDataFactory dbFactory) : base(id, dbFactory)
		{
        }
        #endregion
        #region Properties

        /// <summary>
        /// Unlike stairway and room rows, BackGroundColor is not consulted here, so only the stored
        /// "BackColor" value counts.
        /// </summary>
        public Color BackColor
		{
			get
			{				
				return GetColor(GetPropertyValue("BackColor"), Color.Transparent);
			}
            set
			{
                SetPropertyValue("BackColor", value.ToArgb().ToString());
			}
		}

        public Color BorderColor
        {
            get
            {
                return GetColor(GetPropertyValue("BorderColor"), Color.Black);
            }
            set
            {
                SetPropertyValue("BorderColor", value.ToArgb().ToString());
            }
        }

        /// <summary>
        /// For example, "Arial/9/Bold" yields Arial at size 9 in bold. Too few parts, an unreadable
        /// size or an unknown style is caught and logged, and the Verdana default is returned. An
        /// empty string also gives the default.
        /// </summary>
        public Font Font
		{
			get
			{
				Font f = null;
				try
				{
					var s = GetPropertyValue("Font");
					if(!string.IsNullOrEmpty(s))
					{
						var p = s.Split('/');
						var name = p[0].Trim();
						var size = Convert.ToSingle(p[1].Trim());
						var style = (FontStyle) Enum.Parse(typeof(FontStyle), p[2].Trim(), true);
						f = new Font(name, size, style);
					}
				}
				catch (Exception ex)
				{
					ex.LogThis();
				}
				return f ?? new Font("Verdana", 7, FontStyle.Bold);
			}
			// Writes the same slash-separated form the getter splits. A combined style is written
			// as "Bold, Italic", which the case-insensitive Enum.Parse in the getter reads back as
			// both flags.
			set
			{
				var s = value.FontFamily.Name + "/" + value.Size + "/" + value.Style;
				SetPropertyValue("Font", s);
			}
		}

		public Color ForeColor
		{
			get
			{
				return GetColor(GetPropertyValue("ForeColor"), Color.Black);
			}
			set
			{
				SetPropertyValue("ForeColor", value.ToArgb().ToString());
			}
		}
        #endregion

    }


}
