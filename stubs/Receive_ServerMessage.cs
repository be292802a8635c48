// Stand-in for the message link with the management server: it only logs what it would send.
namespace ACS_SocketLib
{
    /// <summary>
    /// Handles messages exchanged with the management server.
    /// </summary>
    public static class Receive_ServerMessage
    {
        /// <summary>
        /// Reports that a remote card was issued.
        /// </summary>
        public static void ProcessRemoteCard()
        {
            Util.LogFile.WriteLogMessage("通知服务器：远程发卡完成");
        }
    }
}
