/*
 * Stores one piece of drying equipment on a floor plan as a floor object row whose settings live
 * in named properties, read by GetPropertyValue and written by SetPropertyValue. Most properties
 * keep a private cache that is filled on first read and updated on every write, so a value that
 * was set is returned afterwards without a re-read. The two AddEquipment factories build and save
 * a new row, then fill in label, barcode, start time and type, normalising a few type spellings.
 * Deactivating a row stamps a stop time when no parseable one is stored yet.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class EquipmentRow : FloorObjectDataRow
    {
        // lazy loaded
        public string _equipmentType = null;
        /// <summary>
        /// Null until the first read of AirMoverType; nullable so that an unread value stays
        /// distinct from every enum member.
        /// </summary>
        private AirMoverTypes? _airMoverType = null;
        /// <summary>
        /// Overwritten on every AmTypes read and read nowhere else in this class.
        /// </summary>
        private List<string> _amTypes = null;
        private string _label = null;
        private string _barcode = null;
        private string _otherType = null;
        private string _subType = null;
        /// <summary>
        /// Holds the formatted start time; both null and empty make the getter read the stored
        /// property again.
        /// </summary>
        private string _startedAt = null;
        private string _stoppedAt = null;

        public EquipmentRow()
        {
        }

        public EquipmentRow(string id, GenericDataFactory dbFactory)
            : base(id, dbFactory)
        {
        }

        public string EquipmentType
        {
            get
            {
                // Null and empty both count as unread, so the value is fetched again until a
                // non-empty one is cached.
                if (string.IsNullOrEmpty(_equipmentType))
                {
                    // Preset before the read so that if EquipmentTypeString throws, the exception
                    // is logged and the row reports "OTHER".
                    _equipmentType = "OTHER";
                    try
                    {
                        _equipmentType = EquipmentTypeString;
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                }
                return _equipmentType;
            }
            set
            {
                // The store is written first, then the cache, so the getter returns exactly the
                // value just set.
                EquipmentTypeString = value.ToString();
                _equipmentType = value;
            }
        }

        public string EquipmentTypeString
        {
            // The stored property name is "EquipmentType", read with "Other" passed as the
            // fallback argument.
            get { return GetPropertyValue<string>("EquipmentType", "Other"); }
            set { SetPropertyValue("EquipmentType", value); }
        }

        public Color BackColor
        {
            get
            {
                // Stored as the signed ARGB integer in text, e.g. Color.Red gives ToArgb() =
                // -65536 and is stored as "-65536"; GetColor turns the text back into a Color,
                // with Transparent as the fallback argument.
                return GetColor(GetPropertyValue("BackColor"), Color.Transparent);
            }
            set
            {
                SetPropertyValue("BackColor", value.ToArgb().ToString());
            }
        }

        public static IEnumerable<string> EquipmentsTypes
        {
            get
            {
                // Returns the names in the enum's declaration order, as a new array on each call.
                return Enum.GetNames(typeof(BasicEquipmentTypes));
            }
        }
        public AirMoverTypes AirMoverType
        {
            get
            {
                if (_airMoverType == null)
                {
                    // Other is cached first, so a stored value that Enum.Parse rejects is logged
                    // once and the row reports Other from then on without parsing again.
                    _airMoverType = AirMoverTypes.Other;
                    var propertyValue = GetPropertyValue<string>("AirMoverType", "Other");
                    try
                    {
                        // The ignoreCase argument is true, so stored text that differs only in
                        // letter case still parses.
                        _airMoverType = (AirMoverTypes)Enum.Parse(typeof(AirMoverTypes), propertyValue, true);
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                }
                return _airMoverType.Value;
            }
            set
            {
                SetPropertyValue("AirMoverType", value.ToString());
                _airMoverType = value;
            }
        }

        public List<string> AmTypes
        {
            get
            {
                // A fresh list is built on each call, so a caller that edits the returned list
                // does not change what later calls return.
                List<string> amTypes = new List<string>();
                foreach (var type in Enum.GetNames(typeof(AirMoverTypes)))
                    amTypes.Add(type);
                _amTypes = amTypes;
                return _amTypes;
            }
        }

        public string Label
        {
            get
            {
                // Null marks the cache as unread; an empty stored value is cached as empty and not
                // read again. Barcode, OtherType and SubType follow the same pattern.
                if (_label == null)
                    _label = GetPropertyValue("Label", string.Empty);
                return _label;
            }
            set
            {
                SetPropertyValue("Label", value);
                _label = value;
            }
        }

        public string Barcode
        {
            get
            {
                if (_barcode == null)
                    _barcode = GetPropertyValue("Barcode", string.Empty);
                return _barcode;
            }
            set
            {
                SetPropertyValue("Barcode", value);
                _barcode = value;
            }
        }

        public string OtherType
        {
            get
            {
                if (_otherType == null)
                    _otherType = GetPropertyValue("OtherType", string.Empty);
                return _otherType;
            }
            set
            {
                SetPropertyValue("OtherType", value);
                _otherType = value;
            }
        }
        public string SubType
        {
            get
            {
                if (_subType == null)
                    _subType = GetPropertyValue("SubType", string.Empty);
                return _subType;
            }
            set
            {
                SetPropertyValue("SubType", value);
                _subType = value;
            }
        }
        public string StartedAt
        {
            get
            {
                // Unlike the string properties above, an empty cache is re-read on each call, so
                // an empty start time is fetched from the store again on every read.
                if (string.IsNullOrEmpty(_startedAt))
                {
                    _startedAt = GetPropertyValue("StartedAt", string.Empty).Trim();
                    if (!string.IsNullOrEmpty(_startedAt))
                    {
                        try
                        {
                            // Reformats the text to Formats.DateTime; text that Convert.ToDateTime
                            // rejects is logged and returned as the trimmed raw string.
                            _startedAt = Convert.ToDateTime(_startedAt).ToString(Formats.DateTime);
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }
                    }

                }
                return _startedAt;
            }
            set
            {
                // Stored and cached exactly as given; the reformatting in the getter applies only
                // to values read back from the store.
                SetPropertyValue("StartedAt", value);
                _startedAt = value;
            }
        }
        public string StoppedAt
        {
            get
            {
                // Only null means unread, so an empty stop time is cached and not fetched again.
                if (_stoppedAt == null)
                {
                    _stoppedAt = GetPropertyValue("StoppedAt", string.Empty).Trim();
                    if (!string.IsNullOrEmpty(_stoppedAt))
                    {
                        try
                        {
                            _stoppedAt = Convert.ToDateTime(_stoppedAt).ToString(Formats.DateTime);
                        }
                        catch (Exception ex)
                        {
                            ex.LogThis();
                        }
                    }

                }
                return _stoppedAt;
            }
            set
            {
                SetPropertyValue("StoppedAt", value);
                _stoppedAt = value;
            }
        }

        /// <summary>
        /// Returns true when Convert.ToDateTime accepts the text; the empty string, which StoppedAt
        /// returns for an unset stop time, gives false.
        /// </summary>
        private bool ValidDateTimeValue(string value)
        {
            try
            {
                DateTime check = Convert.ToDateTime(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override bool Active
        {
            get
            {
                return base.Active;
            }
            set
            {
                // The base flag is set first; a failure in the stop-time stamp below is logged and
                // does not undo the change.
                base.Active = value;

                try
                {
                    // Example: deactivating a row with no stored stop time makes StoppedAt return
                    // "", ValidDateTimeValue returns false, and the current time is stored.
                    // Activating never touches StoppedAt.
                    if (!value && !ValidDateTimeValue(StoppedAt))
                        StoppedAt = DateTime.Now.ToString(Formats.DateTime);

                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        /// <summary>
        /// Position and size start at zero and the row is active, so no stop time is stamped.
        /// SubType is written only when given, and OtherType only when equipmentType is "other" in
        /// any letter case, which is tested before the renaming below.
        /// </summary>
        public static EquipmentRow AddEquipment(string equipmentId, string floorId, string parentId, string equipmentType, string name,
            string label, string barcode, string description, DateTime startTime, string subtype, string othertype, GenericDataFactory dbFactory)
        {
            EquipmentRow equipmentRow = new EquipmentRow(equipmentId, dbFactory);
            equipmentRow.Type = "Equipment";
            equipmentRow.Left = 0f;
            equipmentRow.Top = 0f;
            equipmentRow.Length = 0f;
            equipmentRow.Width = 0f;
            equipmentRow.Height = 0f;
            equipmentRow.Name = name;
            equipmentRow.Description = description;
            equipmentRow.FloorId = floorId;
            equipmentRow.ParentId = parentId;
            equipmentRow.Active = true;
            if (!string.IsNullOrEmpty(subtype))
            {
                equipmentRow.SubType = subtype;
            }
            if (equipmentType.ToLower() == "other")
            {
                equipmentRow.OtherType = othertype;
            }
            // Label, barcode, start time and type are assigned after Save; StartedAt receives
            // startTime.ToString() in the current culture's format.
            equipmentRow.Save();
            equipmentRow.Label = label;
            equipmentRow.Barcode = barcode;

            equipmentRow.StartedAt = startTime.ToString();

            // Case-insensitive renames: "Desiccant" becomes "Dehumidifier" and "Air Mover" becomes
            // "AIRMOVER"; any other type is stored unchanged.
            if (equipmentType.ToLower() == "desiccant")
            {
                equipmentType = "Dehumidifier";
            }
            if (equipmentType.ToLower() == "air mover")
            {
                equipmentType = "AIRMOVER";
            }
            equipmentRow.EquipmentType = equipmentType;
            return equipmentRow;
        }
        /// <summary>
        /// Starts at the current time with no subtype or other type, so SubType is not written, and
        /// OtherType is written as null when the type is "other".
        /// </summary>
        public static EquipmentRow AddEquipment(string equipmentId, string floorId, string parentId, string equipmentType, string name,
            string label, string barcode, string description, GenericDataFactory dbFactory)
        {
            DateTime startTime = DateTime.Now;
            string subtype = null;
            string othertype = null;
            return EquipmentRow.AddEquipment(equipmentId, floorId, parentId, equipmentType, name, label, barcode, description, startTime, subtype, othertype, dbFactory);
        }
    }
}
