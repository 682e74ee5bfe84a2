/*
 * A WPF user control that shows a loss's class and category areas through a lazily built
 * ClassCategoryModel and connects that model to the host's licence callback, workflow-status
 * action and message event. When the control loads, it reports licence state, binds grdMain to the
 * model and copies the current floor selection. Loss, UpdateWorkflowStatus and the callbacks must
 * be set before Loaded, because the model captures them when it is first created. Small popups let
 * the user pick or type a percentage, and the Q toggle opens a modal helper for one area. Dispose
 * detaches the price list and disposes the model.
 */
using PAD.DataAccessors;
using PADViewModel;
using PADViewModel.Estimates;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace PAD.Wizards
{
  /// <summary>
  /// Interaction logic for ucCategoryClass.xaml
  /// </summary>
  public partial class ucCategoryClass : UserControl, Mitigation.ILoss, IUpdateStatus, IDisposable
  {
    #region Initialization
    /// <summary>
    /// LossId and CurrentLoss dereference this field, so reading them before Loss is assigned
    /// throws.
    /// </summary>
    private PredictADry.BizLogic.Loss _loss = null;

    public ucCategoryClass()
    {
      InitializeComponent();

      var res = Utils.GetStyleResource();
      // The shared style dictionary is merged only when one is returned.
      if (res != null) { this.Resources.MergedDictionaries.Add(res); }
    }

    public Action<LicenceOptions, bool> LicenceException { get; set; }

    void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      try
      {
        "ucCategoryClass Loaded is called".LogThis();
        // Only when the host supplied a licence callback does the grid's enabled state follow
        // whether mitigation is installed, and the callback is told that state for the Estimate
        // option.
        if (LicenceException != null)
        {
          grdMain.IsEnabled = Utils.IsMitigationInstalled;
          LicenceException(LicenceOptions.Estimate, Utils.IsMitigationInstalled);
        }
        // Reading ClassCategoryAreasModel here creates the model on first use, with the current
        // Loss, Dispatcher and UpdateWorkflowStatus.
        grdMain.DataContext = this.ClassCategoryAreasModel;
        // A selection assigned earlier is kept when the factory has none.
        if (WindowFactory.CurrentFloorSelection != null)
        {
          CurrentFloorSelectionEventArgs = WindowFactory.CurrentFloorSelection;
        }
      }
      catch (Exception ex)
      {
        ex.LogThis();
      }
    }

    public PredictADry.BizLogic.Loss Loss { get { return _loss; } set { _loss = value; } }
    private event Mitigation.InvokeMessageDelegate _invokeMessage;
    /// <summary>
    /// The custom accessors forward to the private event so that OnInvokeMessage can raise it.
    /// </summary>
    public event Mitigation.InvokeMessageDelegate InvokeMessage
    {
      add
      {
        _invokeMessage += value;
      }
      remove
      {
        _invokeMessage -= value;
      }
    }

    public string LossId { get { return Loss.GlobalId; } }

    private PredictADry.BizLogic.Loss CurrentLoss
    {
      get
      {
        // This fetches the loss from the loss explorer by GlobalId instead of returning the held
        // instance.
        return PADDataManager.DataUtil.LossExplorer.GetLoss(Loss.GlobalId);
      }
    }

    protected DataManager DataUtil
    {
      get { return PADDataManager.DataUtil; }
    }

    protected DryArea AreaUtil
    {
      get { return DataUtil.AreaUtil; }
    }

    /// <summary>
    /// UpdateWorkflowStatus
    /// </summary>
    public Action UpdateWorkflowStatus { get; set; }

    /// <summary>
    /// PAD.Loss.ucLossExplorer
    /// </summary>
    public Loss.ucLossExplorer LossModule { get; set; }

    /// <summary>
    /// LoadContentMethod in Main xaml is registerd with this method
    /// </summary>
    public Action<string> LoadContentMethod { get; set; }

    public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

    #endregion Initialization

    #region ViewModels
    private ClassCategoryModel _classcategorymodel = null;

    public ClassCategoryModel ClassCategoryAreasModel
    {
      get
      {
        if (_classcategorymodel == null)
        {
          _classcategorymodel = new ClassCategoryModel(this.Loss, OnInvokeMessage, this.Dispatcher, PADDataManager.DataUtil);
          // The action is copied only at creation, so reassigning UpdateWorkflowStatus later does
          // not reach an existing model.
          _classcategorymodel.UpdateWorkflowStatus = this.UpdateWorkflowStatus;
        }
        return _classcategorymodel;
      }
      // Setting null lets the next read build a fresh model.
      set { _classcategorymodel = value; }
    }
    #endregion ViewModels

    #region Public Methods

    public void OnUpdateWorkflowStatus()
    {
      if (UpdateWorkflowStatus != null) UpdateWorkflowStatus();
    }

    protected virtual void OnInvokeMessage(string message, Mitigation.MessageSensitivity sensitivity)
    {
      if (_invokeMessage != null) _invokeMessage(message, sensitivity);
    }

    #endregion Public Methods

    #region Event

    private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // The string names the content the host should load; there is no null check on
      // LoadContentMethod.
      LoadContentMethod("FLOORPLANNER");
    }
    #endregion Event

    public void Dispose()
    {
      try
      {
        // The list is detached from its template and items before the model it shows is disposed.
        lst_dispPricelist.ItemTemplate = null;
        lst_dispPricelist.ItemsSource = null;

        // This goes through the getter, so a second Dispose builds a new model and then disposes
        // it.
        this.ClassCategoryAreasModel.Dispose();
        this.ClassCategoryAreasModel = null;
      }
      catch (Exception ex)
      {
        ex.LogThis();
      }
    }

    #region Calculator

    /// <summary>
    /// Handler for the calculator being closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void cbLinear_CalculatorClosed(object sender, System.EventArgs e)
    {
    }

    #endregion Calculator

    private void ToggleButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        var tbtn = sender as System.Windows.Controls.Primitives.ToggleButton;
        // For example, Content "25%" becomes "25" and 25f is stored in Tag. Any failure, such as
        // non-numeric text or no Popup ancestor, is swallowed and leaves the popup open.
        float percentage = (float)Convert.ToDouble(tbtn.Content.ToString().Replace("%", ""));
        tbtn.Tag = percentage;

        var pup = Utils.TryFindParent<System.Windows.Controls.Primitives.Popup>(tbtn);
        pup.IsOpen = false;
      }
      catch
      {
        //resume..
      }
    }

    private void ToggleButtonQ_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        System.Windows.Controls.Primitives.ToggleButton tbtn = sender as System.Windows.Controls.Primitives.ToggleButton;
        // This is the same as the handler above, but Tag holds a double here, so readers of Tag
        // must expect that type.
        double percentage = (double)Convert.ToDouble(tbtn.Content.ToString().Replace("%", ""));
        tbtn.Tag = percentage;

        System.Windows.Controls.Primitives.Popup pup = Utils.TryFindParent<System.Windows.Controls.Primitives.Popup>(tbtn);
        pup.IsOpen = false;
      }
      catch
      {
        //resume..
      }
    }

    private void txtLinear_KeyUp(object sender, KeyEventArgs e)
    {
      try
      {
        // Only Return closes the popup; the typed value is checked in txtLinear_LostFocus.
        if (e.Key == Key.Return)
        {
          TextBox sndr = sender as TextBox;
          var pup = Utils.TryFindParent<System.Windows.Controls.Primitives.Popup>(sndr);
          pup.IsOpen = false;
        }
      }
      catch
      {
        //resume now.
      }
    }

    private void txtLinear_LostFocus(object sender, RoutedEventArgs e)
    {
      var txtbox = sender as TextBox;
      // If parsing fails, 100 stays as the value and the text is restored from Tag, formatted as a
      // float.
      double percentage = 100;
      try
      {
        percentage = Convert.ToDouble(txtbox.Text);
      }
      catch
      {
        txtbox.Text = ((float)Convert.ToDouble(txtbox.Tag)).ToString(); ;
      }

      // Only the upper bound is enforced: "150" becomes "100".
      if (percentage > 100)
      {
        txtbox.Text = "100";
      }

      var pup = Utils.TryFindParent<System.Windows.Controls.Primitives.Popup>(txtbox);
      pup.IsOpen = false;
    }


    private void pup_Opened(object sender, System.EventArgs e)
    {
    }

    private void txtLinear_GotFocus(object sender, RoutedEventArgs e)
    {
    }

    private void tbtnQ_Checked(object sender, RoutedEventArgs e)
    {
      var tbtn = sender as System.Windows.Controls.Primitives.ToggleButton;
      // Tag must hold the ClassCategoryItem, which is marked checked before the helper opens.
      var area = tbtn.Tag as ClassCategoryItem;
      area.IsChecked = true;

      ucAreaHelper helper = new ucAreaHelper(this.Loss, area, "CLASSCAT");
      HelperWindow objWindow = new HelperWindow("Class Determination Helper", helper);

      // ShowDialog blocks until the helper closes, and the toggle is then unchecked so it can be
      // clicked again.
      objWindow.ShowDialog();

      tbtn.IsChecked = false;
    }
  }
}
