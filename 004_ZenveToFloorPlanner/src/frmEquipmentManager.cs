/*
 * Runs a modal dialog that builds a checked list of equipment to place into, or pull out of,
 * CurrentFloorObject, with the mode fixed by the Type passed to the constructor. In ADD mode each
 * scanned barcode goes to the GetEquipment callback on a background thread, and the completion
 * callback hands row creation back to the UI thread through Invoke. Rows whose lookup returns
 * nothing are shown in red as unknown, and they cannot stay checked until a type is entered in the
 * properties panel. In DELETE mode the rows come from Equipments, and a scan checks the matching
 * row or fetches a master record from the floor object. Editing the panel rewrites the focused row
 * and its Tag, and GetEquipments turns those rows into Equipment objects after the dialog closes
 * with OK.
 */
using ZenveTo.FloorPlanner.ObjectClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.Drawing;

namespace ZenveTo.FloorPlanner
{
    internal partial class frmEquipmentManager : Form
    {
        /// <summary>
        /// Shown after a failed lookup and again whenever an unknown row is clicked.
        /// </summary>
        private const string CON_UNFOUND_EQUIP_MSG = "Equipment not found locally. Please select this to specify the equipment type.";
        /// <summary>
        /// First-column text marking a row whose lookup returned nothing; ItemChecked, Click and
        /// SetEquipmentProperties all compare against this exact text.
        /// </summary>
        private const string CON_UNFOUND_EQUIP_DISPLAY_STRING = "Unknown";
        /// <summary>
        /// Type put into the type combo when an unknown row is clicked; in DELETE mode a subtype
        /// combo showing this text is hidden.
        /// </summary>
        private const string CON_UNDEFINED_EQUIP_DISPLAY_STRING = "Other";
        private List<Equipment> equipments;
        private List<Equipment> allequipments;

        /// <summary>
        /// Set once by the constructor and read by every branch that differs between placing in and
        /// pulling out.
        /// </summary>
        internal EquipmentManagerOperation Type { get; set; }
        
        internal frmEquipmentManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binding the type names here gives cboEquipmentType the items that
        /// SetSelectedEquipProperties later selects by index 0.
        /// </summary>
        internal frmEquipmentManager(EquipmentManagerOperation type,IEnumerable<string> allequiptypes)
            : this()
        {            
            this.Type = type;
            AdjustForm(type);
            cboEquipmentType.DataSource = allequiptypes;
        }

        /// <summary>
        /// Assets offered in the available-assets list; read once on Load, where a null list throws
        /// and is only logged, leaving that list empty.
        /// </summary>
        public List<Equipment> AllScannedEquipmentList { get; set; }

        /// <summary>
        /// Rows offered for pulling out in DELETE mode; created empty on first read, so after a
        /// null assignment the next get returns a new empty list.
        /// </summary>
        public List<Equipment> Equipments
        {
            get{if (equipments == null)equipments = new List<Equipment>();
                return equipments;}
            set{equipments = value;}
        }

        /// <summary>
        /// Callback returning the subtype names for a type; OnSelectedEquipSubTypes turns an unset
        /// callback into a null list.
        /// </summary>
        public Func<string, List<string>> SelectedEquipSubTypes { get; set; }
       
        List<string> OnSelectedEquipSubTypes(string equipmenttype)
        {
            List<string> subtypes = null;
            if (SelectedEquipSubTypes != null) subtypes = SelectedEquipSubTypes(equipmenttype);
            return subtypes;
        }

        /// <summary>
        /// Barcode lookup started asynchronously by LoadScannedEquipProperties; a null result marks
        /// the barcode as unknown.
        /// </summary>
        public Func<string, Equipment> GetEquipment { get; set; }

        /// <summary>
        /// Created empty on first read, like Equipments, so readers never get null.
        /// </summary>
        public List<Equipment> AllEquipments
        {
            get
            {
                if (allequipments == null)
                    allequipments = new List<Equipment>();
                return allequipments;
            }
            set { allequipments = value; }
        }

        /// <summary>
        /// Called by the owner after the dialog closes with OK; dispatches on Type and returns null
        /// for any operation other than ADD or DELETE.
        /// </summary>
        public List<Equipment> GetEquipments()
        {
            List<Equipment> equipments = null;
            switch (this.Type)
            {
                case EquipmentManagerOperation.ADD:
                    equipments = GetAddedEquipment();
                    break;
                case EquipmentManagerOperation.DELETE:
                    equipments = GetDeletedEquipment();
                    break;
            }
            return equipments;
        }

