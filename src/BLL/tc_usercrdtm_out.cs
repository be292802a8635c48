using System;
using System.Collections.Generic;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// The exits waiting for payment, table tc_usercrdtm_out.
    /// </summary>
    public class tc_usercrdtm_out
    {
        /// <summary>
        /// The rows matching the caller's where-clause (all rows when it is empty) as models.
        /// </summary>
        public List<ACS_Parking.Model.tc_usercrdtm_out> GetModelList(string strWhere)
        {
            return DbHelperMySQL.QueryList<ACS_Parking.Model.tc_usercrdtm_out>(DbHelperMySQL.SelectWhere("tc_usercrdtm_out", strWhere));
        }

        /// <summary>
        /// Inserts the row and returns its new RecordID.
        /// </summary>
        public int Add(ACS_Parking.Model.tc_usercrdtm_out model)
        {
            object value = DbHelperMySQL.GetSingle(
                "insert into tc_usercrdtm_out (Serial, CarCode, InTime, ChargeRuleID, StationNo, Amount, ChargeNo, OutEventTime) " +
                "values (@Serial, @CarCode, @InTime, @ChargeRuleID, @StationNo, @Amount, @ChargeNo, @OutEventTime); select LAST_INSERT_ID();",
                DbHelperMySQL.P("@Serial", model.Serial ?? ""), DbHelperMySQL.P("@CarCode", model.CarCode ?? ""),
                DbHelperMySQL.P("@InTime", model.InTime), DbHelperMySQL.P("@ChargeRuleID", model.ChargeRuleID),
                DbHelperMySQL.P("@StationNo", model.StationNo ?? ""), DbHelperMySQL.P("@Amount", model.Amount),
                DbHelperMySQL.P("@ChargeNo", model.ChargeNo ?? ""), DbHelperMySQL.P("@OutEventTime", model.OutEventTime));
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Deletes the row with this id; true when a row was deleted.
        /// </summary>
        public bool Delete(int RecordID)
        {
            return DbHelperMySQL.ExecuteSql("delete from tc_usercrdtm_out where RecordID=@RecordID",
                DbHelperMySQL.P("@RecordID", RecordID)) > 0;
        }

        /// <summary>
        /// True when a row has this plate and exactly this entry time.
        /// </summary>
        public bool IsExistByCarCodeAndInTime(string carCode, DateTime inTime)
        {
            object value = DbHelperMySQL.GetSingle("select count(*) from tc_usercrdtm_out where CarCode=@CarCode and InTime=@InTime",
                DbHelperMySQL.P("@CarCode", carCode), DbHelperMySQL.P("@InTime", inTime));
            return Convert.ToInt32(value) > 0;
        }

        /// <summary>
        /// True when a row has this card serial and exactly this entry time.
        /// </summary>
        public bool IsExistBySerialAndInTime(string serial, DateTime inTime)
        {
            object value = DbHelperMySQL.GetSingle("select count(*) from tc_usercrdtm_out where Serial=@Serial and InTime=@InTime",
                DbHelperMySQL.P("@Serial", serial), DbHelperMySQL.P("@InTime", inTime));
            return Convert.ToInt32(value) > 0;
        }
    }
}
