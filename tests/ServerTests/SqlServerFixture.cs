/*
 * Starts the SQL Server stub as a separate dotnet process, shared by a whole xUnit test
 * collection. It learns the port the stub chose, builds connection strings for that port and kills
 * the process on Dispose. The stub is started with port 0, and the constructor parses the actual
 * address from the first line the stub prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace VALSANO.Web.SmartBudget.Tests
{
    /// <summary>
    /// Запускает заглушку SQL Server (stubs/SqlServer, собирается в .ci/run) на свободном порту
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        private readonly Process m_process;

        public SqlServerFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "SmartBudget.slnx")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Root = dir;
            // The stub is run from its Release build under the solution root, and the argument 0
            // asks it for a free port.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(dir, "stubs", "SqlServer", "bin", "Release", "net10.0", "SqlServer.dll") + " 0");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            m_process = Process.Start(info);
            string line = m_process.StandardOutput.ReadLine() ?? "";
            Port = int.Parse(Regex.Match(line, @"127\.0\.0\.1:(\d+)").Groups[1].Value);
            ConnectionString = ConnectionStringFor("budget");
        }

        public string Root { get; private set; }

        public int Port { get; private set; }

        public string ConnectionString { get; private set; }

        public string ConnectionStringFor(string password)
        {
            // The password is a parameter, so the same stub can be reached with other credentials.
            // Connect Timeout=10 caps each connection attempt at ten seconds.
            return string.Format("Data Source=127.0.0.1,{0};Initial Catalog=budget;User ID=budget;Password={1};Connect Timeout=10", Port, password);
        }

        public void Dispose()
        {
            // Waiting after Kill ensures the stub process has exited before the fixture is
            // considered disposed.
            m_process.Kill();
            m_process.WaitForExit();
        }
    }

    /// <summary>
    /// Test classes marked with the collection name SqlServer share one SqlServerFixture instance,
    /// so the stub starts once for all of them.
    /// </summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
