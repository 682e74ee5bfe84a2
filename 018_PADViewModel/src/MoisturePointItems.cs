/*
 * Loads a room's active moisture points, each joined to its active moisture-area floor object,
 * into an observable list ordered by area index and point text. Each row's wall name is the stored
 * name or, when blank, one built from its area index.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using ZenveTo.DataLayer;

namespace PADViewModel
{
    /// <summary>
    /// The active moisture points of a room, by wall (floor, ceiling) and number.
    /// </summary>
    public class MoisturePointItems
    {
        public MoisturePointItems(string areaId, GenericDataFactory dbFactory)
        {
            // Created before the try so Items is never null, even when the query fails.
            Items = new ObservableCollection<WallsAndPoint>();
            try
            {
                IDbCommand command = dbFactory.GetCommand(@"SELECT FO.UniqueId AS WallId, FO.Name AS WallName, MMP.ParentType, MMP.UniqueId AS PointId, MMP.Point_Tx
                    FROM FloorObject FO
                    INNER JOIN MoistureMappingPoints MMP ON MMP.ParentId = FO.UniqueId AND IsNull(MMP.Active, 1) = 1
                    WHERE FO.ParentId = @AreaId AND FO.[Type] = 'MoistureArea' AND IsNull(FO.Active, 1) = 1
                    ORDER BY MMP.ParentType, MMP.Point_Tx");
                // A null area id is sent as an empty string, not as a database null.
                dbFactory.AddParameter(command, "@AreaId", DbType.String, areaId ?? string.Empty);
                foreach (DataRow row in dbFactory.ExecuteTable(command).Rows)
                {
                    // The area index stays text. A missing value defaults to "0", which names the
                    // row as floor.
                    string areaIndex = row.GetDataRowColumnValue("ParentType", "0");
                    string wallName = row.GetDataRowColumnValue("WallName", string.Empty);
                    if (string.IsNullOrEmpty(wallName))
                    {
                        int index;
                        // Unparsable text leaves index 0 (Floor). For example, "2" gives "Wall2"
                        // and "-1" gives "Ceiling".
                        int.TryParse(areaIndex, out index);
                        wallName = index == 0 ? "Floor" : index < 0 ? "Ceiling" : "Wall" + index;
                    }
                    Items.Add(new WallsAndPoint
                    {
                        WallId = row.GetDataRowColumnValue("WallId", string.Empty),
                        WallName = wallName,
                        AreaIndex = areaIndex,
                        PointId = row.GetDataRowColumnValue("PointId", string.Empty),
                        PointText = row.GetDataRowColumnValue("Point_Tx", string.Empty)
                    });
                }
            }
            catch (Exception ex)
            {
                // Rows added before a failure stay in Items.
                ex.LogThis();
            }
        }

        public ObservableCollection<WallsAndPoint> Items { get; private set; }
    }
}
