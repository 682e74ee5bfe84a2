/*
 * Holds the current operation mode, target and barcode as observable values. Each setter raises a
 * changing notice before storing and a changed notice after, and the barcode starts as an empty
 * string rather than null.
 */
namespace PADViewModel
{
    using System;

    public class OperationData : PropertyBase
    {
        private OperationMode mode;

        public  OperationMode Mode {
            get { return mode; }
            set {
                OnPropertyChanging("Mode");
                mode = value;
                OnPropertyChanged("Mode");
            }
        }
        private OperationTarget target;

        public OperationTarget Target {
            get { return target; }
            set {
                OnPropertyChanging("Target");
                target = value;
                OnPropertyChanged("Target");
            }
        }
        private string barcode=String.Empty;

        public string BarCode {
            get { return barcode; }
            set {
                OnPropertyChanging("BarCode");
                barcode = value;
                OnPropertyChanged("BarCode");
            }
        }
        

        
    }
}
