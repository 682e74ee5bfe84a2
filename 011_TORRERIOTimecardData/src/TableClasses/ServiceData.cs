/*
 * Builds the requests that the device sends to the master service and keeps them in ServiceData
 * until they are sent. The two public Add methods turn a crew member's clock action, or a work
 * order made on the device, into an XML body whose root is named after the service. The private
 * Add then wraps that body with a header filled in by TimecardServiceHandler and stores the row
 * unprocessed. Save stamps new rows, and ServiceDatas reads the unprocessed ones back in TimeStamp
 * order.
 */
namespace TORRERIO.Timecard.Data.TableClasses
{
    using System;
    using System.Data;
    using System.Xml.Linq;
    using ZenveTo.BaseClasses;
    using ZenveTo.Common.Utils;
    using ZenveTo.DataLayer;
    using ZenveTo.ServiceUtils;
    using TORRERIO.Timecard.Data.Services;
    using TimecardDataModel;

    /// <summary>
    /// A request queued for the master service (table ServiceData): the header, body and footer to send, and whether
    /// it was sent. The header keeps the user's password encrypted; it is decrypted when the request is sent.
    /// </summary>
    public class ServiceData : BFTableRow<ServiceDataRow, ServiceDataDataTable>, IServiceData
    {
        #region Override Methods

        /// <summary>
        /// Keyed on ClientId, with no transaction log and no creation or update user columns.
        /// </summary>
        public override void initialize()
        {
            this.AddKey("ClientId");

            this.TableName = this.Table.TableName;
            this.MaintainTransactionLog = false;
            this.IsMaintainUpdateAndCreationUserInfo = false;
        }

        public ServiceData() { }

        /// <summary>
        /// Starts an empty row for a new request; only the private Add uses it.
        /// </summary>
        private ServiceData(GenericDataFactory dbFactory) : base(dbFactory) { }

        #endregion Override Methods

        #region Custom Properties

        public string ClientId
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "ClientId", String.Empty); }
            set { Row.ClientId = value; }
        }

        public string Header
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "Header", String.Empty); }
            set { Row.Header = value; }
        }

        public string Body
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "Body", String.Empty); }
            set { Row.Body = value; }
        }

        public string Footer
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "Footer", String.Empty); }
            set { Row.Footer = value; }
        }

        public bool IsProcessed
        {
            get { return DataUtil.GetDataRowColumnValue<Boolean>(Row, "IsProcessed", false); }
            set { Row.IsProcessed = value; }
        }

        public DateTime TimeStamp
        {
            get { return DataUtil.GetDataRowColumnValue<DateTime>(Row, "TimeStamp", DateTime.MinValue); }
            set { Row.TimeStamp = value; }
        }

        #endregion Custom Properties

        public override void Save()
        {
            // Only a new row without a ClientId gets an id and the current time. That time sets
            // the order in which ServiceDatas returns the queue, so a stored request keeps its
            // place when it is saved again.
            if (NewRow && String.IsNullOrEmpty(ClientId))
            {
                ClientId = Guid.NewGuid().ToString();
                TimeStamp = DateTime.Now;
            }

            base.Save();
        }

        #region Static Methods

        /// <summary>
        /// Queues the clock action of a crew member (TCACTS). wid is the work order's server id, or its ClientId when it
        /// was made on this device (the default work order's is replaced by its server id when the queue is sent).
        /// </summary>
        public static ServiceData Add(CrewMember crewMember, GenericDataFactory dbFactory)
        {
            // The work order is loaded by the crew row's WorkorderClientId to decide what goes
            // into wid.
            var workorder = Workorder.Get(crewMember.WorkorderClientId, dbFactory);
            // The status is sent as act and the crew row's time stamp as ts, formatted with
            // Formats.DateTime; the crew row's ClientId and the member id, type and name go with
            // each action.
            var body = new XElement(Workorder.CON_TC_ACTS,
                new XElement("wid", workorder.IsCreatedInDevice ? workorder.ClientId : workorder.WorkorderId.ToString()),
                new XElement("cid", crewMember.ClientId),
                new XElement("mid", crewMember.MemberId),
                new XElement("mtp", crewMember.MemberType),
                new XElement("mnm", crewMember.MemberName),
                new XElement("act", crewMember.Status),
                new XElement("ts", crewMember.Timestamp.ToString(Formats.DateTime)));
            return Add(Workorder.CON_TC_ACTS, body.ToString(), dbFactory);
        }

        /// <summary>
        /// Queues a work order made on this device (FLYWO), in the columns the server sends work orders in.
        /// </summary>
        public static ServiceData Add(Workorder workorder, GenericDataFactory dbFactory)
        {
            // Every field is sent as it stands, including the work order's ClientId as cid and its
            // non-job flag as nj.
            var body = new XElement(Workorder.CON_FLYWO,
                new XElement("cid", workorder.ClientId),
                new XElement("wid", workorder.WorkorderId),
                new XElement("fid", workorder.FranId),
                new XElement("pac", workorder.PrimaryAccount),
                new XElement("lnm", workorder.LossName),
                new XElement("jnm", workorder.JobName),
                new XElement("wnm", workorder.WorkOrderName),
                new XElement("tcnm", workorder.TradeCategoryName),
                new XElement("cnm", workorder.ContactName),
                new XElement("addr", workorder.Address),
                new XElement("city", workorder.City),
                new XElement("state", workorder.State),
                new XElement("pn", workorder.Phone),
                new XElement("zip", workorder.ZipCode),
                new XElement("wnts", workorder.Note),
                new XElement("nj", workorder.IsNonJobType));
            return Add(Workorder.CON_FLYWO, body.ToString(), dbFactory);
        }

        private static ServiceData Add(string serviceName, string body, GenericDataFactory dbFactory)
        {
            // The service handler fills the header for this service name; it is then given the
            // current user's Chabikathi and the device id, which falls back to the machine name
            // when none is stored.
            var header = new TopInfo();
            TimecardServiceHandler.SetHeaderInfo(header, serviceName, dbFactory);
            header.Chabikathi = CurrentTimecardUser.TimecardChabikathi;
            header.DeviceId = TimecardConfigurations.DeviceId(dbFactory);

            var serviceData = new ServiceData(dbFactory);
            // The header is stored in its string form, together with the body and an empty footer.
            serviceData.Header = header.ToString();
            serviceData.Body = body;
            serviceData.Footer = string.Empty;
            // Marked unprocessed so that GetUnProcessed returns it; Save gives it its id and time
            // stamp.
            serviceData.IsProcessed = false;
            serviceData.Save();
            return serviceData;
        }

        #endregion Static Methods
    }
}
