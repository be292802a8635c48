using System;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// The business switches of the car park, each read from appSettings under its own name.
    /// </summary>
    public static class ConfigInfo
    {
        /// <summary>
        /// The boxes are of the third version and show numbered images instead of LED text.
        /// </summary>
        public static bool IsThreeVersionTicketBox = Settings.GetBool("IsThreeVersionTicketBox", false);

        /// <summary>
        /// Cars may enter a full lot.
        /// </summary>
        public static bool IsFullComeIn = Settings.GetBool("IsFullComeIn", false);

        /// <summary>
        /// A refusal for a full lot is shown on the box.
        /// </summary>
        public static bool IsCarInRecord = Settings.GetBool("IsCarInRecord", true);

        /// <summary>
        /// Expired long-term users may enter the main lot.
        /// </summary>
        public static bool LongUserExpiredComeIn = Settings.GetBool("LongUserExpiredComeIn", false);

        /// <summary>
        /// Expired long-term users may enter an inner lot.
        /// </summary>
        public static bool LongUserExpiredComeInInner = Settings.GetBool("LongUserExpiredComeInInner", false);

        /// <summary>
        /// An inner lot's pass is recorded with the lane's charge rule.
        /// </summary>
        public static bool IsFieldCharge = Settings.GetBool("IsFieldCharge", false);

        /// <summary>
        /// A charge is marked for an invoice by default.
        /// </summary>
        public static bool IsDefultInvoice = Settings.GetBool("IsDefultInvoice", false);

        /// <summary>
        /// On plate-or-card lanes, a card already in the lot is refused as repeat parking.
        /// </summary>
        public static bool CarCodeOrSerialIsRepeatParking = Settings.GetBool("CarCodeOrSerialIsRepeatParking", false);

        /// <summary>
        /// Passes and free spaces are reported to the mobile platform.
        /// </summary>
        public static bool IsUpLoadMobilceService = Settings.GetBool("IsUpLoadMobilceService", false);

        /// <summary>
        /// Reports go through the cloud service instead of the mobile platform.
        /// </summary>
        public static bool IsTickBoxServiceUseableByServer = Settings.GetBool("IsTickBoxServiceUseableByServer", false);

        /// <summary>
        /// The unit of the amounts the boxes upload: "元", "角" or "分".
        /// </summary>
        public static string ChargesUnit = Settings.GetString("ChargesUnit", "元");

        /// <summary>
        /// Seconds within which a second pass of the same card or plate counts as a repeat.
        /// </summary>
        public static int RepeatRecordTime = Settings.GetInt("RepeatRecordTime", 60);

        /// <summary>
        /// A new GUID as text.
        /// </summary>
        public static string GetGUID()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
