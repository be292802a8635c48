using System;
using ACS_Parking.BLL;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// Writes the pass records and keeps the free-space count.
    /// </summary>
    public static class CarInOutRecords
    {
        private static readonly object lotLock = new object();

        /// <summary>
        /// Saves a row in tc_usercrdtm_in (a car in the lot). The arguments n1 and s1..s4 are not stored.
        /// </summary>
        public static void Save_CarInRecordByCarCode(int ChannelID, int ParkingLotID, string CarCode, string CarCode2, DateTime Crdtm,
            string CarImage, int ChargeRuleID, string GUID, string RecordGuid, int n1, string s1, string s2, string s3, string s4, string Serial)
        {
            DbHelperMySQL.ExecuteSql("insert into tc_usercrdtm_in (Serial, CarCode, CarCode2, Crdtm, CarImage, ChargeRuleID, GUID, RecordGuid, ChannelID, ParkingLotID)"
                + " values (@Serial, @CarCode, @CarCode2, @Crdtm, @CarImage, @ChargeRuleID, @GUID, @RecordGuid, @ChannelID, @ParkingLotID)",
                DbHelperMySQL.P("@Serial", Serial ?? ""), DbHelperMySQL.P("@CarCode", CarCode ?? ""), DbHelperMySQL.P("@CarCode2", CarCode2 ?? ""),
                DbHelperMySQL.P("@Crdtm", Crdtm), DbHelperMySQL.P("@CarImage", CarImage ?? ""), DbHelperMySQL.P("@ChargeRuleID", ChargeRuleID),
                DbHelperMySQL.P("@GUID", GUID ?? ""), DbHelperMySQL.P("@RecordGuid", RecordGuid ?? ""),
                DbHelperMySQL.P("@ChannelID", ChannelID), DbHelperMySQL.P("@ParkingLotID", ParkingLotID));
        }

        /// <summary>
        /// Saves a row in tc_usercrdtm (a pass). The arguments n1 and s1..s4 are not stored.
        /// </summary>
        public static void Save_CarInOrOutRecordByCarCode(int ChannelID, int ParkingLotID, string CarCode, string CarCode2, DateTime Crdtm,
            int InOrOut, string CarImage, int ChargeRuleID, string GUID, int n1, string s1, string s2, string s3, string s4, string Serial)
        {
            int newId = 0;
            Save_CarInOrOutRecordByCarCode(ChannelID, ParkingLotID, CarCode, CarCode2, Crdtm, InOrOut, CarImage, ChargeRuleID, GUID,
                n1, s1, s2, s3, s4, ref newId, Serial);
        }

        /// <summary>
        /// Saves a row in tc_usercrdtm (a pass); newId gets its RecordID. The arguments n1 and s1..s4 are not stored.
        /// </summary>
        public static void Save_CarInOrOutRecordByCarCode(int ChannelID, int ParkingLotID, string CarCode, string CarCode2, DateTime Crdtm,
            int InOrOut, string CarImage, int ChargeRuleID, string GUID, int n1, string s1, string s2, string s3, string s4, ref int newId, string Serial)
        {
            object id = DbHelperMySQL.GetSingle("insert into tc_usercrdtm (Serial, CarCode, CarCode2, Crdtm, InOrOut, CarImage, ChargeRuleID, GUID, ChannelID, ParkingLotID)"
                + " values (@Serial, @CarCode, @CarCode2, @Crdtm, @InOrOut, @CarImage, @ChargeRuleID, @GUID, @ChannelID, @ParkingLotID); select LAST_INSERT_ID();",
                DbHelperMySQL.P("@Serial", Serial ?? ""), DbHelperMySQL.P("@CarCode", CarCode ?? ""), DbHelperMySQL.P("@CarCode2", CarCode2 ?? ""),
                DbHelperMySQL.P("@Crdtm", Crdtm), DbHelperMySQL.P("@InOrOut", InOrOut), DbHelperMySQL.P("@CarImage", CarImage ?? ""),
                DbHelperMySQL.P("@ChargeRuleID", ChargeRuleID), DbHelperMySQL.P("@GUID", GUID ?? ""),
                DbHelperMySQL.P("@ChannelID", ChannelID), DbHelperMySQL.P("@ParkingLotID", ParkingLotID));
            newId = Convert.ToInt32(id);
        }

        /// <summary>
        /// Saves a row in tc_auxiliarychannelinoutrecord (a pass of an inner lot's lane).
        /// </summary>
        public static void SaveAuxiliaryChannelInOutRecord(int ChannelID, int ParkingLotID, string CarCode, string CarCode2, DateTime Crdtm,
            int InOrOut, string CarImage, string Serial)
        {
            DbHelperMySQL.ExecuteSql("insert into tc_auxiliarychannelinoutrecord (ChannelID, ParkingLotID, Serial, CarCode, CarCode2, Crdtm, InOrOut, CarImage)"
                + " values (@ChannelID, @ParkingLotID, @Serial, @CarCode, @CarCode2, @Crdtm, @InOrOut, @CarImage)",
                DbHelperMySQL.P("@ChannelID", ChannelID), DbHelperMySQL.P("@ParkingLotID", ParkingLotID), DbHelperMySQL.P("@Serial", Serial ?? ""),
                DbHelperMySQL.P("@CarCode", CarCode ?? ""), DbHelperMySQL.P("@CarCode2", CarCode2 ?? ""), DbHelperMySQL.P("@Crdtm", Crdtm),
                DbHelperMySQL.P("@InOrOut", InOrOut), DbHelperMySQL.P("@CarImage", CarImage ?? ""));
        }

        /// <summary>
        /// Changes the lot's free count: entry (0) one less, not below 0; exit (1) one more, not
        /// above TotalCw. Written to tc_parkinglotinfo and to the cached lot; preCount gets the new count.
        /// </summary>
        public static void Edit_ParkingNumber(int inOrOut, int lotId, int channelId, ref int preCount)
        {
            lock (lotLock)
            {
                Model.tc_parkinglotinfo lot = TableDataCache.AllParkinglotinfoList.Find(l => l.RecordId == lotId)
                    ?? DbHelperMySQL.QueryModel<Model.tc_parkinglotinfo>("select * from tc_parkinglotinfo where RecordId=@RecordId",
                        DbHelperMySQL.P("@RecordId", lotId));
                if (lot == null)
                    return;
                int count = inOrOut == 0 ? Math.Max(lot.PrepCw - 1, 0) : Math.Min(lot.PrepCw + 1, lot.TotalCw);
                DbHelperMySQL.ExecuteSql("update tc_parkinglotinfo set PrepCw=@PrepCw where RecordId=@RecordId",
                    DbHelperMySQL.P("@PrepCw", count), DbHelperMySQL.P("@RecordId", lotId));
                lot.PrepCw = count;
                preCount = count;
            }
        }
    }
}
