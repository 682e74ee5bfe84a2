namespace PredictADry.BizLogic.Services
{
    public partial class ServiceHandlerUtil
    {
        /// <summary>
        /// Sets the header of a request that is sent as a web address (the service's event?header=...&amp;body=...
        /// page, which answers with a file) instead of a SOAP call: the same fields as SetServiceHeader.
        /// </summary>
        public void SetServiceHeaderForWebClient(string serviceName)
        {
            SetServiceHeader(serviceName);
        }

        /// <summary>
        /// Asks the master service where the pictures of a loss (of one parent, or only those of the ids given,
        /// separated by commas) can be fetched: ReturnDataset's first table holds ID, URL and MEDIATYPE of each.
        /// </summary>
        public bool DownloadS3Images(string parentId, string parentType, string lossGuid, string idList)
        {
            SetServiceHeader("GETS3IMAGES");
            Header.AddHeader("LS", lossGuid);
            Header.AddHeader("PID", parentId ?? string.Empty);
            Header.AddHeader("PT", parentType ?? string.Empty);
            Header.AddHeader("IDS", idList ?? string.Empty);
            Body = string.Empty;
            return ProcessService();
        }

        /// <summary>
        /// Asks the master service for the address of a loss-specific module's page for the loss; Message holds it.
        /// </summary>
        public bool GetLossSpecificModuleURL(string lossGuid, string moduleName)
        {
            SetServiceHeader("GETLOSSMODULEURL");
            Header.AddHeader("LS", lossGuid);
            Header.AddHeader("MN", moduleName);
            Body = string.Empty;
            return ProcessService();
        }
    }
}
