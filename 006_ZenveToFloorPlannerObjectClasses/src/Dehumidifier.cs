/*
 * Represents a dehumidifier and draws it with the base equipment routine, filled yellow or with
 * InActiveColor while stopped. Cloning rebuilds it from the first wall's start point, its text and
 * its zoom.
 */
using System;
using System.Drawing;
using ZenveTo.FloorPlanner.DataUtil;
using System.ComponentModel;
using System.Windows.Forms;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class Dehumidifier : Equipment
    {
        public Dehumidifier(float left, float top, string text, float zoomFactor)
            : base("DEHUMIDIFIER", left, top, text, zoomFactor)
        {
            // Copies the colour for the Stopped state as it is at construction time.
            this.BackgroundColor = BackColor;
        }


        protected override System.Drawing.Color BackColor
        {
            get 
            {
                if (Stopped)
                    return InActiveColor;
                else
                    return System.Drawing.Color.Yellow;
            }
        }

        public override void Draw(System.Drawing.Graphics gr)
        {
            this.Draw(gr, BackColor, System.Drawing.Color.Black, System.Drawing.Color.Black);
        }

        protected override FloorObject CloneObject
        {
            get
            {
                // The copy is built only from the position, text and zoom passed here.
                Dehumidifier dh = new Dehumidifier(
                    this.Walls[0].Start.X,
                    this.Walls[0].Start.Y,
                    this.Text,
                    this.ZoomFactor);

                return dh;
            }
        }
        [Browsable(false)]
        public override string MenuText
        {
            get
            {
                // Produces "Dehumidifier [caption]".
                string menuText = String.Format("{0} " +
                "[" + "{1}" + "]",
                "Dehumidifier", this.Text);
                return menuText;
            }
        }

    }
}
