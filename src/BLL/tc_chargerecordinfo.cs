using System;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The payments made before the exit, table tc_chargerecordinfo.
    /// </summary>
    public class tc_chargerecordinfo
    {
        /// <summary>
        /// The payment with this slip barcode, or null.
        /// </summary>
        public ACS_Parking.Model.tc_chargerecordinfo GetChargeRecordInfoByBarcode(string barcode)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_chargerecordinfo>(
                "select * from tc_chargerecordinfo where Barcode=@Barcode order by ChargeTime desc, RecordID desc limit 1",
                DbHelperMySQL.P("@Barcode", barcode));
        }

        /// <summary>
        /// True when a payment of this card serial has its ChargeTime within the last
        /// <paramref name="seconds"/> seconds.
        /// </summary>
        public bool IsExistOneMintuesBySerial(string serial, int seconds)
        {
            object value = DbHelperMySQL.GetSingle(
                "select count(*) from tc_chargerecordinfo where Serial=@Serial and ChargeTime>=@Since",
                DbHelperMySQL.P("@Serial", serial), DbHelperMySQL.P("@Since", DateTime.Now.AddSeconds(-seconds)));
            return Convert.ToInt32(value) > 0;
        }
    }
}