        /// <summary>
        /// Positions new equipment relative to the floor object's CenterPoint, converted to whole
        /// pixels; the loop index is passed on so each row gets its own offset.
        /// </summary>
        public List<Equipment> GetAddedEquipment()
        {
            List<Equipment> equipments = new List<Equipment>();
            float top = 0;
            float left = 0;
            var dim = CurrentFloorObject.CenterPoint;

            left = Convert.ToInt32(dim.X);
            top = Convert.ToInt32(dim.Y);
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                if (listView1.Items[i].Checked)
                {
                    Equipment equip = GetSelectedEquipment(listView1.Items[i].Tag, left, top, i);
                    equipments.Add(equip);
                }
            }
            return equipments;
        }

        private Equipment GetSelectedEquipment(object obj, float left, float top, int i)
        {
            // The offset is 5 pixels per row index, and every row counts whether checked or not:
            // with center (100, 50), row 0 lands at (105, 55) and row 2 at (115, 65).
            left = left + ((i + 1) * 5);
            top = top + ((i + 1) * 5);
            // A Tag that is already an Equipment is reused and only moved; any other Tag is
            // treated as an EquipmentMaster and copied into a new Equipment.
            Equipment equip = obj as Equipment;
            if (equip == null)
            {
                var eqmaster = (obj as EquipmentMaster);
                equip = FloorPlannerDataUtil.CreateEquipment(eqmaster.EquipmentType, eqmaster.EquipmentName);
                equip.Barcode = eqmaster.Barcode;
                equip.EquipmentType = eqmaster.EquipmentType;
                // GuidTx becomes EquipmentCode, and Note below becomes Description.
                equip.EquipmentCode = eqmaster.GuidTx;
                equip.SubType= eqmaster.SubType;
                equip.Label = eqmaster.Label;
                equip.Description = eqmaster.Note;
            }
            equip.Dimensions.Left.Pixel = Convert.ToInt32(left);
            equip.Dimensions.Top.Pixel = Convert.ToInt32(top);
            return equip;
        }

        /// <summary>
        /// Returns only checked rows whose Tag is an Equipment, so rows tagged with an
        /// EquipmentMaster, such as those SelectEquipment adds, are left out.
        /// </summary>
        public List<Equipment> GetDeletedEquipment()
        {
            List<Equipment> equipments = new List<Equipment>();
            float top = CurrentFloorObject.Top;
            float left = CurrentFloorObject.Left;
            for (int i = 0; i < listView1.Items.Count; i++)
            {
                if (listView1.Items[i].Checked)
                {
                    Equipment equip = listView1.Items[i].Tag as Equipment;
                    if (equip != null)
                        equipments.Add(equip);
                }
            }
            return equipments;
        }

        public FloorObject CurrentFloorObject { get; set; }

        /// <summary>
        /// Only the button caption and the third column header change here; the DELETE layout
        /// change happens in the Load handler.
        /// </summary>
        private void AdjustForm(EquipmentManagerOperation type)
        {
            switch (type)
            {
                case EquipmentManagerOperation.ADD:
                    btnSave.Text = "Place In";
                    listView1.Columns[2].Text = "Label";
                    break;
                case EquipmentManagerOperation.DELETE:
                    btnSave.Text = "Pull Out";
                    listView1.Columns[2].Text = "Name";
                    break;
            }
        }

        /// <summary>
        /// Lists only equipment that has a barcode and no StoppedAt value, then locks the editing
        /// controls, since rows in this mode are picked, not edited.
        /// </summary>
        private void LoadEquipments(List<Equipment> equipments)
        {
            foreach (var equip in equipments)
            {
                if (!string.IsNullOrEmpty(equip.Barcode)
                    && string.IsNullOrEmpty(equip.StoppedAt))
                {
                    AddEquipmentToList(equip);
                }
            }
            cboEquipmentType.Enabled = false;
            txtLabel.Enabled = false;
            txtNote.Enabled = false;
        }
        /// <summary>
        /// Enter from a scanner or keyboard starts the lookup, and empty text is ignored;
        /// exceptions are logged rather than shown.
        /// </summary>
        private void txtName_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                if (e.KeyChar == '\r' && !string.IsNullOrEmpty(txtName.Text))
                    CheckmarkScannedEquipments();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Shared by the Enter key and the Go button.
        /// </summary>
        private void CheckmarkScannedEquipments()
        {
            switch (this.Type)
            {
                case EquipmentManagerOperation.ADD:
                    LoadScannedEquipProperties();                       
                    break;
                case EquipmentManagerOperation.DELETE:
                    SelectEquipment(txtName.Text);
                    break;
            }
        }


