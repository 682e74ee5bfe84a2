/*
 * Message and data contracts of the updater's file-transfer service, in the form that svcutil
 * generates, with the members that the updater (012) and FileTransferServiceClient use. A file is
 * streamed: RemoteFileInfo carries its name, length and description as message headers and the
 * bytes as the body stream. DownloadRequest's Offset lets a broken download resume.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ZenveTo.ServiceUtils.TORRERIOUpdaterService {

    /// <summary>
    /// Who asks for the installer, and from which byte the download continues.
    /// </summary>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="DownloadRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class DownloadRequest {
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string FranId;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string LicenceNumber;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string PrimaryAccount;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string UserName;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=4)]
        public string ClientVersion;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=5)]
        public long Offset;

        public DownloadRequest() {
        }

        public DownloadRequest(string FranId, string LicenceNumber, string PrimaryAccount, string UserName, string ClientVersion, long Offset) {
            this.FranId = FranId;
            this.LicenceNumber = LicenceNumber;
            this.PrimaryAccount = PrimaryAccount;
            this.UserName = UserName;
            this.ClientVersion = ClientVersion;
            this.Offset = Offset;
        }
    }

    /// <summary>
    /// A streamed file: the headers describe it, the body stream holds its bytes from the requested offset.
    /// </summary>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="RemoteFileInfo", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class RemoteFileInfo {
        [MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Description;
        [MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string FileName;
        [MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public long Length;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public Stream FileByteStream;
    }

    /// <summary>
    /// The latest installer that the server offers.
    /// </summary>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="LatestFile", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class LatestFile {
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string Name;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string Size;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string Description;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string CurrentVersion;
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(IsWrapped=false)]
    public partial class UploadFileResponse {
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetDataBaseScripts", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetDataBaseScriptsRequest {
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string curDbVersion;
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string fileVersion;

        public GetDataBaseScriptsRequest() {
        }

        public GetDataBaseScriptsRequest(string curDbVersion, string fileVersion) {
            this.curDbVersion = curDbVersion;
            this.fileVersion = fileVersion;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetDataBaseScriptsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetDataBaseScriptsResponse {
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public List<Script> GetDataBaseScriptsResult;
    }

    /// <summary>
    /// One database patch script: its number and its SQL.
    /// </summary>
    [GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="Script", Namespace="http://tempuri.org/")]
    public partial class Script {
        [DataMemberAttribute()]
        public int FileVersion { get; set; }
        [DataMemberAttribute()]
        public string FileContent { get; set; }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="IsAvailable", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class IsAvailableRequest {
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="IsAvailableResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class IsAvailableResponse {
        [MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public bool IsAvailableResult;
    }

    #region Completed event arguments

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class DownloadFileCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        public DownloadFileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public RemoteFileInfo Result {
            get { base.RaiseExceptionIfNecessary(); return ((RemoteFileInfo)(this.results[0])); }
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetFileInfoCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        public GetFileInfoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public LatestFile Result {
            get { base.RaiseExceptionIfNecessary(); return ((LatestFile)(this.results[0])); }
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class UploadFileCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        public UploadFileCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public UploadFileResponse Result {
            get { base.RaiseExceptionIfNecessary(); return ((UploadFileResponse)(this.results[0])); }
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetDataBaseScriptsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        public GetDataBaseScriptsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public GetDataBaseScriptsResponse Result {
            get { base.RaiseExceptionIfNecessary(); return ((GetDataBaseScriptsResponse)(this.results[0])); }
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class IsAvailableCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        public IsAvailableCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }
        public IsAvailableResponse Result {
            get { base.RaiseExceptionIfNecessary(); return ((IsAvailableResponse)(this.results[0])); }
        }
    }

    #endregion Completed event arguments
}
