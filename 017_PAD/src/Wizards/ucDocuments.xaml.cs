/*
 * Hosts a document list whose view model is created lazily on first access to Model and becomes
 * the DataContext when the control loads. The model receives the data accessor and OnInvokeMessage
 * as its callback, so its messages and this control's own messages both reach subscribers of the
 * InvokeMessage event. Typing in the search box filters the list by document name. Launching a
 * document that exists on disk opens a license popup and loads the file into the embedded viewer;
 * refusing closes that popup.
 */
using PADViewModel.Documents;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PAD.DataAccessors;
using PAD.Mitigation;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucDocuments.xaml
    /// </summary>
    /// 
    public partial class ucDocuments : UserControl
    {
        /// <summary>
        /// Backing field for Model; it stays null until Model is first read.
        /// </summary>
        DocumentModel _model;
        public ucDocuments()
        {
            InitializeComponent();
            var p= Utils.GetStyleResource();
            if (p != null)
                Resources.MergedDictionaries.Add(p);
        }

        public DocumentModel Model
        {
            get
            {
                // The model is built once and reused, so every later read returns the same
                // instance.
                _model = _model ?? new DocumentModel(PADDataManager.DataUtil, OnInvokeMessage);
                return _model;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = Model;
        }

        /// <summary>
        /// Creates an event subscription to InvokeMessage
        /// </summary>
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }

        /// <summary>
        /// Called by the Model to fire the InvokeMessage event
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            // With no subscribers the message is silently dropped.
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Filters the Public Library document list
        /// </summary>
        private void txtSearch_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            string searchCriteria = txtSearch.Text;
            // Empty text clears the filter and shows every item.
            if (!String.IsNullOrEmpty(searchCriteria))
            {
                // The lambda captures the text as it was at this key-up, and each later key-up
                // replaces the filter.
                Model.DocumentList.Filter = (item) =>
                {
                    DocumentItem documentItem = item as DocumentItem;
                    if (documentItem == null)
                        return false;
                    // Upper-casing both sides makes the match case-insensitive, so "abc" matches
                    // "My ABC File".
                    return documentItem.DocumentName.ToUpper().Contains(searchCriteria.ToUpper());
                };
            }
            else
            {
                Model.DocumentList.Filter = null;
            }
        }

        /// <summary>
        /// Displays a warning when some documents are being downloaded.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            OnInvokeMessage("Download in progress. Please wait.", MessageSensitivity.High);
        }

        private void btnLaunch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DocumentItem documentItem = Model.CurrentDocument;

                // Falls back to the current document of whatever model is in DataContext.
                if (documentItem == null)
                {
                    DocumentModel current = this.DataContext as DocumentModel;
                    documentItem = current.CurrentDocument;
                }

                if (documentItem != null)
                {
                    string filePath = documentItem.DocumentPath;

                    if (File.Exists(filePath))
                    {
                        // The popup opens alongside navigation; closing it through btnRefuse_Click
                        // does not undo the navigation.
                        pupLicense.IsOpen = true; //popup to ask if they read and understood the disclaimer/license
                        pdfWebViewer.Navigate(filePath);
                    }
                    else
                    {
                        OnInvokeMessage("Please download the document before launching", MessageSensitivity.Low);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the launch steps is reported with High sensitivity instead of
                // propagating.
                OnInvokeMessage("Unable to launch the document: " + ex.Message, MessageSensitivity.High);
            }
        }

        private void btnRefuse_Click(object sender, RoutedEventArgs e)
        {
            pupLicense.IsOpen = false;
        }
    }
}
