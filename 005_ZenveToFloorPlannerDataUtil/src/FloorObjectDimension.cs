using System;
using System.ComponentModel;

namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// Class for Handling Dimensions of FloorObject
    /// </summary>
    public class FloorObjectDimension
    {
        #region Constructors
        const float DefaultInchFactor = 1;
        float _totalInches;
        float _inchFactor = 1;
        float _zoomFactor = 100;
        public FloorObjectDimension() { }

        public FloorObjectDimension(float zoomFactor)
        {
            this.ZoomFactor = zoomFactor;
        }

        public FloorObjectDimension(float dimentionInDouble, float zoomFactor)
            : this(Convert.ToSingle(zoomFactor))
        {
            Dimension = dimentionInDouble;
        }

        #endregion

        #region Public Properties

        private float InchFactor
        {
            get { return _inchFactor; }
            set { _inchFactor = value; }
        }

        /// <summary>
        /// Get Set Feet of this floor Object
        /// Selected ZoomFactor/100 will be InchFactor. If ZoomFactor selected value is 200 then InchFactor will be 200/100 = 2 
        /// We have multibly values with correctin InchFactor to get correct Inch value or easier Pixel value.
        /// And for storing in Database we require value in Inch.
        /// </summary>
        [Browsable(false)]
        public float ZoomFactor { get { return _zoomFactor; } set { _zoomFactor = value; InchFactor = value / 100; } }
        public int Feet
        {
            get { return Convert.ToInt32(Math.Floor(TotalInches / 12)); }
            set { TotalInches = (value * 12) + Inch; }
        }


        /// <summary>
        /// Get Set Inch of this floor Object
        /// Selected ZoomFactor/100 will be InchFactor. If ZoomFactor selected value is 200 then InchFactor will be 200/100 = 2 
        /// We have multibly values with correctin InchFactor to get correct Inch value or easier Pixel value.
        /// And for storing in Database we require value in Inch.
        /// </summary>
        public int Inch
        {
            get { return Convert.ToInt32(TotalInches % 12); }
            set { TotalInches = (Feet * 12) + value; }
        }

        /// <summary>
        /// Returns Dimension of Current FloorObject as Inches
        /// </summary>
        [Browsable(false)]
        public float TotalInches
        {
            get
            {
                return Convert.ToSingle(Math.Round(_totalInches));
            }
            set { _totalInches = value; }
        }

        [Browsable(false)]
        public float Pixel
        {
            get { return TotalInches * InchFactor; }
            set { TotalInches = value / InchFactor; }
        }

        public override string ToString()
        {
            int feet = Feet;
            int inch = Inch;
            if (inch >= 12)
            {
                feet += inch / 12;
                inch = inch % 12;
            }
            return feet + "'" + inch + "''";
        }

        public void UpdatePixel()
        {
            Feet = Feet;
            Inch = Inch;
        }


        [Browsable(false)]
        public float Dimension
        {
            get { return TotalInches / 12; }
            set { TotalInches = value * 12; }
        }
		
		private string GetFeetValue(string feetValue)
        {
            string[] dims = feetValue.Split('.');
            return dims[0];
        }

        private string GetInchValue(string InchValue)
        {
            try
            {
                string[] dims = InchValue.Split('.');
                return dims[1];
            }
            catch
            {
                return "0";
            }
        }

        public FloorObjectDimension(string dimensioninString, float zoomFactor)
            : this(Convert.ToSingle(zoomFactor))
        {
            int nFeet = 0;
            Int32.TryParse(GetFeetValue(dimensioninString),out nFeet);

            int InchValue = 0;
            Int32.TryParse(GetInchValue(dimensioninString), out InchValue);

            Feet = nFeet;
            Inch = InchValue;
        }

        public string ToActualString()
        {
            string x = string.Format("{0}.{1}", Feet, Inch);
            return x;
        }

        #endregion
    }
}
