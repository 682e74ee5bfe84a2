/*
 * Builds WPF input forms from a FormDataItem. GetMainDockPanel makes a dock panel with a bound
 * title and a three-column grid, where each data item gets a caption and an editor control. Items
 * that have no value first get one from a data-table lookup, decoded for certain attribute codes
 * and converted to the item's Value type. Each item is wrapped in a Packet kept in Elements, and
 * its property changes go to ditem_PropertyChanged, which runs field expressions to show or hide
 * other packets and may raise a confirmation popup whose notes are stored as a Comment in
 * AllComments. Resources, Loss and Model must be set before a form is built, because building
 * reads all three.
 */
using ZenveTo.DynamicForms;
using Microsoft.Windows.Controls;
using PAD.ValueConverters;
using static PAD.DataAccessors.PADDataManager;
using PADViewModel;
using PredictADry.BizLogic;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using TextCalc;

namespace PAD.DataAccessors
{
    using Loss = PredictADry.BizLogic.Loss;

    /// <summary>
    /// Holds the state shared by the builder and the change handler: Elements collects a Packet for
    /// every built item, including items of nested forms. CurrentForm names the form whose items
    /// the visibility rules scan.
    /// </summary>
    public class FormProviders
    {
        /// <summary>
        /// Backing list for Elements; it stays null until Elements is first read.
        /// </summary>
        private List<Packet> _elements;
        /// <summary>
        /// Backing collection for AllComments, created on first read.
        /// </summary>
        private ObservableCollection<Comment> _allComments;
        /// <summary>
        /// Cached converter for VisConverter, created on first read and then reused.
        /// </summary>
        private IValueConverter _converter;

        /// <summary>
        /// Source of every brush, style and effect looked up by key. Each lookup is cast with "as",
        /// so a key holding another type gives null to the control.
        /// </summary>
        public ResourceDictionary Resources { get; set; }
        /// <summary>
        /// Its GlobalId is the project id for value lookups, expression lookups, confirmation-text
        /// lookups and new comments, so it must be set before building.
        /// </summary>
        public Loss Loss { get; set; }
        /// <summary>
        /// The value loader reads CurrentForm.Form.FormType and ParentId from it to choose the
        /// project id.
        /// </summary>
        public SmartFormModel Model { get; set; }

        /// <summary>
        /// Set by GetMainDockPanel and restored after each nested form. SearchAndSetVisibility
        /// returns no messages and changes nothing while it is null.
        /// </summary>
        public FormDataItem CurrentForm { get; set; }

        /// <summary>
        /// The getter never returns null: it creates an empty list on demand, so callers can Add
        /// without checking.
        /// </summary>
        public List<Packet> Elements
        {
            get
            {
                _elements = _elements ?? new List<Packet>();
                return _elements;
            }
            private set
            {
                _elements = value;
            }
        }

        /// <summary>
        /// Leaves the backing field null; the first read of Elements creates the list.
        /// </summary>
        public FormProviders()
        {
            Elements = null;
        }

        /// <summary>
        /// Returns an empty grid with a uniform margin of 4; callers may override the margin
        /// afterwards.
        /// </summary>
        public Grid GetGrid()
        {
            Grid rootgrid = new Grid();
            rootgrid.Margin = new Thickness(4);
            return rootgrid;
        }

