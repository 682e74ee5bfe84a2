using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The tracking items of a room of the loss: the affected and demolished amount of each material, added, edited,
    /// saved and deleted from the tracking-item screen.
    /// </summary>
    public class TrackingItemDataModel : ViewModelBase
    {
        private Area _currentArea;
        private List<TrackingDataItem> _trackingItems;

        public TrackingItemDataModel(Loss loss, DataManager dataManager) : base(loss, dataManager) { }

        public Action UpdateWorkflowStatus { get; set; }

        /// <summary>
        /// The room whose tracking items are shown.
        /// </summary>
        public Area CurrentArea
        {
            get { return _currentArea; }
            set
            {
                _currentArea = value;
                _trackingItems = null;
                CurrentTrackingItems = null;
                OnPropertyChanged("CurrentArea");
            }
        }

        /// <summary>
        /// The materials of the loss's franchise and primary account.
        /// </summary>
        public MoistureContents Materials
        {
            get { return PADDataManager.MoistureMappingUtil.GetContents(CurrentLoss.FranId, string.Empty, CurrentLoss.PrimaryAccount); }
        }

        public TrackingDataItem CurrentTrackingItems { get; set; }

        /// <summary>
        /// The tracking items of the current room; none without a room.
        /// </summary>
        public List<TrackingDataItem> TrackingItems
        {
            get
            {
                if (_trackingItems == null && CurrentArea != null)
                    _trackingItems = PADDataManager.ItemUtils.GetTrackingItems(CurrentArea.AreaId).Rows.Cast<DataRow>()
                        .Select(row => new TrackingDataItem(row)).ToList();
                return _trackingItems;
            }
        }

        /// <summary>
        /// True when items are checked, that is edited and not saved yet.
        /// </summary>
        public bool CheckAll
        {
            get { return TrackingItems != null && TrackingItems.Any(item => item.IsChecked); }
        }

        public MoistureContent GetDefaultItem()
        {
            return Materials == null ? null : Materials.FirstOrDefault();
        }

        public ICollectionView GetCollectionView(IEnumerable items)
        {
            return CollectionViewSource.GetDefaultView(items);
        }

        /// <summary>
        /// Adds a tracking item of the material to the current room with the amounts typed.
        /// </summary>
        public ReturnMessage<string> AddTrackingItem(MoistureContent material, string affectedValue, string demolitionValue)
        {
            ReturnMessage<string> result = PADDataManager.ItemUtils.SaveTrackingItem(string.Empty, CurrentArea.AreaId,
                material.Row.CONTENT_ID_NB.ToString(CultureInfo.InvariantCulture), material.Row.MAT_NM, ToDouble(affectedValue), ToDouble(demolitionValue));
            _trackingItems = null;
            return result;
        }

        /// <summary>
        /// Saves the item's amounts; it is unchecked when they are saved.
        /// </summary>
        /// <param name="saveType">"indv" when the item is saved from its own edit box.</param>
        public ReturnMessage<string> SaveCurrentTrackingItems(TrackingDataItem item, string saveType)
        {
            ReturnMessage<string> result = PADDataManager.ItemUtils.SaveTrackingItem(item.Id, CurrentArea.AreaId, item.MaterialId,
                item.MaterialName, item.AffectedValue, item.DemolitionValue);
            if (result.Status)
                item.IsChecked = false;
            return result;
        }

        /// <summary>
        /// Saves every checked item; those whose amounts are not valid stay checked.
        /// </summary>
        public void SaveTrackingItems()
        {
            foreach (TrackingDataItem item in TrackingItems.Where(item => item.IsChecked).ToList())
                SaveCurrentTrackingItems(item, string.Empty);
            OnUpdateWorkflowStatus();
        }

        /// <summary>
        /// Deletes the checked items.
        /// </summary>
        public void DeleteTrackingItems()
        {
            foreach (TrackingDataItem item in TrackingItems.Where(item => item.IsChecked))
                PADDataManager.ItemUtils.DeleteTrackingItem(item.Id);
            _trackingItems = null;
            CurrentTrackingItems = null;
            OnUpdateWorkflowStatus();
        }

        /// <summary>
        /// Drops the item's edits.
        /// </summary>
        public void CancelTrackingItems(TrackingDataItem item)
        {
            item.Reset();
            item.IsChecked = false;
        }

        private void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        private static double ToDouble(string value)
        {
            double number;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? number : 0;
        }
    }
}
