// Stand-in for the native ticket-box communication library: one ticket box connected over TCP (used by comm_util).
using System.Net.Sockets;
using System.Text;

namespace ACS_SocketLib
{
    /// <summary>
    /// One connected ticket box: its socket, what it registered as, and the mode it last reported.
    /// </summary>
    internal class TicketBoxConnection
    {
        private readonly object writeLock = new object();

        /// <summary>
        /// The socket id handed to the callbacks.
        /// </summary>
        public int SockID;

        /// <summary>
        /// The box's TCP connection.
        /// </summary>
        public TcpClient Client;

        /// <summary>
        /// The remote address.
        /// </summary>
        public string RmtIP;

        /// <summary>
        /// The remote port.
        /// </summary>
        public int RmtPort;

        /// <summary>
        /// The registered station type (valid once Station is set).
        /// </summary>
        public char StationType;

        /// <summary>
        /// The registered station number; null until a REG line was accepted.
        /// </summary>
        public string Station;

        /// <summary>
        /// True once a MODE line was received.
        /// </summary>
        public bool HasMode;

        /// <summary>
        /// The online flag from the last MODE line.
        /// </summary>
        public int Online;

        /// <summary>
        /// The repeat-check flag from the last MODE line.
        /// </summary>
        public int CheckRepeat;

        /// <summary>
        /// The device mode from the last MODE line (e.g. "I" or "O").
        /// </summary>
        public string DeviceMode;

        /// <summary>
        /// Writes one line to the box; false when the connection is gone (it is then closed).
        /// </summary>
        public bool Send(string line)
        {
            byte[] data = new UTF8Encoding(false).GetBytes(line + "\n");
            lock (writeLock)
            {
                try
                {
                    Client.GetStream().Write(data, 0, data.Length);
                    return true;
                }
                catch (System.Exception)
                {
                    Client.Close();
                    return false;
                }
            }
        }
    }
}
