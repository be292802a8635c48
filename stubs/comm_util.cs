// Stand-in for the native ticket-box communication library: a TCP line protocol on 127.0.0.1 (see the summary below).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ACS_SocketManage;

namespace ACS_SocketLib
{
    /// <summary>
    /// The ticket-box link. Each TCP connection is one ticket box speaking UTF-8 text lines, fields
    /// split by commas: REG,type,station / MODE,online,checkRepeat,deviceMode / CARD,cardType,serial,eventDt /
    /// RECORD,(17 values) / HISTORY,json / REMOTECARD,station. The service writes OPEN, LED, VOICE,
    /// IMAGE and TEXT lines to a registered box.
    /// </summary>
    public static class comm_util
    {
        /// <summary>
        /// Called when a box connects.
        /// </summary>
        public delegate int TAcceptFunction(int SockID, string RmtIP, int RmtPort);

        /// <summary>
        /// Called when a box registers; 0 accepts the station.
        /// </summary>
        public delegate int TRegisterFunction(int SockID, string RmtIP, int RmtPort, char SrcType, string Station);

        /// <summary>
        /// Called when a box's connection closes.
        /// </summary>
        public delegate int TCloseFunction(int SockID, string RmtIP, int RmtPort);

        /// <summary>
        /// Called when a box reads a card or barcode.
        /// </summary>
        public delegate int delegate_TB_ReadCard(char StationType, string StationNo, char CardType, string Serial, string EventDt);

        /// <summary>
        /// Called when a box uploads a pass record.
        /// </summary>
        public delegate int delegate_TB_Record(char dType, string StationNo, int RecordType, char CardType,
                                               int ChargeRuleId, string Serial, string ChargeSerial, int Consume,
                                               char char_isIn, int iPass, int CardOrder, int WarnType, char ReaderType,
                                               int ReaderId, int InputFunc, int InputMode, int OutputFunc,
                                               int OutputMode, string EventDt);

        /// <summary>
        /// Called when a box uploads its stored records as JSON.
        /// </summary>
        public delegate int delegate_TicketBox_HistoryRecord(char dType, string StationNo, string Records_JSON);

        private static readonly object sync = new object();
        private static readonly object logLock = new object();
        private static readonly List<TicketBoxConnection> connections = new List<TicketBoxConnection>();
        private static readonly Dictionary<string, TicketBoxConnection> boxes = new Dictionary<string, TicketBoxConnection>();
        private static TcpListener listener;
        private static int nextSockID;
        private static int tcpPort;
        private static bool linkLogOn;
        private static string linkLogFile;
        private static TRegisterFunction onRegister;
        private static TAcceptFunction onAccept;
        private static TCloseFunction onClose;
        private static delegate_TB_ReadCard onReadCard;
        private static delegate_TB_Record onRecord;
        private static delegate_TicketBox_HistoryRecord onHistory;

        /// <summary>
        /// Initialises the library; nothing to do here.
        /// </summary>
        public static int TOCS_Init(int a, int b)
        {
            return 0;
        }

        /// <summary>
        /// Turns the link log on or off and names its file.
        /// </summary>
        public static void LinkLog(bool on, string fileName)
        {
            linkLogOn = on;
            linkLogFile = fileName;
        }

