/*
 * Keeps the Documents screen's list in one observable collection, shown through its default
 * collection view. The constructor lists the local documents at once, then downloads documents
 * into DocumentFolder in the background. When the download ends, a failed result is reported
 * through the message delegate (if one is given) and the list is read again. Each read clears and
 * refills the same collection, so the view stays bound to it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Data;
using PAD.Mitigation;
using PredictADry.BizLogic;

namespace PADViewModel.Documents
{
    /// <summary>
    /// The document library of the Documents screen: the documents kept on this machine, brought up to date from the
    /// master service in the background when the screen opens.
    /// </summary>
    public class DocumentModel : PropertyBase
    {
        #region Fields
        private readonly ObservableCollection<DocumentItem> _documents = new ObservableCollection<DocumentItem>();
        private readonly InvokeMessageDelegate _invokeMessage;
        private DocumentItem _currentDocument;
        #endregion

        public DocumentModel(DataManager dataManager, InvokeMessageDelegate invokeMessage)
        {
            PADDataManager = dataManager;
            _invokeMessage = invokeMessage;
            // The view wraps _documents itself, so each refill shows without replacing
            // DocumentList.
            DocumentList = CollectionViewSource.GetDefaultView(_documents);
            LoadDocuments();
            // The continuation runs on the constructing thread's synchronization context, so the
            // collection changes where the view lives. The constructor must run on a thread that
            // has such a context.
            Task.Run(() => PADDataManager.DownLoadDataUtil.DownloadDocuments(DocumentFolder)).ContinueWith(task =>
            {
                if (!task.Result.Status && _invokeMessage != null)
                    _invokeMessage(task.Result.TextMessage, MessageSensitivity.Low);
                LoadDocuments();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #region Properties
        public DataManager PADDataManager { get; private set; }

        /// <summary>
        /// Where the documents are kept.
        /// </summary>
        public static string DocumentFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Documents"); }
        }

        public ICollectionView DocumentList { get; private set; }

        public DocumentItem CurrentDocument
        {
            get { return _currentDocument; }
            set
            {
                _currentDocument = value;
                OnPropertyChanged("CurrentDocument");
            }
        }
        #endregion

        /// <summary>
        /// Lists the documents kept on this machine.
        /// </summary>
        private void LoadDocuments()
        {
            try
            {
                // A failed read is only logged, leaving whatever rows were added before it.
                _documents.Clear();
                foreach (DataRow row in PADDataManager.DownLoadDataUtil.GetDocuments().Rows)
                    _documents.Add(new DocumentItem { DocumentId = row["GUID_TX"].ToString(), DocumentName = row["DOCUMENT_NM"].ToString(), DocumentPath = row["FILE_PATH"].ToString() });
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }
    }
}
