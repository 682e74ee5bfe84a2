/*
 * Loads the current loss's priced rooms from PricingUtil.GetEstimatedRooms on the first read of
 * EstimatedRooms and caches them. SaveAffectedArea writes one room's affected area and drops the
 * cache, so the next read loads and prices every room again. Only the setter raises a
 * property-change notice. Errors in loading or saving are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The estimate of the pricing screen: the loss's rooms priced by its default price list.
    /// </summary>
    public class EstimateModel : ViewModelBase
    {
        private List<EstimatedRoom> _estimatedRooms;

        public EstimateModel(Loss loss, DataManager dataManager) : base(loss, dataManager) { }

        /// <summary>
        /// The priced rooms, read again after being set to null.
        /// </summary>
        public List<EstimatedRoom> EstimatedRooms
        {
            get
            {
                // Null means either not loaded yet or cleared by SaveAffectedArea. A failed load
                // still caches the list it returns, and that list is not reloaded until the cache
                // is cleared again.
                if (_estimatedRooms == null)
                    _estimatedRooms = LoadEstimatedRooms();
                return _estimatedRooms;
            }
            set
            {
                _estimatedRooms = value;
                OnPropertyChanged("EstimatedRooms");
            }
        }

        /// <summary>
        /// Stores the room's affected area; the rooms are priced again when next read.
        /// </summary>
        public void SaveAffectedArea(EstimatedRoom room)
        {
            try
            {
                PADDataManager.PricingUtil.SaveAffectedArea(room.AreaId, room.AffectedArea);
                // The cache is cleared only after the save returns, so a failed save keeps the old
                // rooms.
                _estimatedRooms = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private List<EstimatedRoom> LoadEstimatedRooms()
        {
            List<EstimatedRoom> rooms = new List<EstimatedRoom>();
            try
            {
                DataTable table = PADDataManager.PricingUtil.GetEstimatedRooms(CurrentLoss.GlobalId);
                // This is the sum of every row's TOTAL, copied onto each room. For example, rows
                // of 100 and 250 give each room a LossTotal of 350.
                float lossTotal = (float)table.Rows.Cast<DataRow>().Sum(row => Convert.ToDouble(row["TOTAL"]));
                foreach (DataRow row in table.Rows)
                {
                    rooms.Add(new EstimatedRoom
                    {
                        AreaId = row["AREA_ID"].ToString(),
                        AreaName = row["AREA_NM"].ToString(),
                        LevelName = row["LEVEL_NM"].ToString(),
                        CategoryId = Convert.ToInt64(row["CAT_ID"]),
                        ClassId = Convert.ToInt64(row["CLS_ID"]),
                        AreaSquareFeet = Convert.ToSingle(row["AREA_SQ_FEET"]),
                        AffectedArea = Convert.ToSingle(row["AFFECTED_SQ_FEET"]),
                        UnitPrice = Convert.ToSingle(row["UNIT_PRICE"]),
                        Total = Convert.ToSingle(row["TOTAL"]),
                        LossTotal = lossTotal
                    });
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            // If a row fails to convert, the rooms added before it are returned.
            return rooms;
        }
    }
}
