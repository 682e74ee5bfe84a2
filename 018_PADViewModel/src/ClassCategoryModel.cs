using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The classes (0 none, 1 to 4) and categories (0 none, 1 to 3) of water damage that the rooms of a loss are given,
    /// the ones chosen for the room being edited, and the feet.inches notation of their lengths.
    /// </summary>
    public class ClassCategoryModel : ViewModelBase, IDisposable
    {
        #region Fields
        private ObservableCollection<DryClass> _classList;
        private ObservableCollection<Category> _categoryList;
        private ObservableCollection<ClassCategoryItem> _areas;
        private DryClass _prevClassItem;
        private DryClass _currentClassItem;
        private Category _currentCategoryItem;
        private bool _isClass4;
        #endregion

        public ClassCategoryModel(Loss currentLoss, InvokeMessageDelegate invoker, Dispatcher dispatcher, DataManager manager)
            : base(currentLoss, manager)
        {
            Invoker = invoker;
            UIDispatcher = dispatcher;
        }

        #region Properties
        public InvokeMessageDelegate Invoker { get; set; }

        public Dispatcher UIDispatcher { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// "-" and the classes 1 to 4, with the dehumidifier calculation's factor of each (DEHU_CALC_FACTOR_DETAILS,
        /// DEHU_FACTOR CLASS) where it has one.
        /// </summary>
        public ObservableCollection<DryClass> ClassList
        {
            get
            {
                if (_classList == null)
                {
                    _classList = new ObservableCollection<DryClass>();
                    for (int id = 0; id <= 4; id++)
                        _classList.Add(new DryClass { Id = id, Name = id == 0 ? "-" : id.ToString(), ConversionFactor = GetClassFactor(id) });
                }
                return _classList;
            }
        }

        /// <summary>
        /// "-" and the categories 1 to 3.
        /// </summary>
        public ObservableCollection<Category> CategoryList
        {
            get
            {
                if (_categoryList == null)
                {
                    _categoryList = new ObservableCollection<Category>();
                    for (int id = 0; id <= 3; id++)
                        _categoryList.Add(new Category { Id = id, Name = id == 0 ? "-" : id.ToString() });
                }
                return _categoryList;
            }
        }

        public DryClass CurrentClassItem
        {
            get { return _currentClassItem; }
            set { _currentClassItem = value; OnPropertyChanged("CurrentClassItem"); }
        }

        public Category CurrentCategoryItem
        {
            get { return _currentCategoryItem; }
            set { _currentCategoryItem = value; OnPropertyChanged("CurrentCategoryItem"); }
        }

        /// <summary>
        /// The class chosen for the room (the helper's class combo), at first the class that the room had when the
        /// helper opened; CurrentClassItem is the class that its affected share recommends.
        /// </summary>
        public DryClass PrevClassItem
        {
            get { return _prevClassItem; }
            set { _prevClassItem = value; OnPropertyChanged("PrevClassItem"); }
        }

        /// <summary>
        /// Sets PrevClassItem from a class id as the room stores it ("-" or "0" for none).
        /// </summary>
        public string PrevClassItemVal
        {
            set
            {
                int id;
                PrevClassItem = int.TryParse(value, out id) && id >= 0 && id < ClassList.Count ? ClassList[id] : ClassList[0];
            }
        }

        /// <summary>
        /// The rooms of the loss with their class and category; those checked are given the chosen ones by Apply.
        /// </summary>
        public ObservableCollection<ClassCategoryItem> Areas
        {
            get
            {
                return _areas ?? (_areas = new ObservableCollection<ClassCategoryItem>(PADDataManager.AreaUtil
                    .GetAreasForClassCategory(CurrentLoss.GlobalId).Rows.Cast<DataRow>().Select(GetClassCategoryItem)));
            }
        }

        /// <summary>Gives the checked rooms the chosen class and category.</summary>
        public ICommand ApplyCategoryClassCommand
        {
            get { return new DelegateCommand(ApplyCategoryClass); }
        }

        /// <summary>Clears the chosen class and category and reads the rooms again.</summary>
        public ICommand ResetCategoryClassCommand
        {
            get { return new DelegateCommand(ResetCategoryClass); }
        }

        /// <summary>
        /// Class 4 (materials of low evaporation) was chosen by hand.
        /// </summary>
        public bool IsClass4
        {
            get { return _isClass4; }
            set { _isClass4 = value; OnPropertyChanged("IsClass4"); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gives the room of the item the chosen class and category (none chosen keeps the room's) and stores its values;
        /// false when no room is given.
        /// </summary>
        public bool OnUpdateClassCategoryHelper(ClassCategoryItem item)
        {
            if (item == null) return false;
            try
            {
                if (CurrentClassItem != null && CurrentClassItem.Id > 0) item.RoomClass = CurrentClassItem.Id.ToString();
                if (CurrentCategoryItem != null && CurrentCategoryItem.Id > 0) item.Category = CurrentCategoryItem.Id.ToString();
                item.SetAreaValues();
                if (UpdateWorkflowStatus != null) UpdateWorkflowStatus();
                return true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                if (Invoker != null) Invoker(ex.Message, MessageSensitivity.Error);
                return false;
            }
        }

        /// <summary>
        /// Stores the chosen class and category on each checked room and the highest of the rooms' on the loss, then
        /// reads the rooms again.
        /// </summary>
        public void ApplyCategoryClass()
        {
            foreach (ClassCategoryItem item in Areas.Where(a => a.IsChecked))
                OnUpdateClassCategoryHelper(item);
            PADDataManager.LossExplorer.SetLossMaxClassCatValue(CurrentLoss);
            _areas = null;
            OnPropertyChanged("Areas");
        }

        public void ResetCategoryClass()
        {
            CurrentClassItem = null;
            CurrentCategoryItem = null;
            _areas = null;
            OnPropertyChanged("Areas");
        }

        /// <summary>
        /// A room as DryArea.GetAreasForClassCategory gives it.
        /// </summary>
        public static ClassCategoryItem GetClassCategoryItem(DataRow row)
        {
            ClassCategoryItem item = new ClassCategoryItem
            {
                IsLoading = true,
                AreaGuID = row["GUID_TX"].ToString(),
                AreaId = row["GUID_TX"].ToString(),
                AreaName = row["AREA_NM"].ToString(),
                LevelName = row["LEVEL_NM"].ToString(),
                Category = row["CAT_ID_NB"].ToString(),
                RoomClass = row["CLS_ID_NB"].ToString(),
                AreaAffected = row["AREA_AFFECTED_SQ_FEET"].ToString(),
                LinearAffected = GetFeetInchesFromDimension(Convert.ToSingle(row["AREA_AFFECTED_LN_FEET"] == DBNull.Value ? 0 : row["AREA_AFFECTED_LN_FEET"])),
                TotalSqArea = row["AREA_SQ_FEET_DC"].ToString(),
                IsFloorWet = row["FLOOR_WET_ONLY"] != DBNull.Value && Convert.ToBoolean(row["FLOOR_WET_ONLY"]),
                IsSigAbsorb = row["SIG_ABSORB"] != DBNull.Value && Convert.ToBoolean(row["SIG_ABSORB"])
            };
            item.IsLoading = false;
            item.IsDirty = false;
            return item;
        }

        /// <summary>
        /// A length in feet written in feet.inches: 12.5 feet is "12.6" (12 feet 6 inches).
        /// </summary>
        public static string GetFeetInchesFromDimension(float feet)
        {
            int wholeFeet = (int)Math.Floor(feet);
            int inches = (int)Math.Round((feet - wholeFeet) * 12f);
            if (inches == 12) { wholeFeet++; inches = 0; }
            return inches == 0 ? wholeFeet.ToString() : string.Format("{0}.{1}", wholeFeet, inches);
        }

        /// <summary>
        /// A length written in feet.inches, in feet: "12.6" is 12.5 feet.
        /// </summary>
        public static double GetDimensionFromFeetInches(string feetInches)
        {
            if (string.IsNullOrEmpty(feetInches)) return 0d;
            string[] parts = feetInches.Trim().Split('.');
            double feet, inches = 0;
            if (!double.TryParse(parts[0], NumberStyles.Any, CultureInfo.InvariantCulture, out feet)) return 0d;
            if (parts.Length > 1) double.TryParse(parts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out inches);
            return feet + inches / 12d;
        }

        private double GetClassFactor(int classId)
        {
            try
            {
                IDbCommand command = PADDataManager.DBFactory.GetCommand("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS " +
                    "WHERE DEHU_FACTOR = 'CLASS' AND FACTOR_ITEM_ID = @ClassId AND ACTIVE = 1");
                PADDataManager.DBFactory.AddParameter(command, "@ClassId", DbType.Int32, classId);
                object value = PADDataManager.DBFactory.ExecuteScalar(command);
                return value == null || value == DBNull.Value ? 1d : Convert.ToDouble(value);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return 1d;
            }
        }

        public void Dispose()
        {
            _classList = null;
            _categoryList = null;
            Invoker = null;
            UpdateWorkflowStatus = null;
        }
        #endregion
    }
}
