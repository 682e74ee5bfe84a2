/*
 * Equipment with the type code RESCUEMAT, filled deep sky blue, or with the inactive colour while
 * stopped, and drawn with black for both remaining colours.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using ZenveTo.FloorPlanner.DataUtil;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class RescueMat : Equipment
    {
        public RescueMat(float left, float top, string text, float zoomFactor)
            : base("RESCUEMAT",left, top, text, zoomFactor)
        {
            // The background colour is read once, at construction.
            BackgroundColor = BackColor;
        }

        protected override Color BackColor
        {
            get
            {
                if (Stopped)
                    return InActiveColor;

                return Color.DeepSkyBlue;
            }
        }

		public override void Draw(Graphics gr)
		{
			Draw(gr, BackColor, Color.Black, Color.Black);
		}

		protected override FloorObject CloneObject
		{
			get
			{
				// A clone starts at the first wall's start point, with the same text and zoom.
				return new RescueMat(Walls[0].Start.X, Walls[0].Start.Y, Text, ZoomFactor);
			}
		}

        [Browsable(false)]
        public override string MenuText
        {
            get
            {
                return "Rescue Mat [" + Text + "]";
            }
        }
     }
}
