using System.CodeDom.Compiler;
using System.Web.Services;
using System.Xml.Serialization;

namespace ZenveTo.ServiceUtils.TorrerioService {
    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void MasterServiceCompletedEventHandler(object sender, MasterServiceCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void PPCMasterServiceCompletedEventHandler(object sender, PPCMasterServiceCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void PPCMasterUploadPictureCompletedEventHandler(object sender, PPCMasterUploadPictureCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ReprocessEstimateCompletedEventHandler(object sender, ReprocessEstimateCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UploadClaimCompletedEventHandler(object sender, UploadClaimCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UploadPDInSyncLossesCompletedEventHandler(object sender, UploadPDInSyncLossesCompletedEventArgs e);

    [GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UploadProjectCompletedEventHandler(object sender, UploadProjectCompletedEventArgs e);
}
