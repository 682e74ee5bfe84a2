/*
 * Handles the contact popups of the loss explorer (contacts, their addresses and phones) and the
 * acknowledge and done buttons of the action items. The address and phone forms are bound to
 * ConModel.SelectedItem, so the save methods read the model rather than the controls. A save
 * writes an Address or Phone record, adds the item to the contact's list when it had no id, and
 * for certain types copies the value onto the loss row as well. For the loss row, home fields are
 * base64-encoded when the loss is marked encrypted. Deletes remove the records and give the freed
 * type back to the model's list of types. Most handlers catch every exception and leave the screen
 * as it was, so a missing selection makes a button do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using PredictADry.BizLogic;

using PAD.DataAccessors;
using ZenveTo.Common.Utils;
using PADViewModel;
using ZenveTo.ServiceUtils;
using PAD.Mitigation;
using WPFWindow;

namespace PAD.Loss
{
    //---Loss Explorer 
    public partial class ucLossExplorer : UserControl
    {
        /// <summary>
        /// The id is the address's id read before saving, and it is empty for an address being
        /// added. It decides whether the saved item joins the contact's address list.
        /// </summary>
        private void SaveContactAddress(string id)
        {
            try
            {
                // Type and street text are both required. Without them a message box is shown and
                // nothing is written.
                if ((string.IsNullOrEmpty(ConModel.SelectedItem.SelectedAddressItem.AddrType)) || (string.IsNullOrEmpty(ConModel.SelectedItem.SelectedAddressItem.AddrText)))
                {
                    wndMessageBox.Instance.ShowMessage("Record has not been saved. Required fields cannot be left blank.");
                    return;
                }

                // Only a home address has its zip checked, and ToUpper lets "Home" or "home" match
                // too.
                if (ConModel.SelectedItem.SelectedAddressItem.AddrType.ToUpper().Equals("HOME"))
                {
                    if (!IsZipValid(ConModel.SelectedItem.SelectedAddressItem.AddrZip))
                    {
                        // The label follows the country of the loss that btnContacts_Click stored
                        // as currently selected: "zip" for the US and "postal code" for any other
                        // country.
                        string zipLabel = (DataAccessors.PADDataManager.DataUtil.CommonDataUtils.IsCountryUS(DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Country)) ? "zip" : "postal code";
                        OnInvokeMessage(String.Format("Please use valid {0} format.", zipLabel), MessageSensitivity.Error);
                        return;
                    }
                }


                // The record is built from the parent id and the type, and all of its row fields
                // are then set from the form before saving.
                Address add = new Address(ConModel.SelectedItem.SelectedAddressItem.ParentID, ConModel.SelectedItem.SelectedAddressItem.AddrType, PADDataManager.DataUtil.DBFactory);

                add.Row.ADDRESS_CITY_NM = ConModel.SelectedItem.SelectedAddressItem.AddrCity;
                add.Row.ADDRESS_STATE_NM = ConModel.SelectedItem.SelectedAddressItem.AddrState;
                add.Row.ADDRESS_COUNTRY_NM = ConModel.SelectedItem.SelectedAddressItem.AddrCountry;
                add.Row.ADDRESS_TX = ConModel.SelectedItem.SelectedAddressItem.AddrText;
                add.Row.ADDRESS_TYPE = ConModel.SelectedItem.SelectedAddressItem.AddrType;
                add.Row.ADDRESS_ZIP_CD = ConModel.SelectedItem.SelectedAddressItem.AddrZip;
                // For a new address the item's id is empty here. The step after Save reads the
                // row's GUID_TX back as the item's id.
                add.Row.GUID_TX = ConModel.SelectedItem.SelectedAddressItem.AddrID;
                add.Row.PARENT_ID_TX = ConModel.SelectedItem.SelectedAddressItem.ParentID;
                add.Row.ADDRESS_PRI_IN = ConModel.SelectedItem.SelectedAddressItem.IsPrimary;
                // Contact address rows are stored in plain text, whatever the loss's flag is.
                add.Row.ISDATAENCRYPTED = false;
                add.Save();

                // Only a new address is added to the list, because an edited one is already in it.
                if (string.IsNullOrEmpty(id))
                {
                    ConModel.SelectedItem.SelectedAddressItem.AddrID = add.Row.GUID_TX;
                    ConModel.SelectedItem.AddressList.Add(ConModel.SelectedItem.SelectedAddressItem);
                }

                PredictADry.BizLogic.Loss lss;
                // Only a HOME address is copied onto the loss row; every other type is stored on
                // the contact alone.
                switch (ConModel.SelectedItem.SelectedAddressItem.AddrType.ToUpper())
                {
                    case "HOME":
                        // ContactParentId is used as the id of the loss the contact belongs to.
                        lss = new PredictADry.BizLogic.Loss(ConModel.SelectedItem.ContactParentId, PADDataManager.DataUtil.DBFactory);
                        if (lss != null)
                        {
                            // When the loss is marked encrypted, each of the four fields is
                            // written base64-encoded, so it matches the rest of that row.
                            if (lss.IsDataEncrypted)
                            {
                                lss.Row.ADDRESS_TX = Encodings.EncodeToBase64(ConModel.SelectedItem.SelectedAddressItem.AddrText);
                                lss.Row.ADDRESS_CITY_NM = Encodings.EncodeToBase64(ConModel.SelectedItem.SelectedAddressItem.AddrCity);
                                lss.Row.ADDRESS_STATE_NM = Encodings.EncodeToBase64(ConModel.SelectedItem.SelectedAddressItem.AddrState);
                                lss.Row.ADDRESS_ZIP_CD = Encodings.EncodeToBase64(ConModel.SelectedItem.SelectedAddressItem.AddrZip);
                            }
                            else
                            {
                                lss.Row.ADDRESS_TX = ConModel.SelectedItem.SelectedAddressItem.AddrText;
                                lss.Row.ADDRESS_CITY_NM = ConModel.SelectedItem.SelectedAddressItem.AddrCity;
                                lss.Row.ADDRESS_STATE_NM = ConModel.SelectedItem.SelectedAddressItem.AddrState;
                                lss.Row.ADDRESS_ZIP_CD = ConModel.SelectedItem.SelectedAddressItem.AddrZip;
                            }
                            lss.Save();
                        }
                        break;
                    default:
                        break;
                }

                // The saved item is selected again so that the list, the edit button and the next
                // edit all point at it.
                lvContactAddress.SelectedItem = ConModel.SelectedItem.SelectedAddressItem;
                pupAddress.IsOpen = false;
                OnInvokeMessage("Contact address saved successfully", MessageSensitivity.Success);
            }
            catch (Exception ex)
            {
                // Any exception from validation, either save, or the list update is reported with
                // its message.
                OnInvokeMessage("Contact address could not be saved: " + ex.Message, MessageSensitivity.Error);
            }
        }

        /// <summary>
        /// Works like SaveContactAddress, but for phones. A HOME, WORK or OTHER phone is also
        /// copied onto the matching fields of the loss row.
        /// </summary>
        private void SaveContactPhone(string id)
        {
            try
            {
                // Both a type and a number are required before anything is written.
                if ((string.IsNullOrEmpty(ConModel.SelectedItem.SelectedPhoneItem.PhoneType)) || (string.IsNullOrEmpty(ConModel.SelectedItem.SelectedPhoneItem.PhoneNo)))
                {
                    wndMessageBox.Instance.ShowMessage("Record has not been saved. Required fields cannot be left blank.");
                    return;
                }

                Phone ph = new Phone(ConModel.SelectedItem.SelectedPhoneItem.ParentID, ConModel.SelectedItem.SelectedPhoneItem.PhoneType, PADDataManager.DataUtil.DBFactory);

                ph.Row.GUID_TX = ConModel.SelectedItem.SelectedPhoneItem.PhoneID;
                ph.Row.PARENT_ID_TX = ConModel.SelectedItem.SelectedPhoneItem.ParentID;
                ph.Row.PHONE_EXT = ConModel.SelectedItem.SelectedPhoneItem.PhoneExt;
                ph.Row.PHONE_NB = ConModel.SelectedItem.SelectedPhoneItem.PhoneNo;
                ph.Row.PHONE_TYPE = ConModel.SelectedItem.SelectedPhoneItem.PhoneType;
                ph.Row.PHONE_PRI_IN = ConModel.SelectedItem.SelectedPhoneItem.IsPrimary;
                // Contact phone rows are stored in plain text.
                ph.Row.ISDATAENCRYPTED = false;
                ph.Save();

                // A new phone takes the id given by Save and is added to the contact's list. An
                // edited phone is already in the list.
                if (string.IsNullOrEmpty(id))
                {
                    ConModel.SelectedItem.SelectedPhoneItem.PhoneID = ph.Row.GUID_TX;
                    ConModel.SelectedItem.PhoneList.Add(ConModel.SelectedItem.SelectedPhoneItem);
                }

                PredictADry.BizLogic.Loss lss;
                // ToUpper lets the types match whatever their case; any other type changes only
                // the contact's phone.
                switch (ConModel.SelectedItem.SelectedPhoneItem.PhoneType.ToUpper())
                {
                    case "HOME":
                        lss = new PredictADry.BizLogic.Loss(ConModel.SelectedItem.ContactParentId, PADDataManager.DataUtil.DBFactory);
                        if (lss != null)
                        {
                            // Only the home number follows the loss's encryption flag. The
                            // extension at the next step, and the work and other numbers, are
                            // written as typed.
                            if (lss.IsDataEncrypted)
                            {
                                lss.Row.PHONE_NB = Encodings.EncodeToBase64(ConModel.SelectedItem.SelectedPhoneItem.PhoneNo);
                            }
                            else
                            {
                                lss.Row.PHONE_NB = ConModel.SelectedItem.SelectedPhoneItem.PhoneNo;
                            }
                            lss.Row.PHONE_EXT = ConModel.SelectedItem.SelectedPhoneItem.PhoneExt;
                            lss.Save();
                        }
                        break;
                    // Work and other numbers go to their own fields on the loss row, unencoded.
                    case "WORK":
                        lss = new PredictADry.BizLogic.Loss(ConModel.SelectedItem.ContactParentId, PADDataManager.DataUtil.DBFactory);
                        if (lss != null)
                        {
                            lss.Row.WORK_PHONE_EXT = ConModel.SelectedItem.SelectedPhoneItem.PhoneExt;
                            lss.Row.WORK_PHONE_NB = ConModel.SelectedItem.SelectedPhoneItem.PhoneNo;
                            lss.Save();
                        }
                        break;
                    case "OTHER":
                        lss = new PredictADry.BizLogic.Loss(ConModel.SelectedItem.ContactParentId, PADDataManager.DataUtil.DBFactory);
                        if (lss != null)
                        {
                            lss.Row.OTHER_PHONE_EXT = ConModel.SelectedItem.SelectedPhoneItem.PhoneExt;
                            lss.Row.OTHER_PHONE_NB = ConModel.SelectedItem.SelectedPhoneItem.PhoneNo;
                            lss.Save();
                        }
                        break;
                    default:
                        break;
                }

                // The saved phone is selected again so that the edit button stays enabled for it.
                lvContactPhones.SelectedItem = ConModel.SelectedItem.SelectedPhoneItem;
                pupPhone.IsOpen = false;
                OnInvokeMessage("Contact phone saved successfully", MessageSensitivity.Success);
            }
            catch (Exception ex)
            {
                OnInvokeMessage("Contact phone could not be saved: " + ex.Message, MessageSensitivity.Error);
            }
        }
        /// <summary>
        /// Opens a blank address form with the type chosen from an editable combo rather than shown
        /// as fixed text. It clears AddrTypes and the selected address first.
        /// </summary>
        private void tbtnAddressAdd_Click(object sender, RoutedEventArgs e)
        {
            tbAddrType.Visibility = System.Windows.Visibility.Collapsed;
            cmbAddrType.Visibility = System.Windows.Visibility.Visible;
            ConModel.AddrTypes = null;
            ConModel.SelectedItem.SelectedAddressItem = null;
            // Clearing the list's selection leaves no address id, so the save that follows treats
            // the entry as new.
            lvContactAddress.SelectedIndex = -1;
            pupAddress.IsOpen = true;
            cmbAddrType.IsEnabled = true;

        }
        /// <summary>
        /// Captions are "Province" and "Postal Code"/"P.Code" only when the country is exactly
        /// "Canada"; any other value, including null, gives "State" and "Zip". The zip message in
        /// SaveContactAddress instead tests for the US, so other countries see "Zip" captions there
        /// but a "postal code" message.
        /// </summary>
        private void SetRegionalCaptions()
        {
            tbAddrState.Text = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Country == "Canada" ? "Province" : "State";
            tbAddrdZip.Text = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Country == "Canada" ? "Postal Code" : "Zip";
            tbheadingState.Text = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Country == "Canada" ? "Province" : "State";
            tbheadingZip.Text = DataAccessors.PADDataManager.DataUtil.CommonDataUtils.CurrentlySelectedLoss.Country == "Canada" ? "P.Code" : "Zip";


        }
        /// <summary>
        /// An edit keeps the type fixed: it is shown as text and the combo is disabled. The other
        /// fields are already bound to the selected address.
        /// </summary>
        private void tbtnAddressEdit_Click(object sender, RoutedEventArgs e)
        {
            tbAddrType.Visibility = System.Windows.Visibility.Visible;
            cmbAddrType.Visibility = System.Windows.Visibility.Collapsed;
            pupAddress.IsOpen = true;
            cmbAddrType.IsEnabled = false;
        }
        private void btnAddressSave_Click(object sender, RoutedEventArgs e)
        {
            // When no address is selected, reading its id throws, and the id stays empty.
            string id = string.Empty;

            try
            {
                id = ConModel.SelectedItem.SelectedAddressItem.AddrID;
            }
            catch
            {
            }

            SaveContactAddress(id);
        }

        private void btnAddressCancel_Click(object sender, RoutedEventArgs e)
        {
            pupAddress.IsOpen = false;
        }
        private void tbtnPhoneAdd_Click(object sender, RoutedEventArgs e)
        {
            tbPhoneType.Visibility = System.Windows.Visibility.Collapsed;
            cmbPhoneType.Visibility = System.Windows.Visibility.Visible;
            ConModel.PhoneTypes = null;
            ConModel.SelectedItem.SelectedPhoneItem = null;
            lvContactPhones.SelectedIndex = -1;
            pupPhone.IsOpen = true;
            cmbPhoneType.IsEnabled = true;
        }
        private void tbtnPhoneEdit_Click(object sender, RoutedEventArgs e)
        {
            tbPhoneType.Visibility = System.Windows.Visibility.Visible;
            cmbPhoneType.Visibility = System.Windows.Visibility.Collapsed;
            pupPhone.IsOpen = true;
            cmbPhoneType.IsEnabled = false;
        }
        private void btnPhoneSave_Click(object sender, RoutedEventArgs e)
        {
            string id = string.Empty;

            try
            {
                id = ConModel.SelectedItem.SelectedPhoneItem.PhoneID;
            }
            catch
            {
            }

            SaveContactPhone(id);
        }
        private void btnPhoneCancel_Click(object sender, RoutedEventArgs e)
        {
            pupPhone.IsOpen = false;
        }
        /// <summary>
        /// The edit button is enabled only while an address is selected. A missing contact throws,
        /// is caught, and leaves the button disabled.
        /// </summary>
        private void lvContactAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool enable = false;

            try
            {
                if (ConModel.SelectedItem.SelectedAddressItem != null)
                    enable = true;
            }
            catch
            {
            }

            tbtnAddressEdit.IsEnabled = enable;
        }
        private void lvContactPhones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool enable = false;

            try
            {
                if (ConModel.SelectedItem.SelectedPhoneItem != null)
                    enable = true;
            }
            catch
            {
            }

            tbtnPhoneEdit.IsEnabled = enable;
        }
        /// <summary>
        /// Deletes the selected contact after a yes. Its addresses and phones are removed first,
        /// then the contact itself.
        /// </summary>
        private void tbtnContactDel_Click(object sender, RoutedEventArgs e)
        {

            if (wndMessageBox.Instance.ShowDialog("Do you want to delete this record?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question) == true)
            {
                try
                {
                    PredictADry.BizLogic.Contact cont = new PredictADry.BizLogic.Contact(ConModel.SelectedItem.ContactID, PADDataManager.DataUtil.DBFactory);
                    try
                    {
                        foreach (var v in ConModel.SelectedItem.AddressList)
                        {
                            Address add = new Address(v.AddrID, PADDataManager.DataUtil.DBFactory);
                            add.Remove();
                        }

                        foreach (var v in ConModel.SelectedItem.PhoneList)
                        {
                            Phone ph = new Phone(v.PhoneID, PADDataManager.DataUtil.DBFactory);
                            ph.Remove();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure among the addresses or phones stops the delete before the
                        // contact is removed.
                        OnInvokeMessage("Contact could not be deleted: " + ex.Message, MessageSensitivity.Error);
                        return;
                    }

                    cont.Remove();
                    // The contact's type goes back to the list of types, so a new contact can take
                    // it again.
                    ConModel.ContactTypes.Add(cont.ContactType);
                    ConModel.ContactList.Remove(ConModel.SelectedItem);

                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Removes the selected address after a yes, gives its type back to AddrTypes, and disables
        /// editing until another address is chosen.
        /// </summary>
        private void tbtnContactAddressDel_Click(object sender, RoutedEventArgs e)
        {
            if (wndMessageBox.Instance.ShowDialog("Do you want to delete this record?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question) == true)
            {
                try
                {
                    Address add = new Address(ConModel.SelectedItem.SelectedAddressItem.AddrID, PADDataManager.DataUtil.DBFactory);
                    add.Remove();

                    // Takes effect only when AddrTypes holds a list. If it is null, this step
                    // throws and the catch below skips the removal from the contact's list.
                    ConModel.AddrTypes.Add(ConModel.SelectedItem.SelectedAddressItem.AddrType);
                    ConModel.SelectedItem.AddressList.Remove(ConModel.SelectedItem.SelectedAddressItem);
                    tbtnAddressEdit.IsEnabled = false;
                }
                catch
                {
                }
            }

        }
        /// <summary>
        /// Does the same as the address delete, but for the selected phone and PhoneTypes.
        /// </summary>
        private void tbtnContactPhoneDel_Click(object sender, RoutedEventArgs e)
        {
            if (wndMessageBox.Instance.ShowDialog("Do you want to delete this record?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question) == true)
            {
                try
                {
                    Phone ph = new Phone(ConModel.SelectedItem.SelectedPhoneItem.PhoneID, PADDataManager.DataUtil.DBFactory);
                    ph.Remove();

                    ConModel.PhoneTypes.Add(ConModel.SelectedItem.SelectedPhoneItem.PhoneType);
                    ConModel.SelectedItem.PhoneList.Remove(ConModel.SelectedItem.SelectedPhoneItem);
                    tbtnPhoneEdit.IsEnabled = false;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Opens the mold popup for the selected loss.
        /// </summary>
        private void tbtnMold_Click(object sender, RoutedEventArgs e)
        {
            SetMoldStatus();
        }
        private void SetMoldStatus()
        {
            // The check box shows the loss's stored value. Setting it raises the Checked or
            // Unchecked handler when the value changes, and that handler saves the same value
            // again.
            chkMoldYes.IsChecked = _currentloss.IsMoldPresent;
            pupMold.IsOpen = true;
        }

        /// <summary>
        /// After a contact type is picked, the name field is switched to suit that type. If the
        /// loss already has a contact of that type, selection moves to that contact, or to none if
        /// it is not in ContactList.
        /// </summary>
        private void cmbContactType_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                SetContactNameSource();

                PredictADry.BizLogic.Contact currcontact = new PredictADry.BizLogic.Contact(ConModel.SelectedItem.ContactParentId, ConModel.SelectedItem.ContactType, PADDataManager.DataUtil.DBFactory);
                if (!string.IsNullOrEmpty(currcontact.GlobalId))
                {
                    ConModel.SelectedItem = ConModel.ContactList.FirstOrDefault(i => i.ContactID.Equals(currcontact.GlobalId));
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// "INSURANCE COMPANY" gets a combo filled from Insurancecompanies; any other type gets a
        /// free text box.
        /// </summary>
        private void SetContactNameSource()
        {
            try
            {
                cmbContactName.Visibility = System.Windows.Visibility.Collapsed;
                txtContactName.Visibility = System.Windows.Visibility.Collapsed;

                switch (ConModel.SelectedItem.ContactType.ToUpper())
                {
                    case "INSURANCE COMPANY":
                        cmbContactName.ItemsSource = ConModel.Insurancecompanies;
                        cmbContactName.Visibility = System.Windows.Visibility.Visible;
                        txtContactName.Visibility = System.Windows.Visibility.Collapsed;
                        break;
                    default:
                        cmbContactName.Visibility = System.Windows.Visibility.Collapsed;
                        txtContactName.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
            }
            catch
            {
                cmbContactName.Visibility = System.Windows.Visibility.Collapsed;
                txtContactName.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// If the contact already has an address of the chosen type (its record comes back with an
        /// id), the form switches to that address instead of starting a second one.
        /// </summary>
        private void cmbAddrType_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                Address curraddress = new Address(ConModel.SelectedItem.SelectedAddressItem.ParentID, ConModel.SelectedItem.SelectedAddressItem.AddrType, PADDataManager.DataUtil.DBFactory);
                if (!string.IsNullOrEmpty(curraddress.Row.GUID_TX))
                {
                    ConModel.SelectedItem.SelectedAddressItem = ConModel.SelectedItem.AddressList.FirstOrDefault(i => i.AddrID.Equals(curraddress.Row.GUID_TX));
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Does the same for phones: an existing phone of the chosen type becomes the selected one.
        /// </summary>
        private void cmbPhoneType_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                Phone currphone = new Phone(ConModel.SelectedItem.SelectedPhoneItem.ParentID, ConModel.SelectedItem.SelectedPhoneItem.PhoneType, PADDataManager.DataUtil.DBFactory);
                if (!string.IsNullOrEmpty(currphone.Row.GUID_TX))
                {
                    ConModel.SelectedItem.SelectedPhoneItem = ConModel.SelectedItem.PhoneList.FirstOrDefault(i => i.PhoneID.Equals(currphone.Row.GUID_TX));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a comma-separated list of the checked action ids. For example, with A and B
        /// checked the loop gives ",A,B", and removing the first character leaves "A,B".
        /// </summary>
        private string GetCheckedActionIds(bool isglobalaction)
        {
            string actionIds = "";

            foreach (var v in ActionModel.ActionItemList)
            {
                if (v.IsChecked)
                {
                    actionIds = actionIds + "," + v.ActionID;
                }
            }

            try
            {
                // With nothing checked the string is empty, so Remove throws. The catch returns
                // the empty string.
                actionIds = actionIds.Remove(0, 1);
            }
            catch
            {
            }
            return actionIds;
        }

        /// <summary>
        /// The checked ids are read first, because ClearCheckStatus at the end resets the checks.
        /// The status is stored locally as "A", the pending mark is updated, and then the same ids
        /// are uploaded.
        /// </summary>
        private void btnActionAck_Click(object sender, RoutedEventArgs e)
        {
            string actionIds = GetCheckedActionIds(ActionModel.IsGlobalAction);
            ActionModel.SaveActionItemsStatus("A");
            HighlightGlobalActionItemPending();

            DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.UploadActionItemData(actionIds, ActionModel.IsGlobalAction);
            ActionModel.ClearCheckStatus();
        }

        /// <summary>
        /// Done works like acknowledge with status "D", and also redraws the loss block so any
        /// change to the loss shows.
        /// </summary>
        private void btnActionDone_Click(object sender, RoutedEventArgs e)
        {
            string actionIds = GetCheckedActionIds(ActionModel.IsGlobalAction);
            ActionModel.SaveActionItemsStatus("D");
            RefreshLossBlock();
            HighlightGlobalActionItemPending();

            DataAccessors.PADDataManager.DataUtil.DownLoadDataUtil.UploadActionItemData(actionIds, ActionModel.IsGlobalAction);
            ActionModel.ClearCheckStatus();
        }
    }
}
