using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// Offers a text property a drop-down of choices: the strings of the list property that the
    /// same object carries (e.g. OtherEditableProperties.Type for its TypeName). Other text may
    /// still be typed.
    /// </summary>
    public class StringListConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            List<string> values = new List<string>();
            if (context != null && context.Instance != null)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(context.Instance, new System.Attribute[0]))
                {
                    if (!typeof(IEnumerable<string>).IsAssignableFrom(property.PropertyType) || property.PropertyType == typeof(string))
                        continue;
                    IEnumerable<string> list = property.GetValue(context.Instance) as IEnumerable<string>;
                    if (list != null)
                        values.AddRange(list.Where(v => !values.Contains(v)));
                }
            }
            return new StandardValuesCollection(values);
        }
    }
}
