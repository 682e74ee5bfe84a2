using System;
using System.ComponentModel;
using System.Globalization;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    /// <summary>
    /// The feet of a Dimension in the property view: shown as 12', typed as 12 or 12'.
    /// A negative number is refused.
    /// </summary>
    public class FeetConverter : Int32Converter
    {
        protected virtual string Unit
        {
            get { return "'"; }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is int)
                return ((int)value).ToString(culture ?? CultureInfo.CurrentCulture) + Unit;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);

            int number = (int)base.ConvertFrom(context, culture, text.Trim().TrimEnd('\'', '"').Trim());
            Check(number);
            return number;
        }

        /// <summary>Throws for a value the unit cannot take; the property view then shows the message and keeps the old value.</summary>
        protected virtual void Check(int value)
        {
            if (value < 0)
                throw new ArgumentException("Feet cannot be negative.");
        }
    }

    /// <summary>
    /// The inches of a Dimension in the property view: shown as 5'', typed as 5 or 5'', chosen
    /// from 0 to 11. A number outside 0..11 is refused.
    /// </summary>
    public class InchConverter : FeetConverter
    {
        protected override string Unit
        {
            get { return "''"; }
        }

        protected override void Check(int value)
        {
            if (value < 0 || value > 11)
                throw new ArgumentException("Inches must be from 0 to 11.");
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            int[] inches = new int[12];
            for (int i = 0; i < inches.Length; i++)
                inches[i] = i;
            return new StandardValuesCollection(inches);
        }
    }
}
