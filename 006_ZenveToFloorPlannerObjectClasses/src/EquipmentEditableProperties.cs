/*
 * Property-grid adapters for equipment. Each wraps one equipment object and forwards reads and
 * writes to it, while attributes decide which properties are shown and which editors they use. The
 * base class exposes the label and barcode, hidden start and stop timestamps converted between
 * text and DateTime?, and a delete action run through a custom editor. Subclasses add the air
 * mover type and a read-only dehumidifier code. EquipmentMaster is a plain data holder.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.Common.Utils;


namespace ZenveTo.FloorPlanner.ObjectClasses

{
    [DefaultProperty("Label")]
    public class EquipmentEditableProperties
    {
        private Action deleteAction;


        public EquipmentEditableProperties(Equipment equipment)
        {
            this.CurrentObject = equipment;
        }

        /// <summary>
        /// Subclasses declare a private CurrentObject of their own type that hides this one, and
        /// they set both in their constructors.
        /// </summary>
        protected Equipment CurrentObject { get; set; }

        [Browsable(true)]
        [Description("Label")]
        [DisplayName("Label")]       
        public string Label
        {
            get
            {
                return CurrentObject.Label;
            }
            set
            {
                CurrentObject.Label = value;
            }
        }
        
        [Browsable(true)]
        [Description("Barcode of equipment")]
        [DisplayName("Barcode")]       
        public string Barcode
        {
            get
            {
                return CurrentObject.Barcode;
            }
            set
            {
                CurrentObject.Barcode = value;
            }
        }

        [Browsable(false)]
        [Description("Started At")]
        [DisplayName("Started Timestamp")]
        [Editor(typeof(DateTimeEditor), typeof(UITypeEditor))]
        public DateTime? StartedAt
        {
            get
            {
                try
                {
                    // A null string converts to DateTime.MinValue; text that cannot be parsed
                    // makes Convert throw, and the grid then gets null.
                    return Convert.ToDateTime(CurrentObject.StartedAt);
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    // A null value makes .Value throw, so clearing the field stores an empty
                    // string.
                    CurrentObject.StartedAt = value.Value.ToString(Formats.DateTime);
                }
                catch
                {
                    CurrentObject.StartedAt = string.Empty;
                }
            }
        }

        [Browsable(false)]
        [Description("Stopped At")]
        [DisplayName("Stopped Timestamp")]
        [Editor(typeof(DateTimeEditor), typeof(UITypeEditor))]
        public DateTime? StoppedAt
        {
            get
            {
                try
                {
                    // Same conversion as StartedAt: unparsable text becomes null.
                    return Convert.ToDateTime(CurrentObject.StoppedAt);
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                try
                {
                    // A null value stores an empty string, as for StartedAt.
                    CurrentObject.StoppedAt = value.Value.ToString(Formats.DateTime);
                }
                catch
                {
                    CurrentObject.StoppedAt = string.Empty;
                }
            }
        }

        [Browsable(true)]
        [Description("Delete Equipment")]
        [DisplayName("Delete")]
        [TypeConverter(typeof(EquipmentActionTypeConverter))]
        [Editor(typeof(ActionInvokerEditor), typeof(UITypeEditor))]
        public Action DeleteAction
        {
            get
            {
                // The delegate is created once and reused; the setter ignores assignments, so the
                // action always calls DeleteWithConfirm on the wrapped equipment.
                if (deleteAction == null)
                    deleteAction = () =>
                    {
                        CurrentObject.DeleteWithConfirm();
                    };

                return deleteAction;
            }
            set
            {

            }
        }
    }

    public class AirMoverEditableProperties : EquipmentEditableProperties
    {

        public AirMoverEditableProperties(AirMover airMover)
            : base(airMover)
        {
            // Sets the hiding property so AirMoverType can reach members specific to AirMover.
            this.CurrentObject = airMover;
        }

        private AirMover CurrentObject { get; set; }


        [Browsable(true)]
        [Description("AirMover Type")]
        [DisplayName("AirMover Type")]
        [TypeConverter(typeof(BFEnumConverter))]
        public AirMoverTypes AirMoverType
        {
            get
            {
                return CurrentObject.AirMoverType;
            }
            set
            {
                // Goes through AirMover's setter, which also triggers a refresh.
                CurrentObject.AirMoverType = value;
            }
        }

    }

    public class DehumidifierProperties : EquipmentEditableProperties
    {
        public DehumidifierProperties(Dehumidifier dehumidifier) : base(dehumidifier)
        {
            CurrentObject = dehumidifier;
        }

        private Dehumidifier CurrentObject { get; set; }


        [Browsable(true)]
        [Description("Dehumidifier Type")]
        [DisplayName("Type")]
        public string Type
        {
            get
            {
                // Read-only in the grid; it shows the equipment code.
                return CurrentObject.EquipmentCode;
            }
        }
    }

    /// <summary>
    /// Plain record of equipment fields with no behaviour of its own.
    /// </summary>
    public class EquipmentMaster
    {
        public string Barcode { get; set; }
        public string EquipmentName { get; set; }
        public string GuidTx { get; set; }
        public string EquipmentType { get; set; }
        public string Label { get; set; }
        public string Note { get; set; }
        public string SubType { get; set; }
    }

}
