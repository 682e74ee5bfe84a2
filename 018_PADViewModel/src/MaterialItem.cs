/*
 * Holds one material's identifier, name, type, unit, quantity, GoalEmc value and selection flag as
 * bindable properties. Each setter calls OnPropertyChanging, assigns the backing field, then calls
 * OnPropertyChanged with the property's name.
 */
using System;
namespace PADViewModel
{
    public class MaterialItem : PropertyBase
    {
        private String materialId;
        public String MaterialId { get { return materialId; } set { OnPropertyChanging("MaterialId"); materialId = value; OnPropertyChanged("MaterialId"); } }
        
        private String materialName;
        /// <summary>
        /// The notified names follow the public property names, not the backing fields, so "Name"
        /// is passed here and not "materialName".
        /// </summary>
        public String Name { get { return materialName; } set { OnPropertyChanging("Name"); materialName = value; OnPropertyChanged("Name"); } }
        
        private String materialType;
        public String Type { get { return materialType; } set { OnPropertyChanging("Type"); materialType = value; OnPropertyChanged("Type"); } }
        
        private String materialunit;
        public String Unit { get { return materialunit; } set { OnPropertyChanging("Unit"); materialunit = value; OnPropertyChanged("Unit"); } }
        
        private float quantity;
        /// <summary>
        /// Quantity and GoalEmc are float fields, so they start at 0 and hold single precision
        /// values.
        /// </summary>
        public float Quantity { get { return quantity; } set { OnPropertyChanging("Quantity"); quantity = value; OnPropertyChanged("Quantity"); } }
        
        private bool _ischecked;
        public bool IsChecked { get { return _ischecked; } set { OnPropertyChanging("IsChecked"); _ischecked = value; OnPropertyChanged("IsChecked"); } }

        private float goalemc;
        public float GoalEmc { get { return goalemc; } set { OnPropertyChanging("GoalEmc"); goalemc = value; OnPropertyChanged("GoalEmc"); } }
    }
}
