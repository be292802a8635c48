using System;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// A pass sent to the cloud service.
    /// </summary>
    [Serializable]
    public class UpLoadInRecordsInfo
    {
        /// <summary>
        /// The pass record's id.
        /// </summary>
        public string record_id { get; set; }

        /// <summary>
        /// The time of the pass.
        /// </summary>
        public string inTime { get; set; }

        /// <summary>
        /// The plate.
        /// </summary>
        public string licensePlateNumber { get; set; }

        /// <summary>
        /// The image of the pass.
        /// </summary>
        public string imgName { get; set; }

        /// <summary>
        /// "0" entry, "1" exit.
        /// </summary>
        public string key { get; set; }
    }
}
