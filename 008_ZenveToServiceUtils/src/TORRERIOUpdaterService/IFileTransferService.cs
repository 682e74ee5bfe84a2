using System;
using System.CodeDom.Compiler;
using System.ServiceModel;

namespace ZenveTo.ServiceUtils.TORRERIOUpdaterService {
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName="TORRERIOUpdaterService.IFileTransferService")]
    public interface IFileTransferService {

        [OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadFile", ReplyAction="http://tempuri.org/IFileTransferService/DownloadFileResponse")]
        RemoteFileInfo DownloadFile(DownloadRequest request);

        [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFileTransferService/DownloadFile", ReplyAction="http://tempuri.org/IFileTransferService/DownloadFileResponse")]
        System.IAsyncResult BeginDownloadFile(DownloadRequest request, System.AsyncCallback callback, object asyncState);
        
        RemoteFileInfo EndDownloadFile(System.IAsyncResult result);

        [OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetFileInfo", ReplyAction="http://tempuri.org/IFileTransferService/GetFileInfoResponse")]
        LatestFile GetFileInfo(DownloadRequest request);

        [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFileTransferService/GetFileInfo", ReplyAction="http://tempuri.org/IFileTransferService/GetFileInfoResponse")]
        System.IAsyncResult BeginGetFileInfo(DownloadRequest request, System.AsyncCallback callback, object asyncState);
        
        LatestFile EndGetFileInfo(System.IAsyncResult result);

        [OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadFile", ReplyAction="http://tempuri.org/IFileTransferService/UploadFileResponse")]
        UploadFileResponse UploadFile(RemoteFileInfo request);

        [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFileTransferService/UploadFile", ReplyAction="http://tempuri.org/IFileTransferService/UploadFileResponse")]
        System.IAsyncResult BeginUploadFile(RemoteFileInfo request, System.AsyncCallback callback, object asyncState);
        
        UploadFileResponse EndUploadFile(System.IAsyncResult result);

        [OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetDataBaseScripts", ReplyAction="http://tempuri.org/IFileTransferService/GetDataBaseScriptsResponse")]
        GetDataBaseScriptsResponse GetDataBaseScripts(GetDataBaseScriptsRequest request);

        [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFileTransferService/GetDataBaseScripts", ReplyAction="http://tempuri.org/IFileTransferService/GetDataBaseScriptsResponse")]
        System.IAsyncResult BeginGetDataBaseScripts(GetDataBaseScriptsRequest request, System.AsyncCallback callback, object asyncState);
        
        GetDataBaseScriptsResponse EndGetDataBaseScripts(System.IAsyncResult result);

        [OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/IsAvailable", ReplyAction="http://tempuri.org/IFileTransferService/IsAvailableResponse")]
        IsAvailableResponse IsAvailable(IsAvailableRequest request);

        [OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IFileTransferService/IsAvailable", ReplyAction="http://tempuri.org/IFileTransferService/IsAvailableResponse")]
        System.IAsyncResult BeginIsAvailable(IsAvailableRequest request, System.AsyncCallback callback, object asyncState);
        
        IsAvailableResponse EndIsAvailable(System.IAsyncResult result);
    }
}
