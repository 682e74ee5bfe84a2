/*
 * Extends the equipment wrapper for Other items. The constructor gathers the item's type names
 * into a hidden list, and the grid shows the read-only OtherType and an editable SubType.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class OtherEditableProperties : EquipmentEditableProperties
    {
        public OtherEditableProperties(Other equipment)
            : base(equipment)
        {
            Type = new List<string>();
            // Each row of TypeNames adds its EQUIP_NM column as text, in row order, and duplicate
            // names are kept.
            foreach (System.Data.DataRow row in equipment.TypeNames)
            {
                Type.Add(row["EQUIP_NM"].ToString());
            }
        }

        [Browsable(false)]
        public List<string> Type { get; set; }

        [Browsable(true)]
        [Description("Equipment Type")]
        [DisplayName("Equipment Type")]
        public string OtherType
        {
            get
            {
                // The as-cast relies on the base holding the Other passed to the constructor; any
                // other object would give null here and a NullReferenceException.
                return (CurrentObject as Other).OtherType;
            }
        }

        [Browsable(true)]
        [Description("Sub Type")]
        [DisplayName("Sub Type")]
        [TypeConverter(typeof(StringListConverter))]
        public string TypeName
        {
            get
            {
                return CurrentObject.SubType;
            }
            set
            {
                CurrentObject.SubType = value;
            }
        }
    }
}
