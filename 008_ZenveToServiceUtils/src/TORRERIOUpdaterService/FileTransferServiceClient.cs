/*
 * Wraps a remote file-transfer contract so that each of its five operations (download, file info,
 * upload, database scripts, availability) can be called three ways: as a blocking call, as a
 * Begin/End pair, or as an Async call that returns at once and later raises a Completed event.
 * Every route ends at base.Channel, the proxy that ClientBase builds from the endpoint chosen in
 * the constructor. The Async route packs the request into a one-element object array and hands it
 * to ClientBase.InvokeAsync together with three cached delegates. Those delegates unpack the
 * request, call Begin, call End, and turn the result into typed event arguments.
 */
namespace ZenveTo.ServiceUtils.TORRERIOUpdaterService {
    /// <summary>
    /// The class is both the contract implementation and the public entry point; the debugger
    /// step-through attribute makes the debugger skip over these bodies when stepping into a call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class FileTransferServiceClient : System.ServiceModel.ClientBase<IFileTransferService>, IFileTransferService {
        
        /// <summary>
        /// Cached begin step for DownloadFileAsync; it is created on the first Async call and
        /// reused for every later one, so repeated calls allocate no new delegate.
        /// </summary>
        private System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate onBeginDownloadFileDelegate;
        
        /// <summary>
        /// Cached end step for DownloadFileAsync; it wraps the End result in the object array that
        /// ClientBase hands back as Results.
        /// </summary>
        private System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate onEndDownloadFileDelegate;
        
        /// <summary>
        /// Cached completion callback; InvokeAsync posts it through the synchronization context
        /// captured when the Async call started, so DownloadFileCompleted runs there (for example
        /// on a UI thread) rather than on the I/O thread.
        /// </summary>
        private System.Threading.SendOrPostCallback onDownloadFileCompletedDelegate;
        
        /// <summary>
        /// The same begin, end and completion trio follows for GetFileInfo, UploadFile,
        /// GetDataBaseScripts and IsAvailable; each trio is used only by its own Async method.
        /// </summary>
        private System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate onBeginGetFileInfoDelegate;
        
        private System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate onEndGetFileInfoDelegate;
        
        private System.Threading.SendOrPostCallback onGetFileInfoCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate onBeginUploadFileDelegate;
        
        private System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate onEndUploadFileDelegate;
        
        private System.Threading.SendOrPostCallback onUploadFileCompletedDelegate;

        private System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate onBeginGetDataBaseScriptsDelegate;

        private System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate onEndGetDataBaseScriptsDelegate;

        private System.Threading.SendOrPostCallback onGetDataBaseScriptsCompletedDelegate;
        
        private System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate onBeginIsAvailableDelegate;
        
        private System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate onEndIsAvailableDelegate;
        
        private System.Threading.SendOrPostCallback onIsAvailableCompletedDelegate;
        
        /// <summary>
        /// Uses this contract's endpoint from the application configuration; ClientBase throws if
        /// the configuration holds no such endpoint or more than one, because it cannot choose
        /// between them.
        /// </summary>
        public FileTransferServiceClient() {
        }
        
        /// <summary>
        /// Picks the named endpoint element from configuration, taking both binding and address
        /// from it.
        /// </summary>
        public FileTransferServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Takes the binding from the named endpoint element but replaces its address with the
        /// given string, which must be a valid absolute URI.
        /// </summary>
        public FileTransferServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// As above, but the override address is already an EndpointAddress, which can carry
        /// identity and headers as well as the URI.
        /// </summary>
        public FileTransferServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Needs no configuration at all: the caller supplies the binding and the address in code.
        /// </summary>
        public FileTransferServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Raised once per DownloadFileAsync call that finishes, whether it succeeded, failed or
        /// was cancelled; a failure is reported here in the event arguments instead of being
        /// thrown.
        /// </summary>
        public event System.EventHandler<DownloadFileCompletedEventArgs> DownloadFileCompleted;
        
        public event System.EventHandler<GetFileInfoCompletedEventArgs> GetFileInfoCompleted;
        
        public event System.EventHandler<UploadFileCompletedEventArgs> UploadFileCompleted;

