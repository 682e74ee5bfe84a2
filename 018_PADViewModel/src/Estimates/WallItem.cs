/*
 * Holds one wall's area figures for binding: total square feet, the affected part as square feet
 * and as a percentage, a second DA pair built the same way, linear feet, an obstacle count and two
 * flags. Each setter raises PropertyBase change notifications. Setting either affected value
 * recomputes its partner from the matching total and checks the item. Unchecking the item resets
 * the affected square feet to zero. Totals should be set before affected values, since the
 * conversions read the current total.
 */
using System;
using System.Windows;

using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.FloorPlanner.ObjectClasses;


namespace PADViewModel.Estimates
{
    public class WallItem :PropertyBase
    {
        public bool _isChecked = false;
        private string _uniqueId = string.Empty;
        private string _wallname = string.Empty;
        private int _wallIndex = 0;
        private string _totsqft = "0.0";
        public string _afftotsqft = "0.0";
        public Double _affpercentage = 0;
        private double _floorLNFT = 0;
        private int _areaObstacles = 0;
        private string _dasqft = "0.0";
        public string _daaffsqft = "0.0";
        public Double _daaffpercentage = 0;
        public bool _sigabsorb = false;
        public bool _floorwet = false;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Make it so that when we click the check box
                // if the box isn't checked, set AFF value to ZERO.
                if (!value)
                {
                    // This assignment sets IsChecked back to true inside the AffSQFT setter; with
                    // SQFT "200" it also makes the percentage 0.
                    this.AffSQFT = "0";
                }
                // This must come after the AffSQFT call, or the nested IsChecked = true would
                // leave the box checked.
                _isChecked = value;

                this.OnPropertyChanged("IsChecked");
            }
        }

        public String UniqueId
        {
            get { return _uniqueId; }
            set
            {
                this.OnPropertyChanging("UniqueId");
                _uniqueId = value;
                this.OnPropertyChanged("UniqueId");
            }
        }

        public String WallName
        {
            get { return _wallname; }
            set
            {
                this.OnPropertyChanging("WallName");
                _wallname = value;
                this.OnPropertyChanged("WallName");
            }
        }

        public Int32 WallIndex
        {
            get { return _wallIndex; }
            set
            {
                this.OnPropertyChanging("WallIndex");
                _wallIndex = value;
                this.OnPropertyChanged("WallIndex");
            }
        }

        public String SQFT
        {
            get { return _totsqft; }
            set
            {
                this.OnPropertyChanging("SQFT");
                _totsqft = value;
                this.OnPropertyChanged("SQFT");
            }
        }

        public string SQFTText
        {
            get
            {
                // Computed on every read from SQFT. The SQFT setter raises no notification for
                // SQFTText.
                FloorObjectDimension area = FloorPlannerCommonUtil.GetDimension(this.SQFT,new FloorObjectDimension(100));
                return area.ToString();                
            }
        }

        public String AffSQFT
        {
            get { return _afftotsqft; }
            set
            {
                this.OnPropertyChanging("AffSQFT");
                _afftotsqft = value;

                // A zero total gives 0 percent and keeps the entered text, which avoids dividing
                // by zero.
                if(Convert.ToDouble(this.SQFT) == 0)
                {
                    _affpercentage = 0;
                }
                else if (Convert.ToDouble(this.SQFT) < Convert.ToDouble(_afftotsqft))
                {
                    // Clamps the affected area to the total. For example, SQFT "200" with "250"
                    // entered stores "200" and 100 percent.
                    _afftotsqft = this.SQFT;
                    _affpercentage = 100;
                }
                else
                {
                    // For example, "50" of "200" gives 25; a ratio like 1/3 is stored as 33.33.
                    _affpercentage = Math.Round(((Convert.ToDouble(value) / Convert.ToDouble(this.SQFT)) * 100), 2);
                }

                this.IsChecked = true;
                this.OnPropertyChanged("AffPercentage");
                this.OnPropertyChanged("AffSQFT");
            }
        }

        public Double AffPercentage
        {
            // The read value is rounded to a whole number, so a stored 33.33 reads as 33.
            get { return Math.Round(_affpercentage, 0); }
            set
            {
                this.OnPropertyChanging("AffPercentage");
                _affpercentage = value;
                // This is the reverse conversion and it is not clamped. For example, SQFT "200"
                // with 25 gives "50", and 150 gives "300".
                _afftotsqft = Math.Round((Convert.ToDouble(this.SQFT) * value / 100), 2).ToString();
                this.IsChecked = true;
                this.OnPropertyChanged("AffSQFT");
                this.OnPropertyChanged("AffPercentage");
            }
        }

        public Double FloorLNFT
        {
            get { return _floorLNFT; }
            set
            {
                this.OnPropertyChanging("FloorLNFT");
                _floorLNFT = value;
                this.OnPropertyChanged("FloorLNFT");
            }
        }

        public Int32 AreaObstacles
        {
            get { return _areaObstacles; }
            set
            {
                this.OnPropertyChanging("AreaObstacles");
                _areaObstacles = value;
                this.OnPropertyChanged("AreaObstacles");
            }
        }

        public String DASQFT
        {
            get { return _dasqft; }
            set
            {
                this.OnPropertyChanging("DASQFT");
                _dasqft = value;
                this.OnPropertyChanged("DASQFT");
            }
        }

        public String DAAffSQFT
        {
            get { return _daaffsqft; }
            set
            {
                this.OnPropertyChanging("DAAffSQFT");
                _daaffsqft = value;
                // Unlike AffSQFT, an affected value above DASQFT is kept, so the percentage can
                // exceed 100.
                if (Convert.ToDouble(this.DASQFT) == 0)
                {
                    _daaffpercentage = 0;
                }
                else
                {
                    _daaffpercentage = Math.Round(((Convert.ToDouble(value) / Convert.ToDouble(this.DASQFT)) * 100), 2);
                }
                this.IsChecked = true;
                this.OnPropertyChanged("DAAffPercentage");
                this.OnPropertyChanged("DAAffSQFT");
            }
        }

        public Double DAAffPercentage
        {
            // Reads back with two decimals, unlike AffPercentage.
            get { return Math.Round(_daaffpercentage, 2); }
            set
            {
                this.OnPropertyChanging("DAAffPercentage");
                _daaffpercentage = value;
                // For example, DASQFT "80" with 12.5 gives "10".
                _daaffsqft = Math.Round((Convert.ToDouble(this.DASQFT) * value / 100), 2).ToString();
                this.IsChecked = true;
                this.OnPropertyChanged("DAAffSQFT");
                this.OnPropertyChanged("DAAffPercentage");
            }
        }

        /// <summary>
        /// SigAbsorb and FloorWet raise no change notifications and do not touch IsChecked.
        /// </summary>
        public bool SigAbsorb
        {
            get { return _sigabsorb; }
            set { _sigabsorb = value; }
        }

        public bool FloorWet
        {
            get { return _floorwet; }
            set { _floorwet = value; }
        }


    }
}