        /// <summary>
        /// Builds the whole form: title, then one grid row per item, then a synthetic "OnInit"
        /// change for every item so the visibility rules act on the loaded values before display.
        /// Nested forms are built by calling this method again, and their packets land in the same
        /// Elements list.
        /// </summary>
        internal DockPanel GetMainDockPanel(FormDataItem currentForm)
        {
            DockPanel dpMain = new DockPanel();

            TextBlock lblInstructions = GetInstructionTextBlock();
            // The title text is bound two-way to currentForm.Description, so it follows later
            // changes to that property.
            SetBinding(TextBlock.TextProperty, lblInstructions, "Description", currentForm);
            lblInstructions.HorizontalAlignment = HorizontalAlignment.Center;

            lblInstructions.FontSize = 24;
            lblInstructions.FontWeight = FontWeights.Bold;
            lblInstructions.Foreground = Resources["defForegroundDarkBrush"] as Brush;
            dpMain.VerticalAlignment = VerticalAlignment.Top;
            dpMain.Children.Add(lblInstructions);

            DockPanel.SetDock(lblInstructions, Dock.Top);

            #region "Body"

            // Set before the loop because the nested-form branch calls this method again and
            // overwrites it, after which the branch restores it.
            CurrentForm = currentForm;
            Grid grdMain = GetGrid();
            grdMain.Margin = new Thickness(2, 2, 2, 2);

            grdMain.HorizontalAlignment = HorizontalAlignment.Center;
            grdMain.VerticalAlignment = VerticalAlignment.Top;

            // Three auto-width columns: the caption column and the editor column are at least 300
            // wide, the third at least 50. No control here goes into the third column, so it only
            // reserves space on the right.
            for (int i = 0; i < 3; i++)
            {
                ColumnDefinition colDef = new ColumnDefinition();
                colDef.Width = new GridLength(1, GridUnitType.Auto);
                if (i < 2)
                    colDef.MinWidth = 300;
                else
                    colDef.MinWidth = 50;
                grdMain.ColumnDefinitions.Add(colDef);
            }

            // With null DataItems the grid keeps its columns but has no rows, and the method
            // returns just the title and an empty grid.
            if (currentForm.DataItems != null)
            {
                //Add buffer define beforehand to find the number of rows

                for (int j = 0; j < currentForm.DataItems.Count; j++)
                {
                    // One row is pre-created per item so that an item whose Row equals its list
                    // index has a row waiting for it.
                    AddNewRowDefination(grdMain);
                }

                for (int n = 0; n < currentForm.DataItems.Count; n++)
                {
                    IDataItem ditem = currentForm.DataItems[n];

                    if (ditem != null)
                    {
                        UIElement captionelem = null;
                        UIElement dataelem = null;

                        // An item whose Row does not match its index gets a new row appended and
                        // its Row rewritten to it. With three items, an item at index 1 with Row 5
                        // gets Row 3, the fourth row, and the pre-made row 1 stays empty. The new
                        // Row is written back into the data item.
                        if (ditem.Row != n)
                        {
                            AddNewRowDefination(grdMain);
                            ditem.Row = grdMain.RowDefinitions.Count - 1;
                        }

                        Button btnHelp = null;

                        // Any failure in the lookup, decoding or conversion is swallowed, and the
                        // item keeps the value it already had.
                        try
                        {
                            //Revised for Encrypted fields handling
                            string strValue = string.Empty;

                            // Only items with no ObjectValue and a non-empty attribute code are
                            // looked up; others keep their current value.
                            if (ditem.ObjectValue == null)
                            {
                                if (!String.IsNullOrEmpty(ditem.DataField.AttributeCode))
                                {
                                    string projectId = this.Loss.GlobalId;
                                    // FormType is upper-cased, so the match ignores case. Every
                                    // form type other than LINEITEM ends up with Loss.GlobalId,
                                    // the same value the variable starts with.
                                    switch (Model.CurrentForm.Form.FormType.ToUpper())
                                    {
                                        case "LOSS":
                                        case "LOSSPROPERTIES":
                                            projectId = this.Loss.GlobalId;
                                            break;

                                        case "LINEITEM":
                                            projectId = Model.ParentId;//For this LineItem Form we need to send the LineItem GUID and not the parents(LOSS) GLOBALID.
                                            break;
                                        default:
                                            projectId = this.Loss.GlobalId;
                                            break;
                                    }

                                    // Requests the attribute column plus the ISDATAENCRYPTED and
                                    // ENCRYPTIONLEVEL columns as a comma-separated list; only the
                                    // first returned row is read.
                                    DataTable dt = DataUtil.WorkAuthorizationUtils.SmartFormTemplateWithReplaceValue(projectId, ditem.DataField.DataSourceName, (ditem.DataField.AttributeCode + ",ISDATAENCRYPTED,ENCRYPTIONLEVEL "));
                                    if (dt.Rows.Count > 0)
                                    {
                                        // The column is read by the attribute code itself, so the
                                        // code must match a column name in the returned table.
                                        strValue = dt.Rows[0][ditem.DataField.AttributeCode].ToString();

                                        //is it encrypted
                                        bool isDataEncrypted = false;
                                        // If the flag column is missing or not convertible to a
                                        // boolean, the exception is swallowed and the raw text
                                        // from the row is kept.
                                        try
                                        {
                                            isDataEncrypted = Convert.ToBoolean(dt.Rows[0]["ISDATAENCRYPTED"]);
                                            if (isDataEncrypted)
                                            {
                                                // Only these listed attribute codes are passed to
                                                // DecodeFrom64 with the row's encryption level; any
                                                // other code keeps its raw text even when the row is
                                                // flagged.
                                                switch (ditem.DataField.AttributeCode.ToUpper())
                                                {
                                                    case "ON":
                                                    case "CN":
                                                    case "OA":
                                                    case "OC":
                                                    case "OS":
                                                    case "OZ":
                                                    case "OCT":
                                                    case "OP":
                                                    case "CON":
                                                    case "OWM":
                                                    case "OWE":
                                                        strValue = ZenveTo.Common.Utils.Encodings.DecodeFrom64(strValue, dt.Rows[0]["ENCRYPTIONLEVEL"].ToString());
                                                        break;
                                                }
                                            }
                                        }
                                        catch { }


                                    }
                                }
                            }

                            // An empty or unset string skips the assignment, so the item's
                            // existing Value survives.
                            if (!string.IsNullOrEmpty(strValue))
                            {
                                //Revised for all Data types.
                                System.Reflection.PropertyInfo propInfo = ditem.GetType().GetProperty("Value");

                                if (propInfo != null)
                                {
                                    var type = propInfo.PropertyType;
                                    object convertedValue = Convert.ChangeType(strValue, type);

                                    propInfo.SetValue(ditem, convertedValue, null);
                                }
                            }
                        }
                        catch
                        { }

                        // Labels have no caption element; the label grid spans the caption and
                        // editor columns.
                        if (ditem is LabelDataItem)
                        {
                            LabelDataItem lditem = ditem as LabelDataItem;

                            Grid grdLabel = GetLabel(lditem);

                            dataelem = grdLabel;
                            grdMain.Children.Add(grdLabel);
                            Grid.SetRow(grdLabel, lditem.Row);
                            Grid.SetColumn(grdLabel, 0);
                            Grid.SetColumnSpan(grdLabel, 2);
                        }

                        // A TextField of type "DATE" gets the narrow text box and has its
                        // Description forced to "DATE". Any other text field gets the full-width
                        // box, with read-only taken from the field definition.
                        if (ditem is TextDataItem)
                        {
                            TextField text = ditem.DataField.Properties as TextField;
                            if (text.Type == "DATE")
                            {
                                captionelem = WriteCaption(grdMain, ditem);
                                TextDataItem tditem = ditem as TextDataItem;
                                tditem.Description = "DATE";
                                TextBox txtData = GetSmallTextBox(tditem);
                                dataelem = txtData;
                                grdMain.Children.Add(txtData);
                                Grid.SetRow(txtData, tditem.Row);
                                Grid.SetColumn(txtData, 1);
                            }
                            else
                            {
                                captionelem = WriteCaption(grdMain, ditem);
                                TextDataItem tditem = ditem as TextDataItem;
                                TextBox txtData = GetTextBox(tditem);
                                dataelem = txtData;
                                grdMain.Children.Add(txtData);
                                Grid.SetRow(txtData, tditem.Row);
                                Grid.SetColumn(txtData, 1);
                                bool readonlyStatus = false;
                                // IsReadOnly is nullable; reading Value when it is null throws,
                                // the catch keeps false, and the box stays editable.
                                try
                                {
                                    readonlyStatus = ditem.DataField.IsReadOnly.Value;
                                }
                                catch
                                {
                                }

                                txtData.IsReadOnly = readonlyStatus;
                            }
                        }
                        // The text proxy shows the date as month/day/year with a 12-hour time and
                        // an AM/PM marker.
                        if (ditem is DateDataItem)
                        {
                            captionelem = WriteCaption(grdMain, ditem);

                            DateDataItem dtditem = ditem as DateDataItem;

                            TextDataItem dtpDateTime = new TextDataItem();
                            dtpDateTime.Description = "DATE";
                            dtpDateTime.Value = dtditem.Value.ToString("MM/dd/yyyy hh:mm tt");
                            // The text box edits this text item: a valid date typed there becomes the date item's value.
                            dtpDateTime.IsInitialized = true;
                            dtpDateTime.PropertyChanged += (s, args) =>
                            {
                                DateTime typed;
                                // The small text box binding updates on lost focus, so the date
                                // item changes only when focus leaves. Text that DateTime.TryParse
                                // rejects under the current culture leaves the date unchanged.
                                if (args.PropertyName == "Value" && DateTime.TryParse(dtpDateTime.Value, out typed))
                                    dtditem.Value = typed;
                            };
                            TextBox dtpData = GetSmallTextBox(dtpDateTime);

                            dataelem = dtpData;
                            grdMain.Children.Add(dtpData);
                            Grid.SetRow(dtpData, dtditem.Row);
                            Grid.SetColumn(dtpData, 1);
                        }

                        if (ditem is TimeDataItem)
                        {
                            captionelem = WriteCaption(grdMain, ditem);

                            TimeDataItem ttditem = ditem as TimeDataItem;

                            WPFWindow.ucTimePicker tdp = GetTime(ttditem);

                            dataelem = tdp;
                            grdMain.Children.Add(tdp);
                            Grid.SetRow(tdp, ttditem.Row);
                            Grid.SetColumn(tdp, 1);
                        }

                        // No caption is written, because the check box shows the item's Caption as
                        // its own content; it spans both columns.
                        if (ditem is CheckDataItem)
                        {
                            CheckDataItem cditem = ditem as CheckDataItem;

                            CheckBox chkData = GetCheckBox(cditem);
                            chkData.HorizontalAlignment = HorizontalAlignment.Left;
                            chkData.VerticalAlignment = VerticalAlignment.Top;
                            chkData.VerticalContentAlignment = VerticalAlignment.Top;
                            dataelem = chkData;
                            grdMain.Children.Add(chkData);
                            Grid.SetRow(chkData, cditem.Row);
                            Grid.SetColumn(chkData, 0);
                            Grid.SetColumnSpan(chkData, 2);
                        }

                        if (ditem is NumericDataItem)
                        {
                            captionelem = WriteCaption(grdMain, ditem);
                            NumericDataItem determinit = ditem as NumericDataItem;

                            txtCalc calc = GetCalculator(determinit);
                            dataelem = calc;
                            grdMain.Children.Add(calc);
                            Grid.SetRow(calc, ditem.Row);
                            Grid.SetColumn(calc, 1);
                        }

                        // The radio item's Type chooses the control: RADIO gives a group box
                        // spanning both columns with the caption as its header, VERTICALLIST a
                        // captioned list box, DROPDOWNLIST a captioned combo box. Any other type
                        // adds no control and leaves the data element null.
                        if (ditem is RadioDataItem)
                        {
                            RadioDataItem rd = ditem as RadioDataItem;

                            switch (rd.Type)
                            {
                                case FieldTypes.RADIO:
                                    GroupBox rgb = GetRadioList(rd);
                                    dataelem = rgb;
                                    grdMain.Children.Add(rgb);
                                    Grid.SetRow(rgb, ditem.Row);
                                    Grid.SetColumn(rgb, 0);
                                    Grid.SetColumnSpan(rgb, 2);
                                    break;

                                case FieldTypes.VERTICALLIST:
                                    captionelem = WriteCaption(grdMain, ditem);

                                    ListBox vlist = GetListBox(rd);
                                    dataelem = vlist;
                                    grdMain.Children.Add(vlist);
                                    Grid.SetRow(vlist, ditem.Row);
                                    Grid.SetColumn(vlist, 1);
                                    break;

                                case FieldTypes.DROPDOWNLIST:
                                    captionelem = WriteCaption(grdMain, ditem);

                                    ComboBox cmb = GetDropDown(rd);
                                    dataelem = cmb;
                                    grdMain.Children.Add(cmb);
                                    Grid.SetRow(cmb, ditem.Row);
                                    Grid.SetColumn(cmb, 1);
                                    break;
                            }
                        }

                        // The recursive call builds the nested form, adds its packets to Elements
                        // and fires its OnInit pass, then CurrentForm is reset to the outer form.
                        // The nested panel spans both columns on a red background.
                        if (ditem is NestedFormDataItem)
                        {
                            NestedFormDataItem nfd = ditem as NestedFormDataItem;

                            DockPanel dp = GetMainDockPanel(nfd.NestedFormData);
                            CurrentForm = currentForm;

                            dp.Background = new SolidColorBrush(Colors.Red);

                            grdMain.Children.Add(dp);
                            Grid.SetRow(dp, ditem.Row);
                            Grid.SetColumnSpan(dp, 2);
                            Grid.SetColumn(dp, 0);
                        }

                        // Gives an unset check item its default value, so the OnInit pass
                        // evaluates rules against it.
                        if (ditem is CheckDataItem)
                        {
                            CheckDataItem checkditem = ditem as CheckDataItem;
                            if (!checkditem.HasData)
                            {
                                checkditem.Value = checkditem.DefaultValue;
                            }
                        }

                        // Non-radio items lose any handler so the subscription below always
                        // attaches ditem_PropertyChanged to them. Radio items subscribe only when
                        // their own handler is already null.
                        if (!(ditem is RadioDataItem))
                            ditem.CurrentHandler = null;

                        // The packet links caption, editor and item for later visibility changes.
                        // The caption is null for labels, check boxes and radio groups, and the
                        // editor is null for nested forms and unknown radio types.
                        Packet pktElement = new Packet()
                        {
                            CaptionElement = captionelem,
                            DataElement = dataelem,
                            DataItem = ditem,
                        };

                        // Applies the item's own Visibility flag before any rules run.
                        pktElement.SetVisible(ditem.Visibility);

                        Elements.Add(pktElement);
                        if (ditem.CurrentHandler == null)
                            ditem.PropertyChanged += ditem_PropertyChanged;
                    }
                }
            }

            dpMain.Children.Add(grdMain);
            DockPanel.SetDock(grdMain, Dock.Top);

            #endregion

            // Runs the change handler directly for each item with "OnInit", which evaluates
            // visibility rules but never raises popups, because only "Value" enables them. Items
            // without a subscription are still reached here.
            if (CurrentForm.DataItems != null)
                foreach (var item in CurrentForm.DataItems)
                    ditem_PropertyChanged(item, new PropertyChangedEventArgs("OnInit"));

            return dpMain;
        }

