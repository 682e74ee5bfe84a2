using PADViewModel;

namespace ZenveTo.DynamicForms
{
    /// <summary>
    /// A check box field, or an option of a radio, list or drop-down field (its Parent, a RadioDataItem).
    /// </summary>
    public class CheckDataItem : SmartDataItem<bool>
    {
        public bool DefaultValue { get; set; }

        public IDataItem Parent { get; set; }
    }
}
