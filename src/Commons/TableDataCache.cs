using System.Collections.Generic;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// The tables the ticket box service reads on every pass, loaded once at start.
    /// </summary>
    public static class TableDataCache
    {
        /// <summary>
        /// Every station (ticket box) with its lane and lot.
        /// </summary>
        public static List<ACS_Parking.Model.pb_station> AllStationInfoList = new List<ACS_Parking.Model.pb_station>();

        /// <summary>
        /// Every lot; the free count of these objects is kept current by Edit_ParkingNumber.
        /// </summary>
        public static List<ACS_Parking.Model.tc_parkinglotinfo> AllParkinglotinfoList = new List<ACS_Parking.Model.tc_parkinglotinfo>();

        /// <summary>
        /// Every lane.
        /// </summary>
        public static List<ACS_Parking.Model.tc_channel> AllChannelList = new List<ACS_Parking.Model.tc_channel>();

        /// <summary>
        /// Every charge rule.
        /// </summary>
        public static List<ACS_Parking.Model.tc_chargerule> AllChargeruleList = new List<ACS_Parking.Model.tc_chargerule>();

        /// <summary>
        /// Every lane control window.
        /// </summary>
        public static List<ACS_Parking.Model.tc_channelcontrol> AllChannelcontrol = new List<ACS_Parking.Model.tc_channelcontrol>();

        /// <summary>
        /// Fills the lists from the database.
        /// </summary>
        public static void Load()
        {
            AllStationInfoList = new ACS_Parking.BLL.pb_station().GetModelList("");
            AllParkinglotinfoList = new ACS_Parking.BLL.tc_parkinglotinfo().GetModelList("");
            AllChannelList = new ACS_Parking.BLL.tc_channel().GetModelList("");
            AllChargeruleList = new ACS_Parking.BLL.tc_chargerule().GetModelList("");
            AllChannelcontrol = new ACS_Parking.BLL.tc_channelcontrol().GetModelList("");
        }
    }
}
