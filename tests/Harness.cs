using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text;
using ACS_Parking.BLL;
using ACS_Parking.Commons;
using Rennemex.Parking.TicketBox;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TicketBox.Tests
{
    /// <summary>
    /// Starts the service as Program does, on a fresh database and a free port, and stops it after
    /// the test.
    /// </summary>
    public class Harness : IDisposable
    {
        public const string Key = "123456789012";
        public ServiceManage Manage;

        public Harness()
        {
            DbHelperMySQL.ConnectionString = "Server=127.0.0.1;Port=3306;Database=" + (Environment.GetEnvironmentVariable("TICKETBOX_TEST_DB") ?? "ticketbox_test") + ";User ID=ticketbox;Password=ticketbox;";
            foreach (System.Data.DataRow row in DbHelperMySQL.Query("show tables").Tables[0].Rows)
                DbHelperMySQL.ExecuteSql("truncate table " + row[0]);
            DbHelperMySQL.ExecuteSql("insert into pb_sysparam (ParamID, IntParam) values (35, 1)");
            ModelInfo.str_SystemPassword = Key;
            ModelInfo.GGenLinkLog = true;
            ModelInfo.IsPlayCarCodeVoice = false;
            ModelInfo.Process_RemoteCard = false;
            ModelInfo.BlockingTime = 30;
            ConfigInfo.IsThreeVersionTicketBox = false;
            ConfigInfo.IsFullComeIn = false;
            ConfigInfo.IsCarInRecord = true;
            ConfigInfo.LongUserExpiredComeIn = false;
            ConfigInfo.LongUserExpiredComeInInner = false;
            ConfigInfo.IsFieldCharge = false;
            ConfigInfo.CarCodeOrSerialIsRepeatParking = false;
            ConfigInfo.IsUpLoadMobilceService = false;
            ConfigInfo.IsTickBoxServiceUseableByServer = false;
            ConfigInfo.ChargesUnit = "元";
            ConfigInfo.RepeatRecordTime = 60;
            ACS_SocketManage.ProcessRequests_TicketBoxTcpService.Is_RemoteCard = false;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ModelInfo.DeviceServicePort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        /// <summary>Runs SQL on the test database.</summary>
        public static void Sql(string sql)
        {
            DbHelperMySQL.ExecuteSql(sql);
        }

        /// <summary>The first value of a query, as text ("" for none).</summary>
        public static string Value(string sql)
        {
            return Convert.ToString(DbHelperMySQL.GetSingle(sql));
        }

        /// <summary>Waits up to 5 s until the condition holds; whether it did.</summary>
        public static bool Until(Func<bool> done)
        {
            return System.Threading.SpinWait.SpinUntil(done, 5000);
        }

        /// <summary>Waits up to 5 s until the query gives the value; whether it did.</summary>
        public static bool Until(string sql, string value)
        {
            return Until(() => Value(sql) == value);
        }

        /// <summary>The program's log of today.</summary>
        public static readonly string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", DateTime.Now.ToString("yyyyMMdd") + ".log");

        /// <summary>The length of a file now, 0 when it does not exist yet.</summary>
        public static long LengthOf(string file)
        {
            return File.Exists(file) ? new FileInfo(file).Length : 0;
        }

        /// <summary>What was written to a file after the offset.</summary>
        public static string ReadFrom(string file, long start)
        {
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek(start, SeekOrigin.Begin);
                return new StreamReader(fs).ReadToEnd();
            }
        }

        /// <summary>Waits up to 5 s until the log has the text after the offset; whether it did.</summary>
        public static bool Logged(long start, string text)
        {
            return Until(() => ReadFrom(LogPath, start).Contains(text));
        }

        /// <summary>What the program logs while the action runs.</summary>
        public static string LogOf(Action action)
        {
            long start = LengthOf(LogPath);
            action();
            return ReadFrom(LogPath, start);
        }

        /// <summary>Starts the program as Main does.</summary>
        public ServiceManage Start()
        {
            Manage = Program.Start();
            return Manage;
        }

        /// <summary>Whether something listens on the service port.</summary>
        public bool Listening()
        {
            try
            {
                using (TcpClient c = new TcpClient())
                {
                    c.Connect(IPAddress.Loopback, ModelInfo.DeviceServicePort);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            new ServiceManage().StopService();
        }
    }

    /// <summary>
    /// A ticket box: sends lines to the service and collects every line it answers or is sent.
    /// </summary>
    public class Box : IDisposable
    {
        private readonly TcpClient client = new TcpClient();
        private readonly StreamWriter writer;
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        public readonly List<string> Seen = new List<string>();

        public Box()
        {
            client.Connect(IPAddress.Loopback, ModelInfo.DeviceServicePort);
            NetworkStream stream = client.GetStream();
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(stream, Encoding.UTF8);
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                        lines.Add(line);
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Sends a line and returns its answer. A worker's OPEN or display line may overtake the
        /// answer on the wire; the answer is put before such lines in Seen.
        /// </summary>
        public string Send(string line)
        {
            writer.WriteLine(line);
            int at = Seen.Count;
            string next;
            while ((next = Next(5000)) != null && (next == "OPEN" || next.StartsWith("LED,") || next.StartsWith("VOICE,")
                || next.StartsWith("IMAGE,") || next.StartsWith("TEXT,"))) { }
            if (next != null)
            {
                Seen.RemoveAt(Seen.Count - 1);
                Seen.Insert(at, next);
            }
            return next;
        }

        /// <summary>The next line within the time, or null.</summary>
        public string Next(int ms)
        {
            string line;
            if (!lines.TryTake(out line, ms))
                return null;
            Seen.Add(line);
            return line;
        }

        /// <summary>Waits for a line that starts with the text; null when none comes in time.</summary>
        public string WaitFor(string start, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            foreach (string s in Seen)
                if (s.StartsWith(start)) return s;
            while (DateTime.Now < end)
            {
                string line = Next((int)Math.Max(1, (end - DateTime.Now).TotalMilliseconds));
                if (line != null && line.StartsWith(start)) return line;
            }
            return null;
        }

        /// <summary>Collects what arrives in the time.</summary>
        public List<string> Drain(int ms = 1500)
        {
            while (Next(ms) != null) { }
            return Seen;
        }

        public void Dispose()
        {
            client.Close();
        }
    }
}
