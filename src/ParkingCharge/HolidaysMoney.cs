using System;
using System.Collections.Generic;
using System.Data;
using ACS_Parking.Commons;
using ACS_Parking.Model;
using DbHelperMySQL = ACS_Parking.BLL.DbHelperMySQL;

namespace PakingVideo_ParkingCharge
{
    /// <summary>
    /// The fee of a stay, with holiday prices.
    /// </summary>
    public class HolidaysMoney
    {
        /// <summary>
        /// The amount still due for the car's stay up to outTime. A stay up to the rule's
        /// FreeMinutes costs nothing; a longer one costs one price per started UnitMinutes from
        /// entry (HolidayUnitPrice for a unit starting on a tc_holiday date, else UnitPrice), the
        /// total given in AllConsume. FreeStopTime gets FreeMinutes, CZAmount what was already paid
        /// for this stay; the result is AllConsume - CZAmount - deduct, not below 0. The other
        /// references are left as they are. No rule: nothing is due.
        /// </summary>
        public decimal GetReceivableAmount(tc_usercrdtm_in model, DateTime outTime, ref decimal FreeAmount, ref decimal DiscountAmount,
            ref decimal ConsumeAmount, ref decimal AllConsume, ref int FreeStopTime, ref string FreeInfo, ref List<DateTime> SFTime,
            ref decimal YPAmount, ref decimal CYAmount, ref decimal CZAmount, double deduct)
        {
            tc_chargerule rule = TableDataCache.AllChargeruleList.Find(r => r.ChargeRuleID == model.ChargeRuleID)
                ?? DbHelperMySQL.QueryModel<tc_chargerule>("select * from tc_chargerule where ChargeRuleID=@ChargeRuleID",
                    DbHelperMySQL.P("@ChargeRuleID", model.ChargeRuleID));
            if (rule == null)
                return 0;

            FreeStopTime = rule.FreeMinutes;
            AllConsume = 0;
            if ((outTime - model.Crdtm).TotalMinutes > rule.FreeMinutes)
            {
                HashSet<DateTime> holidays = new HashSet<DateTime>();
                DataTable table = DbHelperMySQL.Query("select HolidayDate from tc_holiday where HolidayDate between @From and @To",
                    DbHelperMySQL.P("@From", model.Crdtm.Date), DbHelperMySQL.P("@To", outTime.Date)).Tables[0];
                foreach (DataRow row in table.Rows)
                    holidays.Add(Convert.ToDateTime(row[0]).Date);
                for (DateTime start = model.Crdtm; start < outTime; start = start.AddMinutes(rule.UnitMinutes))
                    AllConsume += holidays.Contains(start.Date) ? rule.HolidayUnitPrice : rule.UnitPrice;
            }

            object paid = DbHelperMySQL.GetSingle("select sum(Amount) from tc_chargerecordinfo where CarCode=@CarCode and InTime=@InTime",
                DbHelperMySQL.P("@CarCode", model.CarCode), DbHelperMySQL.P("@InTime", model.Crdtm));
            CZAmount = paid == null ? 0 : Convert.ToDecimal(paid);

            decimal due = AllConsume - CZAmount - (decimal)deduct;
            return due < 0 ? 0 : due;
        }
    }
}
