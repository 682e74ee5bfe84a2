/*
 * A generic, bindable form-field view model that holds a typed value with its layout and display
 * settings, and validates that value for data binding through IDataErrorInfo. Each property setter
 * raises PropertyChanging before the write and PropertyChanged after it, except that Value holds
 * back PropertyChanged until IsInitialized is true. The binding engine calls the indexer, which
 * hands off to GetResult; for "Value" it runs the required, regex and date checks and returns the
 * first failure, otherwise it falls through to GetCustomValidation. Associated field expressions
 * are loaded through a DataManager built from the DataField's DBFactory.
 */
using ZenveTo.DynamicForms;
using PredictADry.BizLogic;
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace PADViewModel
{
    public abstract class SmartDataItem<T> : PropertyBase, IDataItem, IDataErrorInfo
    {

        #region Data Variables
        private string _id;
        private string _caption;
        private string _validationexpression;
        private string _validationMessage;
        private string _description;
        private bool _active;
        private bool _visibility;
        private int _row;
        private int _column;
        private bool _isrequired;
       /// <summary>
       /// Assigning this field directly skips both change events and the IsInitialized check that
       /// the Value property applies.
       /// </summary>
       public T _value;
        private Field _field;
        private Comment _fieldComment;

        /// <summary>
        /// While this is false, setting Value still raises PropertyChanging but not
        /// PropertyChanged.
        /// </summary>
        public bool IsInitialized { get; set; }
        #endregion

        #region Properties
        public string Id
        {
            get { return _id; }
            set
            {
                OnPropertyChanging("Id");
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        public string Caption
        {
            get { return _caption; }
            set
            {
                OnPropertyChanging("Caption");
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }
        public string ValidationExpression
        {
            get { return _validationexpression; }
            set
            {
                OnPropertyChanging("ValidationExpression");
                _validationexpression = value;
                OnPropertyChanged("ValidationExpression");
            }
        }
        public string ValidationMessage
        {
            get { return _validationMessage; }
            set
            {
                OnPropertyChanging("ValidationMessage");
                _validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }
        public string Description
        {
            get { return _description; }
            set
            {
                OnPropertyChanging("Description");
                _description = value;
                OnPropertyChanged("Description");
            }
        }
        public bool Active
        {
            get { return _active; }
            set
            {
                OnPropertyChanging("Active");
                _active = value;
                OnPropertyChanged("Active");
            }
        }
        public bool Visibility
        {
            get { return _visibility; }
            set
            {
                OnPropertyChanging("Visibility");
                _visibility = value;
                OnPropertyChanged("Visibility");
            }
        }
        public int Row
        {
            get { return _row; }
            set
            {
                OnPropertyChanging("Row");
                _row = value;
                OnPropertyChanged("Row");
            }
        }
        public int Column
        {
            get { return _column; }
            set
            {
                OnPropertyChanging("Column");
                _column = value;
                OnPropertyChanged("Column");
            }
        }
        public bool IsRequired
        {
            get { return _isrequired; }
            set
            {
                OnPropertyChanging("IsRequired");
                _isrequired = value;
                OnPropertyChanged("IsRequired");
            }
        }
        public bool HasData { get; set; }
        public bool HasPicTrueData { get; set; }
        /// <summary>
        /// Virtual, so subclasses can override it; GetResult reads it by reflection and therefore
        /// sees the override.
        /// </summary>
        public virtual T Value
        {
            get { return _value; }
            set
            {
                OnPropertyChanging("Value");
                _value = value;
                // Setting values during initial load stays silent; set IsInitialized to true
                // before any later change has to reach the UI.
                if (IsInitialized)
                    OnPropertyChanged("Value");
            }
        }

         public Field DataField
        {
            get { return _field; }
           set
            {
                OnPropertyChanging("DataField");
                _field = value;
                OnPropertyChanged("DataField");
            }
        }

        #endregion

        #region Member Methods

        public Type ItemType
        {
            get { return typeof(T); }
        }

        public object ObjectValue
        {
            get { return Value; }
        }

        public string FieldId
        {
            // Any exception, such as a null DataField, is caught and yields an empty string.
            get { try { return DataField.Id; } catch { return string.Empty; } }
        }

        public bool HasError
        {
            get;set;
        }


        /// <summary>
        /// DataField must be set, because its DBFactory builds the DataManager and its Id selects
        /// the expressions.
        /// </summary>
        public List<FieldExpression> GetAssociatedFields()
        {
            DataManager dm = new DataManager(DataField.DBFactory);
            List<FieldExpression> fe = dm.FormManager.GetAssociatedFields(this.DataField.Id, this.DataField.DBFactory);
            return fe;
        }

       
        /// <summary>
        /// Same lookup as the overload above, but lossId is also passed to FormManager.
        /// </summary>
        public List<FieldExpression> GetAssociatedFields(string lossId)
        {
            DataManager dm = new DataManager(DataField.DBFactory);
            List<FieldExpression> fe = dm.FormManager.GetAssociatedFields(this.DataField.Id,lossId, this.DataField.DBFactory);
            return fe;
        }

       
        

        /// <summary>
        /// For a reference T with a null Value, the NullReferenceException is caught and an empty
        /// string is returned.
        /// </summary>
        public string GetValueString()
        {
            try
            {
                return Value.ToString();
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Goes through the Value setter, so a string field becomes null and an int field becomes
        /// 0, with notification under the same IsInitialized rule.
        /// </summary>
        public void SetDefaultValue()
        {
            Value = default(T);
        }
        #endregion

        #region IDataErrorInfo members
        public string Error
        {

            get
            {
                // The same text is returned whatever the item's state; per-property messages come
                // from the indexer.
                return "Exception Occurred";
            }
        }

        public string this[string columnName]
        {
            get
            {
                return this.GetResult(columnName);
            }
        }
        private string GetResult(string columnName)
        {
            // The property is looked up by the bound column name, but it is only read when that
            // name is "Value".
            var getProp = GetType().GetProperty(columnName);
            if (columnName.Equals("Value"))
            {
                object rawVal = getProp.GetValue(this, null);
                string val = rawVal as string;
                // Hidden fields are never reported as required. Blank means null or a zero-length
                // string, so for an int field 0 is not blank; only null counts.
                if (Visibility && IsRequired && (rawVal == null || (val != null && val.Length <= 0)))
                {
                    HasError = true;
                    return string.Format("Required Field Left Blank");
                }

                // Only non-empty strings are matched. IsMatch is unanchored, so the pattern "\d"
                // accepts "a1" unless the expression carries ^ and $.
                if (Visibility && val != null && val.Length > 0)
                {
                    Regex regularExpression = new Regex(ValidationExpression);
                    if (!regularExpression.IsMatch(val))
                    {
                        HasError = true;
                        return ValidationMessage;
                    }
                }

                // Unlike the checks above, this runs whether or not the field is visible.
                if (Description.Equals("DATE"))
                {
                    if (val != null && !val.IsDate())
                    {
                        HasError = true;
                        return string.Format("Please enter a valid date in 'MM/DD/YYYY hh:mm tt' format");
                    }
                }
            }


              // Reached for every column other than "Value", and for "Value" only when the
              // built-in checks passed. HasError is overwritten here, so it clears once the value
              // becomes valid.
              KeyValuePair<String,Boolean>  result = GetCustomValidation();
               string msg = null;
              if (result.Value )
                  msg = result.Key;

              HasError = result.Value;
                
                return msg;


        }


        /// <summary>
        /// The default reports no error. In overrides, Key is the message and Value is true when
        /// validation fails, and the message is shown only in that case.
        /// </summary>
        public virtual KeyValuePair<String, Boolean> GetCustomValidation()
        {
            return new KeyValuePair<String, Boolean>("", false);
        }

        #endregion
      

        #region IDataItem Members

        /// <summary>
        /// Exposes PropertyBase's underlying delegate, so a caller can read or replace every
        /// subscriber at once.
        /// </summary>
        public PropertyChangedEventHandler CurrentHandler
        {
            get { return _propertyChanged; }
            set { _propertyChanged = value; }
        }

        public string RecordId { get; set; }

        public Comment FieldComment { 
            get {return _fieldComment;  }
            set { _fieldComment = value; }
        }

        #endregion
    }
}
