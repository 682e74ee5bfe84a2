/*
 * Groups six feet-and-inch measurements of a floor object (position, size, area height and
 * distance from left) under one zoom factor. Each measurement is created the first time it is
 * read, using the current zoom. Setting ZoomFactor calls Update(), which pushes the zoom into all
 * six and re-stores each value in whole inches. Update(floorObjectRow) replaces five of them from
 * a data row and leaves DistanceFromLeft as it was.
 */
using ZenveTo.FloorPlanner.DataUtil.Data;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class FloorObjectDimensions
    {
        #region --- Declaration ---
        private FloorObjectDimension _left;
        private FloorObjectDimension _top;
        private FloorObjectDimension _width;
        private FloorObjectDimension _length;
        private FloorObjectDimension _areaHeight;
        private FloorObjectDimension _distanceFromLeft;
        /// <summary>
        /// Zoom percentage shared by all six measurements; the default 100 makes pixels equal
        /// inches until a zoom is set.
        /// </summary>
        private float _zoomFactor = 100;
        #endregion

        #region  --- Constructor ---

        public FloorObjectDimensions()
        {
        }

        public FloorObjectDimensions(float zommFactor)
        {
            ZoomFactor = zommFactor;
        }

        #endregion

        #region --- Properties ---

        public float ZoomFactor
        {
            get
            {
                return _zoomFactor;
            }
            set
            {
                _zoomFactor = value;
                // Calling Update here reads every property, so any measurement not yet built is
                // created. After the zoom constructor all six exist, while the parameterless
                // constructor skips this and leaves them to be built lazily at zoom 100.
                Update();
            }
        }

        public FloorObjectDimension Left
        {
            get { if (_left == null) _left = new FloorObjectDimension(ZoomFactor); return _left; }
            set { _left = value; }
        }

        public FloorObjectDimension Top
        {
            get { if (_top == null) _top = new FloorObjectDimension(ZoomFactor); return _top; }
            set { _top = value; }
        }

        public FloorObjectDimension Width
        {
            get { if (_width == null) _width = new FloorObjectDimension(ZoomFactor); return _width; }
            set { _width = value; }
        }

        public FloorObjectDimension Length
        {
            get { if (_length == null) _length = new FloorObjectDimension(ZoomFactor); return _length; }
            set { _length = value; }
        }

        public FloorObjectDimension AreaHeight
        {
            // Unlike the others, a missing area height starts at 8 feet (96 inches) rather than
            // zero.
            get { if (_areaHeight == null) _areaHeight = new FloorObjectDimension(8, ZoomFactor); return _areaHeight; }
            set { _areaHeight = value; }
        }

        /// <summary>
        /// Has no setter, so only Update() and callers holding the returned object change it;
        /// Update(row) never replaces it.
        /// </summary>
        public FloorObjectDimension DistanceFromLeft
        {
            get
            {
                if (_distanceFromLeft == null)
                    _distanceFromLeft = new FloorObjectDimension(ZoomFactor);
                return _distanceFromLeft;
            }
        }

        #endregion

        #region --- Public Methods ---

        public void Update()
        {
            Left.ZoomFactor = ZoomFactor;
            Top.ZoomFactor = ZoomFactor;
            Width.ZoomFactor = ZoomFactor;
            Length.ZoomFactor = ZoomFactor;
            AreaHeight.ZoomFactor = ZoomFactor; ;
            DistanceFromLeft.ZoomFactor = ZoomFactor;

            // Assigning Dimension to itself stores the rounded inch value. For example, 30.4
            // stored inches reads back as 30, giving Dimension 2.5, which is written back as 30.
            // Pixel is computed from the zoom on every read, so this step only drops fractional
            // inches.
            Left.Dimension = Left.Dimension;
            Top.Dimension = Top.Dimension;
            Width.Dimension = Width.Dimension;

            Length.Dimension = Length.Dimension;
            AreaHeight.Dimension = AreaHeight.Dimension;
            DistanceFromLeft.Dimension = DistanceFromLeft.Dimension;
        }

        /// <summary>
        /// Builds fresh measurements from the row's Left, Top, Length, Width and Height at the
        /// current zoom. If one throws, the exception is logged; the ones already assigned stay
        /// replaced and the rest keep their old objects.
        /// </summary>
        public void Update(FloorObjectDataRow floorObjectRow)
        {
            try
            {
                Left = new FloorObjectDimension(floorObjectRow.Left, ZoomFactor);
                Top = new FloorObjectDimension(floorObjectRow.Top, ZoomFactor);
                Length = new FloorObjectDimension(floorObjectRow.Length, ZoomFactor);
                Width = new FloorObjectDimension(floorObjectRow.Width, ZoomFactor);
                AreaHeight = new FloorObjectDimension(floorObjectRow.Height, ZoomFactor);
            }
            catch (System.Exception ex)
            {
                System.LogExtensions.LogThis(ex);
            }
        }

        #endregion
    }
}
