/*
 * Represents an air mover on the floor plan and draws it according to its type. An axial unit is
 * drawn as a filled triangle over its bottom wall, a centrifugal unit as a filled ellipse sized
 * from its caption, and any other type falls back to the base equipment drawing. Assigning
 * AirMoverType calls UpdateAndRefresh(true), so the constructor, UpdateProperties and the property
 * grid all trigger a refresh. The fill comes from BackColor, which switches to InActiveColor while
 * Stopped. Drawing errors are logged rather than thrown.
 */
using System;
using System.Drawing;
using ZenveTo.FloorPlanner.DataUtil;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class AirMover : Equipment
    {
        private AirMoverTypes _airMoverType;

        public AirMover(AirMoverTypes airmoverType, float left, float top, string text, float zoomFactor)
            : base("AIRMOVER", left, top, text, zoomFactor)
        {
            // Runs after the base constructor, so UpdateAndRefresh acts on an object whose walls
            // already exist.
            this.AirMoverType = airmoverType;
            // Copies the colour once, so it reflects the Stopped state at construction time only.
            this.BackgroundColor = this.BackColor;
        }

        protected override System.Drawing.Color BackColor
        {
            get 
            {
                if (Stopped)
                    return InActiveColor;
                else
                    return System.Drawing.Color.Cyan;
            }
        }

        public AirMoverTypes AirMoverType
        {
            get { return _airMoverType; }
            set
            {
                _airMoverType = value;
                UpdateAndRefresh(true);
            }
        }
        protected override FloorObject CloneObject
        {
            get
            {
                // The copy is rebuilt from the first wall's start point as its left/top, plus
                // type, text and zoom; only these values are passed on.
                AirMover airMover = new AirMover
                (
                   this.AirMoverType,
                   this.Walls[0].Start.X,
                   this.Walls[0].Start.Y,
                   this.Text,
                   this.ZoomFactor
                );

                return airMover;
            }
        }

        public override void Draw(Graphics gr)
        {
            try
            {
                switch (AirMoverType)
                {
                    case AirMoverTypes.Axial:                        
                        DrawAxialAirMover(gr);
                        break;
                    case AirMoverTypes.Centrifugal:
                        DrawCentrifugalAirMover(gr);
                        break;
                    default:
                        this.Draw(gr, BackColor, Color.Black, Color.Black);
                        break;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }


        private void DrawAxialAirMover(Graphics gr)
        {
            try
            {

                Font CurrentFont = this.CurrentFont;                
                SizeF size = gr.MeasureString(Text, CurrentFont);

                // The measured text size becomes the object's width and height only on the first
                // draw; while the flag stays true, later draws keep that size even if the text
                // changes.
                if (!this.IsHeightWidthCalculated)
                {
                    SetWidthHeight(size);
                    this.IsHeightWidthCalculated = true;
                }


                PointF leftPoint = TopWall.ExternalStartPoint.DrawingPoint;
                PointF bottomLeftPoint = BottomWall.ExternalStartPoint.DrawingPoint;
                // The triangle's base reaches 5 px past each end of the bottom wall. For example,
                // a bottom wall from X=10 to X=50 gives a base from 5 to 55 and an apex at X=30.
                bottomLeftPoint.X = bottomLeftPoint.X - 5;

                PointF bottomRightPoint = BottomWall.ExternalEndPoint.DrawingPoint;
                bottomRightPoint.X = bottomRightPoint.X + 5;

                PointF topPoint = new PointF
                    ((bottomLeftPoint.X + bottomRightPoint.X) / 2, leftPoint.Y - 6);

                PointF[] curvePoints = new PointF[3]
                {bottomLeftPoint, topPoint, bottomRightPoint};
                                
                using (SolidBrush backBrush = new SolidBrush(BackColor))
                    gr.FillPolygon(backBrush, curvePoints);
                using (Pen blackPen = new Pen(Color.Black))
                    gr.DrawPolygon(blackPen, curvePoints);
                using (SolidBrush textBrush = new SolidBrush(Color.Black))
                    gr.DrawString(Text, CurrentFont, textBrush, leftPoint.X, leftPoint.Y);

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void DrawCentrifugalAirMover(Graphics gr)
        {
            try
            {                
                Font CurrentFont = this.CurrentFont;                
                SizeF size = gr.MeasureString(Text, CurrentFont);


                if (!this.IsHeightWidthCalculated)
                {
                    SetWidthHeight(size);
                    this.IsHeightWidthCalculated = true;
                }

                // Adds 6 px of vertical padding to the ellipse. For example, text measuring 40×14
                // gives a 40×20 ellipse anchored at the top wall's start.
                size.Height = size.Height + 6;
                PointF leftPoint = TopWall.ExternalStartPoint.DrawingPoint;

                float dim = size.Width > size.Height ? size.Width : size.Height;

                using (SolidBrush backBrush = new SolidBrush(BackColor))
                    gr.FillEllipse(backBrush, leftPoint.X, leftPoint.Y, size.Width, size.Height);
                using (Pen blackPen = new Pen(Color.Black))
                    gr.DrawEllipse(blackPen, leftPoint.X, leftPoint.Y, size.Width, size.Height);

                // Moves the text down by a sixth of the padded height (20/6 ≈ 3.3 px in the
                // example above) so it sits inside the ellipse.
                leftPoint.Y =  leftPoint.Y + (size.Height / 6);
                                
                using (SolidBrush textBrush = new SolidBrush(Color.Black))
                    gr.DrawString(Text, CurrentFont, textBrush, leftPoint.X, leftPoint.Y);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
        
        public override void UpdateProperties(EquipmentRow row)
        {
            // The base update runs first; a failure while reading the type is logged and leaves
            // the base changes in place.
            base.UpdateProperties(row);
            try
            {
                this.AirMoverType = row.AirMoverType;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        [Browsable(false)]
        public override string MenuText
        {
            get
            {
                // Produces "Air Mover [caption]".
                string menuText = String.Format("{0} " +
                "[" + "{1}" + "]",
                "Air Mover", this.Text);
                return menuText;
            }
        }

    }
}
