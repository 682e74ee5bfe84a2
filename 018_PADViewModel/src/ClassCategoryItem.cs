using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using PredictADry.BizLogic;
using PADViewModel.Estimates;

namespace PADViewModel
{
    /// <summary>
    /// The class and category of one room (DRY_AREA) with its affected surfaces, as the class-and-category and
    /// air-mover helpers edit them; SetAreaValues stores them on the area.
    /// </summary>
    public class ClassCategoryItem : PropertyBase
    {
        #region Fields
        private string _roomClass = "0";
        private string _category = "0";
        private bool _isFloorWet;
        private AirMoverDataItem _amTempItem;
        private ObservableCollection<WallItem> _allWalls;

        /// <summary>The affected square feet of the room, as SetTotalAfectedArea sums them.</summary>
        public double _TotAffArea;

        /// <summary>The affected share of the room's surface, in percent.</summary>
        public double _TotAffAreaPercentage;
        #endregion

        #region Properties
        public bool IsLoading { get; set; }

        public bool IsChecked { get; set; }

        public bool IsDirty { get; set; }

        public string AreaGuID { get; set; }

        public string AreaId { get; set; }

        public string AreaName { get; set; }

        public string LevelName { get; set; }

        /// <summary>The class of water damage of the room, "0" (or "-") for none.</summary>
        public string RoomClass
        {
            get { return _roomClass; }
            set { _roomClass = value; if (!IsLoading) IsDirty = true; OnPropertyChanged("RoomClass"); }
        }

        /// <summary>The category of water damage of the room, "0" for none.</summary>
        public string Category
        {
            get { return _category; }
            set { _category = value; if (!IsLoading) IsDirty = true; OnPropertyChanged("Category"); }
        }

        /// <summary>The class that the affected share of the room recommends.</summary>
        public int RecRoomClassId { get; set; }

        /// <summary>Affected square feet.</summary>
        public string AreaAffected { get; set; }

        /// <summary>Affected linear feet of wall, in feet.inches.</summary>
        public string LinearAffected { get; set; }

        /// <summary>Square feet of the room.</summary>
        public string TotalSqArea { get; set; }

        /// <summary>Linear feet of wall of the room, in feet.inches.</summary>
        public string TotalLnArea { get; set; }

        /// <summary>The surface that the affected share is taken of, in square feet.</summary>
        public string TotArea { get; set; }

        public string TotAffArea
        {
            get { return _TotAffArea.ToString(); }
        }

        public double TotAffAreaPercentage
        {
            get { return _TotAffAreaPercentage; }
        }

        /// <summary>The affected floor, in square feet.</summary>
        public double FloorAffSqft
        {
            get { return ToDouble(AreaAffected); }
        }

        /// <summary>Only the floor and the lower wall are wet (class 4 does not apply).</summary>
        public bool IsFloorWet
        {
            get { return _isFloorWet; }
            set { _isFloorWet = value; if (_amTempItem != null) _amTempItem.IsFloorWet = value; OnPropertyChanged("IsFloorWet"); }
        }

        /// <summary>Materials of low evaporation (significantly absorbed).</summary>
        public bool IsSigAbsorb { get; set; }

        /// <summary>Feet of affected wall per air mover, for the most air movers.</summary>
        public int AMMaxFactor { get; set; } = 10;

        /// <summary>Feet of affected wall per air mover, for the fewest air movers.</summary>
        public int AMMinFactor { get; set; } = 16;

        /// <summary>The room's air-mover check as stored.</summary>
        public AirMoverDataItem AMOrgItem { get; set; }

        /// <summary>The room's air-mover check while it is edited.</summary>
        public AirMoverDataItem AMTempItem
        {
            get { return _amTempItem ?? (_amTempItem = new AirMoverDataItem { AreaId = AreaId, AreaName = AreaName, IsFloorWet = IsFloorWet }); }
        }

        /// <summary>The walls of the room (FloorObjectWalls), checked where they are affected.</summary>
        public ObservableCollection<WallItem> AllWalls
        {
            get { return _allWalls ?? (_allWalls = LoadWalls()); }
        }

