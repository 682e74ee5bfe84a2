using System;

namespace PADViewModel
{
    /// <summary>
    /// A piece of equipment placed on the floor plan (FloorObject of type Equipment) with its room and the
    /// properties the planner stores.
    /// </summary>
    public class EquipmentDataItem : PropertyBase
    {
        private bool _isChecked;

        public string EquipmentId { get; set; }

        public string EquipmentName { get; set; }

        /// <summary>AIRMOVER, DEHUMIDIFIER, DESICCANT, AIRSCRUBBER or OTHER.</summary>
        public string EquipmentType { get; set; }

        /// <summary>The kind within the type (air-mover type, dehumidifier model, other equipment's name).</summary>
        public string CurrentAirmoverType { get; set; }

        public string Label { get; set; }

        public string BarCode { get; set; }

        public string ErrorDescription { get; set; }

        public string AreaId { get; set; }

        public string AreaName { get; set; }

        public string LevelName { get; set; }

        /// <summary>When the equipment was pulled out; empty while it runs.</summary>
        public string StoppedAt { get; set; }

        public bool HasStoppedTime
        {
            get { return !string.IsNullOrEmpty(StoppedAt); }
        }

        public string TypeCaption
        {
            get { return string.IsNullOrEmpty(CurrentAirmoverType) ? EquipmentType : EquipmentType + " - " + CurrentAirmoverType; }
        }

        /// <summary>The type as the floor plan's equipment kinds name it.</summary>
        public string EnumerationType
        {
            get { return (EquipmentType ?? string.Empty).ToUpper(); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        public override string ToString()
        {
            return EquipmentName;
        }
    }

    /// <summary>
    /// A job of the loss that outside equipment can be booked on.
    /// </summary>
    public class LossLinkedJobs
    {
        public string Id { get; set; }

        public string LinkedJobName { get; set; }
    }

    /// <summary>
    /// A piece of equipment of an outside equipment tracker, found by its barcode, and the type it maps to.
    /// </summary>
    public class ExternalEquipmentItem
    {
        public string EquipmentUniqueId { get; set; }

        public string BarCodeText { get; set; }

        public string EquipmentType { get; set; }

        public string TORRERIOEquipmentType { get; set; }

        public string TORRERIOEquipmentSubType { get; set; }

        public string SiteUniqueId { get; set; }

        public string SiteText { get; set; }
    }
}
