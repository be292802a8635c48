// Stand-in for the link to the cloud service: it only logs the messages it would send.
using ACS_Parking.Commons;

namespace ACS_SocketManage
{
    /// <summary>
    /// Sends parking data to the cloud service.
    /// </summary>
    public class Send_ServiceMessage
    {
        /// <summary>
        /// Sends the free-space count; always true.
        /// </summary>
        public bool SetParkingNumber(ParkingNumberInfo info)
        {
            Util.LogFile.WriteLogMessage("发送服务器余位数：emptyNum=" + info.emptyNum);
            return true;
        }

        /// <summary>
        /// Uploads a pass image (the argument is the record as JSON).
        /// </summary>
        public void UploadInOutImageToService(object recordInfo)
        {
            Util.LogFile.WriteLogMessage("上传服务器进出图片：" + recordInfo);
        }

        /// <summary>
        /// Uploads a pass record (the argument is the record as JSON).
        /// </summary>
        public void UploadInOutRecordsToService(object recordInfo)
        {
            Util.LogFile.WriteLogMessage("上传服务器进出记录：" + recordInfo);
        }
    }
}
