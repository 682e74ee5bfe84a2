using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The equipment of a loss's floor plans (the part that the drying-chamber step uses: the equipment of a chamber's
    /// rooms, to be moved when the chamber is dried out).
    /// </summary>
    public partial class EquipmentsModel
    {
        /// <summary>
        /// The equipment placed in these rooms (only what still runs, with no stop time, when
        /// <paramref name="runningOnly"/>), as assets by their barcode, checked.
        /// </summary>
        public ObservableCollection<ContentHolderDetailsItem> GetEquipmentForAreas(List<Area> areas, bool runningOnly)
        {
            ObservableCollection<ContentHolderDetailsItem> items = new ObservableCollection<ContentHolderDetailsItem>();
            foreach (Area area in areas)
            {
                IDbCommand command = PADDataManager.DBFactory.GetCommand(@"SELECT FO.UniqueId, FO.Name,
                    (SELECT B.PropertyValue FROM FloorObjectProperties B WHERE B.ParentId = FO.UniqueId AND B.PropertyName = 'Barcode') AS Barcode,
                    (SELECT S.PropertyValue FROM FloorObjectProperties S WHERE S.ParentId = FO.UniqueId AND S.PropertyName = 'StoppedAt') AS StoppedAt
                    FROM FloorObject FO WHERE FO.ParentId = @AreaId AND FO.[Type] = 'Equipment' AND IsNull(FO.Active, 1) = 1");
                PADDataManager.DBFactory.AddParameter(command, "@AreaId", DbType.String, area.AreaId);
                foreach (DataRow row in PADDataManager.DBFactory.ExecuteTable(command).Rows)
                {
                    if (runningOnly && !string.IsNullOrEmpty(Convert.ToString(row["StoppedAt"]).Trim()))
                        continue;
                    items.Add(new ContentHolderDetailsItem
                    {
                        ContentHolderDetailsId = Convert.ToString(row["UniqueId"]),
                        ContentHolderDetailsName = Convert.ToString(row["Name"]),
                        ContentHolderDetailsBarcode = Convert.ToString(row["Barcode"]),
                        ContentHolderDetailsRefType = "LOS",
                        ContentHolderDetailsRefId = CurrentLoss.GlobalId,
                        IsChecked = true
                    });
                }
            }
            return items;
        }
    }
}
