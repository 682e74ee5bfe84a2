using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using PredictADry.BizLogic;
using ZenveTo.DynamicForms;

namespace PADViewModel
{
    /// <summary>
    /// The smart forms of a type for the franchise and the records saved with them for a parent (the loss, a room of
    /// the line items, ...): the current form's data items are filled from the current record and saved into it.
    /// </summary>
    public class SmartFormModel : ViewModelBase
    {
        #region Constants
        private const string CON_DATE_FORMAT = "MM/dd/yyyy hh:mm tt";
        #endregion

        #region Fields
        private readonly string _franId;
        private readonly string _formType;
        private ObservableCollection<FormDataItem> _forms;
        private FormDataItem _currentForm;
        private DataView _records;
        private DataRowView _currentRecord;
        #endregion

        #region Constructors
        /// <summary>
        /// The loss's forms (type LOSS), each with any number of records of the loss.
        /// </summary>
        public SmartFormModel(Loss loss, DataManager dataManager, string franId, bool allowManyRecords, string primaryAccount)
            : this(loss, dataManager, franId, allowManyRecords, "LOSS", primaryAccount, loss == null ? string.Empty : loss.GlobalId, false) { }

        /// <summary>
        /// The forms of the type whose records belong to the parent; with allowManyRecords false a parent has one record
        /// per form, which the form opens with. A read-only model saves nothing.
        /// </summary>
        public SmartFormModel(Loss loss, DataManager dataManager, string franId, bool allowManyRecords, string formType,
            string primaryAccount, string parentId, bool isReadOnly) : base(loss, dataManager)
        {
            _franId = franId;
            _formType = formType;
            PrimaryAccount = primaryAccount;
            ParentId = parentId;
            AllowManyRecords = allowManyRecords;
            IsReadOnly = isReadOnly;
        }
        #endregion

        #region Properties
        public string PrimaryAccount { get; private set; }

        public bool AllowManyRecords { get; private set; }

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// The id of what the records belong to (the loss, or the room for the line-item forms).
        /// </summary>
        public string ParentId { get; set; }

        public string ParentName { get; set; }

        /// <summary>
        /// True when the form is filled for a new record rather than the current one.
        /// </summary>
        public bool IsNewRecord { get; set; }

        public ObservableCollection<FormDataItem> Forms
        {
            get
            {
                if (_forms == null)
                    _forms = new ObservableCollection<FormDataItem>(PADDataManager.FormManager.GetForms(_franId, _formType)
                        .Select(form => new FormDataItem { Form = form }));
                return _forms;
            }
        }

        /// <summary>
        /// The form chosen: its data items are made from its fields, and its records of the parent are read.
        /// </summary>
        public FormDataItem CurrentForm
        {
            get { return _currentForm; }
            set
            {
                OnPropertyChanging("CurrentForm");
                _currentForm = value;
                if (_currentForm != null)
                    _currentForm.DataItems = PADDataManager.FormManager.GetFields(_currentForm.Form.Id).Select(CreateDataItem).ToList();
                _records = null;
                OnPropertyChanged("CurrentForm");
                OnPropertyChanged("Records");
            }
        }

        /// <summary>
        /// The records of the current form saved for the parent (RECORD_ID, CREATION_DT).
        /// </summary>
        public DataView Records
        {
            get
            {
                if (_records == null && _currentForm != null)
                    _records = PADDataManager.FormManager.GetRecords(_currentForm.Form.Id, ParentId).DefaultView;
                return _records;
            }
        }

        public DataRowView CurrentRecord
        {
            get { return _currentRecord; }
            set
            {
                OnPropertyChanging("CurrentRecord");
                _currentRecord = value;
                OnPropertyChanged("CurrentRecord");
            }
        }

