/*
 * STAND-IN for the vendor's SOAP master service: an HTTP server on 127.0.0.1 that answers the
 * MasterService(header, body, footer) operation which ZenveTo.ServiceUtils' proxy calls. The header
 * is a one-row table (TopInfo's string form); its column SN names the service, and the dispatch
 * table below maps that name to the handler that does the work. The reply is the XML of a DataSet:
 * the tables of data, then ServiceStatus with one row of Status and Message. Every request is
 * recorded in the data file's table Received. Its sign-in (ISVALWOUSR) always refuses the licence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace MasterService
{
    /// <summary>
    /// Listens on a loopback port and answers master-service requests from its data file.
    /// </summary>
    public class MasterServiceHost : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Tempuri = "http://tempuri.org/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataFile;
        private readonly DataSet _data = new DataSet();
        private readonly Dictionary<string, Func<Request, DataSet>> _services;

        /// <summary>
        /// One request: the header's columns by name, and the three strings as sent.
        /// </summary>
        public class Request
        {
            public Dictionary<string, string> Header = new Dictionary<string, string>();
            public string HeaderText, Body, Footer;

            public string this[string headerColumn]
            {
                get { string value; return Header.TryGetValue(headerColumn, out value) ? value.Trim() : string.Empty; }
            }
        }

        private MasterServiceHost(int port, string dataFile)
        {
            // The services this stand-in answers, by the header's service name. To answer another
            // service, add its name here with the handler that does its work.
            _services = new Dictionary<string, Func<Request, DataSet>>(StringComparer.OrdinalIgnoreCase)
            {
                { "ISVALWOUSR", SignIn },
                { "GETWOTYPES", r => Download(r, "wotypes", "fid", "pac") },
                { "GETMEMBERS", r => Download(r, "WOMembers", "fid", "pac") },
                { "GETWOS", DispatchedWorkorders },
                { "NOTIFYDISPATCHED", Record },
                { "GETLOSS", SearchLosses },
                { "JOBS", r => Reply(true, string.Empty, Select("Jobs", row => Text(row, "LOSS_ID_NB") == r.Body.Trim())) },
                { "JOBWOS", r => Reply(true, string.Empty, Select("WorkOrder", row => Text(row, "JOB_ID_NB") == r.Body.Trim())) },
                { "TCACTS", Record },
                { "FLYWO", Record },
                { "UPDEFAULTLOSSJOB", Record },
                { "GETPRICELIST", r => PriceLists(row => Text(row, "ZIP_CD") == r.Body.Trim()) },
                { "GETCUSTPRICELIST", r => PriceLists(row => Text(row, "FRANID") == r.Body.Trim() && Text(row, "ZIP_CD") == string.Empty) },
                { "GETADJUSTMENTS", r => Reply(true, string.Empty, Select("adjustment", row => true)) },
                { "GETWORKSHEETS", Worksheets },
                { "GETRULEDETAIL", r => Reply(true, string.Empty, Select("category", row => Text(row, "VENDOR_CODE") == r.Body.Trim()),
                    Select("item", row => Text(row, "VENDOR_CODE") == r.Body.Trim())) },
                { "GETACTIONITEMS", ActionItems },
                { "UPACTIONITEMS", Record },
            };
            _dataFile = dataFile;
            _data.ReadXml(dataFile, XmlReadMode.ReadSchema);
            Url = string.Format("http://127.0.0.1:{0}/", port);
            _listener.Prefixes.Add(Url);
        }

        /// <summary>
        /// The address the stand-in listens on.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// Starts listening on 127.0.0.1:port with the given data file; requests are answered on a background thread.
        /// </summary>
        public static MasterServiceHost Start(int port, string dataFile)
        {
            MasterServiceHost host = new MasterServiceHost(port, dataFile);
            host._listener.Start();
            new Thread(host.Listen) { IsBackground = true }.Start();
            return host;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                Answer(context);
            }
        }

        #region SOAP

        private void Answer(HttpListenerContext context)
        {
            XElement reply;
            try
            {
                XElement call = XDocument.Load(context.Request.InputStream).Descendants(Soap + "Body").Elements().First();
                if (call.Name.LocalName != "MasterService") throw new InvalidOperationException("Unknown operation " + call.Name.LocalName);
                Request request = new Request
                {
                    HeaderText = Part(call, "header"),
                    Body = Part(call, "body"),
                    Footer = Part(call, "footer"),
                };
                XElement row = XElement.Parse(request.HeaderText).Elements().First();
                foreach (XElement column in row.Elements()) request.Header[column.Name.LocalName] = column.Value;

                DataSet answer = Dispatch(request);
                StringWriter text = new StringWriter();
                answer.WriteXml(text, XmlWriteMode.WriteSchema);
                reply = new XElement(Tempuri + "MasterServiceResponse", new XElement(Tempuri + "MasterServiceResult", text.ToString()));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Client"), new XElement("faultstring", ex.Message));
                context.Response.StatusCode = 500;
            }
            XDocument envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply)));
            byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Part(XElement call, string name)
        {
            XElement part = call.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return part == null ? string.Empty : part.Value;
        }

        #endregion SOAP

        #region Services

        /// <summary>
        /// Records the request, then hands it to the handler of its service name.
        /// </summary>
        private DataSet Dispatch(Request request)
        {
            lock (_data)
            {
                _data.Tables["Received"].Rows.Add(DateTime.UtcNow.ToString("o"), request["SN"], request.HeaderText, request.Body, request.Footer);
                _data.WriteXml(_dataFile, XmlWriteMode.WriteSchema);

                Func<Request, DataSet> service;
                if (!_services.TryGetValue(request["SN"], out service))
                    return Reply(false, "Unknown service: " + request["SN"]);
                return service(request);
            }
        }

        /// <summary>
        /// ISVALWOUSR: the stand-in has no licences to grant, so every sign-in is refused.
        /// </summary>
        private DataSet SignIn(Request request)
        {
            return Reply(false, string.Format("Licence '{0}' is not valid: this master service grants no licences.", request["LN"]));
        }

        /// <summary>
        /// Answers with the rows of a data table that belong to the header's franchise (FranId) and
        /// primary account (PAC), when the column names for those are given.
        /// </summary>
        private DataSet Download(Request request, string tableName, string franIdColumn, string primaryAccountColumn)
        {
            DataTable table = _data.Tables[tableName].Clone();
            foreach (DataRow row in _data.Tables[tableName].Rows)
            {
                if (franIdColumn != null && row[franIdColumn].ToString().Trim() != request["FranId"]) continue;
                if (primaryAccountColumn != null && row[primaryAccountColumn].ToString().Trim() != request["PAC"]) continue;
                table.ImportRow(row);
            }
            return Reply(true, string.Empty, table);
        }

        /// <summary>
        /// GETWOS: the franchise's work orders (woinfo), their crews (meminfo) and the ids of those dispatched (dinfo).
        /// </summary>
        private DataSet DispatchedWorkorders(Request request)
        {
            DataTable workorders = Select("woinfo", row => Text(row, "fid") == request["FranId"] && Text(row, "pac") == request["PAC"]);
            HashSet<string> ids = new HashSet<string>(workorders.Rows.Cast<DataRow>().Select(row => Text(row, "wid")));
            DataTable dispatched = new DataTable("dinfo");
            dispatched.Columns.Add("dpid", typeof(string));
            foreach (string id in ids) dispatched.Rows.Add(id);
            return Reply(true, string.Empty, workorders, Select("meminfo", row => ids.Contains(Text(row, "wid"))), dispatched);
        }

        /// <summary>
        /// GETLOSS: the franchise's losses whose name, owner, address and phone contain those of the lossInfo in the body
        /// (an empty one matches all).
        /// </summary>
        private DataSet SearchLosses(Request request)
        {
            DataSet body = new DataSet();
            body.ReadXml(new StringReader(request.Body));
            DataRow search = body.Tables["lossInfo"].Rows[0];
            string[,] criteria = { { "lnm", "LOSS_NM" }, { "onm", "OWNER_NM" }, { "add", "ADDRESS" }, { "ph", "PHONE" } };
            return Reply(true, string.Empty, Select("losses", row =>
            {
                if (Text(row, "FRANID") != request["FranId"] || Text(row, "PRI_ACCT_CD") != request["PAC"]) return false;
                for (int i = 0; i < criteria.GetLength(0); i++)
                    if (Text(row, criteria[i, 1]).IndexOf(Text(search, criteria[i, 0]), StringComparison.OrdinalIgnoreCase) < 0) return false;
                return true;
            }));
        }

        /// <summary>
        /// GETPRICELIST (by zip code) and GETCUSTPRICELIST (a franchise's own): the price lists chosen, with their prices.
        /// </summary>
        private DataSet PriceLists(Func<DataRow, bool> keep)
        {
            DataTable lists = Select("pricelist", keep);
            HashSet<string> ids = new HashSet<string>(lists.Rows.Cast<DataRow>().Select(row => Text(row, "PRICE_LIST_ID")));
            return Reply(true, string.Empty, lists, Select("pricelistitem", row => ids.Contains(Text(row, "PRICE_LIST_ID"))));
        }

        /// <summary>
        /// GETWORKSHEETS: the worksheets of the franchise and primary account in the body ("franId,account"), with their items.
        /// </summary>
        private DataSet Worksheets(Request request)
        {
            string[] owner = request.Body.Split(',');
            DataTable worksheets = Select("worksheetmaster", row => Text(row, "FRANID") == owner[0].Trim() && owner.Length > 1 && Text(row, "PRI_ACCT_CD") == owner[1].Trim());
            HashSet<string> ids = new HashSet<string>(worksheets.Rows.Cast<DataRow>().Select(row => Text(row, "WORKSHEET_ID")));
            return Reply(true, string.Empty, worksheets, Select("worksheetdetail", row => ids.Contains(Text(row, "WORKSHEET_ID"))));
        }

        /// <summary>
        /// GETACTIONITEMS: the action items of the loss in the body, or of the header's primary account when the body is
        /// empty, with their statuses.
        /// </summary>
        private DataSet ActionItems(Request request)
        {
            string loss = request.Body.Trim();
            DataTable items = Select("actionitems", row => loss.Length > 0 ? Text(row, "PROJECT_ID") == loss : Text(row, "PRI_ACCT_CD") == request["PAC"]);
            HashSet<string> ids = new HashSet<string>(items.Rows.Cast<DataRow>().Select(row => Text(row, "GUID_TX")));
            return Reply(true, string.Empty, items, Select("actionstatus", row => ids.Contains(Text(row, "ACT_ID"))));
        }

        /// <summary>
        /// A service whose request is only recorded (see Dispatch).
        /// </summary>
        private DataSet Record(Request request)
        {
            return Reply(true, string.Empty);
        }

        /// <summary>
        /// A copy of the data table with the rows to keep.
        /// </summary>
        private DataTable Select(string tableName, Func<DataRow, bool> keep)
        {
            DataTable table = _data.Tables[tableName].Clone();
            foreach (DataRow row in _data.Tables[tableName].Rows)
                if (keep(row)) table.ImportRow(row);
            return table;
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? row[column].ToString().Trim() : string.Empty;
        }

        /// <summary>
        /// Builds a reply: the given tables, then the status table.
        /// </summary>
        private static DataSet Reply(bool status, string message, params DataTable[] tables)
        {
            DataSet reply = new DataSet("ServiceReply");
            foreach (DataTable table in tables) reply.Tables.Add(table);
            DataTable statusTable = reply.Tables.Add("ServiceStatus");
            statusTable.Columns.Add("Status", typeof(string));
            statusTable.Columns.Add("Message", typeof(string));
            statusTable.Rows.Add(status.ToString(), message);
            return reply;
        }

        #endregion Services
    }
}
