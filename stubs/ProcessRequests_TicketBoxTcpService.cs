// Stand-in for the ticket-box display and voice service: each call writes one text line to the box over the comm_util link.
using ACS_SocketLib;

namespace ACS_SocketManage
{
    /// <summary>
    /// Shows text, images and voice on a ticket box by writing one line to its connection.
    /// </summary>
    public class ProcessRequests_TicketBoxTcpService
    {
        /// <summary>
        /// True once remote card issuing was armed (a REMOTECARD line).
        /// </summary>
        public static bool Is_RemoteCard;

        /// <summary>
        /// The station armed for remote card issuing.
        /// </summary>
        public static string StationNo;

        /// <summary>
        /// Shows two lines on the box's LED: writes LED,line1,line2.
        /// </summary>
        public void Set_LedInfo(char type, string station, string line1, string line2)
        {
            Send(station, "LED," + line1 + "," + line2);
        }

        /// <summary>
        /// Plays a voice (mode 0: a named sound, 1: text read out): writes VOICE,mode,text.
        /// </summary>
        public void Paly_Voice(char type, string station, int mode, string text)
        {
            Send(station, "VOICE," + mode + "," + text);
        }

        /// <summary>
        /// Shows image n on a three-version box: writes IMAGE,n.
        /// </summary>
        public void Set_ThreeVersionTicketBoxImage(char type, string station, int n)
        {
            Send(station, "IMAGE," + n);
        }

        /// <summary>
        /// Shows text in a row of a three-version box: writes TEXT,row,text.
        /// </summary>
        public void Set_ThreeVersionTicketBoxLed(char type, string station, string row, string text)
        {
            Send(station, "TEXT," + row + "," + text);
        }

        /// <summary>
        /// Shows the amount due: writes LED, 请付款 ,amount元.
        /// </summary>
        public void TicketBoxLedShowReceivableAmount(string station, decimal amount)
        {
            Send(station, "LED, 请付款 ," + amount.ToString() + "元");
        }

        /// <summary>
        /// Shows that the car is already in: writes LED,重复停车,.
        /// </summary>
        public void ShowInRepeatParking(string type, string station)
        {
            Send(station, "LED,重复停车,");
        }

        /// <summary>
        /// Shows that the car never came in: writes LED,未入场,.
        /// </summary>
        public void ShowOutRepeatParking(string type, string station)
        {
            Send(station, "LED,未入场,");
        }

        private void Send(string station, string line)
        {
            bool sent = comm_util.SendLine(station, line);
            Util.LogFile.WriteLogMessage("票箱" + station + "显示：" + line + (sent ? "" : "（票箱未连接）"));
        }
    }
}