        public event System.EventHandler<GetDataBaseScriptsCompletedEventArgs> GetDataBaseScriptsCompleted;

        public event System.EventHandler<IsAvailableCompletedEventArgs> IsAvailableCompleted;
        
        /// <summary>
        /// Explicit contract implementation and the only place the blocking download reaches the
        /// channel; the public DownloadFile below funnels into it through an interface cast.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ZenveTo.ServiceUtils.TORRERIOUpdaterService.RemoteFileInfo ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService.DownloadFile(ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest request) {
            // base.Channel creates the channel on first use and opens it on the first call, so
            // that first call can be the one that reports a configuration or network error.
            return base.Channel.DownloadFile(request);
        }
        
        /// <summary>
        /// Blocks the calling thread until the service replies; service and transport faults
        /// surface as exceptions from this call.
        /// </summary>
        public RemoteFileInfo DownloadFile(DownloadRequest request) {
            return ((IFileTransferService)(this)).DownloadFile(request);
        }
        
        /// <summary>
        /// Starts the download without blocking; the returned IAsyncResult must later be passed to
        /// EndDownloadFile, which both yields the RemoteFileInfo and rethrows any failure.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginDownloadFile(ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginDownloadFile(request, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks until the operation finishes if it is called too early.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public ZenveTo.ServiceUtils.TORRERIOUpdaterService.RemoteFileInfo EndDownloadFile(System.IAsyncResult result) {
            return base.Channel.EndDownloadFile(result);
        }
        
        /// <summary>
        /// Begin step for InvokeAsync: inValues is the array built in DownloadFileAsync, so index 0
        /// is always the DownloadRequest, and the cast fails if the array is built differently.
        /// </summary>
        private System.IAsyncResult OnBeginDownloadFile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest inValue0 = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest)(inValues[0]));
            return ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).BeginDownloadFile(inValue0, callback, asyncState);
        }
        
        /// <summary>
        /// End step for InvokeAsync: EndDownloadFile throws on failure, and ClientBase catches that
        /// and reports it as Error; on success this one-element array becomes Results, with the
        /// RemoteFileInfo at index 0.
        /// </summary>
        private object[] OnEndDownloadFile(System.IAsyncResult result) {
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.RemoteFileInfo retVal = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).EndDownloadFile(result);
            return new object[] {
                    retVal};
        }
        
        /// <summary>
        /// Completion step, run on the captured context; state is the InvokeAsyncCompletedEventArgs
        /// that ClientBase builds from either the end step's array or its exception.
        /// </summary>
        private void OnDownloadFileCompleted(object state) {
            // With no handler attached, the result, including any error, is dropped.
            if ((this.DownloadFileCompleted != null)) {
                System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs)(state));
                // Copies the results, error, cancelled flag and the caller's userState into the
                // typed arguments, so a handler can tell overlapping calls apart by userState.
                this.DownloadFileCompleted(this, new DownloadFileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        /// <summary>
        /// Passes a null userState, so handlers cannot tell concurrent downloads apart by their
        /// state.
        /// </summary>
        public void DownloadFileAsync(DownloadRequest request) {
            this.DownloadFileAsync(request, null);
        }
        
        /// <summary>
        /// Returns at once; the outcome arrives only through DownloadFileCompleted. Example:
        /// DownloadFileAsync(req, 7) sends {req} to OnBeginDownloadFile, OnEndDownloadFile returns
        /// {info}, and the handler's arguments are built from Results {info} with UserState 7.
        /// </summary>
        public void DownloadFileAsync(DownloadRequest request, object userState) {
            // The three delegates are created lazily and then kept, so only the first Async call
            // on this client pays for building them.
            if ((this.onBeginDownloadFileDelegate == null)) {
                this.onBeginDownloadFileDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate(this.OnBeginDownloadFile);
            }
            if ((this.onEndDownloadFileDelegate == null)) {
                this.onEndDownloadFileDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate(this.OnEndDownloadFile);
            }
            if ((this.onDownloadFileCompletedDelegate == null)) {
                this.onDownloadFileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnDownloadFileCompleted);
            }
            // InvokeAsync chains the steps: it calls the begin delegate with the array, calls the
            // end delegate when the channel completes, then posts the completion callback to the
            // captured context.
            base.InvokeAsync(this.onBeginDownloadFileDelegate, new object[] {
                        request}, this.onEndDownloadFileDelegate, this.onDownloadFileCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Same layering as the download, from explicit implementation to channel, with the public
        /// method, Begin/End pair and Async path below; the request type is shared with
        /// DownloadFile, but the reply is a LatestFile.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ZenveTo.ServiceUtils.TORRERIOUpdaterService.LatestFile ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService.GetFileInfo(ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest request) {
            return base.Channel.GetFileInfo(request);
        }
        
        /// <summary>
        /// Blocking; faults are thrown here rather than returned.
        /// </summary>
        public LatestFile GetFileInfo(DownloadRequest request) {
            return ((IFileTransferService)(this)).GetFileInfo(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetFileInfo(ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetFileInfo(request, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public ZenveTo.ServiceUtils.TORRERIOUpdaterService.LatestFile EndGetFileInfo(System.IAsyncResult result) {
            return base.Channel.EndGetFileInfo(result);
        }
        
        /// <summary>
        /// Index 0 holds the DownloadRequest put there by GetFileInfoAsync.
        /// </summary>
        private System.IAsyncResult OnBeginGetFileInfo(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest inValue0 = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.DownloadRequest)(inValues[0]));
            return ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).BeginGetFileInfo(inValue0, callback, asyncState);
        }
        
        /// <summary>
        /// The LatestFile lands at index 0 of Results and is passed on to
        /// GetFileInfoCompletedEventArgs.
        /// </summary>
        private object[] OnEndGetFileInfo(System.IAsyncResult result) {
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.LatestFile retVal = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).EndGetFileInfo(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetFileInfoCompleted(object state) {
            // Unhandled completions are dropped, as for the download.
            if ((this.GetFileInfoCompleted != null)) {
                System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetFileInfoCompleted(this, new GetFileInfoCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetFileInfoAsync(DownloadRequest request) {
            this.GetFileInfoAsync(request, null);
        }
        
        /// <summary>
        /// Example: GetFileInfoAsync(req) with no state runs OnBeginGetFileInfo and then
        /// OnEndGetFileInfo, and raises GetFileInfoCompleted with UserState null only if a handler
        /// is attached.
        /// </summary>
        public void GetFileInfoAsync(DownloadRequest request, object userState) {
            if ((this.onBeginGetFileInfoDelegate == null)) {
                this.onBeginGetFileInfoDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate(this.OnBeginGetFileInfo);
            }
            if ((this.onEndGetFileInfoDelegate == null)) {
                this.onEndGetFileInfoDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate(this.OnEndGetFileInfo);
            }
            if ((this.onGetFileInfoCompletedDelegate == null)) {
                this.onGetFileInfoCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetFileInfoCompleted);
            }
            base.InvokeAsync(this.onBeginGetFileInfoDelegate, new object[] {
                        request}, this.onEndGetFileInfoDelegate, this.onGetFileInfoCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Upload sends a RemoteFileInfo, the same type DownloadFile returns, and receives an
        /// UploadFileResponse.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ZenveTo.ServiceUtils.TORRERIOUpdaterService.UploadFileResponse ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService.UploadFile(ZenveTo.ServiceUtils.TORRERIOUpdaterService.RemoteFileInfo request) {
            return base.Channel.UploadFile(request);
        }
        
        /// <summary>
        /// Blocking upload; it returns only after the service has replied.
        /// </summary>
        public UploadFileResponse UploadFile(RemoteFileInfo request) {
            return ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).UploadFile(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginUploadFile(ZenveTo.ServiceUtils.TORRERIOUpdaterService.RemoteFileInfo request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUploadFile(request, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public ZenveTo.ServiceUtils.TORRERIOUpdaterService.UploadFileResponse EndUploadFile(System.IAsyncResult result) {
            return base.Channel.EndUploadFile(result);
        }
        
        /// <summary>
        /// Index 0 is the RemoteFileInfo placed there by UploadFileAsync.
        /// </summary>
        private System.IAsyncResult OnBeginUploadFile(object[] inValues, System.AsyncCallback callback, object asyncState) {
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.RemoteFileInfo inValue0 = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.RemoteFileInfo)(inValues[0]));
            return ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).BeginUploadFile(inValue0, callback, asyncState);
        }
        
        /// <summary>
        /// An upload failure thrown here becomes the Error of UploadFileCompleted instead of
        /// propagating.
        /// </summary>
        private object[] OnEndUploadFile(System.IAsyncResult result) {
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.UploadFileResponse retVal = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).EndUploadFile(result);
            return new object[] {
                    retVal};
        }
        
        private void OnUploadFileCompleted(object state) {
            if ((this.UploadFileCompleted != null)) {
                System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs)(state));
                this.UploadFileCompleted(this, new UploadFileCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void UploadFileAsync(RemoteFileInfo request) {
            this.UploadFileAsync(request, null);
        }
        
        /// <summary>
        /// Same begin, end and completion chain as the download, with the upload delegates cached
        /// on first use.
        /// </summary>
        public void UploadFileAsync(RemoteFileInfo request, object userState) {
            if ((this.onBeginUploadFileDelegate == null)) {
                this.onBeginUploadFileDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate(this.OnBeginUploadFile);
            }
            if ((this.onEndUploadFileDelegate == null)) {
                this.onEndUploadFileDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate(this.OnEndUploadFile);
            }
            if ((this.onUploadFileCompletedDelegate == null)) {
                this.onUploadFileCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUploadFileCompleted);
            }
            base.InvokeAsync(this.onBeginUploadFileDelegate, new object[] {
                        request}, this.onEndUploadFileDelegate, this.onUploadFileCompletedDelegate, userState);
        }

        /// <summary>
        /// Database scripts follow the same layering, with request and response types of their own.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        GetDataBaseScriptsResponse IFileTransferService.GetDataBaseScripts(GetDataBaseScriptsRequest request)
        {
            return base.Channel.GetDataBaseScripts(request);
        }
        
        /// <summary>
        /// Blocking; it waits for the whole GetDataBaseScriptsResponse.
        /// </summary>
        public GetDataBaseScriptsResponse GetDataBaseScripts(GetDataBaseScriptsRequest request)
        {
            return ((IFileTransferService)(this)).GetDataBaseScripts(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetDataBaseScripts(GetDataBaseScriptsRequest request, System.AsyncCallback callback, object asyncState)
        {
            return base.Channel.BeginGetDataBaseScripts(request, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public GetDataBaseScriptsResponse EndGetDataBaseScripts(System.IAsyncResult result)
        {
            return base.Channel.EndGetDataBaseScripts(result);
        }
        
        private System.IAsyncResult OnBeginGetDataBaseScripts(object[] inValues, System.AsyncCallback callback, object asyncState)
        {
            // Index 0 is the GetDataBaseScriptsRequest from GetDataBaseScriptsAsync.
            GetDataBaseScriptsRequest inValue0 = ((GetDataBaseScriptsRequest)(inValues[0]));
            return ((IFileTransferService)(this)).BeginGetDataBaseScripts(inValue0, callback, asyncState);
        }
        
        private object[] OnEndGetDataBaseScripts(System.IAsyncResult result)
        {
            // Failures thrown here become the Error of GetDataBaseScriptsCompleted.
            GetDataBaseScriptsResponse retVal = ((IFileTransferService)(this)).EndGetDataBaseScripts(result);
            return new object[] {
                retVal};
        }
        
        private void OnGetDataBaseScriptsCompleted(object state)
        {
            if ((this.GetDataBaseScriptsCompleted != null))
            {
                System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetDataBaseScriptsCompleted(this, new GetDataBaseScriptsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetDataBaseScriptsAsync(GetDataBaseScriptsRequest request)
        {
            this.GetDataBaseScriptsAsync(request, null);
        }
        
        /// <summary>
        /// Returns at once; the response arrives as Results[0] in GetDataBaseScriptsCompleted,
        /// tagged with userState.
        /// </summary>
        public void GetDataBaseScriptsAsync(GetDataBaseScriptsRequest request, object userState)
        {
            if ((this.onBeginGetDataBaseScriptsDelegate == null))
            {
                this.onBeginGetDataBaseScriptsDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate(this.OnBeginGetDataBaseScripts);
            }
            if ((this.onEndGetDataBaseScriptsDelegate == null))
            {
                this.onEndGetDataBaseScriptsDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate(this.OnEndGetDataBaseScripts);
            }
            if ((this.onGetDataBaseScriptsCompletedDelegate == null))
            {
                this.onGetDataBaseScriptsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetDataBaseScriptsCompleted);
            }
            base.InvokeAsync(this.onBeginGetDataBaseScriptsDelegate, new object[] {
                    request}, this.onEndGetDataBaseScriptsDelegate, this.onGetDataBaseScriptsCompletedDelegate, userState);
        }
        
        /// <summary>
        /// Availability check, layered like the others; if the service cannot be reached, the
        /// blocking and End calls throw and the Async route reports Error, so no response value is
        /// produced.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        ZenveTo.ServiceUtils.TORRERIOUpdaterService.IsAvailableResponse ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService.IsAvailable(ZenveTo.ServiceUtils.TORRERIOUpdaterService.IsAvailableRequest request) {
            return base.Channel.IsAvailable(request);
        }
        
        /// <summary>
        /// Blocking call; a caller testing whether the service is up must catch exceptions as well
        /// as read the response.
        /// </summary>
        public IsAvailableResponse IsAvailable(IsAvailableRequest request) {
            return ((IFileTransferService)(this)).IsAvailable(request);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginIsAvailable(ZenveTo.ServiceUtils.TORRERIOUpdaterService.IsAvailableRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsAvailable(request, callback, asyncState);
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public ZenveTo.ServiceUtils.TORRERIOUpdaterService.IsAvailableResponse EndIsAvailable(System.IAsyncResult result) {
            return base.Channel.EndIsAvailable(result);
        }
        
        private System.IAsyncResult OnBeginIsAvailable(object[] inValues, System.AsyncCallback callback, object asyncState) {
            // Index 0 is the IsAvailableRequest from IsAvailableAsync.
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.IsAvailableRequest inValue0 = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IsAvailableRequest)(inValues[0]));
            return ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).BeginIsAvailable(inValue0, callback, asyncState);
        }
        
        private object[] OnEndIsAvailable(System.IAsyncResult result) {
            ZenveTo.ServiceUtils.TORRERIOUpdaterService.IsAvailableResponse retVal = ((ZenveTo.ServiceUtils.TORRERIOUpdaterService.IFileTransferService)(this)).EndIsAvailable(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIsAvailableCompleted(object state) {
            // Without a handler, the check's result is discarded.
            if ((this.IsAvailableCompleted != null)) {
                System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IFileTransferService>.InvokeAsyncCompletedEventArgs)(state));
                this.IsAvailableCompleted(this, new IsAvailableCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IsAvailableAsync(IsAvailableRequest request) {
            this.IsAvailableAsync(request, null);
        }
        
        /// <summary>
        /// Returns before the check finishes; when several Async calls are pending on this client,
        /// their completions follow the order of the service replies, which need not be the order
        /// of the calls.
        /// </summary>
        public void IsAvailableAsync(IsAvailableRequest request, object userState) {
            if ((this.onBeginIsAvailableDelegate == null)) {
                this.onBeginIsAvailableDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.BeginOperationDelegate(this.OnBeginIsAvailable);
            }
            if ((this.onEndIsAvailableDelegate == null)) {
                this.onEndIsAvailableDelegate = new System.ServiceModel.ClientBase<IFileTransferService>.EndOperationDelegate(this.OnEndIsAvailable);
            }
            if ((this.onIsAvailableCompletedDelegate == null)) {
                this.onIsAvailableCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsAvailableCompleted);
            }
            // Last use of the shared pattern: the cached IsAvailable delegates and the caller's
            // userState go to InvokeAsync.
            base.InvokeAsync(this.onBeginIsAvailableDelegate, new object[] {
                        request}, this.onEndIsAvailableDelegate, this.onIsAvailableCompletedDelegate, userState);
        }
    }
}
