/*
 * Draws a text box on the floor plan, sizing the box by measuring its text at the current zoom.
 * The constructor places a 1×1 box of walls at the given corner. The first Draw measures the
 * string in a font scaled by ZoomFactor, resizes the box through SetWidthHeight and sets
 * _isSizeCalculated. Changing Text, Font or ZoomFactor clears that flag, so the next Draw measures
 * again. Normal and faded drawing share one routine that differs only in the colours passed to it.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// A free text placed on the floor: a box at a corner that fits its text, with a fore,
    /// background and border colour and a font.
    /// </summary>
    public class BFText : FloorObject
    {
        #region Variables

        private Color _foreColor = Color.Black;
        /// <summary>
        /// Transparent by default, which makes Draw skip the border entirely.
        /// </summary>
        private Color _borderColor = Color.Transparent;
        /// <summary>
        /// When false, the next Draw measures the text and resizes the box before painting.
        /// </summary>
        private bool _isSizeCalculated;

        #endregion

        #region Constructor

        /// <summary>A text at a corner (pixels); the box takes its size from the text when first drawn.</summary>
        public BFText(float left, float top, string text, float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            Text = text;
            Font = new Font("Verdana", 10, FontStyle.Regular);
            BackgroundColor = Color.Transparent;
            // The box starts at 1×1 pixels because its real size is only known once a Graphics can
            // measure the text.
            CreateWalls(left, top, 1, 1);
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.Text; }
        }

        [Browsable(false)]
        public override string MenuText
        {
            get { return "Text"; }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // Clearing the flag makes the next Draw measure the new text.
                _isSizeCalculated = false;
            }
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                _isSizeCalculated = false;
            }
        }

        public override float ZoomFactor
        {
            get { return base.ZoomFactor; }
            set
            {
                // A new zoom changes the scaled font size, so the box has to be measured again.
                base.ZoomFactor = value;
                _isSizeCalculated = false;
            }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        /// <summary>The background colour of the box (the same as BackgroundColor).</summary>
        public Color BackColor
        {
            get { return BackgroundColor; }
            set { BackgroundColor = value; }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>The font scaled with the zoom (the stored font is the one at 100 %).</summary>
        private Font ZoomedFont
        {
            get
            {
                Font font = CurrentFont;
                // Example: a 10 pt font at ZoomFactor 150 is drawn at 15 pt. At ZoomFactor 5 the
                // result, 0.5, is raised to 1 pt, because Font rejects a size of zero.
                float size = Math.Max(1f, font.Size * ZoomFactor / 100f);
                // Returns a new Font on every read, which the caller must dispose, as Draw does
                // with using.
                return new Font(font.FontFamily, size, font.Style);
            }
        }

        #endregion

        #region Drawing

        public override void Draw(Graphics gr)
        {
            Draw(gr, BackgroundColor, BorderColor, ForeColor);
        }

        public override void DrawFadedObject(Graphics gr)
        {
            Draw(gr, Color.Transparent, Color.Transparent, Color.Silver);
        }

        private void Draw(Graphics gr, Color backColor, Color borderColor, Color foreColor)
        {
            try
            {
                if (Walls.Count == 0) return;
                using (Font font = ZoomedFont)
                {
                    if (!_isSizeCalculated)
                    {
                        SizeF size = gr.MeasureString(Text ?? string.Empty, font);
                        // Each side is at least 4 pixels, so an empty or tiny text still gets a
                        // 4×4 box.
                        SetWidthHeight(new SizeF(Math.Max(size.Width, 4f), Math.Max(size.Height, 4f)));
                        _isSizeCalculated = true;
                    }
                    PointF[] points = PointArray;
                    // The A > 0 test also skips fully transparent colours that don't compare equal
                    // to Color.Transparent.
                    if (backColor != Color.Transparent && backColor.A > 0)
                        using (Brush brush = new SolidBrush(backColor))
                            gr.FillPolygon(brush, points);
                    if (borderColor != Color.Transparent && borderColor.A > 0)
                        using (Pen pen = new Pen(borderColor))
                            gr.DrawPolygon(pen, points);
                    if (Selected)
                        DrawObjectLines(gr);
                    // The text starts at the outer start point of the top wall, or at the first
                    // polygon point when there is no top wall.
                    PointF corner = TopWall != null ? TopWall.ExternalStartPoint.DrawingPoint : points[0];
                    using (Brush brush = new SolidBrush(foreColor))
                        gr.DrawString(Text ?? string.Empty, font, brush, corner);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>The text box has no walls to fill, widths or caption of its own.</summary>
        public override void FillWalls(Graphics gr)
        {
        }

        public override void DrawWidths(Graphics gr)
        {
        }

        public override void DrawText(Graphics gr)
        {
        }

        #endregion

        #region Selection

        /// <summary>A text moves as a whole; it has no resize handles.</summary>
        public override void AssociateResizableControls()
        {
            AddDragControl();
            HideDragControls();
        }

        public override void SetControls()
        {
            if (Locked) return;
            SetDragControl();
        }

        #endregion

        #region Copy

        public override FloorObject Clone(FloorObject parentObject)
        {
            try
            {
                // The copy starts at this box's Left and Top, then measures its own size on first
                // draw.
                BFText clone = new BFText(Left, Top, Text, ZoomFactor);
                clone.ForeColor = ForeColor;
                clone.BorderColor = BorderColor;
                CloneProperties(clone);
                // Setting Text after CloneProperties leaves the copy with this box's text whatever
                // CloneProperties copied, and clears the copy's size flag.
                clone.Text = Text;
                return clone;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            // Reached only after an exception was logged, so callers get null instead of a partial
            // copy.
            return null;
        }

        #endregion
    }
}
