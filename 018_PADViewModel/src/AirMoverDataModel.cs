using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using PredictADry.BizLogic;
using ZenveTo.DataLayer;

namespace PADViewModel
{
    /// <summary>
    /// The air-mover check of a loss: per room of its levels, the air movers placed against the range its affected
    /// wall needs; the checked rooms' obstacles and notes are saved.
    /// </summary>
    public class AirMoverDataModel : ViewModelBase
    {
        private ObservableCollection<AirMoverDataItem> _equipments;

        public AirMoverDataModel(Loss currentLoss, DataManager manager) : base(currentLoss, manager) { }

        #region Properties
        /// <summary>
        /// The rooms of the loss, by level; read again after being set to null.
        /// </summary>
        public ObservableCollection<AirMoverDataItem> Equipments
        {
            get { return _equipments ?? (_equipments = LoadEquipments()); }
            set { _equipments = value; OnPropertyChanged("Equipments"); }
        }

        public bool IsEquipmentExists
        {
            get { return Equipments.Count > 0; }
        }

        public bool HasCheckedItems
        {
            get { return Equipments.Any(item => item.IsChecked); }
        }

        public bool HasDirtyElements
        {
            get { return Equipments.Any(item => item.IsDirty); }
        }
        #endregion

        #region Methods
        private ObservableCollection<AirMoverDataItem> LoadEquipments()
        {
            var items = new ObservableCollection<AirMoverDataItem>();
            try
            {
                AreaUtils areaUtils = PADDataManager.LossExplorer.AreaUtils;
                foreach (Level level in PADDataManager.LossExplorer.LevelUtils.GetLevels(CurrentLoss.GlobalId))
                {
                    foreach (Area area in areaUtils.GetAreas(level.Id))
                    {
                        float affected = area.Row.GetDataRowColumnValue("AREA_AFFECTED_LN_FEET", 0f);
                        var range = areaUtils.GetAirMoverRange(CurrentLoss.GlobalId, affected);
                        var item = new AirMoverDataItem
                        {
                            Area = area,
                            AreaId = area.AreaId,
                            AreaName = area.AreaName,
                            LevelName = level.Row.GetDataRowColumnValue("LEVEL_NM", string.Empty),
                            LenearFeet = area.Row.GetDataRowColumnValue("AREA_LN_FEET_DC", 0d),
                            AffectedLinearFeet = affected,
                            AffectedLinearFeetVal = affected.ToString(),
                            AirMinOrg = range.Key,
                            AirMaxOrg = range.Value,
                            AirMin = range.Key,
                            AirMax = range.Value,
                            IsFloorWet = area.Row.GetDataRowColumnValue("FLOOR_WET_ONLY", false),
                            Obstacle = area.Row.GetDataRowColumnValue("AREA_OBST_NB", 0),
                            Actual = areaUtils.GetAirMoverCount(area.AreaId),
                            Note = area.Row.GetDataRowColumnValue("AM_NOTE_TX", string.Empty)
                        };
                        item.IsDirty = false;
                        items.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return items;
        }

        /// <summary>
        /// The rooms grouped by level.
        /// </summary>
        public ICollectionView GetCollectionViewArea()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(Equipments);
            if (view.GroupDescriptions.Count == 0)
                view.GroupDescriptions.Add(new PropertyGroupDescription("LevelName"));
            return view;
        }

        /// <summary>
        /// Saves the obstacles and note of every checked room whose Actual is in range or explained by a note.
        /// </summary>
        /// <returns>false when a checked room was not saved (Actual out of range and no note)</returns>
        public bool SaveEquipment()
        {
            bool isAllSaved = true;
            foreach (AirMoverDataItem item in Equipments.Where(i => i.IsChecked || i.IsDirty))
            {
                if (!item.IsInRange && string.IsNullOrWhiteSpace(item.Note))
                {
                    isAllSaved = false;
                    continue;
                }
                item.Area.Row.AREA_OBST_NB = item.Obstacle;
                item.Area.Row.AM_NOTE_TX = item.Note ?? string.Empty;
                item.Area.Save();
                item.IsChecked = false;
                item.IsDirty = false;
            }
            return isAllSaved;
        }
        #endregion
    }
}
