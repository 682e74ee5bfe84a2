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
                { "UPLOADNOTES", UploadNotes },
                { "UPLOADIMAGE", UploadImage },
                { "GETS3IMAGES", PictureAddresses },
                { "GETLOSSMODULEURL", LossModuleAddress },
                { "GETDOCUMENTS", r => Reply(true, string.Empty, Files(Select("Documents", row => true), "documents/", "NAME")) },
                { "GETLOSSES", DownloadLosses },
                { "GETASSIGNEDLOSSES", r => LossData(Select("LOSS", row => Text(row, "ASSIGNED_USER") == r["UN"])) },
                { "GETUPDATEDLOSSES", UpdatedLosses },
                { "UPXADATE", Record },
                { "GETLGR", r => Download(r, "lgr", "fid", null) },
                { "GETWAUTH", WorkAuthorizations },
                { "UPWAUTH", Record },
                { "GETASSETS", r => Reply(true, string.Empty, Select("holders", row => Text(row, "fid") == r["FranId"] && Text(row, "pac") == r["PAC"]),
                    Select("assets", row => Text(row, "fid") == r["FranId"] && Text(row, "pac") == r["PAC"]),
                    Select("comitems", row => Text(row, "fid") == r["FranId"] && Text(row, "pac") == r["PAC"])) },
                { "ASSETTRANSFER", Record },
                { "GETRULESTATUS", r => Reply(true, string.Empty, Select("RULE_STATUS", row => Text(row, "FRANID") == r.Body.Trim())) },
                { "GETPRICELIST", r => PriceLists(row => Text(row, "ZIP_CD") == r.Body.Trim()) },
                { "GETCUSTPRICELIST", r => PriceLists(row => Text(row, "FRANID") == r.Body.Trim() && Text(row, "ZIP_CD") == string.Empty) },
                { "GETADJUSTMENTS", r => Reply(true, string.Empty, Select("adjustment", row => true)) },
                { "GETWORKSHEETS", Worksheets },
                { "GETRULEDETAIL", r => Reply(true, string.Empty, Select("category", row => Text(row, "VENDOR_CODE") == r.Body.Trim()),
                    Select("item", row => Text(row, "VENDOR_CODE") == r.Body.Trim())) },
                { "GETACTIONITEMS", ActionItems },
                { "UPACTIONITEMS", Record },
                { "GETMOISTURECONTENT", r => Reply(true, string.Empty, Select("moisturecontent", row => Text(row, "FRANID") == r.Body.Trim())) },
                { "GETFRANINFO", r => Download(r, "franchise", "FRANID", null) },
                { "GETINSCOMP", r => Download(r, "inscomp", "FRANID", null) },
                { "GETMETERS", r => Download(r, "meter", "FRANID", null) },
                { "GETEQUIPMENTS", r => Download(r, "equipment", "FRANID", null) },
                { "GETEQUIPMENTDETAILS", r => Download(r, "equipmentdetail", "FRANID", null) },
                { "GETTHIRDPARTYEQP", r => Reply(true, string.Empty, Select("otherequipment", row => Text(row, "FRANID") == r["FranId"]),
                    Select("externalequipment", row => Text(row, "FRANID") == r["FranId"])) },
                { "GETASSETTYPES", r => Download(r, "assettype", "FRANID", null) },
                { "GETSYNCHITEMS", r => Download(r, "config", "FRANID", null) },
                { "GETNOTEMACRO", r => Download(r, "notemacro", "FRANID", null) },
                { "GETFORMS", r => Download(r, "form", "FRANID", null) },
                { "GETMASTERLISTS", r => Download(r, "workflow", "FRANID", null) },
                { "UPLOADLOG", Record },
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
            if (context.Request.HttpMethod == "GET")
            {
                AnswerFile(context);
                return;
            }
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

        /// <summary>
        /// GET pictures/{id} and documents/{id}: the file kept for that id, as the addresses of GETS3IMAGES and
        /// GETDOCUMENTS name it (the storage that the real service hands out addresses of).
        /// </summary>
        private void AnswerFile(HttpListenerContext context)
        {
            string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            string tableName = parts.Length == 2 && parts[0] == "pictures" ? "Pictures" : parts.Length == 2 && parts[0] == "documents" ? "Documents" : null;
            DataRow row;
            lock (_data)
                row = tableName == null ? null : _data.Tables[tableName].Rows.Cast<DataRow>().FirstOrDefault(r => Text(r, "ID") == Uri.UnescapeDataString(parts[1]));
            byte[] bytes = row == null ? new byte[0] : Convert.FromBase64String(Text(row, "DATA"));
            context.Response.StatusCode = row == null ? 404 : 200;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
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
        /// UPLOADNOTES: keeps the notes of the body (a NOTES table) for the loss of the header (LS).
        /// </summary>
        private DataSet UploadNotes(Request request)
        {
            DataSet body = new DataSet();
            body.ReadXml(new StringReader(request.Body), XmlReadMode.ReadSchema);
            DataTable kept = _data.Tables["Notes"];
            foreach (DataRow note in body.Tables["NOTES"].Rows)
            {
                foreach (DataRow old in kept.Rows.Cast<DataRow>().Where(r => Text(r, "GUID_TX") == Text(note, "GUID_TX")).ToList())
                    kept.Rows.Remove(old);
                kept.Rows.Add(request["LS"], Text(note, "GUID_TX"), Text(note, "COMMENT_TX"), Text(note, "CATEGORY_CD"), Text(note, "VISIBILITY_CD"), Text(note, "SENDTOXACT"));
            }
            _data.WriteXml(_dataFile, XmlWriteMode.WriteSchema);
            return Reply(true, string.Empty);
        }

        /// <summary>
        /// UPLOADIMAGE: keeps the picture of the body (its file, in base 64) with what the header says of it; a
        /// picture sent again replaces the one kept.
        /// </summary>
        private DataSet UploadImage(Request request)
        {
            DataTable kept = _data.Tables["Pictures"];
            foreach (DataRow old in kept.Rows.Cast<DataRow>().Where(r => Text(r, "ID") == request["ID"]).ToList())
                kept.Rows.Remove(old);
            kept.Rows.Add(request["ID"], request["LS"], request["PID"], request["PT"], request["MT"], request["NM"], request["TAG"], request["NOTE"], request.Body.Trim());
            _data.WriteXml(_dataFile, XmlWriteMode.WriteSchema);
            return Reply(true, string.Empty);
        }

        /// <summary>
        /// GETS3IMAGES: the address (URL) and media type of each kept picture of the loss (LS), of one parent (PID)
        /// when given, of the ids listed (IDS) when given.
        /// </summary>
        private DataSet PictureAddresses(Request request)
        {
            HashSet<string> ids = new HashSet<string>(request["IDS"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            DataTable pictures = Select("Pictures", row => Text(row, "LS") == request["LS"]
                && (request["PID"] == string.Empty || Text(row, "PID") == request["PID"]) && (ids.Count == 0 || ids.Contains(Text(row, "ID"))));
            DataTable addresses = Files(pictures, "pictures/", "MT");
            addresses.Columns[1].ColumnName = "MEDIATYPE";
            return Reply(true, string.Empty, addresses);
        }

        /// <summary>
        /// GETLOSSMODULEURL: the address of the module (MN) for the loss (LS), in the message.
        /// </summary>
        private DataSet LossModuleAddress(Request request)
        {
            DataRow module = _data.Tables["LossModules"].Rows.Cast<DataRow>().FirstOrDefault(r => Text(r, "MN") == request["MN"]);
            return module == null ? Reply(false, "Unknown module: " + request["MN"]) : Reply(true, string.Format(Text(module, "URL"), request["LS"]));
        }

        /// <summary>
        /// A table of ID, the given column and URL: where each kept file can be fetched from this stand-in.
        /// </summary>
        private DataTable Files(DataTable kept, string path, string column)
        {
            DataTable files = new DataTable("files");
            files.Columns.Add("ID", typeof(string));
            files.Columns.Add(column, typeof(string));
            files.Columns.Add("URL", typeof(string));
            foreach (DataRow row in kept.Rows)
                files.Rows.Add(Text(row, "ID"), Text(row, column), Url + path + Uri.EscapeDataString(Text(row, "ID")));
            return files;
        }

        /// <summary>
        /// GETLOSSES: the franchise's losses of the ids in the body (a LOSS table of GUID_TX, or of LOSS_ID_NB), with their
        /// contacts; refused when the server has none of them.
        /// </summary>
        private DataSet DownloadLosses(Request request)
        {
            DataSet body = new DataSet();
            body.ReadXml(new StringReader(request.Body));
            DataTable ids = body.Tables["LOSS"];
            string idColumn = ids.Columns.Contains("GUID_TX") ? "GUID_TX" : "LOSS_ID_NB";
            HashSet<string> wanted = new HashSet<string>(ids.Rows.Cast<DataRow>().Select(row => Text(row, idColumn)));
            DataTable losses = Select("LOSS", row => Text(row, "FRANID") == request["FranId"] && wanted.Contains(Text(row, idColumn)));
            return losses.Rows.Count == 0 ? Reply(false, "The loss is not on the server.") : LossData(losses);
        }

        /// <summary>
        /// The losses with their contacts.
        /// </summary>
        private DataSet LossData(DataTable losses)
        {
            HashSet<string> guids = new HashSet<string>(losses.Rows.Cast<DataRow>().Select(row => Text(row, "GUID_TX")));
            return Reply(true, string.Empty, losses, Select("CONTACT", row => guids.Contains(Text(row, "PARENT_ID_TX"))));
        }

        /// <summary>
        /// GETUPDATEDLOSSES: of the losses in the body (GUID_TX and the device's VERSION_ID_NB), those whose version on the
        /// server is newer.
        /// </summary>
        private DataSet UpdatedLosses(Request request)
        {
            DataSet body = new DataSet();
            body.ReadXml(new StringReader(request.Body));
            Dictionary<string, long> versions = body.Tables["LOSS"].Rows.Cast<DataRow>().ToDictionary(row => Text(row, "GUID_TX"), row => Convert.ToInt64(Text(row, "VERSION_ID_NB")));
            DataTable updated = Select("LOSS", row => versions.ContainsKey(Text(row, "GUID_TX")) && Convert.ToInt64(Text(row, "VERSION_ID_NB")) > versions[Text(row, "GUID_TX")]);
            return Reply(true, string.Empty, updated);
        }

        /// <summary>
        /// GETWAUTH: the franchise's work-authorization templates (watypes), the kinds of signature (sigtypes) and the
        /// signatures that those templates ask for (warels).
        /// </summary>
        private DataSet WorkAuthorizations(Request request)
        {
            DataTable templates = Select("watypes", row => Text(row, "fid") == request["FranId"] && Text(row, "pac") == request["PAC"]);
            HashSet<string> ids = new HashSet<string>(templates.Rows.Cast<DataRow>().Select(row => Text(row, "id")));
            DataTable relations = Select("warels", row => ids.Contains(Text(row, "waid")));
            HashSet<string> kinds = new HashSet<string>(relations.Rows.Cast<DataRow>().Select(row => Text(row, "sid")));
            return Reply(true, string.Empty, templates, Select("sigtypes", row => kinds.Contains(Text(row, "id"))), relations);
        }

        /// <summary>
        /// GETPRICELIST (by zip code) and GETCUSTPRICELIST (a franchise's own): the price lists chosen, with their prices (by item and by room category and class).
        /// </summary>
        private DataSet PriceLists(Func<DataRow, bool> keep)
        {
            DataTable lists = Select("pricelist", keep);
            HashSet<string> ids = new HashSet<string>(lists.Rows.Cast<DataRow>().Select(row => Text(row, "PRICE_LIST_ID")));
            return Reply(true, string.Empty, lists, Select("pricelistitem", row => ids.Contains(Text(row, "PRICE_LIST_ID"))),
                Select("pricelistclass", row => ids.Contains(Text(row, "PRICE_LIST_ID"))));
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
