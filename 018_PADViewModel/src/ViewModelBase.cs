using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The base of the view models of a loss: the loss they show and the data manager they read it through.
    /// </summary>
    public abstract partial class ViewModelBase : PropertyBase
    {
        protected ViewModelBase(Loss currentLoss, DataManager manager)
        {
            CurrentLoss = currentLoss;
            PADDataManager = manager;
        }

        public Loss CurrentLoss { get; set; }

        public DataManager PADDataManager { get; set; }
    }
}
