/*
 * ImageSource is a floor object whose box is made of walls, sized from a corner and a zoom-scaled
 * side. Draw fills that box either with the BackgroundImage, stretched to fit, or with a
 * drop-shaped marker, and adds the object lines when the object is selected. The box is measured
 * again from the wall points on every draw, so moving the walls also moves the drawing. Selection
 * uses only the move handle. Cloning rebuilds the box and copies the marker kind and the picture.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using ZenveTo.FloorPlanner.DataUtil;

#endregion

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// An image placed on the floor: either a marker of the kind given by ImageIndex
    /// (FloorPlannerConstants.ImageIndexes, a water source by default), or, with a
    /// BackgroundImage, a picture shown under the plan for tracing.
    /// </summary>
    public class ImageSource : FloorObject
    {
        #region Variables

        /// <summary>Side of a marker at 100 % zoom, in pixels.</summary>
        private const float MarkerSize = 24f;

        /// <summary>
        /// When this is null a marker is drawn; otherwise the picture replaces the marker and the
        /// faded drawing shows nothing.
        /// </summary>
        private Image _backgroundImage;
        private int _imageIndex = FloorPlannerConstants.ImageIndexes.WaterSource;

        #endregion

        #region Constructor

        /// <summary>A marker at a corner (pixels).</summary>
        public ImageSource(float left, float top, float zoomFactor)
        {
            ZoomFactor = zoomFactor;
            Text = "Water Source";
            // The side follows the zoom: at zoom 150 the marker is 24 × 150 / 100 = 36 pixels
            // square.
            float size = MarkerSize * zoomFactor / 100f;
            CreateWalls(left, top, size, size);
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.Image; }
        }

        [Browsable(false)]
        public override string MenuText
        {
            // The menu entry depends only on whether a picture is set.
            get { return BackgroundImage == null ? "Water Source" : "Image"; }
        }

        /// <summary>The kind of marker (FloorPlannerConstants.ImageIndexes).</summary>
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; }
        }

        /// <summary>A picture drawn instead of the marker; the box takes the picture's size at the zoom.</summary>
        public Image BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                _backgroundImage = value;
                // SetWidthHeight needs walls, so resizing happens only after the box exists. For
                // example, a 400 × 300 picture at zoom 50 gives a 200 × 150 pixel box.
                if (value != null && Walls.Count > 0)
                    SetWidthHeight(new SizeF(value.Width * ZoomFactor / 100f, value.Height * ZoomFactor / 100f));
            }
        }

        #endregion

        #region Drawing

        public override void Draw(Graphics gr)
        {
            try
            {
                // Bounds is read from the wall points, so there is nothing to draw without walls.
                if (Walls.Count == 0) return;
                RectangleF bounds = Bounds;
                if (BackgroundImage != null)
                    gr.DrawImage(BackgroundImage, bounds);
                else
                    DrawMarker(gr, bounds, Color.RoyalBlue);
                if (Selected)
                    DrawObjectLines(gr);
            }
            catch (Exception ex)
            {
                // A failure while painting is logged and not passed up to the surface's paint.
                ex.LogThis();
            }
        }

        public override void DrawFadedObject(Graphics gr)
        {
            try
            {
                if (Walls.Count > 0 && BackgroundImage == null)
                    DrawMarker(gr, Bounds, Color.Silver);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>A water drop: a circle with a point on top.</summary>
        private void DrawMarker(Graphics gr, RectangleF bounds, Color color)
        {
            float w = bounds.Width, h = bounds.Height;
            using (GraphicsPath path = new GraphicsPath())
            {
                // The arc's box is 60 % of the bounds, set 20 % in from the left and 35 % down. It
                // starts at -30° and sweeps 240°, leaving the top of the circle open.
                path.AddArc(bounds.Left + w * 0.2f, bounds.Top + h * 0.35f, w * 0.6f, h * 0.6f, -30, 240);
                // This zero-length line adds the tip at the top middle, and CloseFigure draws the
                // closing line from the tip back to the arc's start.
                path.AddLine(bounds.Left + w * 0.5f, bounds.Top, bounds.Left + w * 0.5f, bounds.Top);
                path.CloseFigure();
                using (Brush brush = new SolidBrush(color))
                    gr.FillPath(brush, path);
                gr.DrawPath(Pens.Black, path);
            }
        }

        private RectangleF Bounds
        {
            get
            {
                // This is called before MinimumPoint and MaximumPoint are read, so the rectangle
                // follows the current wall positions.
                CalculateMinAndMaxPoints(false);
                return new RectangleF(MinimumPoint.X, MinimumPoint.Y, MaximumPoint.X - MinimumPoint.X, MaximumPoint.Y - MinimumPoint.Y);
            }
        }

        /// <summary>
        /// These empty overrides keep wall fill, widths and captions off an image.
        /// </summary>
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

        /// <summary>An image moves as a whole; it has no resize handles.</summary>
        public override void AssociateResizableControls()
        {
            // The move handle is attached hidden; SetControls positions and shows it.
            AddDragControl();
            HideDragControls();
        }

        public override void SetControls()
        {
            // A locked image gets no handle.
            if (Locked) return;
            SetDragControl();
        }

        #endregion

        #region Copy

        public override FloorObject Clone(FloorObject parentObject)
        {
            try
            {
                ImageSource clone = new ImageSource(Left, Top, ZoomFactor);
                clone.ImageIndex = ImageIndex;
                // Setting the picture resizes the clone to the picture's size at the copied zoom.
                clone.BackgroundImage = BackgroundImage;
                return CloneProperties(clone);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            // Null is returned when cloning throws.
            return null;
        }

        #endregion
    }
}