        /// <summary>The room's walls are known, so they are edited one by one.</summary>
        public bool IsAreaDetailMode
        {
            get { return AllWalls.Count > 0; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The air movers the edited room needs: one per AMMaxFactor (most) to AMMinFactor (fewest) feet of affected
        /// wall, plus one per obstacle.
        /// </summary>
        public void SetAMTempMaxMin()
        {
            double feet = ClassCategoryModel.GetDimensionFromFeetInches(AMTempItem.AffectedLinearFeetVal ?? LinearAffected);
            AMTempItem.AirMax = (int)Math.Ceiling(feet / Math.Max(AMMaxFactor, 1)) + AMTempItem.Obstacle;
            AMTempItem.AirMin = (int)Math.Ceiling(feet / Math.Max(AMMinFactor, 1)) + AMTempItem.Obstacle;
        }

        /// <summary>
        /// Sums the affected square feet of the checked walls (the room's affected floor when it has no walls) and
        /// its share of the room.
        /// </summary>
        public void SetTotalAfectedArea()
        {
            double total = IsAreaDetailMode ? AllWalls.Where(w => w.IsChecked).Sum(w => ToDouble(w.AffSQFT)) : FloorAffSqft;
            if (IsAreaDetailMode && ToDouble(TotArea) == 0) TotArea = AllWalls.Sum(w => ToDouble(w.SQFT)).ToString();
            if (ToDouble(TotArea) == 0) TotArea = TotalSqArea;
            _TotAffArea = total;
            _TotAffAreaPercentage = ToDouble(TotArea) == 0 ? 0 : Math.Round(total / ToDouble(TotArea) * 100d, 2);
        }

        /// <summary>
        /// Unchecks the walls that have nothing affected.
        /// </summary>
        public void UncheckAllUnaffectedWallItems()
        {
            foreach (WallItem wall in AllWalls.Where(w => ToDouble(w.AffSQFT) == 0))
                wall.IsChecked = false;
        }

        /// <summary>
        /// Stores class, category, recommended class, affected surfaces and the wet-floor and absorption flags on the
        /// room's area.
        /// </summary>
        public void SetAreaValues()
        {
            Area area = new Area(AreaGuID ?? AreaId, DataManager.Bridge.DBFactory);
            if (area.NewRow) return;
            area.Row["CLS_ID_NB"] = (int)ToDouble(RoomClass);
            area.Row["CAT_ID_NB"] = (int)ToDouble(Category);
            area.Row["REC_CLASS"] = RecRoomClassId;
            area.Row["AREA_AFFECTED_SQ_FEET"] = ToDouble(AreaAffected);
            area.Row["AREA_AFFECTED_LN_FEET"] = ClassCategoryModel.GetDimensionFromFeetInches(LinearAffected);
            area.Row["FLOOR_WET_ONLY"] = IsFloorWet;
            area.Row["SIG_ABSORB"] = IsSigAbsorb;
            area.Save();
            IsDirty = false;
        }

        private ObservableCollection<WallItem> LoadWalls()
        {
            var walls = new ObservableCollection<WallItem>();
            try
            {
                IDbCommand command = DataManager.Bridge.DBFactory.GetCommand("SELECT UniqueId, WallIndex, X1, Y1, X2, Y2 FROM FloorObjectWalls " +
                    "WHERE ParentId = @AreaId AND ISNULL(Active, 1) = 1 ORDER BY WallIndex");
                DataManager.Bridge.DBFactory.AddParameter(command, "@AreaId", DbType.String, AreaGuID ?? AreaId ?? string.Empty);
                foreach (DataRow row in DataManager.Bridge.DBFactory.ExecuteTable(command).Rows)
                {
                    int index = Convert.ToInt32(row["WallIndex"] == DBNull.Value ? walls.Count : row["WallIndex"]);
                    walls.Add(new WallItem { UniqueId = row["UniqueId"].ToString(), WallIndex = index, WallName = "Wall " + (index + 1) });
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return walls;
        }

        private static double ToDouble(string value)
        {
            double result;
            return double.TryParse(value, out result) ? result : 0d;
        }
        #endregion
    }
}
