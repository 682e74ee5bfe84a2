using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MasterService;

namespace ZenveTo.Tests.Shared
{
    /// <summary>
    /// The master-service stand-in, hosted on a free loopback port with a fresh copy of its data file.
    /// </summary>
    public class MasterServiceStandIn : IDisposable
    {
        public readonly string DataFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
        public readonly MasterServiceHost Host;

        public MasterServiceStandIn()
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MasterServiceData.xml"), DataFile);
            Host = MasterServiceHost.Start(FreePort(), DataFile);
        }

        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The last request that the stand-in recorded: of the named service, or of any when none is named.
        /// </summary>
        public DataRow LastReceived(string service = null)
        {
            DataSet data = new DataSet();
            data.ReadXml(DataFile, XmlReadMode.ReadSchema);
            return data.Tables["Received"].Rows.Cast<DataRow>().Last(row => service == null || row["Service"].ToString() == service);
        }

        public void Dispose()
        {
            Host.Dispose();
            File.Delete(DataFile);
        }
    }
}
