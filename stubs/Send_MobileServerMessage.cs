// Stand-in for the link to the mobile platform: it only logs the message it would send.
using ACS_Parking.Commons;

namespace ACS_SocketLib
{
    /// <summary>
    /// Sends parking data to the mobile platform.
    /// </summary>
    public static class Send_MobileServerMessage
    {
        /// <summary>
        /// Sends the free-space count; always true.
        /// </summary>
        public static bool SetParkingNumber(ParkingNumberInfo info)
        {
            Util.LogFile.WriteLogMessage("发送手机平台余位数：emptyNum=" + info.emptyNum);
            return true;
        }
    }
}
