/*
 * Pairs one LGRHumidity record with the user's quantity and barcode for a selection wizard.
 * Checking the item sets Count, and Count sets IsEnabled, so a single click raises change notices
 * for all three properties in nested order.
 */
namespace PAD.Wizards
{
    using PAD.DataAccessors;
    using PredictADry.BizLogic;

    /// <summary>Represents a single dehumidifier model with its quantity, barcode, readings and selection state.</summary>
    internal class DehuItem : PropertyChangeBase
    {
        private bool _isChecked;

        private int _count;

        private bool isEnabled;

        /// <summary>The underlying LGRHumidity record for this dehumidifier model.</summary>
        public LGRHumidity Dehumidifier { get; set; }

        /// <summary>Whether this dehumidifier type has been selected; setting to true sets Count to 1, setting to false sets it to 0.</summary>
        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                this.OnPropertyChanging("IsChecked");
                this._isChecked = value;
                // Goes through Count rather than _count so Count and IsEnabled also notify:
                // checking gives Count 1 and IsEnabled true, and unchecking gives 0 and false.
                if (value)
                    this.Count = 1;
                else
                    this.Count = 0;
                // Raised after Count has settled, so listeners see the new quantity already in
                // place.
                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>The model name of this dehumidifier type.</summary>
        public string DehumidifierName { get; set; }

        /// <summary>The AHAM rated capacity for this model.</summary>
        public long AHAM { get; set; }

        /// <summary>The number of instances of this dehumidifier model; enables the item when greater than zero.</summary>
        public int Count
        {
            get
            {
                return this._count;
            }
            set
            {
                this.OnPropertyChanging("Count");
                int num = 0;
                // An int's text always parses back, so the value is stored. IsChecked is not
                // touched, so it can stay true while Count is 0.
                if (int.TryParse(value.ToString(), out num))
                    this._count = num;
                // Any positive count enables the item: 3 gives true, while 0 or a negative value
                // gives false.
                this.IsEnabled = value > 0;
                this.OnPropertyChanged("Count");
            }
        }

        /// <summary>Barcode entered by the user for this dehumidifier.</summary>
        public string BarCode { get; set; }

        public float Temp1 { get; set; }

        public float Temp2 { get; set; }

        /// <summary>Gets a value indicating whether a dehumidifier name has been assigned.</summary>
        public bool CanAdd => !string.IsNullOrEmpty(this.DehumidifierName);

        /// <summary>Gets or sets a value indicating whether this item is enabled.</summary>
        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                // Raises only PropertyChanged, with no changing notice first, unlike IsChecked and
                // Count.
                this.isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }
    }
}
