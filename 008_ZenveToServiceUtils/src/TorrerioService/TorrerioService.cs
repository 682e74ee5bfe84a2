/*
 * Client proxy of the vendor's ASMX master service, in the form that Visual Studio generates from
 * the service description: only the MasterService operation, the one that ServiceHandler calls.
 * The URL comes from the ZenveTo_ServiceUtils_TorrerioService_TorrerioService setting unless the
 * caller sets Url. The completed-event arguments below are those that the delegates in
 * Reference.cs name.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace ZenveTo.ServiceUtils.TorrerioService {
    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="TorrerioServiceSoap", Namespace="http://tempuri.org/")]
    public partial class TorrerioService : SoapHttpClientProtocol {

        /// <summary>
        /// Points the proxy at the URL of the application setting.
        /// </summary>
        public TorrerioService() {
            this.Url = global::ZenveTo.ServiceUtils.Properties.Settings.Default.ZenveTo_ServiceUtils_TorrerioService_TorrerioService;
        }

        /// <summary>
        /// Sends one request (header, body and footer in their string forms) and returns the reply string.
        /// </summary>
        [SoapDocumentMethodAttribute("http://tempuri.org/MasterService", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public string MasterService(string header, string body, string footer) {
            object[] results = this.Invoke("MasterService", new object[] {
                        header,
                        body,
                        footer});
            return ((string)(results[0]));
        }
    }

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public partial class MasterServiceCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal MasterServiceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The reply string; rethrows the call's error, if any.
        /// </summary>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    /// <summary>
    /// The operations of the following arguments are not called by this program, so the proxy leaves them out.
    /// </summary>
    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public partial class PPCMasterServiceCompletedEventArgs : AsyncCompletedEventArgs {
        internal PPCMasterServiceCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public partial class PPCMasterUploadPictureCompletedEventArgs : AsyncCompletedEventArgs {
        internal PPCMasterUploadPictureCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public partial class ReprocessEstimateCompletedEventArgs : AsyncCompletedEventArgs {
        internal ReprocessEstimateCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public partial class UploadClaimCompletedEventArgs : AsyncCompletedEventArgs {
        internal UploadClaimCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public partial class UploadPDInSyncLossesCompletedEventArgs : AsyncCompletedEventArgs {
        internal UploadPDInSyncLossesCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public partial class UploadProjectCompletedEventArgs : AsyncCompletedEventArgs {
        internal UploadProjectCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
}
