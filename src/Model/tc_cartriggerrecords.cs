using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// A row of table tc_cartriggerrecords.
    /// </summary>
    [Serializable]
    public class tc_cartriggerrecords
    {
        /// <summary>
        /// Column Id.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Column StationNo.
        /// </summary>
        public string StationNo { get; set; }

        /// <summary>
        /// Column InOrOut.
        /// </summary>
        public int InOrOut { get; set; }

        /// <summary>
        /// Column CarCode.
        /// </summary>
        public string CarCode { get; set; }

        /// <summary>
        /// Column CarCode2.
        /// </summary>
        public string CarCode2 { get; set; }

        /// <summary>
        /// Column CarImage.
        /// </summary>
        public string CarImage { get; set; }

        /// <summary>
        /// Column ImagePath.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Column TriggerState.
        /// </summary>
        public int TriggerState { get; set; }

        /// <summary>
        /// Column TriggerType.
        /// </summary>
        public int TriggerType { get; set; }

        /// <summary>
        /// Column ChannelID.
        /// </summary>
        public int ChannelID { get; set; }

        /// <summary>
        /// Column TriggerDate.
        /// </summary>
        public DateTime TriggerDate { get; set; }
    }
}
