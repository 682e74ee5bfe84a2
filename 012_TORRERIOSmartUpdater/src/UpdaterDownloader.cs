/*
 * Downloads an update file from a remote file-transfer service into a folder under the user's
 * Personal folder, resuming from the length of any partly written copy, and reports progress,
 * completion and errors through three events. GetLastFileStatus asks the service for the newest
 * file's name, size, description and version. GetScripts sends that version, along with the local
 * database version, to fetch database scripts, and UpdateDatabaseScripts runs them in version
 * order through the shared DataManager. DoLogin authenticates and stores the licence, and
 * InvokeInstaller runs the downloaded package with msiexec. Both file paths are built by
 * GetReceivedFilePath, which rejects names that resolve outside the download folder, while licence
 * number, super-user flag and DataManager are static and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using ZenveTo.ServiceUtils.TORRERIOUpdaterService;
using ZenveTo.ServiceUtils;
using ZenveTo.Common.Utils;
using System.ComponentModel;
using System.Windows.Threading;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using System.Windows;
using System.Linq;
using System.ServiceModel;


namespace TORRERIOSmartUpdater
{
    public class UpdaterDownloader
    {
        #region Variables Declaration
        /// <summary>
        /// Folder name under Personal; DownloadFile and InvokeInstaller both build paths from it,
        /// so the installer finds exactly the file that was downloaded.
        /// </summary>
        private const string CON_FOLDERPATH = "TORRERIO_Received_Files";
        private static bool isSuperUser = false;
        /// <summary>
        /// Created on the first read of DataUtil and then reused by all instances.
        /// </summary>
        private static DataManager _dataUtil;
        /// <summary>
        /// Created on the first read of FTClient, so each instance talks through one client.
        /// </summary>
        private FileTransferClient oClient = null;
        /// <summary>
        /// Volatile so a change made on another thread is seen by the read loop in DownloadFile,
        /// which tests it after every chunk.
        /// </summary>
        volatile bool _doDownload = false;
        #endregion Variables Declaration

        #region Properties Implementation
        public static bool IsSuperUser
        {
            get { return UpdaterDownloader.isSuperUser; }
            set { UpdaterDownloader.isSuperUser = value; }
        }
        public static DataManager DataUtil
        {
            get
            {
                _dataUtil = _dataUtil ?? new DataManager();
                return _dataUtil;
            }
        }
        public static string LicenceNumber { get; set; }
        public List<Script> Scripts { get; set; }
        public FileTransferClient FTClient
        {
            get
            {
                oClient = oClient ?? new FileTransferClient();
                return oClient;
            }
        }
        /// <summary>
        /// Set true when a transfer starts; setting it false stops the loop after the current
        /// chunk, and then no completion event is raised unless the file was already whole.
        /// </summary>
        public bool DoDownload
        {
            get { return _doDownload; }
            set { _doDownload = value; }
        }
        #endregion Properties Implementation

        #region Events
        public event EventHandler<ProgressEventArgs> ProgressEvent;
        /// <summary>
        /// Raises the event only when a handler is attached, on the calling thread, so UI handlers
        /// may need to marshal to the dispatcher.
        /// </summary>
        public virtual void OnProgressEvent(int progress, string status)
        {
            if (ProgressEvent != null)
            {
                ProgressEventArgs e = new ProgressEventArgs(progress, status);
                ProgressEvent(this, e);
            }
        }

        public event EventHandler<ProgressEventArgs> ProgressComplete;
        /// <summary>
        /// Completion always reports progress as 100.
        /// </summary>
        public virtual void OnProgressComplete(string status)
        {
            if (ProgressComplete != null)
            {
                ProgressEventArgs e = new ProgressEventArgs(100, status);
                ProgressComplete(this, e);
            }
        }

        public event EventHandler<ProgressErrorEventArgs> ProgressError;
        public virtual void OnProgressError(int progress, string status, Exception exObj)
        {
            if (ProgressError != null)
            {
                ProgressErrorEventArgs e = new ProgressErrorEventArgs(progress, status, exObj);
                ProgressError(this, e);
            }
        }
        #endregion Events

        #region Methods
        /// <summary>
        /// Returns null when the service call or reading its result throws, so callers must check
        /// for null; an exception from reading the local database version happens outside the try
        /// and reaches the caller.
        /// </summary>
        public List<Script> GetScripts(FileStat lastFile)
        {
            string curVersion = DataUtil.CommonDataUtils.GetDatabaseVersion();
            try
            {
                GetDataBaseScriptsRequest request = new GetDataBaseScriptsRequest(curVersion, lastFile.FileVersion);
                return this.FTClient.Client.GetDataBaseScripts(request).GetDataBaseScriptsResult;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps running the remaining scripts after one fails or throws; returns null when all
        /// succeeded, otherwise a single generic message.
        /// </summary>
        public String UpdateDatabaseScripts(List<Script> scripts)
        {
            bool isSuccess = true;

            // Applies scripts in ascending FileVersion order regardless of the order the service
            // sent them.
            scripts = scripts.OrderBy(item => item.FileVersion).ToList();
            foreach (Script script in scripts)
            {
                try
                {
                    if (!UpdateDataBase(script))
                    {
                        isSuccess = false;
                    }
                }
                catch (Exception)
                {
                    isSuccess = false;
                }
            }
            if (isSuccess)
            {
                return null;
            }
            return "Exception occurred on evaluating script";
        }

        /// <summary>
        /// Runs only scripts whose version, converted to int, lies in the inclusive range, e.g.
        /// from 3 up to 5 runs 3, 4 and 5; a false result is not checked, and an exception stops
        /// the loop and reaches the caller.
        /// </summary>
        public void UpdateDatabaseScripts(List<Script> scripts, int fromScriptNo, int uptoScriptNo)
        {
            scripts = scripts.OrderBy(item => item.FileVersion).ToList();
            foreach (Script script in scripts)
            {
                var scriptVersion = Convert.ToInt32(script.FileVersion);
                if (scriptVersion >= fromScriptNo && scriptVersion <= uptoScriptNo)
                {
                    UpdateDataBase(script);
                }
            }
        }

        /// <summary>
        /// The DataManager's boolean is taken as the script's success.
        /// </summary>
        private bool UpdateDataBase(Script script)
        {
            return DataUtil.CommonDataUtils.UpdateDatabase(script.FileVersion, script.FileContent);
        }

        public void DownloadFile(string fileName)
        {
            FileStream fileStream = null;
            try
            {
                // An empty name means there is nothing to fetch, so it is reported as complete.
                if (String.IsNullOrEmpty(fileName))
                {
                    this.OnProgressComplete(PADResources.GetItem("rKeyprocesscomplete"));
                    return;
                }

                String licence_number = UpdaterDownloader.LicenceNumber;
                String userName = PredictADry.GlobalShare.UserData.Username;

                string destFileLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), CON_FOLDERPATH);
                // Throws ArgumentException for a name escaping the folder; the general catch below
                // turns it into a ProgressError.
                string fileCompleteName = GetReceivedFilePath(destFileLocation, fileName);
                if (!Directory.Exists(destFileLocation))
                {
                    Directory.CreateDirectory(destFileLocation);
                }

                // Appending to an existing file is what lets a later call resume; CreateNew
                // otherwise.
                if (File.Exists(fileCompleteName))
                {
                    fileStream = new FileStream(fileCompleteName, FileMode.Append, FileAccess.Write);
                }
                else
                {
                    fileStream = new FileStream(fileCompleteName, FileMode.CreateNew, FileAccess.Write);
                }
                fileStream.Seek(0, System.IO.SeekOrigin.End);

                Stream fileDownloadStream = null;
                String msg = string.Empty;
                long fileLength = 0;
                String clientVersion = PAD.DataAccessors.Utils.AssemblyVersion;

                // The last argument is the local file's current length, the number of bytes
                // already held.
                DownloadRequest myDK = new DownloadRequest(PredictADry.GlobalShare.UserData.FranId, licence_number, PredictADry.GlobalShare.UserData.PrimaryAccount, userName, clientVersion, fileStream.Length);
                
                RemoteFileInfo result = this.FTClient.Client.DownloadFile(myDK);
                fileLength = result.Length;
                fileDownloadStream = result.FileByteStream;
                msg = result.Description;
                // Replaced by the service's name; not used after this point.
                fileName = result.FileName;

                this.DoDownload = true;

                int BufferSize = 2048;
                // Checked before any reading: if 5,000 bytes are held locally and the service
                // reports 5,000, the file counts as already downloaded.
                bool isAlreadyDownloaded = fileStream.Length == fileLength;
                byte[] bytes = new byte[BufferSize];
                do
                {
                    int bytesDownloaded = fileDownloadStream.Read(bytes, 0, BufferSize);
                    if (bytesDownloaded == 0)
                    {
                        break;
                    }
                    fileStream.Write(bytes, 0, bytesDownloaded);
                    // Position includes bytes from earlier runs, so a resumed download shows true
                    // overall progress, e.g. 1,048,576 of 4,194,304 bytes gives 25; the
                    // multiplication is done in long before dividing.
                    int progress = (int)((fileStream.Position * 100) / fileLength);
                    // Converts bytes to megabytes, shown with three decimals in the progress
                    // message.
                    double casted_dwld = fileStream.Position / (1024.0 * 1024.0);
                    double casted_tot = fileLength / (1024.0 * 1024.0);
                    double casted_left = casted_tot - casted_dwld;
                    OnProgressEvent(progress, string.Format(PADResources.GetItem("rKeydownloadprogressmsg"), casted_dwld.ToString("0.000"), casted_tot.ToString("0.000"), casted_left.ToString("0.000")));

                } while (this.DoDownload);

                // Closed before completion events so handlers can open the file; the Dispose in
                // finally is then a no-op.
                fileStream.Close();
                fileStream.Dispose();

                if (isAlreadyDownloaded)
                {
                    this.OnProgressComplete(PADResources.GetItem("rKeyrequiredfiledwnloaded"));
                }
                else
                {
                    // Reached only when the stream ended while downloading was still allowed; the
                    // client is closed and completion reported.
                    if (this.DoDownload)
                    {
                        this.FTClient.Client.Close();
                        this.OnProgressComplete(PADResources.GetItem("rKeyprocesscomplete"));
                    }
                }

            }
            catch (IOException ioe)
            {
                // IO failures leave the partial file in place, so the user is told to resume.
                this.OnProgressError(100, "Download has been interrupted. Please click Resume to start downloading", ioe);
            }
            catch (ObjectDisposedException ode)
            {
                this.OnProgressError(100, "Download has been interrupted. We cannot continue, please restart the download again.", ode);
            }
            catch (Exception eX)
            {
                this.OnProgressError(100, "We are unable to download the file at this moment, please try again later.", eX);
            }
            finally
            {
                // Closed on every path, so Resume can open the partly written file again.
                if (fileStream != null)
                    fileStream.Dispose();
            }

        }

        /// <summary>
        /// Sends offset 0 and has no exception handling, so a service failure reaches the caller.
        /// </summary>
        public FileStat GetLastFileStatus()
        {
            String licence_number = UpdaterDownloader.LicenceNumber;
            String userName = PredictADry.GlobalShare.UserData.Username;
            String clientVersion = PAD.DataAccessors.Utils.AssemblyVersion;

            FileStat fileStatus = new FileStat();
            DownloadRequest myDK = new DownloadRequest(PredictADry.GlobalShare.UserData.FranId, licence_number, PredictADry.GlobalShare.UserData.PrimaryAccount, userName, clientVersion, 0);
            
            LatestFile result = this.FTClient.Client.GetFileInfo(myDK);

            fileStatus.FileName = result.Name;
            fileStatus.FileSize = result.Size;
            fileStatus.FileDescription = result.Description;
            fileStatus.FileVersion = result.CurrentVersion;

            return fileStatus;
        }

        /// <summary>
        /// Clears the validated flag first, so a failed or throwing attempt leaves the user
        /// unvalidated; the licence is saved only after a successful check.
        /// </summary>
        public bool DoLogin(string username, string password, string licence)
        {
            try
            {
                DataUtil.UserManagement.IsUserValidated = false;
                if (DataUtil.UserManagement.Authenticate(username, password, licence))
                {
                    DataUtil.UserManagement.IsUserValidated = true;
                    DataUtil.CommonDataUtils.SaveLicence(licence);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs msiexec passively on the downloaded file and blocks until it exits; true means the
        /// process started and finished, as the exit code is not read.
        /// </summary>
        public bool InvokeInstaller(string fileName)
        {
            try
            {
                string destFileLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), CON_FOLDERPATH);
                string fileCompleteName = GetReceivedFilePath(destFileLocation, fileName);
                string arguments = string.Format("/passive /i \"{0}\"", fileCompleteName);

                using (Process process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo("msiexec", arguments);
                    process.Start();
                    process.WaitForExit();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves both paths to absolute form and requires the file path to begin with the folder
        /// path plus a separator, so "..\x.msi" and a sibling folder such as
        /// "TORRERIO_Received_Files2" are both rejected; an absolute fileName replaces the folder
        /// in Combine and fails unless it lies inside.
        /// </summary>
        private static string GetReceivedFilePath(string destFileLocation, string fileName)
        {
            string basePath = System.IO.Path.GetFullPath(destFileLocation).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(destFileLocation, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid file name.", "fileName");
            }
            return fullPath;
        }
        #endregion Methods

    }

    /// <summary>
    /// Holds the service's LatestFile values as strings; GetScripts uses FileVersion as the target
    /// version.
    /// </summary>
    public struct FileStat
    {
        public string FileName;
        public string FileDescription;
        public string FileSize;
        public string FileVersion;
    }
}
