/*
 * Implements INotifyPropertyChanged and INotifyPropertyChanging through explicit event accessors
 * over private delegate fields. Subclasses call OnPropertyChanging before changing a value and
 * OnPropertyChanged after it, so bound listeners are told.
 */
using System.ComponentModel;

namespace PAD.DataAccessors
{
    public class PropertyChangeBase : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private PropertyChangingEventHandler _propertyChanging;
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                _propertyChanging += value;
            }
            remove
            {
                _propertyChanging -= value;
            }
        }
        /// <summary>
        /// Virtual so subclasses can extend the notification. With no subscriber the field is null
        /// and the call does nothing.
        /// </summary>
        public virtual void OnPropertyChanging(string info)
        {
            if (_propertyChanging != null)
                _propertyChanging(this, new PropertyChangingEventArgs(info));
        }

        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        public virtual void OnPropertyChanged(string info)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
