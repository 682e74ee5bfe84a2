using System.ComponentModel;

namespace PADViewModel
{
    public abstract class PropertyBase : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        //Property base is explicitly defined for PropertyChanged & PropertyChanging events
        public PropertyChangingEventHandler _propertyChanging;
        public PropertyChangedEventHandler _propertyChanged;

        //Property changing event

        public event PropertyChangingEventHandler PropertyChanging
        {
            add => _propertyChanging += value;
            remove => _propertyChanging -= value;
        }

        public virtual void OnPropertyChanging(string info)
        {
            //Check for a null reference before raising the PropertyChanging event
            _propertyChanging?.Invoke(this, new PropertyChangingEventArgs(info));
        }


        //Property changed event

        public event PropertyChangedEventHandler PropertyChanged
        {
            add => _propertyChanged += value;
            remove => _propertyChanged -= value;
        }

        public virtual void OnPropertyChanged(string info)
        {
            OnPropertyChanged(this, info);
        }

        public virtual void OnPropertyChanged(object baseobj, string info)
        {
            //Check for a null reference before raising the PropertyChanged event
            _propertyChanged?.Invoke(baseobj, new PropertyChangedEventArgs(info));
        }
    }
}
