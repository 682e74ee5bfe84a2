using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PAD.Mitigation;
using PredictADry.BizLogic;
using WPFWindow;
using ZenveTo.DataLayer;

namespace PADViewModel
{
    /// <summary>
    /// The levels of a loss and the sketch of the current one, for the floor-plan screens: levels are added, renamed
    /// and removed through LevelUtils, the sketch is stored on the level.
    /// </summary>
    public class FloorPlannerModel : ViewModelBase, IDisposable
    {
        #region Fields
        private ObservableCollection<LevelItem> _levelItems;
        private LevelItem _currentLevel;
        private string _areaDescription;
        private ObservableCollection<ImageAnnotation> _currentAnnotations = new ObservableCollection<ImageAnnotation>();
        #endregion

        public FloorPlannerModel(DataManager manager, Loss currentLoss) : base(currentLoss, manager) { }

        #region Properties
        public InvokeMessageDelegate Invoker { get; set; }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// The name typed for a level not yet added.
        /// </summary>
        public string TempLevelName { get; set; }

        private LevelUtils LevelUtils
        {
            get { return PADDataManager.LossExplorer.LevelUtils; }
        }

        /// <summary>
        /// The active levels of the loss, by name.
        /// </summary>
        public ObservableCollection<LevelItem> LevelItems
        {
            get
            {
                if (_levelItems == null)
                {
                    _levelItems = new ObservableCollection<LevelItem>();
                    foreach (Level level in LevelUtils.GetLevels(CurrentLoss.GlobalId))
                        _levelItems.Add(ToLevelItem(level));
                }
                return _levelItems;
            }
        }

        public bool IsLevelExists
        {
            get { return LevelItems.Count > 0; }
        }

        /// <summary>
        /// The names of the levels, offered when a level is named.
        /// </summary>
        public List<string> LevelDetailItems
        {
            get { return LevelItems.Select(level => level.LevelName).ToList(); }
        }

        public LevelItem CurrentLevel
        {
            get { return _currentLevel; }
            set
            {
                OnPropertyChanging("CurrentLevel");
                _currentLevel = value;
                OnPropertyChanged("CurrentLevel");
                OnPropertyChanged("CurrentNote");
            }
        }

        /// <summary>
        /// The description of the current level.
        /// </summary>
        public string CurrentNote
        {
            get { return CurrentLevel == null ? string.Empty : CurrentLevel.LevelDescription; }
            set
            {
                if (CurrentLevel == null)
                    return;
                CurrentLevel.LevelDescription = value;
                LevelUtils.SaveLevel(CurrentLevel.LevelId, CurrentLevel.LevelName, value);
                OnPropertyChanged("CurrentNote");
            }
        }

        public string AreaDescription
        {
            get { return _areaDescription; }
            set { _areaDescription = value; OnPropertyChanged("AreaDescription"); }
        }

        /// <summary>
        /// The text notes placed on the sketch of the current level.
        /// </summary>
        public ObservableCollection<ImageAnnotation> CurrentAnnotations
        {
            get { return _currentAnnotations; }
        }

        /// <summary>
        /// The background image chosen for the sketch of the current level.
        /// </summary>
        public byte[] BackgroundImageBytes { get; set; }
        #endregion

        #region Methods
        private LevelItem ToLevelItem(Level level)
        {
            return new LevelItem
            {
                LevelId = level.Id,
                LevelName = level.Row.GetDataRowColumnValue("LEVEL_NM", string.Empty),
                LevelDescription = level.Row.GetDataRowColumnValue("LEVEL_DESC", string.Empty),
                CurrentLoss = CurrentLoss,
                Stroke = new LevelStroke
                {
                    Data = level.Row.GetDataRowColumnValue("SKETCH_DATA", string.Empty),
                    DataXml = level.Row.GetDataRowColumnValue("SKETCH_XAML", string.Empty),
                    BackgroundImage = level.Row.GetDataRowColumnValue<byte[]>("SKETCH_IMAGE", null)
                }
            };
        }

        private void OnInvoke(string message, MessageSensitivity sensitivity)
        {
            if (Invoker != null)
                Invoker(message, sensitivity);
        }

        public void SetCurrentLevel(string levelId)
        {
            CurrentLevel = LevelItems.FirstOrDefault(level => level.LevelId == levelId) ?? CurrentLevel;
        }

        /// <summary>
        /// Adds the level to the loss; the item gets the new level's id and joins LevelItems.
        /// </summary>
        public ReturnMessage<string> AddNewLevel(LevelItem level)
        {
            ReturnMessage<string> result = LevelUtils.AddLevel(CurrentLoss.GlobalId, level.LevelName, level.LevelDescription);
            if (result.Status)
            {
                level.LevelId = result.ReturnValue;
                level.Stroke = new LevelStroke();
                LevelItems.Add(level);
                OnPropertyChanged("LevelItems");
            }
            else
                OnInvoke(result.TextMessage, MessageSensitivity.Warning);
            return result;
        }

        /// <summary>
        /// Whether another level of the loss than this one has the name.
        /// </summary>
        public bool IsCurrentLevelNameExists(string levelName, LevelItem level)
        {
            return LevelUtils.IsLevelNameExists(CurrentLoss.GlobalId, levelName, level == null ? null : level.LevelId);
        }

        /// <summary>
        /// Stores the name and description of the current level.
        /// </summary>
        public ReturnMessage<bool> SaveCurrentLevel()
        {
            ReturnMessage<string> result = LevelUtils.SaveLevel(CurrentLevel.LevelId, CurrentLevel.LevelName, CurrentLevel.LevelDescription);
            if (!result.Status)
                OnInvoke(result.TextMessage, MessageSensitivity.Warning);
            return new ReturnMessage<bool> { Status = result.Status, ReturnValue = result.Status, TextMessage = result.TextMessage };
        }

        /// <summary>
        /// Removes the current level and its areas; the first remaining level becomes current (an empty item when
        /// none remains).
        /// </summary>
        public void DeleteCurrentLevel()
        {
            LevelUtils.RemoveLevel(CurrentLevel.LevelId);
            LevelItems.Remove(CurrentLevel);
            CurrentLevel = LevelItems.FirstOrDefault() ?? new LevelItem { CurrentLoss = CurrentLoss, LevelDescription = string.Empty };
            OnPropertyChanged("LevelItems");
        }

        /// <summary>
        /// Stores the sketch of the current level.
        /// </summary>
        public void SaveFloorPlan(string data, string dataXml, byte[] backgroundImage)
        {
            LevelUtils.SaveSketch(CurrentLevel.LevelId, data, dataXml, backgroundImage);
            CurrentLevel.Stroke = new LevelStroke { Data = data, DataXml = dataXml, BackgroundImage = backgroundImage ?? CurrentLevel.Stroke?.BackgroundImage };
        }

        /// <summary>
        /// Has the screen render the current level's sketch into its picture file (the level's id under the temporary
        /// folder), which is made first; the screen's save also stores the sketch (SaveFloorPlan). False when there is
        /// no level or the screen's save returns an empty path (it failed).
        /// </summary>
        public bool SaveCurrentImage(Func<string, string> save)
        {
            if (CurrentLevel == null || string.IsNullOrEmpty(CurrentLevel.LevelId))
                return false;
            string path = Path.Combine(Path.GetTempPath(), CurrentLevel.LevelId + ".jpg");
            File.WriteAllBytes(path, new byte[0]);
            if (string.IsNullOrEmpty(save(path)))
                return false;
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
            return true;
        }

        public void Dispose()
        {
            _levelItems = null;
            _currentAnnotations.Clear();
        }
        #endregion
    }
}
