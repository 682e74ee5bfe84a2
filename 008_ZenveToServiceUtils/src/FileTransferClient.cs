/*
 * Hands out the updater's file-transfer client, built from the endpoint of the
 * TORRERIOUpdaterService.IFileTransferService contract in the application configuration. A client
 * that has been closed or has faulted is replaced by a new one on the next use.
 */
using System.ServiceModel;
using ZenveTo.ServiceUtils.TORRERIOUpdaterService;

namespace ZenveTo.ServiceUtils
{
    /// <summary>
    /// Keeps one FileTransferServiceClient for the updater.
    /// </summary>
    public class FileTransferClient
    {
        private FileTransferServiceClient _client;

        /// <summary>
        /// The client; configured from the application configuration's endpoint on first use.
        /// </summary>
        public FileTransferServiceClient Client
        {
            get
            {
                if (_client == null || _client.State == CommunicationState.Closed || _client.State == CommunicationState.Faulted)
                    _client = new FileTransferServiceClient();
                return _client;
            }
        }
    }
}
