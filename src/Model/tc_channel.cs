using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_channel.
    /// </summary>
    [Serializable]
    public class tc_channel
    {
        /// <summary>
        /// Column ChannelID.
        /// </summary>
        public int ChannelID { get; set; }

        /// <summary>
        /// Column ChannelName.
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// Column InOrOut.
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// Column TriggerMode.
        /// </summary>
        public int TriggerMode { get; set; }

        /// <summary>
        /// Column TempTriggerMode.
        /// </summary>
        public int TempTriggerMode { get; set; }

        /// <summary>
        /// Column ChargeRuleID.
        /// </summary>
        public int ChargeRuleID { get; set; }

        /// <summary>
        /// Column ParkingLotID.
        /// </summary>
        public int ParkingLotID { get; set; }
    }
}
