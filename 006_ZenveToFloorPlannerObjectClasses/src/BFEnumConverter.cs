using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Shows an enum value in the property view by the text of its [Description] attribute
    /// (e.g. "[Class-1]" for Classes.Class1_Floor_Only), and reads such a text, or the plain
    /// name, back into the value. Values without a description show their name.
    /// </summary>
    public class BFEnumConverter : EnumConverter
    {
        public BFEnumConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
            {
                FieldInfo field = EnumType.GetField(Enum.GetName(EnumType, value) ?? string.Empty);
                if (field != null)
                {
                    DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                    return description != null ? description.Description : field.Name;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                    if ((description != null && description.Description == text) || field.Name == text)
                        return field.GetValue(null);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
