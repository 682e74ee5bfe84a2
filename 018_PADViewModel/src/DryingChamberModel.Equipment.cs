using System.Collections.ObjectModel;
using System.Linq;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The dehumidifier side of a drying chamber that the equipment screen uses: the franchise's models and the
    /// recommendation mode.
    /// </summary>
    public partial class DryingChamberModel
    {
        private ObservableCollection<DehuItem> _lgrTypes;
        private string _dehuMessage;

        /// <summary>The franchise's dehumidifier models.</summary>
        public ObservableCollection<DehuItem> LgrTypes
        {
            get
            {
                if (_lgrTypes == null)
                {
                    _lgrTypes = new ObservableCollection<DehuItem>();
                    foreach (LGRHumidity dehumidifier in PADDataManager.ChamberUtil.GetActiveDehumidifiers(CurrentLoss.FranId))
                        _lgrTypes.Add(new DehuItem(PADDataManager.DBFactory) { Dehumidifier = dehumidifier, DehuName = dehumidifier.DehumidifierName, Aham = dehumidifier.AHAM });
                }
                return _lgrTypes;
            }
        }

        /// <summary>Desiccant dehumidifiers are recommended (the program's option).</summary>
        public bool IsDesiccant
        {
            get { return PADDataManager.CommonDataUtils.IsDehuTypeDesiccant; }
            set { PADDataManager.CommonDataUtils.IsDehuTypeDesiccant = value; OnPropertyChanged("IsDesiccant"); }
        }

        /// <summary>Dehumidifiers are recommended the simple way (the program's option).</summary>
        public bool IsSimpleRecommendation
        {
            get { return PADDataManager.CommonDataUtils.IsSimpleRecommendation; }
            set { PADDataManager.CommonDataUtils.IsSimpleRecommendation = value; OnPropertyChanged("IsSimpleRecommendation"); }
        }

        public bool IsDetailedRecommendation
        {
            get { return !IsSimpleRecommendation; }
            set { IsSimpleRecommendation = !value; OnPropertyChanged("IsDetailedRecommendation"); }
        }

        /// <summary>What GetDehumessage found.</summary>
        public string DehuMessage
        {
            get { return _dehuMessage; }
            set { _dehuMessage = value; OnPropertyChanged("DehuMessage"); }
        }

        /// <summary>
        /// Tells which dehumidifier models the current chamber can be given, largest first.
        /// </summary>
        public void GetDehumessage()
        {
            string kind = IsDesiccant ? "desiccant" : "refrigerant";
            DehuMessage = LgrTypes.Count == 0 ? "No dehumidifier models are available."
                : string.Format("{0} ({1}): {2}", CurrentDC == null ? "Loss" : CurrentDC.ChamberName, kind,
                    string.Join(", ", LgrTypes.OrderByDescending(d => d.Aham).Select(d => string.Format("{0} ({1} pints/day)", d.DehuName, d.Aham))));
        }
    }
}
