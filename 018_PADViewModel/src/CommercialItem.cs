/*
 * A bindable record for one commercial item: id, name, description, type, subtype and quantity.
 * Each setter stores its value and then raises a property-changed notification through
 * PropertyBase. The quantity can arrive as text: ItemQtyTxt keeps the raw string and also updates
 * the numeric ItemQty, but only when the text passes IsNumeric.
 */
using System;

namespace PADViewModel
{
    public class CommercialItem : PropertyBase
    {
        /// <summary>
        /// Strings start empty rather than null, so bindings and comparisons such as the type
        /// filters in CommercialModel see "" until a value is loaded.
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

        private string _itemqtytxt = string.Empty;
        public string ItemQtyTxt
        {
            get { return _itemqtytxt; }
            set
            {
                _itemqtytxt = value;
                // Text that IsNumeric rejects still replaces the stored text, but ItemQty keeps
                // its previous value. For example, "12.5" sets ItemQty to 12.5, while "abc" leaves
                // it at 0 on a new item.
                if (value.IsNumeric())
                {
                    // ItemQty's own setter raises "ItemQty" here, before "ItemQtyTxt" is raised
                    // below.
                    ItemQty = Convert.ToDouble(value);
                }
                OnPropertyChanged("ItemQtyTxt");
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
    }
}