        /// <summary>
        /// Duplicates are rejected before any lookup. The lookup runs through the delegate's
        /// BeginInvoke so the form stays responsive, and the barcode is passed as the async state
        /// so OnSuccess still knows it when nothing is found.
        /// </summary>
        private void LoadScannedEquipProperties()
        {
            try
            {
                string txtbarcode = txtName.Text.Trim(); ;
                if (IsBarcodePresentInAddedList(txtbarcode))
                    return;
                
                if(GetEquipment != null)
                {
                    GetEquipment.BeginInvoke(txtbarcode, new AsyncCallback(OnSuccess), txtbarcode);       
                }
            }
            catch (Exception ex )
            {
               ex.LogThis();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, which is why list and label updates go through Invoke;
        /// EndInvoke returns the lookup result and rethrows any exception the lookup raised.
        /// </summary>
        private void OnSuccess(IAsyncResult target)
        {
            if (target.IsCompleted)
            {
                string barcode = target.AsyncState as String;
                // The AsyncResult cast recovers the delegate that was started, and EndInvoke has
                // to be called on that delegate.
                var taskInstance = ((AsyncResult)target).AsyncDelegate as Func<string, Equipment>;
                Equipment scannedequip;
                try
                {
                    scannedequip = taskInstance.EndInvoke(target);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    return;
                }
                
                string msg = string.Empty;
                if (scannedequip != null)
                {
                    // A match against the item's Text asks the user to confirm; answering No drops
                    // the scan without adding a row or clearing the barcode box.
                    var nonequiptypes = new string[] {"VHCL", "CNTR", "MAT", "JOB", "LOS", "WRO", "LOC", "CNT", "SUPL", "WHS","OFC","MANU" };
                    if(nonequiptypes.Any(e => e.Equals(scannedequip.Text)))
                    {
                        DialogResult result = MessageBox.Show("The item is not an equipment, do you still want to continue?", "Exclaimation", MessageBoxButtons.YesNo);
                        if (result == DialogResult.No) return;
                    }
                    // Found items are flagged as master-list hits and added already checked.
                    scannedequip.IsEquipmentFoundInMasterList = true;
                    AddFoundEquipmentToList(scannedequip, true);
                }
                else {
                    //barcode not found in equipment master table
                    AddUnFoundEquipmentToList(barcode, false);
                    msg = CON_UNFOUND_EQUIP_MSG;
                }
                
                // The message is cleared on success and set to the unknown text on failure; the
                // label box is emptied only for an unknown barcode, and the scan box is cleared
                // and refocused either way.
                this.Invoke(new Action(
                () => {
                    lblMesssage.Text = msg;
                    if (scannedequip == null)
                        txtLabel.Text = string.Empty;
                    ClearScannedCode();
                }));
            }
        }

        /// <summary>
        /// Compares exactly against the Barcode column, so any difference in case or spacing counts
        /// as a new barcode; any exception counts as not present.
        /// </summary>
        private bool IsBarcodePresentInAddedList(string txtbarcode)
        {
            try
            {
                foreach (var lvitem in listView1.Items)
                {
                    var item = (lvitem as ListViewItem);
                    if (txtbarcode.Equals(item.SubItems[1].Text))
                    {
                        lblMesssage.Text = "This barcode is already present in this list";
                        ClearScannedCode();
                        return true;
                    }
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// DELETE-mode scan. A row whose Equipment barcode matches is checked, selected and
        /// focused; with no match the floor object is asked for a master record, which is added as
        /// a checked row when one comes back, and the scan box keeps its text.
        /// </summary>
        private bool SelectEquipment(string barcode)
        {
            foreach (var lvitem in listView1.Items)
            {
                var item = (lvitem as ListViewItem);
                Equipment master = item.Tag as Equipment;
                if (master != null)
                {
                    if (master.Barcode.Equals(barcode))
                    {
                        item.Selected = true;
                        item.Checked = true;
                        item.Focused = true;
                        ClearScannedCode();
                        return true;
                    }
                }
            }
            var eqmaster = CurrentFloorObject.OnGetEquipmentMaster(barcode);
            AddEquipmentToList(eqmaster);
            return false;
        }

        private void ClearScannedCode()
        {
            txtName.Text = string.Empty;
            txtName.Focus();
        }

        /// <summary>
        /// Rows from Equipments are added unchecked, and the user checks the ones to pull out.
        /// </summary>
        private void AddEquipmentToList(Equipment equipment)
        {
            AddFoundEquipmentToList(equipment, false);
        }

        /// <summary>
        /// The Type column shows OtherType for OTHER items that are an Other, the literal OTHER for
        /// any other OTHER item, and EquipmentType otherwise, in which case the subtype list is
        /// also loaded. The row is built inside Invoke because this also runs from the async
        /// callback.
        /// </summary>
        private void AddFoundEquipmentToList(Equipment equipment, bool isChecked)
        {
            try
            {
                string eqtype = "OTHER";
                if (equipment.EquipmentType.Equals("OTHER"))
                {
                    try
                    {
                        Other other = equipment as Other;
                        if (other != null)
                            eqtype = other.OtherType;
                    }
                    catch (Exception ex)
                    {
                        ex.LogThis();
                    }
                }
                else
                {
                    eqtype = equipment.EquipmentType;
                    this.Invoke(new Action(() => LoadSelectedEquipSubTypesList(equipment)));
                }
             
                this.Invoke(new Action(
                    () =>
                    {
                        ListViewItem item = new ListViewItem(eqtype);
                        item.SubItems.Add(equipment.Barcode);
                        // A Text of other in any letter case leaves the label column blank.
                        item.SubItems.Add(equipment.Text.ToUpper().Equals("OTHER") ? "" : equipment.Text);
                        item.Tag = equipment;
                        item.Checked = isChecked;
                        listView1.Items.Add(item);
                        // In ADD mode the new row is selected and focused so its properties can be
                        // edited at once.
                        if (this.Type == EquipmentManagerOperation.ADD)
                        {
                            listView1.FocusedItem = item;
                            item.Selected = true;
                            listView1.Focus();
                        }
                        // listView1 uses View.List, which shows only the item text, so appending
                        // the barcode keeps it visible; type PUMP with barcode A1 shows as
                        // PUMP(A1).
                        item.Text = item.Text + "(" + equipment.Barcode + ")";
                    }));                
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Binds the subtypes for the equipment's type. A stored SubType is shown; otherwise the
        /// first entry is chosen and written back into the equipment. With no subtypes, setting
        /// index 0 throws, which is logged, and SubType stays null.
        /// </summary>
        private void LoadSelectedEquipSubTypesList(Equipment equipment)
        {
            try
            {
                var subtypes = OnSelectedEquipSubTypes(equipment.EquipmentType);
                cboEquipmentSubType.DataSource = subtypes;
                if(equipment.SubType!=null)
                    cboEquipmentSubType.Text = equipment.SubType;
                else{
                    cboEquipmentSubType.SelectedIndex = 0;
                    equipment.SubType = cboEquipmentSubType.Text;
                }    
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Same as the Equipment overload, but the default subtype is written to the
        /// EquipmentMaster in the focused row's Tag.
        /// </summary>
        private void LoadSelectedEquipSubTypesList(string equipmenttype)
        {
            try
            {
                var subtypes = OnSelectedEquipSubTypes(equipmenttype);
                cboEquipmentSubType.DataSource = subtypes;
                EquipmentMaster equipment = listView1.FocusedItem.Tag as EquipmentMaster;
                if (equipment.SubType != null)
                    cboEquipmentSubType.Text = equipment.SubType;
                else
                {
                    cboEquipmentSubType.SelectedIndex = 0;
                    equipment.SubType = cboEquipmentSubType.Text;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Unknown rows get the marker text, red text, a null Tag and the barcode in the second
        /// column, and are selected and focused so the user can give them a type.
        /// </summary>
        private void AddUnFoundEquipmentToList(string barcode, bool isChecked)
        {
                this.Invoke(new Action(
                     () =>
                     {
                         ListViewItem item = new ListViewItem(CON_UNFOUND_EQUIP_DISPLAY_STRING);
                         item.SubItems.Add(barcode);
                         item.SubItems.Add(string.Empty);
                         item.Tag = null;
                         item.Checked = isChecked;
                         item.ForeColor = Color.Red;
                         listView1.Items.Add(item);

                         item.Selected = true;
                         listView1.FocusedItem = item;
                         listView1.Focus();
                     }
                     ));
            
        }

        /// <summary>
        /// An unknown row is saved as a new master record through SaveEquipmentMaster. A known row
        /// gets a fresh EquipmentMaster built from the panel, which replaces its Tag without being
        /// saved. The barcode comes from the scan box when it has text, otherwise from the row's
        /// own barcode column.
        /// </summary>
        private void SetEquipmentProperties()
        {
            try
            {
                if (listView1.SelectedItems.Count > 0)
                {
                    string equiptype = listView1.FocusedItem.SubItems[0].Text;
                    if (string.IsNullOrEmpty(equiptype) || equiptype.Equals(CON_UNFOUND_EQUIP_DISPLAY_STRING))
                    {
                        SaveEquipmentMaster(string.Empty);
                    }
                    else
                    {
                        string barcode = txtName.Text;
                        barcode = string.IsNullOrEmpty(barcode) ? listView1.FocusedItem.SubItems[1].Text : barcode;
                        var equipment = new EquipmentMaster()
                        {
                            EquipmentType = cboEquipmentType.Text,
                            Barcode = barcode,
                            Label = txtLabel.Text,
                            Note = txtNote.Text,
                            SubType = cboEquipmentSubType.Text
                        };

                        listView1.FocusedItem.SubItems[0].Text = cboEquipmentType.Text;
                        if (!string.IsNullOrEmpty(txtName.Text))
                            listView1.FocusedItem.SubItems[1].Text = txtName.Text;
                        listView1.FocusedItem.SubItems[2].Text = txtLabel.Text;
                        listView1.FocusedItem.Tag = equipment;
                    }                  
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void UpdateEquipmentInList(EquipmentMaster equipment)
        {
            if (equipment != null)
            {
                listView1.FocusedItem.SubItems[0].Text = cboEquipmentType.Text;
                if (!string.IsNullOrEmpty(txtName.Text))
                    listView1.FocusedItem.SubItems[1].Text = txtName.Text;
                listView1.FocusedItem.SubItems[2].Text = txtLabel.Text;
                listView1.FocusedItem.Checked = true;
                listView1.FocusedItem.Tag = equipment;
            }
        }

        /// <summary>
        /// A null record, returned when the floor object has no master for the barcode, adds
        /// nothing.
        /// </summary>
        private void AddEquipmentToList(EquipmentMaster equipment)
        {
            if (equipment != null)
            {
                var item = GetEquipmentItem(equipment);
                listView1.Items.Add(item);
            }
        }

        /// <summary>
        /// Master rows start checked and show EquipmentName in the third column, which AdjustForm
        /// titles Name in DELETE mode.
        /// </summary>
        private ListViewItem GetEquipmentItem(EquipmentMaster master)
        {
            var item = new ListViewItem(master.EquipmentType);
            item.Checked = true;
            item.SubItems.Add(master.Barcode);
            item.SubItems.Add(master.EquipmentName);
            item.Tag = master;
            return item;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// EquipmentName comes from the label box, and GuidTx is set only when equipid has
        /// non-blank text, which SetEquipmentProperties never passes. After the floor object saves
        /// the record, the focused row is retyped, checked and re-tagged.
        /// </summary>
        private void SaveEquipmentMaster(string equipid)
        {
            try
            {
                string barcode = txtName.Text;
                barcode = string.IsNullOrEmpty(barcode) ? listView1.FocusedItem.SubItems[1].Text : barcode;
                EquipmentMaster equipmaster = new EquipmentMaster()
                {
                    Barcode = barcode,
                    EquipmentName = txtLabel.Text,
                    EquipmentType = cboEquipmentType.Text,
                };  
                
                if(equipid.Trim().Length > 0)
                    equipmaster.GuidTx =equipid;

                CurrentFloorObject.OnSaveEquipmentMaster(equipmaster);
                UpdateEquipmentInList(equipmaster);
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog; if no row is checked the dialog stays open
        /// and shows a prompt.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!IsAnyEquipmentChecked())
            {
                lblMesssage.Text = "Please select at least one item";
            }
            else
                DialogResult = DialogResult.OK;
        }

        private bool IsAnyEquipmentChecked()
        {
            try
            {
                foreach (var lvitem in listView1.Items)
                {
                    var item = (lvitem as ListViewItem);
                    if (item.Checked)
                        return true;
                }
                return false;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// For DELETE the scan panel is hidden and everything below it moves up by its height. With
        /// the designer's 158, the properties panel goes from 211 to 53, the list panel from 272 to
        /// 114 and the message label from 440 to 282, and the group box and form shrink by the same amount.
        /// </summary>
        private void frmEquipmentManager_Load(object sender, EventArgs e)
        {
            if (Type == EquipmentManagerOperation.DELETE)
            {
                LoadEquipments(this.Equipments);
                pnlScannedEquip.Visible = false;
                pnlEquipProperties.Top -= pnlScannedEquip.Height;
                pnlSavedEquip.Top -= pnlScannedEquip.Height;
                lblMesssage.Top -= pnlScannedEquip.Height;
                grpManager.Height -= pnlScannedEquip.Height;
                this.Height -= pnlScannedEquip.Height;
            }
            try
            {
                LoadScannedEquipment(this.AllScannedEquipmentList);
            }
            catch(Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Applies the same barcode and StoppedAt filter as LoadEquipments; rows start unchecked
        /// and show SubType in the third column.
        /// </summary>
        private void LoadScannedEquipment( List<Equipment> ScannedEquipList)
        {
            foreach (var equip in ScannedEquipList)
            {
                if (!string.IsNullOrEmpty(equip.Barcode) && string.IsNullOrEmpty(equip.StoppedAt))
                {
                    ListViewItem item = new ListViewItem(equip.EquipmentType);
                    item.SubItems.Add(equip.Barcode);
                    item.SubItems.Add(equip.SubType);
                    item.Tag = equip;
                    item.Checked = false;
                    lvScannedEquip.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Shared by the Leave events of the label and note boxes and by the type combo's
        /// SelectionChangeCommitted.
        /// </summary>
        private void txt_Leave(object sender, EventArgs e)
        {
            SetEquipmentProperties();
        }

        /// <summary>
        /// In ADD mode a row with an empty or unknown type is unchecked as soon as it is checked,
        /// so it cannot be placed until it has a type.
        /// </summary>
        private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                if(Type == EquipmentManagerOperation.ADD)
                { 
                    ListViewItem item = e.Item;
                    if (string.IsNullOrEmpty(item.SubItems[0].Text) || item.SubItems[0].Text.Equals(CON_UNFOUND_EQUIP_DISPLAY_STRING))
                        item.Checked = false;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void btnBarcodeGo_Click(object sender, EventArgs e)
        {
            CheckmarkScannedEquipments();
        }

        /// <summary>
        /// Copies the focused row into the properties panel and shows it; unknown rows get the
        /// unknown message and the type Other. In DELETE mode the subtype combo is read-only, and
        /// it is hidden with its label when it shows Other.
        /// </summary>
        private void listView1_Click(object sender, EventArgs e)
        {
            try
            {
                if (listView1.SelectedItems.Count > 0)
                {
                    string equiptype = listView1.FocusedItem.SubItems[0].Text;
                    string barcodesuffix = "(" + listView1.FocusedItem.SubItems[1].Text + ")";
                    if (equiptype.EndsWith(barcodesuffix))
                        equiptype = equiptype.Substring(0, equiptype.Length - barcodesuffix.Length);
                    pnlEquipProperties.Visible = true;
                    txtLabel.Text = listView1.FocusedItem.SubItems[2].Text;
                    if (equiptype.Equals(CON_UNFOUND_EQUIP_DISPLAY_STRING))
                    {
                        lblMesssage.Text = CON_UNFOUND_EQUIP_MSG;
                        cboEquipmentType.Text = CON_UNDEFINED_EQUIP_DISPLAY_STRING;
                    }
                    else
                    {
                        cboEquipmentType.Text = equiptype;
                        lblMesssage.Text = string.Empty;
                    }

                    if (Type == EquipmentManagerOperation.DELETE)
                    {
                        cboEquipmentSubType.Enabled = false;
                        if(cboEquipmentSubType.Text.Equals(CON_UNDEFINED_EQUIP_DISPLAY_STRING))
                        {
                            cboEquipmentSubType.Visible = false;
                            lblEquipSubType.Visible = false;
                        }
                    }
                    SetFocusedItemColor();
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Every row is reset to white before the focused one is marked silver, so only one row is
        /// highlighted.
        /// </summary>
        private void SetFocusedItemColor()
        {
            foreach (ListViewItem item in listView1.Items)
                item.BackColor = Color.White;
            listView1.FocusedItem.BackColor = Color.Silver;
        }

        /// <summary>
        /// Writes the chosen subtype into whichever object the focused row carries.
        /// </summary>
        private void cboEquipmentSubType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                Equipment equipment = listView1.FocusedItem.Tag as Equipment;
                if (equipment != null)
                {
                    equipment.SubType = cboEquipmentSubType.Text;
                    equipment.EquipmentCode = cboEquipmentSubType.Text;//now equipid stores the subtype code
                }
                else
                {
                    EquipmentMaster eqmaster = listView1.FocusedItem.Tag as EquipmentMaster;
                    eqmaster.SubType = cboEquipmentSubType.Text;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Reloads subtypes for the focused row; the overloads take the type from the tagged
        /// Equipment or, for any other tag, from the type box.
        /// </summary>
        private void cboEquipmentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string equiptype = string.Empty;
                Equipment equipment = listView1.FocusedItem.Tag as Equipment;
                if (equipment != null)
                {
                    LoadSelectedEquipSubTypesList(equipment);
                }
                else
                {
                    equiptype = cboEquipmentType.Text;
                    LoadSelectedEquipSubTypesList(equiptype);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// The designer also wires this to lvScannedEquip, so a selection in either list runs
        /// SetSelectedEquipProperties.
        /// </summary>
        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            var listview = sender as ListView;
            SetSelectedEquipProperties(listview);
        }

        /// <summary>
        /// Resets the subtype controls, then fills them from listView1's focused row when it holds
        /// an Equipment, or from the given list's focused row when it holds an EquipmentMaster.
        /// Moving the type combo to index 0 raises SelectedIndexChanged when the index changes, and
        /// that handler reloads the subtype list.
        /// </summary>
        private void SetSelectedEquipProperties(ListView lv)
        {
            try
            {
                cboEquipmentSubType.Enabled = true;
                cboEquipmentSubType.Visible = true;
                lblEquipSubType.Visible = true;
                cboEquipmentSubType.Text = "SubType:";
                cboEquipmentSubType.ForeColor = Color.Black;
                cboEquipmentType.SelectedIndex = 0;
                Equipment equipment = listView1.FocusedItem.Tag as Equipment;
                if (equipment != null)
                {
                    cboEquipmentSubType.Text = equipment.SubType;
                    cboEquipmentType.Text = equipment.EquipmentType;
                    // When the equipment has a non-empty subtype that the combo accepted, the
                    // subtype is locked and shown in red; otherwise the first subtype is chosen
                    // and stays editable.
                    if (cboEquipmentSubType.Text.Equals(equipment.SubType) && !string.IsNullOrEmpty(equipment.SubType))
                    {
                        cboEquipmentSubType.Enabled = false;
                        cboEquipmentSubType.Text = "Select SubType:";
                        cboEquipmentSubType.ForeColor = Color.Red;
                    }
                    else {
                        cboEquipmentSubType.SelectedIndex = 0;
                        cboEquipmentSubType.Enabled = true;
                    }
                }
                else
                {
                    EquipmentMaster equipmaster = lv.FocusedItem.Tag as EquipmentMaster;
                    if (equipmaster != null)
                    {
                        cboEquipmentSubType.Text = equipmaster.SubType;
                        cboEquipmentSubType.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Checked assets are cloned into listView1 with their Tag, then removed from the available
        /// list so each one moves over only once.
        /// </summary>
        private void btnAddScannedEquip_Click(object sender, EventArgs e)
        {
            ListViewItem newlvitem;
            foreach(ListViewItem lvitem in lvScannedEquip.Items)
            {
                if (lvitem.Checked)
                {
                    newlvitem = lvitem.Clone() as ListViewItem;
                    listView1.Items.Add(newlvitem);
                }
            }
            foreach (ListViewItem lvitem in lvScannedEquip.Items)
            {
                if (lvitem.Checked)
                    lvitem.Remove();
            }
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // Go is enabled only while the scan box has text, matching its disabled state at
            // start.
            btnBarcodeGo.Enabled = txtName.Text.Length > 0;
        }
    }
}
