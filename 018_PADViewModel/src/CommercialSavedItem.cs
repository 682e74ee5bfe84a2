/*
 * A bindable row for one saved commercial item, filled by CommercialModel.LoadCommercialSavedItems
 * from the saved-item query. Each setter stores its value and raises a property-changed
 * notification. IsChecked marks the rows that DeleteCommercialItems deactivates.
 */
using System;

namespace PADViewModel
{
    public class CommercialSavedItem : PropertyBase
    {
        /// <summary>
        /// Filled from GUID_TX. DeleteCommercialItems uses it for the parent-record check and for
        /// deactivating the parent record.
        /// </summary>
        private string _commercialItemId = string.Empty;
        public string CommercialItemID
        {
            get { return _commercialItemId; }
            set
            {
                _commercialItemId = value;
                OnPropertyChanged("CommercialItemID");
            }
        }

        /// <summary>
        /// Filled from DETAILID. DeleteCommercialItems uses it to load and deactivate this detail
        /// row.
        /// </summary>
        private string _commercialItemDetailId = string.Empty;
        public string CommercialItemDetailID
        {
            get { return _commercialItemDetailId; }
            set
            {
                _commercialItemDetailId = value;
                OnPropertyChanged("CommercialItemDetailID");
            }
        }

        /// <summary>
        /// Filled from PROJECT_ID.
        /// </summary>
        private string _commercialLossId = string.Empty;
        public string CommercialLossID
        {
            get { return _commercialLossId; }
            set
            {
                _commercialLossId = value;
                OnPropertyChanged("CommercialLossID");
            }
        }

        /// <summary>
        /// Stays DateTime.MinValue until it is set. The loader assigns it with Convert.ToDateTime,
        /// which throws on a DBNull column.
        /// </summary>
        private DateTime _timestamp = DateTime.MinValue;
        public DateTime Timestamp
        {
            get { return _timestamp; }
            set
            {
                _timestamp = value;
                OnPropertyChanged("Timestamp");
            }
        }

        /// <summary>
        /// Filled from ITEM_ID, the item the quantity refers to.
        /// </summary>
        private string _itemDetailId = string.Empty;
        public string ItemDetailID
        {
            get { return _itemDetailId; }
            set
            {
                _itemDetailId = value;
                OnPropertyChanged("ItemDetailID");
            }
        }

        private double _itemqty = 0;
        public double ItemQty
        {
            get { return _itemqty; }
            set
            {
                _itemqty = value;
                OnPropertyChanged("ItemQty");
            }
        }

        private string _commercialItemName = string.Empty;
        public string CommercialItemName
        {
            get { return _commercialItemName; }
            set
            {
                _commercialItemName = value;
                OnPropertyChanged("CommercialItemName");
            }
        }

        private string _commercialItemDesc = string.Empty;
        public string CommercialItemDesc
        {
            get { return _commercialItemDesc; }
            set
            {
                _commercialItemDesc = value;
                OnPropertyChanged("CommercialItemDesc");
            }
        }

        private string _commercialItemType = string.Empty;
        public string CommercialItemType
        {
            get { return _commercialItemType; }
            set
            {
                _commercialItemType = value;
                OnPropertyChanged("CommercialItemType");
            }
        }

        private string _commercialItemSubType = string.Empty;
        public string CommercialItemSubType
        {
            get { return _commercialItemSubType; }
            set
            {
                _commercialItemSubType = value;
                OnPropertyChanged("CommercialItemSubType");
            }
        }

        /// <summary>
        /// Starts false. Only rows set to true are deactivated by DeleteCommercialItems.
        /// </summary>
        private bool _isChecked = false;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
