/*
 * Models a radio-button group whose string Value holds the DataField Id of the chosen
 * CheckDataItem. Assigning RadioItems wires each child's change events to this class. When a
 * child's Value is about to change while it is still false, every sibling's backing flag is
 * cleared; once it reads true, the group's Value is set to that child's Id.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using ZenveTo.DynamicForms;
using System.Diagnostics.CodeAnalysis;

namespace PADViewModel
{
    public class RadioDataItem : SmartDataItem<string>
    {
        private ObservableCollection<CheckDataItem> _radioItems;
        public ObservableCollection<CheckDataItem> RadioItems
        {
            get { return _radioItems; }
            set
            {
                OnPropertyChanging("RadioItems");
                _radioItems = value;
                AddHandlers(value);
                OnPropertyChanged("RadioItems");
            }
        }

        /// <summary>
        /// Subscribes only when the child's event backing field is null, so a child that already
        /// has any subscriber is skipped. This keeps reassignment from adding duplicate handlers.
        /// </summary>
        private void AddHandlers(ObservableCollection<CheckDataItem> value)
        {
            if (value != null)
            {
                foreach (CheckDataItem citem in value)
                {
                    if (citem._propertyChanging == null)
                        citem.PropertyChanging += new PropertyChangingEventHandler(citem_PropertyChanging);
                    if (citem._propertyChanged == null)
                        citem.PropertyChanged += new PropertyChangedEventHandler(citem_PropertyChanged);
                }
            }
        }

        private CheckDataItem _defaultvalue;
        public CheckDataItem DefaultValue
        {
            get { return _defaultvalue; }
            set
            {
                OnPropertyChanging("DefaultValue");
                _defaultvalue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        private FieldTypes _type;
        public FieldTypes Type
        {
            get { return _type; }
            set
            {
                OnPropertyChanging("Type");
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "e")]
        void citem_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            // The group is reached through the child's Parent rather than this instance, so each
            // child's Parent must be a RadioDataItem.
            CheckDataItem cItem = sender as CheckDataItem;
            RadioDataItem rItem = cItem.Parent as RadioDataItem;
            
            // Writing _value directly raises no events, so clearing the siblings cannot re-enter
            // these handlers.
            if (e.PropertyName == "Value" && !cItem.Value)
                foreach (CheckDataItem radioButton in rItem.RadioItems)
                    radioButton._value = false;
        }
        void citem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CheckDataItem cItem = sender as CheckDataItem;
            RadioDataItem rItem = cItem.Parent as RadioDataItem;
            if (e.PropertyName.Equals("Value") && cItem.Value)
            {
                // For example, selecting a child whose DataField.Id is "B" sets the group's Value
                // to "B".
                rItem.Value = cItem.DataField.Id;
            }
        }
    }
}
