using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The loss summary: its menu of panels, the air movers of the loss, the moisture readings and the psychrometric
    /// logs of its drying chambers, as the summary panels show them.
    /// </summary>
    public class LossSummaryModel : ViewModelBase
    {
        #region Fields
        private static readonly string[] CON_MENU = { "Floor Plans", "Drying Chamber Details", "Airmovers", "Psychrometric Logs",
            "Moisture Maps", "Loss Pricing", "Line Items", "Notes", "Price Lists", "Tripwise Readings", "Exceptions" };
        private ICollectionView _equipments;
        private List<PsychrometricLogataItems> _psychrometricLogs;
        private List<MoistureReadingChartItem> _moistureChartItems = new List<MoistureReadingChartItem>();
        private AlertModel _alerts;
        #endregion

        public LossSummaryModel(Loss currentLoss, DataManager manager, Dispatcher dispatcher) : base(currentLoss, manager)
        {
            UIDispatcher = dispatcher;
            MenuItems = CON_MENU.Select(name => new LossMenuItem { MenuName = name }).ToList();
        }

        /// <summary>
        /// Raised when the moisture readings were read again (on the dispatcher of the screen).
        /// </summary>
        public event EventHandler LossSummarySourceChanged;

        #region Properties
        public Dispatcher UIDispatcher { get; private set; }

        /// <summary>
        /// The panels of the summary, by name.
        /// </summary>
        public List<LossMenuItem> MenuItems { get; private set; }

        /// <summary>
        /// The rooms of the loss with their air movers, sorted by the columns the user clicks.
        /// </summary>
        public ICollectionView Equipments
        {
            get { return _equipments ?? (_equipments = new ListCollectionView(new AirMoverDataModel(CurrentLoss, PADDataManager).Equipments)); }
        }

        /// <summary>
        /// The moisture readings of the loss, oldest first.
        /// </summary>
        public List<MoistureReadingChartItem> MoistureChartItems
        {
            get { return _moistureChartItems; }
        }

        /// <summary>
        /// The moisture readings grouped by material.
        /// </summary>
        public ICollectionView MoistureMapReadings
        {
            get
            {
                ListCollectionView view = new ListCollectionView(_moistureChartItems);
                view.GroupDescriptions.Add(new PropertyGroupDescription("MaterialName"));
                return view;
            }
        }

        /// <summary>
        /// The psychrometric logs of the loss's drying chambers, one item per chamber and log.
        /// </summary>
        public List<PsychrometricLogataItems> PsychrometricLogs
        {
            get { return _psychrometricLogs ?? (_psychrometricLogs = LoadPsychrometricLogs()); }
        }

        /// <summary>
        /// The alerts of the loss (moisture readings missing or not decreasing), read in the background when first asked.
        /// </summary>
        public IEnumerable<AlertDataItem> Alerts
        {
            get
            {
                if (_alerts == null)
                {
                    _alerts = new AlertModel(CurrentLoss, PADDataManager);
                    _alerts.DispatchPopulateException(UIDispatcher);
                }
                return _alerts.Alerts;
            }
        }

        /// <summary>
        /// The rules that the loss fails.
        /// </summary>
        public List<ExportRuleStatus> RuleStatuses
        {
            get { return PADDataManager.LossExplorer.GetRuleStatuses(CurrentLoss.GlobalId); }
        }

        /// <summary>
        /// The levels and rooms of the loss with their figures.
        /// </summary>
        public DataTable FloorPlans
        {
            get { return PADDataManager.LossExplorer.GetFloorPlanSummary(CurrentLoss.GlobalId); }
        }

        /// <summary>
        /// The drying chambers of the loss with their rooms and dry-out.
        /// </summary>
        public DataTable DryingChambers
        {
            get { return PADDataManager.LossExplorer.GetChamberSummary(CurrentLoss.GlobalId); }
        }

        /// <summary>
        /// The rooms of the loss priced by its default price list.
        /// </summary>
        public DataTable LossPricing
        {
            get { return PADDataManager.PricingUtil.GetEstimatedRooms(CurrentLoss.GlobalId); }
        }

        /// <summary>
        /// The line items of the loss's rooms with their prices and amounts.
        /// </summary>
        public DataTable LineItems
        {
            get { return PADDataManager.PricingUtil.GetEstimate(CurrentLoss.GlobalId); }
        }

        /// <summary>
        /// The notes of the loss, the latest first.
        /// </summary>
        public DataTable Notes
        {
            get { return PadNotesUtils.GetAllPadInformations(CurrentLoss.GlobalId, "ALL"); }
        }

        /// <summary>
        /// The item prices of the loss's default price list.
        /// </summary>
        public DataTable PriceLists
        {
            get { return PADDataManager.PricingUtil.GetPriceListItems(PADDataManager.PricingUtil.GetDefaultPricelistID(CurrentLoss.GlobalId)); }
        }

        /// <summary>
        /// The trips of the loss with the number of readings taken in each.
        /// </summary>
        public DataTable LossTrips
        {
            get { return PADDataManager.LossExplorer.GetTripSummary(CurrentLoss.GlobalId); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the moisture readings of the loss again and tells the panels.
        /// </summary>
        public void ReloadMoistureMappingData()
        {
            try
            {
                _moistureChartItems = (from DataRow row in PADDataManager.LossExplorer.GetMoistureChartReadings(CurrentLoss.GlobalId).Rows
                                       select new MoistureReadingChartItem
                                       {
                                           MaterialName = row["ContentName"] == DBNull.Value ? string.Empty : row["ContentName"].ToString(),
                                           Reading = row["Reading"] == DBNull.Value ? 0 : Convert.ToDouble(row["Reading"]),
                                           Emc = row["EMC"] == DBNull.Value ? 0 : Convert.ToDouble(row["EMC"]),
                                           TimeStamp = Convert.ToDateTime(row["TimeStamp"])
                                       }).ToList();
                OnPropertyChanged("MoistureMapReadings");
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            if (LossSummarySourceChanged == null)
                return;
            if (UIDispatcher != null && !UIDispatcher.CheckAccess())
                UIDispatcher.Invoke(new Action(() => LossSummarySourceChanged(this, EventArgs.Empty)));
            else
                LossSummarySourceChanged(this, EventArgs.Empty);
        }

        private List<PsychrometricLogataItems> LoadPsychrometricLogs()
        {
            List<PsychrometricLogataItems> items = new List<PsychrometricLogataItems>();
            try
            {
                foreach (DataRow row in PADDataManager.LossExplorer.GetPsychrometricLogReadings(CurrentLoss.GlobalId).Rows)
                {
                    string chamber = row["CHAMBER_NM"].ToString(), log = row["LOG_NM"].ToString();
                    PsychrometricLogataItems item = items.FirstOrDefault(i => i.DryingChamber == chamber && i.LogName == log);
                    if (item == null)
                        items.Add(item = new PsychrometricLogataItems { DryingChamber = chamber, LogName = log });
                    item.Logs.Add(new PsychrometricLogReadingItem
                    {
                        DisplayName = string.Format("{0} - {1}", chamber, log),
                        Temparature = row["TEMP_DC"] == DBNull.Value ? 0 : Convert.ToDouble(row["TEMP_DC"]),
                        RelativeHumidity = row["RH_DC"] == DBNull.Value ? 0 : Convert.ToDouble(row["RH_DC"]),
                        GrainsPerPound = row["GPP_DC"] == DBNull.Value ? 0 : Convert.ToDouble(row["GPP_DC"]),
                        GrainsDepression = row["GD_DC"] == DBNull.Value ? 0 : Convert.ToDouble(row["GD_DC"]),
                        TimeStamp = Convert.ToDateTime(row["TIMESTAMP"])
                    });
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            return items;
        }
        #endregion
    }

    /// <summary>
    /// A panel of the loss summary, by the name that the summary's menu shows.
    /// </summary>
    public class LossMenuItem
    {
        public string MenuName { get; set; }

        public override string ToString()
        {
            return MenuName;
        }
    }
}
