namespace PredictADry.BizLogic
{
    public partial class DataManager
    {
        private LevelAreaLineItems _itemUtils;
        private RuleManagement _ruleManagementUtils;
        private LossPricing _pricingUtil;
        private ActionUtils _actionUtils;
        private FormManager _formManager;

        public LevelAreaLineItems ItemUtils
        {
            get { return _itemUtils ?? (_itemUtils = new LevelAreaLineItems(this)); }
        }

        public RuleManagement RuleManagementUtils
        {
            get { return _ruleManagementUtils ?? (_ruleManagementUtils = new RuleManagement(this)); }
        }

        public LossPricing PricingUtil
        {
            get { return _pricingUtil ?? (_pricingUtil = new LossPricing(this)); }
        }

        public ActionUtils ActionUtils
        {
            get { return _actionUtils ?? (_actionUtils = new ActionUtils(this)); }
        }

        public FormManager FormManager
        {
            get { return _formManager ?? (_formManager = new FormManager(this)); }
        }
    }
}
