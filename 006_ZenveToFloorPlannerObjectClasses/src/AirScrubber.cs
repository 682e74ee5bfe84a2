/*
 * Represents an air scrubber and draws it with the base equipment routine, filled RosyBrown or
 * with InActiveColor while stopped. The two constructors differ only in whether SubType is set.
 * Cloning uses the five-argument constructor, so the copy keeps its subtype.
 */
using System;
using System.Drawing;
using ZenveTo.FloorPlanner.DataUtil;
using System.ComponentModel;
using System.Windows.Forms;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class AirScrubber : Equipment
    {
        public AirScrubber(float left, float top, string text, float zoomFactor, string subType)
            : base("AIRSCRUBBER", left, top, text, zoomFactor)
        {
            // Copies the colour for the Stopped state as it is at construction time.
            this.BackgroundColor = BackColor;
            this.SubType = subType;
        }

        public AirScrubber(float left, float top, string text, float zoomFactor)
            : base("AIRSCRUBBER", left, top, text, zoomFactor)
        {
            this.BackgroundColor = BackColor;
        }


        protected override System.Drawing.Color BackColor
        {
            get 
            {
                if (Stopped)
                    return InActiveColor;
                else
                    return System.Drawing.Color.RosyBrown;
            }
        }

        public override void Draw(System.Drawing.Graphics gr)
        {
            // The fill colour is read again on each draw, so a change to Stopped shows on the next
            // repaint.
            this.Draw(gr, BackColor, System.Drawing.Color.Black, System.Drawing.Color.Black);
        }

        protected override FloorObject CloneObject
        {
            get
            {
                AirScrubber airScrubber = new AirScrubber(
                    this.Walls[0].Start.X,
                    this.Walls[0].Start.Y,
                    this.Text,
                    this.ZoomFactor,
                    this.SubType);

                return airScrubber;
            }
        }
        [Browsable(false)]
        public override string MenuText
        {
            get
            {
                // Produces "Air Scrubber [caption]".
                string menuText = String.Format("{0} " +
                "[" + "{1}" + "]",
                "Air Scrubber", this.Text);
                return menuText;
            }
        }
    }
}
