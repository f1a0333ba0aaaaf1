using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts a private MariaDB server and the SQL Server stand-in on free ports, creates a database through
    /// the stand-in with the schema of db/, and stops both at the end.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps the data folders of separate runs apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private readonly Process mariaDb, standIn;
        private readonly int port;
        /// <summary>
        /// Counts created databases so names run test1, test2 and so on. The constructor's own
        /// database takes test1.
        /// </summary>
        private int databases;

        public static readonly string Root = FindRoot();

        public string ConnectionString { get; }

        public DatabaseFixture()
        {
            Directory.CreateDirectory(folder);
            int mariaPort = FreePort();
            port = FreePort();
            Run("mariadb-install-db", $"--no-defaults --datadir={folder}/data --user=root --auth-root-authentication-method=normal --skip-test-db");
            mariaDb = Start(File.Exists("/usr/sbin/mariadbd") ? "/usr/sbin/mariadbd" : "mariadbd",
                $"--no-defaults --datadir={folder}/data --user=root --port={mariaPort} --bind-address=127.0.0.1 --socket={folder}/sock " +
                "--lower-case-table-names=1 --skip-grant-tables --character-set-server=utf8mb4 --collation-server=utf8mb4_general_ci");
            WaitForPort(mariaPort);
            // This picks the most recently written build under bin, whichever configuration it
            // came from. With no build at all, First throws.
            string dll = Directory.GetFiles(Path.Combine(Root, "stubs", "SqlServer", "bin"), "SqlServerStandIn.dll", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTimeUtc).First();
            standIn = Start("dotnet", $"\"{dll}\" {port} {mariaPort}");
            WaitForPort(port);
            ConnectionString = CreateDatabase();
        }

        /// <summary>Creates a new database with the schema of db/ and returns its connection string.</summary>
        public string CreateDatabase()
        {
            // Interlocked keeps names distinct even if tests call this at the same time.
            string name = "test" + Interlocked.Increment(ref databases);
            using (var master = new SqlConnection(Connection("master")))
            {
                master.Open();
                new SqlCommand("CREATE DATABASE " + name, master).ExecuteNonQuery();
            }
            string connectionString = Connection(name);
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                // Scripts run in the order of their file names. Each is cut at lines holding only
                // GO, since GO separates batches for client tools and the server does not accept
                // it, and blank batches are skipped.
                foreach (string file in Directory.GetFiles(Path.Combine(Root, "db"), "*.sql").OrderBy(f => f))
                    foreach (string batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                        if (batch.Trim().Length > 0)
                            new SqlCommand(batch, connection).ExecuteNonQuery();
            }
            return connectionString;
        }

        /// <summary>Runs a statement with the values as parameters @p0, @p1, …</summary>
        public static void Execute(string connectionString, string sql, params object[] values)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                var command = new SqlCommand(sql, connection);
                // AddWithValue with null would leave the parameter without a value, so null is
                // sent as DBNull.
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(string connectionString, string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        private string Connection(string database) =>
            $"Data Source=127.0.0.1,{port};Initial Catalog={database};User ID=sa;Password=stand-in;Pooling=false";

        public void Dispose()
        {
            foreach (var process in new[] { standIn, mariaDb })
                try { process?.Kill(); process?.WaitForExit(5000); } catch (InvalidOperationException) { }
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "StratificazioneRischioCV.slnx"))) dir = dir.Parent;
            return dir.FullName;
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is read and released at once for the
            // caller to use.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        internal static void WaitForPort(int port)
        {
            // 300 tries spaced 100 ms apart give a server about 30 seconds to start listening.
            for (int i = 0; i < 300; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("Nothing listens on port " + port);
        }

        private static Process Start(string file, string arguments, bool redirect = false) =>
            Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = redirect, RedirectStandardError = redirect });

        private static void Run(string file, string arguments)
        {
            using (var process = Start(file, arguments, true))
            {
                // Standard output is drained before waiting so the child cannot stall on a full
                // pipe. Standard error is read only after a failing exit, for the message.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException(file + " failed: " + process.StandardError.ReadToEnd());
            }
        }
    }

    /// <summary>
    /// xUnit creates one DatabaseFixture for all classes in the "Database" collection, passes it to
    /// their constructors, does not run those classes in parallel, and disposes it after the last
    /// one.
    /// </summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }
}
