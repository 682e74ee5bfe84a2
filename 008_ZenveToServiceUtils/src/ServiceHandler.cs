/*
 * Sends one request to the master service and holds its reply. A request is the header (a TopInfo
 * whose ServiceName names the service), a body (any object, sent as its string form, e.g. a
 * DataString) and a footer, passed to the proxy's MasterService operation. The reply is the XML of
 * a DataSet: the tables of data the service returns, followed by the table ServiceStatus whose one
 * row holds Status ("True"/"False") and Message. Setting ReturnData parses such a reply into
 * ReturnDataset, Status and Message; a failed call is reported the same way, with the error's
 * message and Status false.
 */
using System;
using System.Data;

namespace ZenveTo.ServiceUtils
{
    /// <summary>
    /// Calls the master service with a header, body and footer, and exposes the reply's data, status and message.
    /// </summary>
    public class ServiceHandler
    {
        /// <summary>
        /// Name of the reply table that carries the status and the message.
        /// </summary>
        public const string CON_STATUS_TABLE = "ServiceStatus";
        private const string CON_COL_STATUS = "Status";
        private const string CON_COL_MESSAGE = "Message";

        private object _returnData;

        #region Constructors

        /// <summary>
        /// Creates a handler for the service at serviceUrl (the application setting when empty),
        /// whose headers carry deviceId.
        /// </summary>
        /// <param name="serviceUrl"></param>
        /// <param name="deviceId"></param>
        public ServiceHandler(string serviceUrl, string deviceId)
        {
            Url = string.IsNullOrEmpty(serviceUrl) ? Properties.Settings.Default.ZenveTo_ServiceUtils_TorrerioService_TorrerioService : serviceUrl;
            Header = new TopInfo();
            Header.DeviceId = deviceId;
            ReturnDataset = new DataSet();
            Message = string.Empty;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the URL of the master service.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the header of the next request.
        /// </summary>
        public TopInfo Header { get; set; }

        /// <summary>
        /// Gets or sets the body of the next request; it is sent as its ToString().
        /// </summary>
        public object Body { get; set; }

        /// <summary>
        /// Gets or sets the footer of the next request.
        /// </summary>
        public string Footer { get; set; }

        /// <summary>
        /// Gets or sets the reply text; setting it parses ReturnDataset, Status and Message from it.
        /// </summary>
        public object ReturnData
        {
            get { return _returnData; }
            set
            {
                _returnData = value;
                try
                {
                    ReturnDataset = new DataString(Convert.ToString(value)).GetDataSet();
                    DataRow status = ReturnDataset.Tables[CON_STATUS_TABLE].Rows[0];
                    Status = string.Equals(status[CON_COL_STATUS].ToString(), bool.TrueString, StringComparison.OrdinalIgnoreCase);
                    Message = status.Table.Columns.Contains(CON_COL_MESSAGE) ? status[CON_COL_MESSAGE].ToString() : string.Empty;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    ReturnDataset = new DataSet();
                    Status = false;
                    Message = ex.Message;
                }
            }
        }

        /// <summary>
        /// Gets the tables of the last reply, the status table included.
        /// </summary>
        public DataSet ReturnDataset { get; protected set; }

        /// <summary>
        /// Gets whether the service carried out the last request.
        /// </summary>
        public bool Status { get; protected set; }

        /// <summary>
        /// Gets the service's message about the last request.
        /// </summary>
        public string Message { get; protected set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sends Header, Body and Footer to the service and returns its reply text. A call that
        /// fails returns a reply with Status false and the error's message.
        /// </summary>
        /// <returns></returns>
        public string Process()
        {
            try
            {
                using (TorrerioService.TorrerioService service = new TorrerioService.TorrerioService())
                {
                    service.Url = Url;
                    return service.MasterService(Header.ToString(), Body == null ? string.Empty : Body.ToString(), Footer ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return Reply(false, ex.Message);
            }
        }

        /// <summary>
        /// Sends the request, keeps its reply in ReturnData and returns Status.
        /// </summary>
        /// <returns></returns>
        public bool ProcessService()
        {
            ReturnData = Process();
            return Status;
        }

        /// <summary>
        /// Builds a reply that holds only the status table.
        /// </summary>
        private static string Reply(bool status, string message)
        {
            DataSet ds = new DataSet("ServiceReply");
            DataTable table = ds.Tables.Add(CON_STATUS_TABLE);
            table.Columns.Add(CON_COL_STATUS, typeof(string));
            table.Columns.Add(CON_COL_MESSAGE, typeof(string));
            table.Rows.Add(status.ToString(), message);
            return new DataString(ds, XmlWriteMode.IgnoreSchema).ToString();
        }

        #endregion Methods
    }
}
