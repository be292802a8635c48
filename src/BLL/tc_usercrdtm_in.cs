using System;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The cars in the lot, table tc_usercrdtm_in: one row per car inside.
    /// </summary>
    public class tc_usercrdtm_in
    {
        /// <summary>
        /// The newest row (by Crdtm) of this card serial, or null.
        /// </summary>
        public ACS_Parking.Model.tc_usercrdtm_in GetModelBySerial(string serial)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_usercrdtm_in>(
                "select * from tc_usercrdtm_in where Serial=@Serial order by Crdtm desc, RecordID desc limit 1",
                DbHelperMySQL.P("@Serial", serial));
        }

        /// <summary>
        /// The newest row (by Crdtm) of this plate, or null.
        /// </summary>
        public ACS_Parking.Model.tc_usercrdtm_in GetModelByCarCode(string carCode)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_usercrdtm_in>(
                "select * from tc_usercrdtm_in where CarCode=@CarCode order by Crdtm desc, RecordID desc limit 1",
                DbHelperMySQL.P("@CarCode", carCode));
        }

        /// <summary>
        /// The row with this plate and exactly this entry time, or null.
        /// </summary>
        public ACS_Parking.Model.tc_usercrdtm_in GetModelByCarCode(string carCode, DateTime inTime)
        {
            return DbHelperMySQL.QueryModel<ACS_Parking.Model.tc_usercrdtm_in>(
                "select * from tc_usercrdtm_in where CarCode=@CarCode and Crdtm=@Crdtm order by RecordID desc limit 1",
                DbHelperMySQL.P("@CarCode", carCode), DbHelperMySQL.P("@Crdtm", inTime));
        }

        /// <summary>
        /// Deletes the row with this id; true when a row was deleted.
        /// </summary>
        public bool Delete(int RecordID)
        {
            return DbHelperMySQL.ExecuteSql("delete from tc_usercrdtm_in where RecordID=@RecordID",
                DbHelperMySQL.P("@RecordID", RecordID)) > 0;
        }

        /// <summary>
        /// The entry time (Crdtm as text) of the newest row of this card serial, "" if none.
        /// </summary>
        public string GetInTimeBySerial(string serial)
        {
            object value = DbHelperMySQL.GetSingle(
                "select Crdtm from tc_usercrdtm_in where Serial=@Serial order by Crdtm desc, RecordID desc limit 1",
                DbHelperMySQL.P("@Serial", serial));
            return value == null ? "" : Convert.ToDateTime(value).ToString();
        }
    }
}