        /// <summary>
        /// Appends a timestamped line to the link log file when link logging is on.
        /// </summary>
        public static void LogtoFile(string text)
        {
            if (!linkLogOn || string.IsNullOrEmpty(linkLogFile)) return;
            lock (logLock)
            {
                File.AppendAllText(linkLogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
            }
        }

        /// <summary>
        /// Sets the connection callbacks.
        /// </summary>
        public static void RegisterFunctions(TRegisterFunction reg, TAcceptFunction accept, TCloseFunction close)
        {
            onRegister = reg;
            onAccept = accept;
            onClose = close;
        }

        /// <summary>
        /// Sets the ticket-box callbacks.
        /// </summary>
        public static void SetTBFunction(delegate_TB_ReadCard readcard, delegate_TB_Record record, delegate_TicketBox_HistoryRecord history)
        {
            onReadCard = readcard;
            onRecord = record;
            onHistory = history;
        }

        /// <summary>
        /// Sets the local station number and system key; the stand-in keeps neither.
        /// </summary>
        public static int SetLocalSystem(int stationNo, string key)
        {
            return 0;
        }

        /// <summary>
        /// Sets the UDP port; the stand-in does not listen on UDP.
        /// </summary>
        public static int SetUdpPort(int port)
        {
            return 0;
        }

        /// <summary>
        /// Sets the TCP port that StartComm listens on.
        /// </summary>
        public static int SetTcpPort(int port)
        {
            tcpPort = port;
            return 0;
        }

        /// <summary>
        /// Listens on TCP 127.0.0.1 at the SetTcpPort port: 0 on success, -1 on failure.
        /// </summary>
        public static int StartComm()
        {
            try
            {
                TcpListener l = new TcpListener(IPAddress.Loopback, tcpPort);
                l.Start();
                listener = l;
                Thread t = new Thread(() => AcceptLoop(l));
                t.IsBackground = true;
                t.Start();
                return 0;
            }
            catch (Exception ex)
            {
                Util.LogFile.WriteErrorLogMessage("票箱通信监听失败，" + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// Closes the listener and every connection.
        /// </summary>
        public static int StopComm()
        {
            List<TicketBoxConnection> open;
            lock (sync)
            {
                if (listener != null) listener.Stop();
                listener = null;
                open = new List<TicketBoxConnection>(connections);
            }
            foreach (TicketBoxConnection c in open) c.Client.Close();
            return 0;
        }

        /// <summary>
        /// The online and repeat-check flags of the station's box: 0, or -1 (nothing written) when
        /// no box of that station has sent MODE.
        /// </summary>
        public static int TOCS_TB_GetMachineMode(char type, string station, ref int online, ref int checkRepeat)
        {
            TicketBoxConnection c = Find(station);
            if (c == null || !c.HasMode) return -1;
            online = c.Online;
            checkRepeat = c.CheckRepeat;
            return 0;
        }

        /// <summary>
        /// Appends the device mode of the station's box (e.g. "I" or "O"): 0, or -1 (nothing
        /// written) when no box of that station has sent MODE.
        /// </summary>
        public static int TOCS_TB_GetDeviceMode(char type, string station, StringBuilder mode)
        {
            TicketBoxConnection c = Find(station);
            if (c == null || !c.HasMode) return -1;
            mode.Append(c.DeviceMode);
            return 0;
        }

        /// <summary>
        /// Writes OPEN to the station's box: 0, or -1 when no box of that station is connected.
        /// </summary>
        public static int TOCS_TB_OpenBarrier(char type, string station, int n)
        {
            return SendLine(station, "OPEN") ? 0 : -1;
        }

        /// <summary>
        /// Writes one line to the box registered as this station; false when none is connected.
        /// </summary>
        public static bool SendLine(string station, string line)
        {
            TicketBoxConnection c = Find(station);
            return c != null && c.Send(line);
        }

        private static TicketBoxConnection Find(string station)
        {
            lock (sync)
            {
                TicketBoxConnection c;
                return station != null && boxes.TryGetValue(station, out c) ? c : null;
            }
        }

        private static void AcceptLoop(TcpListener l)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = l.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                IPEndPoint ep = (IPEndPoint)client.Client.RemoteEndPoint;
                TicketBoxConnection c = new TicketBoxConnection();
                c.Client = client;
                c.RmtIP = ep.Address.ToString();
                c.RmtPort = ep.Port;
                lock (sync)
                {
                    c.SockID = ++nextSockID;
                    connections.Add(c);
                }
                Thread t = new Thread(() => ReadLoop(c));
                t.IsBackground = true;
                t.Start();
            }
        }

        private static void ReadLoop(TicketBoxConnection c)
        {
            try
            {
                if (onAccept != null) onAccept(c.SockID, c.RmtIP, c.RmtPort);
                StreamReader reader = new StreamReader(c.Client.GetStream(), new UTF8Encoding(false));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string answer;
                    try
                    {
                        answer = Handle(c, line);
                    }
                    catch (Exception ex)
                    {
                        answer = "ERROR," + ex.Message;
                    }
                    c.Send(answer);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                c.Client.Close();
                lock (sync)
                {
                    connections.Remove(c);
                    TicketBoxConnection b;
                    if (c.Station != null && boxes.TryGetValue(c.Station, out b) && b == c) boxes.Remove(c.Station);
                }
                try
                {
                    if (onClose != null) onClose(c.SockID, c.RmtIP, c.RmtPort);
                }
                catch (Exception ex)
                {
                    Util.LogFile.WriteErrorLogMessage("票箱连接关闭回调出错，" + ex.Message);
                }
            }
        }

        private static string Handle(TicketBoxConnection c, string line)
        {
            string[] f = line.Split(',');
            string cmd = f[0];

            if (cmd == "REMOTECARD" && f.Length == 2)
            {
                ProcessRequests_TicketBoxTcpService.StationNo = f[1];
                ProcessRequests_TicketBoxTcpService.Is_RemoteCard = true;
                return "OK";
            }
            if (cmd == "REG" && f.Length == 3 && f[1].Length > 0)
            {
                if (onRegister(c.SockID, c.RmtIP, c.RmtPort, f[1][0], f[2]) != 0) return "REFUSED";
                lock (sync)
                {
                    TicketBoxConnection b;
                    if (c.Station != null && boxes.TryGetValue(c.Station, out b) && b == c) boxes.Remove(c.Station);
                    c.StationType = f[1][0];
                    c.Station = f[2];
                    c.HasMode = false;
                    boxes[f[2]] = c;
                }
                return "OK";
            }
            if (cmd != "MODE" && cmd != "CARD" && cmd != "RECORD" && cmd != "HISTORY") return "ERROR," + line;
            if (c.Station == null) return "ERROR,not registered";

            if (cmd == "MODE" && f.Length == 4)
            {
                int online, checkRepeat;
                if (!int.TryParse(f[1], out online) || !int.TryParse(f[2], out checkRepeat)) return "ERROR," + line;
                c.Online = online;
                c.CheckRepeat = checkRepeat;
                c.DeviceMode = f[3];
                c.HasMode = true;
                return "OK";
            }
            if (cmd == "CARD" && f.Length == 4 && f[1].Length > 0)
            {
                return onReadCard(c.StationType, c.Station, f[1][0], f[2], f[3]).ToString();
            }
            if (cmd == "RECORD" && f.Length == 18)
            {
                int[] n = new int[18];
                foreach (int i in new[] { 1, 3, 6, 8, 9, 10, 12, 13, 14, 15, 16 })
                {
                    if (!int.TryParse(f[i], out n[i])) return "ERROR," + line;
                }
                foreach (int i in new[] { 2, 7, 11 })
                {
                    if (f[i].Length == 0) return "ERROR," + line;
                }
                return onRecord(c.StationType, c.Station, n[1], f[2][0], n[3], f[4], f[5], n[6], f[7][0], n[8], n[9],
                                n[10], f[11][0], n[12], n[13], n[14], n[15], n[16], f[17]).ToString();
            }
            if (cmd == "HISTORY" && f.Length > 1)
            {
                return onHistory(c.StationType, c.Station, line.Substring(line.IndexOf(',') + 1)).ToString();
            }
            return "ERROR," + line;
        }
    }
}
