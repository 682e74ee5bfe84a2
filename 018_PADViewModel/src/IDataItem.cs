/*
 * Describes a smart-form field with its value, layout row and validation state; extending
 * INotifyPropertyChanged lets a screen bind to it and see its changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PredictADry.BizLogic;
using ZenveTo.DynamicForms;

namespace PADViewModel
{
    /// <summary>
    /// A field of a smart form with its value, as the form's screen lays it out (SmartDataItem&lt;T&gt;).
    /// </summary>
    public interface IDataItem : INotifyPropertyChanged
    {
        string Id { get; set; }
        string Caption { get; set; }
        bool IsRequired { get; set; }
        bool Active { get; set; }
        bool IsInitialized { get; set; }
        string Description { get; set; }
        string ValidationExpression { get; set; }
        string ValidationMessage { get; set; }
        bool Visibility { get; set; }
        int Row { get; set; }
        bool HasData { get; set; }
        bool HasError { get; set; }
        Field DataField { get; set; }
        /// <summary>
        /// FieldId and ObjectValue have getters only, so callers can read the value without its
        /// type but cannot set it through this interface.
        /// </summary>
        string FieldId { get; }
        object ObjectValue { get; }
        string RecordId { get; set; }
        Comment FieldComment { get; set; }
        PropertyChangedEventHandler CurrentHandler { get; set; }
        /// <summary>
        /// The loss id is passed, so the related fields are looked up for one loss.
        /// </summary>
        List<FieldExpression> GetAssociatedFields(string lossId);
        string GetValueString();
        void SetDefaultValue();
    }
}
