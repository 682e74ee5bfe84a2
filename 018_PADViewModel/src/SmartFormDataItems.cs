/*
 * The data items of the smart-form field types that SmartFormModel makes and FormProviders lays out.
 */
using System;
using System.Collections.Generic;

namespace PADViewModel
{
    /// <summary>
    /// A text field (a date typed as text when its TextField type is DATE).
    /// </summary>
    public class TextDataItem : SmartDataItem<string>
    {
        public string DefaultValue { get; set; }

        public int MaxLength { get; set; } = 500;
    }

    /// <summary>
    /// A number field, entered through the calculator box.
    /// </summary>
    public class NumericDataItem : SmartDataItem<string>
    {
        public bool IsIntegerOnly { get; set; }
    }

    /// <summary>
    /// A date field with its time.
    /// </summary>
    public class DateDataItem : SmartDataItem<DateTime>
    {
        public DateTime DefaultValue { get; set; }
    }

    /// <summary>
    /// A time field.
    /// </summary>
    public class TimeDataItem : SmartDataItem<DateTime>
    {
        public DateTime DefaultValue { get; set; }
    }

    /// <summary>
    /// A caption with no value.
    /// </summary>
    public class LabelDataItem : SmartDataItem<string>
    {
    }

    /// <summary>
    /// A form shown inside a form.
    /// </summary>
    public class NestedFormDataItem : SmartDataItem<string>
    {
        public FormDataItem NestedFormData { get; set; }
    }

    /// <summary>
    /// A smart form with the data items of its fields, in their rows.
    /// </summary>
    public class FormDataItem : PropertyBase
    {
        public ZenveTo.DynamicForms.Form Form { get; set; }

        /// <summary>
        /// The instruction shown above the form.
        /// </summary>
        public string Description
        {
            get { return Form == null ? string.Empty : Form.Description; }
        }

        public string Name
        {
            get { return Form == null ? string.Empty : Form.Name; }
        }

        public List<IDataItem> DataItems { get; set; } = new List<IDataItem>();
    }
}
