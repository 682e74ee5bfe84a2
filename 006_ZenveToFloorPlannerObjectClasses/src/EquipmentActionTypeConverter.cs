/*
 * Always yields the text "(Equipment)" in the property grid, whatever the value, culture or
 * requested destination type.
 */
using System;
using System.Globalization;
using System.ComponentModel;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public class EquipmentActionTypeConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, 
            CultureInfo culture, object value, Type destinationType)
        {
            return "(Equipment)";
        }
    }
}
