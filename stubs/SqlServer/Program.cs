// A stand-in for SQL Server with the budget database, which can't be had here.
// Program.cs: makes the database, then serves TDS on 127.0.0.1:<port>, a thread per client.
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace SqlServerStub
{
    public static class Program
    {
        static PosixSignalRegistration[] m_signals;

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: dotnet SqlServer.dll <port>");
                return 2;
            }
            Db.Create();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in (budget database " + Db.FilePath + ") listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            m_signals = new[]
            {
                PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => Db.Delete()),
                PosixSignalRegistration.Create(PosixSignal.SIGINT, c => Db.Delete())
            };
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
