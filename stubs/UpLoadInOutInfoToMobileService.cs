// Stand-in for the uploads to the mobile platform: it only logs what it would upload.
namespace ACS_SocketLib
{
    /// <summary>
    /// Uploads pass images and records to the mobile platform.
    /// </summary>
    public static class UpLoadInOutInfoToMobileService
    {
        /// <summary>
        /// Uploads a pass image (key "0" entry, "1" exit).
        /// </summary>
        public static void UpLoadInOutImages(string key, string image, int id)
        {
            Util.LogFile.WriteLogMessage(string.Format("上传手机平台进出图片：key={0},image={1},id={2}", key, image, id));
        }

        /// <summary>
        /// Uploads a pass record (key "0" entry, "1" exit).
        /// </summary>
        public static void UpLoadInOutRecords(string key, int id, string carCode, string time, string image)
        {
            Util.LogFile.WriteLogMessage(string.Format("上传手机平台进出记录：key={0},id={1},carCode={2},time={3},image={4}", key, id, carCode, time, image));
        }
    }
}
