/*
 * A button that can draw a second string, turned to read vertically, at a point the designer sets,
 * on top of its normal painting. Setting the vertical text clears the button's own Text, and
 * setting Text clears the vertical text, so the two captions do not overlap through these setters.
 * X and Y expose the drawing point in the designer, and each change calls Refresh so the new
 * position shows at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace ZenveTo.Controls
{
    public class BFButton : Button
    {
        string _verticalText = "";
        Point _verticalTextPosition;

        [Category("Vertical Text Position"), Browsable(true),
        Description("X axis position"), DisplayName("X")]
        public int X
        {
            get { return VertivcalTextPosition.X; }
            // Point is a struct, so a new one is built from the other axis; for example, setting X
            // to 10 at (3, 5) gives (10, 5).
            set { VertivcalTextPosition = new Point(value, VertivcalTextPosition.Y); this.Refresh(); }
        }

        [Category("Vertical Text Position"), Browsable(true),
         Description("Y axis position"), DisplayName("Y")]
        public int Y
        {
            get { return VertivcalTextPosition.Y; }
            set { VertivcalTextPosition = new Point(VertivcalTextPosition.X, value); this.Refresh(); }
        }

        public string VerticaText
        {
            get { return _verticalText; }
            set { 
                  _verticalText = value;
                  // Clears the standard caption so base.OnPaint draws none underneath the vertical
                  // string.
                  base.Text = "";
                  this.Refresh();
            }
        }

        Point VertivcalTextPosition
        {
            get { return _verticalTextPosition; }
            set { _verticalTextPosition = value; }
        }

        public override string Text
        {
            set
            {
                base.Text = value;

                // just to make sure that the vertical text is empty string
                _verticalText = "";
            }
            get
            {
                return base.Text;
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // The base button is painted first so the vertical string lands on top of it.
            base.OnPaint(pevent);

            if (! VerticaText.Equals(""))
            {
                using (SolidBrush brush = new SolidBrush(this.ForeColor))
                using (StringFormat format = new StringFormat(StringFormatFlags.DirectionVertical))
                {
                    pevent.Graphics.DrawString(VerticaText,
                                               this.Font,
                                               brush,
                                               VertivcalTextPosition,
                                               format);
                }
            }
           
        }
    }
}
