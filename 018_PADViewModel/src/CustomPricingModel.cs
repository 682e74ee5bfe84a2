using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using PAD.Mitigation;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The pricing of a loss: the franchise's price lists and their item categories (the estimate screen), the
    /// adjustments applied to the loss and the totals they give (the estimate and pricing screens).
    /// </summary>
    public class CustomPricingModel : ViewModelBase
    {
        /// <summary>
        /// The steps of the estimate screen.
        /// </summary>
        public enum etViewType
        {
            eCategory,
            ePriceList,
            eReference,
            eSearch,
            eSavedItems,
            eAdjustment,
            eSpAdjustment,
            eTotal
        }

        #region Fields
        private etViewType _pageView;
        private bool _isOthersVisible;
        private bool _waitCursor;
        private FranchisePriceLists _customPriceLists;
        private List<string> _customCategories;
        private List<AdjustmentItem> _adjustments;
        private ICollectionView _adjustmentsView;
        private List<AdjustmentItem> _estimatedAdjustment;
        private List<AdjustmentItem> _estimatedTaxAdjustment;
        private string _currentCategory;
        private string _searchText;
        private List<AreaItem> _areas;
        private AreaItem _currentArea;
        #endregion

        public CustomPricingModel(Loss loss, DataManager dataManager) : base(loss, dataManager) { }

        #region Events
        public event EventHandler DataLoadStarted;

        public event EventHandler DataLoadComplete;

        /// <summary>
        /// Passes the model's messages to the screen's host.
        /// </summary>
        public InvokeMessageDelegate MethodInvoker { get; set; }

        public Action UpdateWorkflowStatus { get; set; }
        #endregion

        #region Properties
        public Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// True on the pricing screen (rooms priced by category and class) rather than the estimate screen.
        /// </summary>
        public bool IsNormalPricing { get; set; }

        /// <summary>
        /// The step shown; on a change every list and total of the step is read again (the estimate and its totals
        /// on the total step). The screen's search step sets it once more, which changes nothing.
        /// </summary>
        public etViewType PageView
        {
            get { return _pageView; }
            set
            {
                if (_pageView == value)
                    return;
                _pageView = value;
                if (value == etViewType.eTotal)
                    LoadEstimate();
                OnPropertyChanged("PageView");
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// True while the search box shows instead of the category picker.
        /// </summary>
        public bool IsOthersVisible
        {
            get { return _isOthersVisible; }
            set
            {
                _isOthersVisible = value;
                OnPropertyChanged("IsOthersVisible");
            }
        }

        public bool WaitCursor
        {
            get { return _waitCursor; }
            set
            {
                _waitCursor = value;
                OnPropertyChanged("WaitCursor");
            }
        }

        /// <summary>
        /// The price lists of the loss's franchise and primary account, read again after being set to null.
        /// </summary>
        public FranchisePriceLists CustomPriceLists
        {
            get
            {
                if (_customPriceLists == null)
                    _customPriceLists = PADDataManager.PricingUtil.GetFranchisePriceLists(CurrentLoss.PrimaryAccount, CurrentLoss.FranId);
                return _customPriceLists;
            }
            set
            {
                _customPriceLists = value;
                OnPropertyChanged("CustomPriceLists");
            }
        }

        /// <summary>
        /// The loss's default price list among CustomPriceLists; the list picked on the price-list step becomes it,
        /// and the categories and their items are read again.
        /// </summary>
        public FranchisePriceList CurrentPriceList
        {
            get
            {
                long priceListId = PADDataManager.PricingUtil.GetDefaultPricelistID(CurrentLoss.GlobalId);
                return CustomPriceLists.FirstOrDefault(list => list.Row.FRAN_PRL_ID_NB == priceListId);
            }
            set
            {
                if (value == null)
                    return;
                PADDataManager.PricingUtil.SaveDefaultPricelist(value.Row.FRAN_PRL_ID_NB, CurrentLoss.GlobalId);
                CustomCategories = null;
                OnPropertyChanged("LineItems");
            }
        }

        /// <summary>
        /// The item categories of the loss's default price list, read again after being set to null.
        /// </summary>
        public List<string> CustomCategories
        {
            get
            {
                if (_customCategories == null)
                {
                    long priceListId = PADDataManager.PricingUtil.GetDefaultPricelistID(CurrentLoss.GlobalId);
                    _customCategories = PADDataManager.PricingUtil.GetPriceListItems(priceListId).Rows.Cast<DataRow>()
                        .Select(row => row["CAT_CD"].ToString()).Distinct().ToList();
                }
                return _customCategories;
            }
            set
            {
                _customCategories = value;
                OnPropertyChanged("CustomCategories");
            }
        }

        /// <summary>
        /// The category whose items of the loss's default price list LineItems shows (category step).
        /// </summary>
        public string CurrentCategory
        {
            get { return _currentCategory; }
            set
            {
                _currentCategory = value;
                OnPropertyChanged("LineItems");
            }
        }

        /// <summary>
        /// The text that the category or item code of the items LineItems shows hold (search step).
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnPropertyChanged("LineItems");
            }
        }

        /// <summary>
        /// The items of the loss's default price list: those of the search text on the search step, else those of the
        /// current category.
        /// </summary>
        public List<CustomPriceLineItem> LineItems
        {
            get
            {
                string text = (_searchText ?? string.Empty).ToUpperInvariant();
                return PADDataManager.PricingUtil.GetPriceListItems(PADDataManager.PricingUtil.GetDefaultPricelistID(CurrentLoss.GlobalId)).Rows
                    .Cast<DataRow>().Select(row => new CustomPriceLineItem(row))
                    .Where(item => PageView == etViewType.eSearch ? (item.CategoryCode + " " + item.ItemCode).ToUpperInvariant().Contains(text)
                        : item.CategoryCode == _currentCategory).ToList();
            }
        }

        /// <summary>
        /// The rooms of the loss.
        /// </summary>
        public List<AreaItem> Areas
        {
            get { return _areas ?? (_areas = AreaItem.GetAreas(PADDataManager, CurrentLoss.GlobalId)); }
        }

        /// <summary>
        /// The room whose saved line items SavedItems shows.
        /// </summary>
        public AreaItem CurrentArea
        {
            get { return _currentArea; }
            set
            {
                _currentArea = value;
                OnPropertyChanged("SavedItems");
            }
        }

        public List<CustomPriceSavedItem> SavedItems
        {
            get
            {
                return _currentArea == null ? new List<CustomPriceSavedItem>()
                    : PADDataManager.ItemUtils.GetLineItems(_currentArea.AreaId).Rows.Cast<DataRow>().Select(row => new CustomPriceSavedItem(row)).ToList();
            }
        }

        /// <summary>
        /// The loss's line items priced by its default price list, as the total step last read them.
        /// </summary>
        public List<CustomPriceSavedItem> Estimate { get; private set; }

        /// <summary>
        /// The chosen pricing reference, whose work-authorization form is signed.
        /// </summary>
        public CustomReference CurrentCustomReference { get; set; }

        public IEstimatable CurrentCustomPriceItem { get; set; }
        #endregion

        #region Adjustments
        /// <summary>
        /// Every downloaded adjustment, checked when it is applied to the loss (with the loss's rate).
        /// </summary>
        public List<AdjustmentItem> Adjustments
        {
            get
            {
                if (_adjustments == null)
                    ReLoadAdjustments();
                return _adjustments;
            }
        }

        public ICollectionView AdjustmentsView
        {
            get { return _adjustmentsView ?? (_adjustmentsView = CollectionViewSource.GetDefaultView(Adjustments)); }
            set
            {
                _adjustmentsView = value;
                OnPropertyChanged("AdjustmentsView");
            }
        }

        /// <summary>
        /// The adjustments applied to the loss that are no tax, read again after being set to null.
        /// </summary>
        public List<AdjustmentItem> EstimatedAdjustment
        {
            get { return _estimatedAdjustment ?? (_estimatedAdjustment = LossAdjustments(false)); }
            set
            {
                _estimatedAdjustment = value;
                OnPropertyChanged("EstimatedAdjustment");
            }
        }

        public List<AdjustmentItem> EstimatedTaxAdjustment
        {
            get { return _estimatedTaxAdjustment ?? (_estimatedTaxAdjustment = LossAdjustments(true)); }
            set
            {
                _estimatedTaxAdjustment = value;
                OnPropertyChanged("EstimatedTaxAdjustment");
            }
        }

        /// <summary>
        /// Reads the downloaded adjustments again, checking those applied to the loss.
        /// </summary>
        public void ReLoadAdjustments()
        {
            OnDataLoad(DataLoadStarted);
            try
            {
                LossAdjustmentUtil util = PADDataManager.PricingUtil.LossAdjustmentUtil;
                Dictionary<long, double> applied = util.GetAdjustments(CurrentLoss.GlobalId).Rows.Cast<DataRow>()
                    .GroupBy(row => Convert.ToInt64(row["ADJ_ID"])).ToDictionary(g => g.Key, g => Convert.ToDouble(g.First()["RATE"]));
                _adjustments = new List<AdjustmentItem>();
                foreach (DataRow row in util.GetAdjustmentList().Rows)
                {
                    AdjustmentItem item = new AdjustmentItem(row);
                    if (applied.ContainsKey(item.AdjustmentId))
                    {
                        item.IsChecked = true;
                        item.Rate = applied[item.AdjustmentId];
                    }
                    _adjustments.Add(item);
                }
                AdjustmentsView = null;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                OnMessage(ex.Message, MessageSensitivity.Low);
            }
            finally
            {
                OnDataLoad(DataLoadComplete);
            }
        }

        public void ReLoadNormalAdjustments()
        {
            ReLoadAdjustments();
        }

        /// <summary>
        /// Applies the checked adjustments to the loss with their rates. False when none is checked.
        /// </summary>
        public bool SaveAdjustmentItems()
        {
            LossAdjustmentUtil util = PADDataManager.PricingUtil.LossAdjustmentUtil;
            List<AdjustmentItem> chosen = Adjustments.Where(item => item.IsChecked).ToList();
            foreach (AdjustmentItem item in chosen)
                util.SaveAdjustment(CurrentLoss.GlobalId, item.AdjustmentId, item.Rate);
            EstimatedAdjustment = null;
            EstimatedTaxAdjustment = null;
            return chosen.Count > 0;
        }

        /// <summary>
        /// Makes the checked adjustments the loss's only ones.
        /// </summary>
        public void SaveNormalAdjustments()
        {
            ReturnMessage<bool> deleted = PADDataManager.PricingUtil.LossAdjustmentUtil.DeleteAdjustment(CurrentLoss.GlobalId);
            if (!deleted.Status)
            {
                OnMessage(deleted.TextMessage, MessageSensitivity.Low);
                return;
            }
            SaveAdjustmentItems();
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }
        #endregion

        #region Totals
        /// <summary>
        /// The total of the priced rooms, before adjustments.
        /// </summary>
        public float TotalPrice { get; set; }

        /// <summary>
        /// TotalPrice with the loss's adjustments that are no tax.
        /// </summary>
        public double GrandTotal
        {
            get { return PADDataManager.PricingUtil.LossAdjustmentUtil.GetGrandTotal(CurrentLoss.GlobalId, TotalPrice); }
        }

        /// <summary>
        /// The tax of GrandTotal; null when the loss has no tax adjustment.
        /// </summary>
        public double? TaxTotal
        {
            get { return PADDataManager.PricingUtil.LossAdjustmentUtil.GetTaxTotal(CurrentLoss.GlobalId, GrandTotal); }
        }

        public double? FinalTotal
        {
            get { return GrandTotal + (TaxTotal ?? 0); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Reads the estimate; its amounts give TotalPrice, and the loss's adjustments are read again.
        /// </summary>
        private void LoadEstimate()
        {
            Estimate = PADDataManager.PricingUtil.GetEstimate(CurrentLoss.GlobalId).Rows.Cast<DataRow>().Select(row => new CustomPriceSavedItem(row)).ToList();
            TotalPrice = (float)Estimate.Sum(item => item.Amount.Value);
            _estimatedAdjustment = null;
            _estimatedTaxAdjustment = null;
        }

        private List<AdjustmentItem> LossAdjustments(bool isTax)
        {
            return PADDataManager.PricingUtil.LossAdjustmentUtil.GetAdjustments(CurrentLoss.GlobalId).Rows.Cast<DataRow>()
                .Select(row => new AdjustmentItem(row) { IsChecked = true }).Where(item => item.IsTax == isTax).ToList();
        }

        private void OnDataLoad(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnMessage(string message, MessageSensitivity sensitivity)
        {
            if (MethodInvoker != null)
                MethodInvoker(message, sensitivity);
        }
        #endregion
    }
}