        /// <summary>
        /// The getter never returns null: assigning null makes the next read create a new empty
        /// collection.
        /// </summary>
        public ObservableCollection<Comment> AllComments
        {
            get
            {
                return _allComments = _allComments ?? new ObservableCollection<Comment>();
            }
            set
            {
                _allComments = value;
            }
        }

        #region "Value Changed"

        /// <summary>
        /// Only "Value" and "OnInit" changes do work. The item's expressions are fetched for the
        /// loss and applied through its packet, and any popup messages are shown in the shared
        /// message window. On Confirm, the notes are stored as the item's comment. Afterwards,
        /// every item whose visibility the rules changed is run again with "OnInit", so chained
        /// rules cascade.
        /// </summary>
        private void ditem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IDataItem dItem = sender as IDataItem;
            bool _showallmessage = false;
            List<IDataItem> VisibilityChecks = new List<IDataItem>();

            switch (e.PropertyName)
            {
                case "OnInit":
                case "Value":
                    try
                    {

                        List<FieldExpression> expressions = dItem.GetAssociatedFields(Loss.GlobalId);
                        // Packets are matched by item Id; an item built by another provider has no
                        // packet here and is skipped.
                        Packet found = Elements.FirstOrDefault(item => item.DataItem.Id.Equals(dItem.Id));

                        if (found != null)
                        {
                            // Popup expressions are collected only when the property name is
                            // "Value", so typing can raise a dialog but building the form cannot.
                            List<FieldExpression> messages = SearchAndSetVisibility(expressions, dItem, found.DataElement, e.PropertyName.Equals("Value"), VisibilityChecks);

                            if (messages.Count > 0)
                            {
                                WPFWindow.wndMessageBox wnd = WPFWindow.wndMessageBox.Instance;
                                ObservableCollection<WPFWindow.InstructionObject> InstructMessages = new ObservableCollection<WPFWindow.InstructionObject>();

                                // The instruction list is filled only when there are several
                                // messages; a single message becomes the dialog text instead. With
                                // two messages, two entries are added, each with the message text
                                // and its FieldId.
                                foreach (FieldExpression expr in messages)
                                {
                                    if (messages.Count > 1)
                                    {
                                        WPFWindow.InstructionObject obj = new WPFWindow.InstructionObject() { Text = expr.ExpressionMessage, Value = expr.FieldId };
                                        InstructMessages.Add(obj);
                                    }
                                }

                                // The record is used only for its FieldId, which becomes the
                                // comment's parent id.
                                FieldRecord record = new FieldRecord(dItem.RecordId, dItem.FieldId, DataUtil.DBFactory);
                                Comment prevComment = dItem.FieldComment;
                                // The previous comment text is shown as the starting notes, so
                                // confirming again edits the same comment.
                                if (prevComment != null)
                                {
                                    wnd.Notes = prevComment.CommentText;
                                }
                                wnd.Instructions = InstructMessages;
                                // Confirm maps to OK and No to Cancel; only OK stores anything.
                                wnd.ButtonTexts.Add("Confirm", MessageBoxResult.OK);
                                wnd.ButtonTexts.Add("No", MessageBoxResult.Cancel);
                                if (messages.Count > 1)
                                {
                                    wnd.ShowDialog("Please consider the following messages", WPFWindow.WindowPopupBoxButton.OKCancel, MessageBoxImage.Question, WPFWindow.DialogStyle.Aero, true);
                                }
                                else
                                {
                                    wnd.ShowDialog(messages[0].ExpressionMessage, WPFWindow.WindowPopupBoxButton.OKCancel, MessageBoxImage.Question, WPFWindow.DialogStyle.Aero, true);
                                }

                                // On OK, an existing comment is reused or a new empty one is
                                // created, then filled with the field id, the loss id, the parent
                                // type and the dialog notes. Contains keeps it from being added
                                // twice. Cancel leaves the item's comment untouched.
                                if (wnd.Result == MessageBoxResult.OK && AllComments != null)
                                {
                                    if (prevComment == null)
                                        prevComment = new Comment("", DataUtil.DBFactory);

                                    prevComment.ParentId = record.FieldId;
                                    prevComment.ProjectId = this.Loss.GlobalId;
                                    prevComment.ParentType = "SMARTITEMS";
                                    prevComment.CommentText = wnd.Notes;
                                    if (!AllComments.Contains(prevComment))
                                        AllComments.Add(prevComment);
                                    dItem.FieldComment = prevComment;
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Failures are logged, and the cascade below still runs for anything
                        // collected before the failure.
                        ex.LogThis();
                    }

                    break;
            }

            //For Visibility Checks
            try
            {
                // Each item whose visibility flipped is re-evaluated with "OnInit", so hiding one
                // field can hide the fields that depend on it in turn. Exceptions in the cascade
                // are swallowed.
                foreach (var item in VisibilityChecks)
                {
                    ditem_PropertyChanged(item, new PropertyChangedEventArgs("OnInit"));
                }
            }
            catch { }
        }

        #endregion

        #region "Generic Methods"

        /// <summary>
        /// Returns the converted value, or the given default on any conversion failure:
        /// GetConverted("42", 0) gives 42, and GetConverted("abc", 0) gives 0.
        /// </summary>
        private T GetConverted<T>(string value, T defaultvalue)
        {
            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch
            {
                return defaultvalue;
            }
        }

        /// <summary>
        /// Does nothing for a null list and adds each item at most once, judged by Equals.
        /// </summary>
        private void AddToList<T>(List<T> items, T item)
        {
            if (items != null && !items.Contains(item))
                items.Add(item);
        }

        #endregion

        /// <summary>
        /// For each expression, finds the target packet and either sets its visibility or, for
        /// popups, collects the expression as a message. Targets whose visibility is about to
        /// change are added to vItems for the caller's cascade.
        /// </summary>
        private List<FieldExpression> SearchAndSetVisibility(List<FieldExpression> expressions, IDataItem dItem, UIElement currentElement, bool flag, List<IDataItem> vItems)
        {
            List<FieldExpression> messages = new List<FieldExpression>();

            if (CurrentForm != null)
            {
                foreach (FieldExpression expression in expressions)
                {
                    IEnumerable<IDataItem> items = CurrentForm.DataItems.Where(e => e.DataField.Id.Equals(dItem.DataField.Id));

                    if (items.Count() > 0)
                    {
                        foreach (IDataItem item in items)
                        {
                            // The target is the first packet whose item FieldId equals the
                            // expression's FieldId. An expression with an empty FieldId matches
                            // the first packet in Elements.
                            Packet element = Elements.FirstOrDefault<Packet>(e => e.DataItem.FieldId.Equals(expression.FieldId) || string.IsNullOrEmpty(expression.FieldId));

                            if (element != null)
                            {
                                switch (expression.Type)
                                {
                                    case "Visibility":
                                        // Evaluator
                                        EvaluateExpression evlator = new EvaluateExpression(dItem);

                                        // The target is shown only when the expression holds and
                                        // the source item is itself visible. A true expression on
                                        // a hidden source gives false, and a false expression
                                        // gives false whatever the source's state.
                                        bool visibility = false;
                                        if (evlator.Evaluate(expression))
                                            visibility = dItem.Visibility;

                                        // The target is queued only when its item's flag differs
                                        // from the new value, so unchanged targets do not trigger
                                        // another pass.
                                        if (element.DataItem.Visibility != visibility)
                                            this.AddToList<IDataItem>(vItems, element.DataItem);

                                        element.SetVisible(visibility);
                                        break;

                                    case "Popup":
                                        // Popups need the "Value" flag, a non-empty message and a
                                        // true expression.
                                        if (flag)
                                        {
                                            string strExpResult = expression.ExpressionMessage;
                                            if (!string.IsNullOrEmpty(strExpResult))
                                            {
                                                EvaluateExpression evaluator = new EvaluateExpression(dItem);
                                                if (evaluator.Evaluate(expression))
                                                {

                                                    try
                                                    {
                                                        string strSRC = "";
                                                        string strREP = "";
                                                        string strMT = "";

                                                        // Each returned row replaces SRCTXT with REPTXT as a
                                                        // whole word. Both strings and the message are
                                                        // upper-cased and padded with spaces, so "Check the
                                                        // pump" with SRCTXT "pump" and REPTXT "fan" becomes
                                                        // "CHECK THE FAN". Once rows exist, the message is
                                                        // upper-cased even without a match. The result is
                                                        // written back into the expression, so it persists.
                                                        DataTable dtConfirmSRCTXT = DataUtil.WorkAuthorizationUtils.GetSmartFormConfirmMsgReplaceData(Loss.GlobalId, expression.Id);
                                                        if (dtConfirmSRCTXT.Rows.Count > 0)
                                                        {
                                                            foreach (DataRow dr in dtConfirmSRCTXT.Rows)
                                                            {
                                                                strSRC = " " + dr["SRCTXT"].ToString().ToUpper() + " ";
                                                                strREP = " " + dr["REPTXT"].ToString().ToUpper() + " ";

                                                                strMT = " " + expression.ExpressionMessage + " ";
                                                                expression.ExpressionMessage = strMT.ToUpper().Replace(strSRC, strREP).Trim();
                                                            }
                                                        }


                                                    }

                                                    catch
                                                    {
                                                    }

                                                    messages.Add(expression);
                                                }
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }



            }

            return messages;
        }

        /// <summary>
        /// Reads a control's current text by field type. Each cast uses "as", so a control of
        /// another type gives null and the member access throws. An unlisted field type gives an
        /// empty string, and an unset check state or date gives empty text.
        /// </summary>
        private string GetValue(IDataItem dItem, UIElement element)
        {
            switch (dItem.DataField.FieldType)
            {
                case FieldTypes.DROPDOWNLIST:
                    return (element as ComboBox).Text;

                case FieldTypes.TEXT:
                    return (element as System.Windows.Controls.TextBox).Text;

                case FieldTypes.NUMERIC:
                    return (element as txtCalc).Message;

                case FieldTypes.CHECKBOX:
                    return (element as System.Windows.Controls.CheckBox).IsChecked.ToString();

                case FieldTypes.DATE:
                    return (element as Microsoft.Windows.Controls.DatePicker).SelectedDate.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Appends one row with the default RowDefinition height; the grid fills rows in the order
        /// they are added.
        /// </summary>
        private void AddNewRowDefination(System.Windows.Controls.Grid grdMain)
        {
            RowDefinition rd = new RowDefinition();
            grdMain.RowDefinitions.Add(rd);
        }

        /// <summary>
        /// Creates one BooleanVisiblityConverter on first read and returns the same instance
        /// afterwards.
        /// </summary>
        public IValueConverter VisConverter
        {
            get
            {
                _converter = _converter ?? new BooleanVisiblityConverter();
                return _converter;
            }
        }

        #region "Delegates"

        /// <summary>
        /// Copies the check box state into the item stored in its Tag. An indeterminate state or a
        /// Tag that is not a check item changes nothing.
        /// </summary>
        private void CheckedChangedUpdater(object sender, RoutedEventArgs e)
        {
            CheckBox current = sender as CheckBox;
            CheckDataItem ditem = current.Tag as CheckDataItem;
            if (ditem != null && current.IsChecked.HasValue)
                ditem.Value = current.IsChecked.Value;
        }

        #endregion

        /// <summary>
        /// Adds the caption to the grid itself, in column 0 of the item's row, and returns it for
        /// the packet. Required items use the dark brush, and captions wrap at 300 units.
        /// </summary>
        private TextBlock WriteCaption(Grid grdMain, IDataItem ditem)
        {
            TextBlock lblCaption = GetTextBlock(ditem);
            lblCaption.Margin = new Thickness(4);
            lblCaption.VerticalAlignment = VerticalAlignment.Top;
            if (ditem.IsRequired)
                lblCaption.Foreground = Resources["defForegroundDarkBrush"] as Brush;
            else
                lblCaption.Foreground = Resources["defForegroundBrush"] as Brush;

            lblCaption.MaxWidth = 300;
            lblCaption.TextWrapping = TextWrapping.Wrap;
            grdMain.Children.Add(lblCaption);
            Grid.SetRow(lblCaption, ditem.Row);
            Grid.SetColumn(lblCaption, 0);
            return lblCaption;
        }

        #region "GetFormProviders"

        /// <summary>
        /// The margin is set twice and the later value of 2 wins. GetMainDockPanel then raises the
        /// size to 24 and makes the text bold for the form title.
        /// </summary>
        internal TextBlock GetInstructionTextBlock()
        {
            TextBlock lbl = new TextBlock();
            lbl.Margin = new Thickness(4);
            lbl.FontFamily = new FontFamily("Calibri");
            lbl.FontSize = 18;
            lbl.HorizontalAlignment = HorizontalAlignment.Center;
            lbl.MaxWidth = 600;
            lbl.TextWrapping = TextWrapping.Wrap;
            lbl.Margin = new Thickness(2);
            return lbl;
        }

        /// <summary>
        /// Uses the effect and border brush from Resources; the border is thicker on the top and
        /// left than on the right and bottom.
        /// </summary>
        internal Border GetInstructionBorder()
        {
            Border bg = new Border();
            bg.BitmapEffect = Resources["ogloweff"] as BitmapEffect;
            bg.HorizontalAlignment = HorizontalAlignment.Center;
            bg.BorderBrush = Resources["DataBlockBorder"] as Brush;
            bg.BorderThickness = new Thickness(1, 1, .4, .4);
            return bg;
        }

        /// <summary>
        /// The caption is copied once, not bound, so a later change to Caption does not update the
        /// text.
        /// </summary>
        internal TextBlock GetTextBlock(IDataItem ditem)
        {
            TextBlock lbl = new TextBlock();
            lbl.Margin = new Thickness(4);
            lbl.VerticalAlignment = VerticalAlignment.Center;
            lbl.Text = ditem.Caption;
            return lbl;
        }

        /// <summary>
        /// The content first holds the default value, then is replaced by a binding to Caption. The
        /// Tag carries the item for CheckedChangedUpdater. Because the handlers are attached before
        /// IsChecked is set, setting it to true raises Checked and writes the same value back to
        /// the item.
        /// </summary>
        internal CheckBox GetCheckBox(CheckDataItem dItem)
        {
            CheckBox chk = new CheckBox();
            chk.Content = dItem.DefaultValue;
            chk.FontSize = 16;
            chk.HorizontalAlignment = HorizontalAlignment.Left;
            chk.Margin = new Thickness(4);
            chk.Tag = dItem;
            SetBinding(CheckBox.ContentProperty, chk, "Caption", dItem);
            SetCheckChanged(chk, dItem, CheckedChangedUpdater);
            if (!dItem.HasData)
                dItem.Value = dItem.DefaultValue;

            chk.IsChecked = new bool?(dItem.Value);
            return chk;
        }





        /// <summary>
        /// Routes both Checked and Unchecked to one handler, which reads IsChecked to tell them
        /// apart.
        /// </summary>
        private void SetCheckChanged(CheckBox checkbox, CheckDataItem ditem, RoutedEventHandler checkedHandler)
        {
            checkbox.Checked += checkedHandler;
            checkbox.Unchecked += checkedHandler;
        }

        /// <summary>
        /// The selected option is the one whose Id equals the radio item's Value, and pos tracks
        /// its index. With three options where the second matches, SelectedIndex becomes 1; with no
        /// match it stays -1. Each item's selection is bound two-way to its option's Value.
        /// </summary>
        internal ListBox GetListBox(RadioDataItem ditem)
        {
            ListBox lbx = new ListBox();
            lbx.Style = Resources["listBasic"] as Style;
            lbx.ItemContainerStyle = Resources["listItemRow"] as Style;
            CheckDataItem sRadio = ditem.RadioItems.FirstOrDefault<CheckDataItem>(item => item.Id.Equals(ditem.Value));
            int pos = -1;
            foreach (CheckDataItem cItem in ditem.RadioItems)
            {
                ListBoxItem lbitem = new ListBoxItem();
                SetBinding(ListBoxItem.ContentProperty, lbitem, "Caption", cItem);
                SetBinding(ListBoxItem.IsSelectedProperty, lbitem, "Value", cItem, true);
                lbx.Items.Add(lbitem);
                pos++;
                if (sRadio != null)
                {
                    if (sRadio.Id.Equals(cItem.Id))
                        lbx.SelectedIndex = pos;
                }
                else
                    lbx.SelectedIndex = -1;
            }

            return lbx;
        }

        /// <summary>
        /// ComboBoxItem derives from ListBoxItem, so the ListBoxItem properties bind here the same
        /// way as in the list box. Selection follows the same index rule.
        /// </summary>
        internal ComboBox GetDropDown(RadioDataItem ditem)
        {
            ComboBox cbx = new ComboBox();
            CheckDataItem sRadio = ditem.RadioItems.FirstOrDefault<CheckDataItem>(item => item.Id.Equals(ditem.Value));
            int pos = -1;
            foreach (CheckDataItem cItem in ditem.RadioItems)
            {
                ComboBoxItem lbitem = new ComboBoxItem();
                SetBinding(ListBoxItem.ContentProperty, lbitem, "Caption", cItem);
                SetBinding(ListBoxItem.IsSelectedProperty, lbitem, "Value", cItem, true);
                cbx.Items.Add(lbitem);
                pos++;
                if (sRadio != null)
                {
                    if (sRadio.Id.Equals(cItem.Id))
                        cbx.SelectedIndex = pos;
                }
                else
                    cbx.SelectedIndex = -1;
            }

            return cbx;
        }

        /// <summary>
        /// Every button gets the item's caption as its group name. Each IsChecked is bound two-way
        /// to its option's Value, so setting IsChecked below also writes true or false into each
        /// option. With no matching option, the buttons keep their bound states.
        /// </summary>
        internal GroupBox GetRadioList(RadioDataItem dItem)
        {
            GroupBox gbx = new GroupBox();
            gbx.Margin = new Thickness(4);
            gbx.Style = Resources["gbSFBasic"] as Style;
            gbx.Header = dItem.Caption;
            StackPanel spnl = new StackPanel();
            spnl.Orientation = System.Windows.Controls.Orientation.Vertical;
            CheckDataItem sRadio = dItem.RadioItems.FirstOrDefault<CheckDataItem>(item => item.Id.Equals(dItem.Value));
            foreach (CheckDataItem cItem in dItem.RadioItems)
            {
                RadioButton rb = GetRadio(cItem, dItem.Caption);
                SetBinding(RadioButton.IsCheckedProperty, rb, "Value", cItem);
                rb.Style = Resources["rbtnBasic"] as Style;
                if (sRadio != null)
                {
                    if (cItem.Id.Equals(sRadio.Id))
                        rb.IsChecked = true;
                    else
                        rb.IsChecked = false;
                }
                spnl.Children.Add(rb);
            }

            gbx.Content = spnl;
            return gbx;
        }


        #region "Common Input Controls"

        /// <summary>
        /// The caption is bound rather than copied, so relabelling the option updates the button.
        /// </summary>
        internal RadioButton GetRadio(CheckDataItem dItem, string GroupName)
        {
            RadioButton rb = new RadioButton();
            rb.Margin = new Thickness(4);
            rb.FontSize = 16;
            rb.Foreground = Resources["defForegroundBrush"] as Brush;
            SetBinding(RadioButton.ContentProperty, rb, "Caption", dItem);
            rb.GroupName = GroupName;
            return rb;
        }

        /// <summary>
        /// Layers the text over a rounded border at 0.3 opacity in the same grid cell. Required
        /// labels are bold and use the dark brush.
        /// </summary>
        internal Grid GetLabel(LabelDataItem dItem)
        {
            Grid grd = new System.Windows.Controls.Grid();
            Border bRect = new System.Windows.Controls.Border();
            bRect.Opacity = .3;
            bRect.CornerRadius = new CornerRadius(4);
            bRect.Background = Resources["defForegroundBrush"] as Brush;
            grd.Children.Add(bRect);
            TextBlock txtMsg = new System.Windows.Controls.TextBlock();
            txtMsg.Text = dItem.Caption;
            if (dItem.IsRequired)
            {
                txtMsg.Foreground = Resources["defForegroundDarkBrush"] as Brush;
                txtMsg.FontWeight = FontWeights.Bold;
            }
            else
                txtMsg.Foreground = Resources["defForegroundBrush"] as Brush;
            txtMsg.MaxWidth = 300;
            txtMsg.FontFamily = new FontFamily("Calibri");
            txtMsg.Margin = new Thickness(2);
            txtMsg.TextWrapping = TextWrapping.Wrap;
            txtMsg.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtMsg.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            grd.Children.Add(txtMsg);
            return grd;
        }

        /// <summary>
        /// The initial default text is replaced once the Value binding is set. For a multiline
        /// field, Enter is accepted and MinHeight 100 outweighs the fixed Height of 40 in layout.
        /// If Properties is not a TextField, the null access is logged and the box stays
        /// single-line.
        /// </summary>
        internal TextBox GetTextBox(TextDataItem dItem)
        {
            TextBox txtBox = new TextBox();
            txtBox.Margin = new Thickness(4);
            txtBox.Text = dItem.DefaultValue;
            txtBox.MinWidth = 300;
            txtBox.Width = 300;
            txtBox.MinHeight = 40;
            txtBox.Height = 40;


            try
            {
                TextField th = dItem.DataField.Properties as TextField;
                if (th.Multiline)
                {
                    txtBox.AcceptsReturn = true;
                    txtBox.MinHeight = 100;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            SetBinding(System.Windows.Controls.TextBox.TextProperty, txtBox, "Value", dItem, true);
            SetBinding(System.Windows.Controls.TextBox.MaxLengthProperty, txtBox, "MaxLength", dItem);
            return txtBox;
        }

        /// <summary>
        /// The same binding as GetTextBox but 170 wide, left-aligned and never multiline; it is
        /// used for date-like text.
        /// </summary>
        internal TextBox GetSmallTextBox(TextDataItem dItem)
        {
            TextBox txtBox = new TextBox();
            txtBox.Margin = new Thickness(4);
            txtBox.Text = dItem.DefaultValue;
            txtBox.MinWidth = 170;
            txtBox.Width = 170;
            txtBox.MinHeight = 40;
            txtBox.Height = 40;
            //textbox smaller width
            txtBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            SetBinding(System.Windows.Controls.TextBox.TextProperty, txtBox, "Value", dItem, true);
            SetBinding(System.Windows.Controls.TextBox.MaxLengthProperty, txtBox, "MaxLength", dItem);
            return txtBox;
        }

        /// <summary>
        /// The calculator's Message is bound to the numeric Value with validation, so the item
        /// updates when focus leaves; input is capped at 15 characters.
        /// </summary>
        internal txtCalc GetCalculator(NumericDataItem dItem)
        {
            txtCalc calc = new txtCalc();
            calc.IsIntergerOnly = dItem.IsIntegerOnly;
            calc.Type = CalculatorType.INSERTANDCALCULATE;
            calc.MaxLength = 15;
            SetBinding(txtCalc.MessageProperty, calc, "Value", dItem, true);
            calc.Margin = new Thickness(0, 4, 0, 4);
            return calc;
        }

        /// <summary>
        /// Binds the display range to the item's MinValue and MaxValue.
        /// </summary>
        internal Microsoft.Windows.Controls.DatePicker GetDateTime2(DateDataItem dItem, TextDataItem tdi)
        {
            Microsoft.Windows.Controls.DatePicker dtp = new Microsoft.Windows.Controls.DatePicker();
            dtp.Margin = new Thickness(2, 4, 2, 4);
            dtp.SelectedDate = new DateTime?(dItem.DefaultValue);
            SetBinding(Microsoft.Windows.Controls.DatePicker.TextProperty, dtp, "Value", dItem, true);
            SetBinding(Microsoft.Windows.Controls.DatePicker.DisplayDateStartProperty, dtp, "MinValue", dItem);
            SetBinding(Microsoft.Windows.Controls.DatePicker.DisplayDateEndProperty, dtp, "MaxValue", dItem);
            SetBinding(Microsoft.Windows.Controls.DatePicker.TextProperty, dtp, "Value", tdi, true);

            // The difference from new DateTime() is zero only when Value is the default DateTime,
            // which is treated as unset and replaced by DefaultValue.
            TimeSpan span = dItem.Value - new DateTime();
            if (span.TotalMilliseconds.Equals(0))
                dtp.SelectedDate = new DateTime?(dItem.DefaultValue);

            return dtp;
        }

        /// <summary>
        /// Also binds the picker's Tag to the item's Description; an unset Value falls back to
        /// DefaultValue as in GetDateTime2.
        /// </summary>
        internal Microsoft.Windows.Controls.DatePicker GetDateTime(DateDataItem dItem)
        {
            Microsoft.Windows.Controls.DatePicker dtp = new Microsoft.Windows.Controls.DatePicker();
            dtp.Margin = new Thickness(2, 4, 2, 4);
            dtp.SelectedDate = new DateTime?(dItem.DefaultValue);

            SetBinding(Microsoft.Windows.Controls.DatePicker.TextProperty, dtp, "Value", dItem, true);
            SetBinding(Microsoft.Windows.Controls.DatePicker.DisplayDateStartProperty, dtp, "MinValue", dItem);
            SetBinding(Microsoft.Windows.Controls.DatePicker.DisplayDateEndProperty, dtp, "MaxValue", dItem);
            SetBinding(FrameworkElement.TagProperty, dtp, "Description", dItem, true);

            TimeSpan span = dItem.Value - new DateTime();
            if (span.TotalMilliseconds.Equals(0))
                dtp.SelectedDate = new DateTime?(dItem.DefaultValue);
            return dtp;
        }

        /// <summary>
        /// Binds the picker's selected time to Value with validation and uses the DatePicker range
        /// properties for MinValue and MaxValue; an unset Value shows DefaultValue.
        /// </summary>
        internal WPFWindow.ucTimePicker GetTime(TimeDataItem dItem)
        {
            WPFWindow.ucTimePicker tdp = new WPFWindow.ucTimePicker();
            tdp.SelectedDateTime = new DateTime?(dItem.DefaultValue);

            SetBinding(WPFWindow.ucTimePicker.SelectedDateTimeProperty, tdp, "Value", dItem, true);
            SetBinding(Microsoft.Windows.Controls.DatePicker.DisplayDateStartProperty, tdp, "MinValue", dItem);
            SetBinding(Microsoft.Windows.Controls.DatePicker.DisplayDateEndProperty, tdp, "MaxValue", dItem);

            TimeSpan span = dItem.Value - new DateTime();
            if (span.TotalMilliseconds.Equals(0))
                tdp.SelectedDateTime = new DateTime?(dItem.DefaultValue);

            return tdp;
        }

        /// <summary>
        /// Copies the date item's default into a new time item and binds the picker to that new
        /// item, so edits stay on the new item and do not reach dtitem.
        /// </summary>
        internal WPFWindow.ucTimePicker GetTimePart(DateDataItem dtitem)
        {
            TimeDataItem tditem = new TimeDataItem();
            tditem.Value = dtitem.DefaultValue;

            WPFWindow.ucTimePicker tdp = new WPFWindow.ucTimePicker();
            tdp.SelectedDateTime = new DateTime?(tditem.DefaultValue);

            SetBinding(WPFWindow.ucTimePicker.SelectedDateTimeProperty, tdp, "Value", tditem, true);

            TimeSpan span = tditem.Value - new DateTime();
            if (span.TotalMilliseconds.Equals(0))
                tdp.SelectedDateTime = tditem.DefaultValue;

            return tdp;
        }

        #endregion


        #endregion

        #region "Set BindingDelegates"

        #region "Binding Methods"

        /// <summary>
        /// Two-way, with the given converter, pushing to the source on every change rather than on
        /// lost focus.
        /// </summary>
        internal System.Windows.Data.Binding SetBinding(DependencyProperty property, FrameworkElement source, string path, object ditem, IValueConverter converter)
        {
            System.Windows.Data.Binding NewBinding = new System.Windows.Data.Binding(path);
            NewBinding.Source = ditem;

            NewBinding.Path = new PropertyPath(path);
            NewBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            NewBinding.Converter = converter;
            NewBinding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;

            source.SetBinding(property, NewBinding);

            return NewBinding;
        }

        /// <summary>
        /// Two-way with the target property's default update trigger; for TextBox.Text that is lost
        /// focus, and for most other properties it is each change.
        /// </summary>
        internal System.Windows.Data.Binding SetBinding(DependencyProperty property, FrameworkElement source, string path, object ditem)
        {
            System.Windows.Data.Binding NewBinding = new System.Windows.Data.Binding(path);

            NewBinding.Source = ditem;

            NewBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            source.SetBinding(property, NewBinding);

            return NewBinding;
        }

        /// <summary>
        /// When validating, the binding checks the source's data errors and updates the source only
        /// on lost focus. When not validating, the property's default trigger applies.
        /// </summary>
        internal System.Windows.Data.Binding SetBinding(DependencyProperty property, FrameworkElement source, string path, object ditem, bool DoesValidate)
        {
            System.Windows.Data.Binding NewBinding = new System.Windows.Data.Binding(path);
            NewBinding.Source = ditem;
            NewBinding.Mode = System.Windows.Data.BindingMode.TwoWay;
            NewBinding.ValidatesOnDataErrors = DoesValidate;
            if (DoesValidate)
            {
                NewBinding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.LostFocus;
            }

            source.SetBinding(property, NewBinding);

            return NewBinding;
        }




        /// <summary>
        /// Collapsed rather than Hidden, so a hidden element gives up its layout space.
        /// </summary>
        private void SetVisibility(UIElement element, bool isVisible)
        {
            if (isVisible)
                element.Visibility = Visibility.Visible;
            else
                element.Visibility = Visibility.Collapsed;
        }

        #endregion

        #endregion
    }
}
