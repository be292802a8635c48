// Stand-in for the link to the management client: it only logs the messages it would send.
namespace ACS_SocketManage
{
    /// <summary>
    /// Sends events to the management client.
    /// </summary>
    public class Send_ClientMessage
    {
        /// <summary>
        /// Tells the client's live view about a pass (showIndex 1: a charge to show).
        /// </summary>
        public void SendClientInOrOutEvent(string serial, int inOrOut, int channelId, int showIndex)
        {
            Util.LogFile.WriteLogMessage(string.Format("发送客户端进出事件：serial={0},inOrOut={1},channelId={2},showIndex={3}", serial, inOrOut, channelId, showIndex));
        }

        /// <summary>
        /// Tells the client a remote card was issued (the argument is "serial&amp;channel&amp;station").
        /// </summary>
        public void Send_RemoteCard(object recordInfo)
        {
            Util.LogFile.WriteLogMessage("发送客户端远程发卡：" + recordInfo);
        }
    }
}
