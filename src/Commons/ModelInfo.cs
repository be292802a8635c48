using System.Configuration;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// The service's settings, each read from appSettings under its own name, and the running flag.
    /// </summary>
    public static class ModelInfo
    {
        /// <summary>
        /// Whether the link log (connect.log) records connects, registrations and disconnects.
        /// </summary>
        public static bool GGenLinkLog = Settings.GetBool("GGenLinkLog", false);

        /// <summary>
        /// True while the communication service runs; set by ServiceManage, not a setting.
        /// </summary>
        public static bool GService = false;

        /// <summary>
        /// The 12-character system key the ticket boxes are set up with (a communication key).
        /// </summary>
        public static string str_SystemPassword = Settings.GetString("str_SystemPassword", "");

        /// <summary>
        /// This server's station number.
        /// </summary>
        public static string GStationNo = Settings.GetString("GStationNo", "0");

        /// <summary>
        /// The port the ticket boxes connect to.
        /// </summary>
        public static int DeviceServicePort = Settings.GetInt("DeviceServicePort", 9100);

        /// <summary>
        /// Whether the plate is spoken when the barrier opens.
        /// </summary>
        public static bool IsPlayCarCodeVoice = Settings.GetBool("IsPlayCarCodeVoice", false);

        /// <summary>
        /// Days left of a long-term user before the validity reminder; replaced by the user's days.
        /// </summary>
        public static int Validity_Remind = Settings.GetInt("Validity_Remind", 30);

        /// <summary>
        /// Whether long-range cards (reader R) are held to the BlockingTime windows.
        /// </summary>
        public static bool Process_RemoteCard = Settings.GetBool("Process_RemoteCard", false);

        /// <summary>
        /// Seconds within which a long-range card's opposite pass is refused.
        /// </summary>
        public static int BlockingTime = Settings.GetInt("BlockingTime", 30);
    }
}
