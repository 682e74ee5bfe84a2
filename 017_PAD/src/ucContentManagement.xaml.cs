/*
 * A WPF panel that works on one loss. When it loads, it binds its main grid to a ContentModel and
 * starts the content filter on Saved Items. It also tells the host through the LicenceException
 * callback whether the asset add-on is installed. The model is built lazily from the Loss
 * property, so the host should set Loss before the panel loads. Messages raised by the model pass
 * through OnInvokeMessage to the handlers subscribed to InvokeMessage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PADViewModel;
using PAD.DataAccessors;
using PAD.Wizards;
using PredictADry.BizLogic.Services;

namespace PAD
{
    /// <summary>
    /// Interaction logic for ucContentManagement.xaml
    /// </summary>
    public partial class ucContentManagement : UserControl, PAD.Mitigation.ILoss
    {
        #region Fields / Properties 

        private ContentModel _model;

        enum etViewType
        {
            WRK_ = 0, CAT_ = 1, REF_ = 2, SAV_ = 3, MACRULE_ = 4, MACITEM_ = 5, SEARCH_ = 6, NONE = 7, FORMS = 8
        }

        private etViewType _pageView = etViewType.NONE;
        #endregion

        #region == Constructor

        public ucContentManagement()
        {
            InitializeComponent();

            // The shared style dictionary is merged only when Utils returns one; with null, the
            // control keeps its own resources.
            ResourceDictionary styleResource = Utils.GetStyleResource();
            if (styleResource != null)
                this.Resources.MergedDictionaries.Add(styleResource);
        }

        /// <summary>
        /// Gets and Sets the License exception
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }
 
        #endregion

        #region == Methods 

        private void Window_Loaded(object sender, RoutedEventArgs e)
        { 
            grdMain.DataContext = Model;
            // Setting IsChecked raises Checked at once, so rad_Checked runs here and sets the
            // model's filter to SavedItems.
            radSavedItems.IsChecked = true;

            if (LicenceException != null)
            {
                // The ShadowAdjuster licence flag reported to the host is simply whether Utils
                // reports the asset add-on as installed.
                if (Utils.IsAssetInstalled)
                    LicenceException(LicenceOptions.ShadowAdjuster, true);
                else
                    LicenceException(LicenceOptions.ShadowAdjuster, false);
            }
              
        }

        #endregion

        #region ILoss Implementation

        /// <summary>
        /// ILoss implementation.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }

        private event PAD.Mitigation.InvokeMessageDelegate _invokeMessage;
        /// <summary>
        /// ILoss implementation.
        /// </summary>
        public event PAD.Mitigation.InvokeMessageDelegate InvokeMessage
        {
            add { this._invokeMessage += value; }
            remove { this._invokeMessage -= value; }
        }
        /// <summary>
        /// ILoss implementation.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, PAD.Mitigation.MessageSensitivity sensitivity)
        {
            // With no subscribers the event field is null, and the message is dropped.
            if (this._invokeMessage != null)
                this._invokeMessage(message, sensitivity);
        }

        #endregion

        #region Fields / Properties
 
        public ContentModel Model
        {
            get
            {
                if (this._model == null)
                {
                    // The model captures whatever Loss holds at this first read; a Loss assigned
                    // later does not reach an already built model.
                    this._model = new ContentModel(this.Loss, PADDataManager.DataUtil);
                    // Model messages reach subscribers added even after this point, because
                    // OnInvokeMessage reads the event field on each call.
                    this._model.Invoker = new ContentModel.MessageInvoker(this.OnInvokeMessage);
                }
                return this._model;
            }
            // A model assigned here is used as given; the getter attaches an Invoker only to
            // models it creates itself.
            set { this._model = value; }
        }
  
        private RadioButton CurrentButton { get; set; }
        private ucSmartLoss SmartModule { get; set; }

        private etViewType PageView
        {
            get { return _pageView; }
            set { _pageView = value; }
        }

        #endregion

        #region == USER Interface == 

        private void rad_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            // Each radio button's Tag names a filter member, matched ignoring case; for example,
            // Tag "Category" sets ContentFilterType to Category. A Tag that names no member makes
            // Enum.Parse throw ArgumentException.
            this.Model.ContentFilterType = (ContentModel.CntFilterType)Enum.Parse(typeof(ContentModel.CntFilterType), rb.Tag.ToString(), true);
        }

        private void btnSaveNewItem_Click(object sender, RoutedEventArgs e)
        {
            this.Model.AddItem(txt_addnewnotes.GetText(), chkDamage.IsChecked == true);
            txt_addnewnotes.SetText(string.Empty);
        }
 
        #endregion

        

    }
}
