/*
 * STAND-IN: replaces the vendor's SOAP master service on this machine; it is not the real service.
 * Usage: mono MasterService.exe <port> [data file]
 * Listens on http://127.0.0.1:<port>/ (any path, e.g. /service.asmx) until the process is ended.
 * The data file (default MasterServiceData.xml beside the exe) holds the tables it answers from
 * and the table Received, where it records every request it is sent.
 */
using System;
using System.IO;
using System.Threading;

namespace MasterService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: MasterService.exe <port> [data file]");
                return 2;
            }
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MasterServiceData.xml");
            MasterServiceHost host = MasterServiceHost.Start(port, dataFile);
            Console.WriteLine("MasterService stand-in listening on {0} (data: {1})", host.Url, dataFile);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