        private string CurrentRecordId
        {
            get { return IsNewRecord || CurrentRecord == null ? string.Empty : CurrentRecord["RECORD_ID"].ToString(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills the current form's data items from the current record, or with their defaults for a new record.
        /// </summary>
        public void LoadCurrentRecord()
        {
            if (_currentForm == null)
                return;
            Dictionary<string, string> values = CurrentRecordId.Length == 0 ? new Dictionary<string, string>()
                : PADDataManager.FormManager.GetRecordValues(CurrentRecordId);
            foreach (IDataItem item in _currentForm.DataItems)
            {
                string value;
                item.RecordId = CurrentRecordId;
                item.HasData = values.TryGetValue(item.FieldId, out value);
                SetValue(item, item.HasData ? value : item.DataField.DefaultValue);
            }
        }

        /// <summary>
        /// Opens the parent's record of the current form (the first one), or a new one when the parent has none.
        /// </summary>
        public void ResetCurrentRecord()
        {
            _records = null;
            CurrentRecord = Records != null && Records.Count > 0 ? Records[0] : null;
            IsNewRecord = CurrentRecord == null;
            LoadCurrentRecord();
        }

        /// <summary>
        /// Opens the current form again for the parent (after ParentId changed).
        /// </summary>
        public void ReloadForm()
        {
            CurrentForm = _currentForm;
            ResetCurrentRecord();
        }

        /// <summary>
        /// Saves the values of the visible data items into the current record (a new one for a new record). False when
        /// a value breaks its field's rules; nothing is saved then.
        /// </summary>
        public bool Save()
        {
            if (_currentForm == null || IsReadOnly)
                return false;
            Dictionary<string, string> values = _currentForm.DataItems.Where(item => item.Visibility && !(item is LabelDataItem))
                .ToDictionary(item => item.FieldId, GetValue);
            ReturnMessage<string> result = PADDataManager.FormManager.SaveRecord(_currentForm.Form.Id, CurrentRecordId, ParentId, ParentName, values);
            if (!result.Status)
                return false;
            _records = null;
            CurrentRecord = Records.Cast<DataRowView>().FirstOrDefault(row => row["RECORD_ID"].ToString() == result.ReturnValue);
            IsNewRecord = false;
            OnPropertyChanged("Records");
            return true;
        }

        /// <summary>
        /// Deletes the current record.
        /// </summary>
        public void DeleteCurrentRecord()
        {
            if (CurrentRecord == null)
                return;
            PADDataManager.FormManager.DeleteRecord(CurrentRecord["RECORD_ID"].ToString());
            CurrentRecord = null;
            _records = null;
            OnPropertyChanged("Records");
        }

        /// <summary>
        /// The data item of the field's type.
        /// </summary>
        private IDataItem CreateDataItem(Field field)
        {
            IDataItem item;
            switch (field.FieldType)
            {
                case FieldTypes.NUMERIC:
                    item = new NumericDataItem();
                    break;
                case FieldTypes.DATE:
                    item = new DateDataItem();
                    break;
                case FieldTypes.CHECKBOX:
                    item = new CheckDataItem { DefaultValue = string.Equals(field.DefaultValue, bool.TrueString, StringComparison.OrdinalIgnoreCase) };
                    break;
                case FieldTypes.RADIO:
                case FieldTypes.VERTICALLIST:
                case FieldTypes.DROPDOWNLIST:
                    RadioDataItem radio = new RadioDataItem { Type = field.FieldType };
                    radio.RadioItems = new ObservableCollection<CheckDataItem>(field.Options.Select(option =>
                    {
                        CheckDataItem check = (CheckDataItem)Describe(new CheckDataItem(), option);
                        check.Parent = radio;
                        return check;
                    }));
                    item = radio;
                    break;
                default:
                    TextField text = field.Properties as TextField;
                    item = new TextDataItem { DefaultValue = field.DefaultValue, Description = text == null ? string.Empty : text.Type };
                    break;
            }
            return Describe(item, field);
        }

        private static IDataItem Describe(IDataItem item, Field field)
        {
            item.Id = field.Id;
            item.Caption = field.Caption;
            item.IsRequired = field.IsRequired;
            item.Row = field.Row;
            item.DataField = field;
            item.Visibility = true;
            item.ValidationExpression = string.IsNullOrEmpty(field.ValidationExpression) ? ".*" : field.ValidationExpression;
            item.ValidationMessage = field.ValidationMessage;
            item.Active = true;
            if (item.Description == null)
                item.Description = string.Empty;
            item.IsInitialized = true;
            return item;
        }

        /// <summary>
        /// Sets the item's value from its stored text (dates in CON_DATE_FORMAT; a radio, list or drop-down field
        /// stores the id of the option chosen). An empty text stays null, so that the screen fills a field tied to a loss
        /// column from the loss.
        /// </summary>
        private static void SetValue(IDataItem item, string value)
        {
            value = value ?? string.Empty;
            if (item is DateDataItem)
            {
                DateTime date;
                ((DateDataItem)item).Value = DateTime.TryParseExact(value, CON_DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.Now;
            }
            else if (item is CheckDataItem)
                ((CheckDataItem)item).Value = string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
            else if (item is RadioDataItem)
            {
                RadioDataItem radio = (RadioDataItem)item;
                foreach (CheckDataItem option in radio.RadioItems)
                    option._value = option.FieldId == value;
                radio.Value = value;
            }
            else if (item is SmartDataItem<string>)
                ((SmartDataItem<string>)item).Value = value.Length == 0 ? null : value;
        }

        private static string GetValue(IDataItem item)
        {
            if (item is DateDataItem)
                return ((DateDataItem)item).Value.ToString(CON_DATE_FORMAT, CultureInfo.InvariantCulture);
            return item.GetValueString();
        }
        #endregion
    }
}
