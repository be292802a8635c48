using System;
using System.Collections.Generic;
using ACS_Parking.Commons.PayClass;
using ACS_Parking.Model;
using DbHelperMySQL = ACS_Parking.BLL.DbHelperMySQL;

namespace PakingVideo_ParkingCharge
{
    /// <summary>
    /// The fee and the charge records (tc_business).
    /// </summary>
    public class ParkingChargeClass : HolidaysMoney
    {
        /// <summary>
        /// The amount still due for the car's stay up to outTime (as HolidaysMoney computes it).
        /// The last argument is not read.
        /// </summary>
        public decimal GetReceivableAmount(tc_usercrdtm_in model, DateTime outTime, int flag)
        {
            decimal freeAmount = 0, discountAmount = 0, consumeAmount = 0, allConsume = 0, ypAmount = 0, cyAmount = 0, czAmount = 0;
            int freeStopTime = 0;
            string freeInfo = "";
            List<DateTime> sfTime = null;
            return GetReceivableAmount(model, outTime, ref freeAmount, ref discountAmount, ref consumeAmount, ref allConsume,
                ref freeStopTime, ref freeInfo, ref sfTime, ref ypAmount, ref cyAmount, ref czAmount, 0d);
        }

        /// <summary>
        /// Saves the pre-business row (IsPreBusiness 1) of a stay already paid, with its amount.
        /// The last argument is not read.
        /// </summary>
        public void Save_PreBusiness(string Serial, string CarCode, string CarCode2, DateTime InTime, int ChargeRuleID, DateTime OutTime,
            decimal Amount, int ChannelID, int ParkingLotID, string StopTime, int flag)
        {
            DbHelperMySQL.ExecuteSql("insert into tc_business (Serial, CarCode, CarCode2, InTime, OutTime, StopTime, ChargeRuleID, Amount,"
                + " ChannelID, ParkingLotID, IsPreBusiness) values (@Serial, @CarCode, @CarCode2, @InTime, @OutTime, @StopTime, @ChargeRuleID,"
                + " @Amount, @ChannelID, @ParkingLotID, 1)",
                DbHelperMySQL.P("@Serial", Serial ?? ""), DbHelperMySQL.P("@CarCode", CarCode ?? ""), DbHelperMySQL.P("@CarCode2", CarCode2 ?? ""),
                DbHelperMySQL.P("@InTime", InTime), DbHelperMySQL.P("@OutTime", OutTime), DbHelperMySQL.P("@StopTime", StopTime ?? ""),
                DbHelperMySQL.P("@ChargeRuleID", ChargeRuleID), DbHelperMySQL.P("@Amount", Amount),
                DbHelperMySQL.P("@ChannelID", ChannelID), DbHelperMySQL.P("@ParkingLotID", ParkingLotID));
        }

        /// <summary>
        /// Saves the charge row of an exit (tc_business) with its amounts, times, car, rule, lane,
        /// lot, operator and device. FreeInfo, ChargeType, Remark, YPAmount, CYAmount and CZAmount
        /// have no column and are not stored.
        /// </summary>
        public void Save_BusinessByCarCode(decimal FreeAmount, decimal Amount, decimal DiscountAmount, string FreeInfo, DateTime OutTime,
            string CarCode, int OperatorId, int ChargeType, int ChannelID, int ParkingLotID, DateTime InTime, int ChargeRuleID,
            string StopTime, string Remark, decimal YPAmount, decimal CYAmount, decimal CZAmount, ChargeClassModelEx info, string Serial)
        {
            DbHelperMySQL.ExecuteSql("insert into tc_business (Serial, CarCode, InTime, OutTime, StopTime, ChargeRuleID, Amount, FreeAmount,"
                + " DiscountAmount, ChannelID, ParkingLotID, OperatorId, DeviceId, InvoiceStatus, InvoiceType, IsPreBusiness)"
                + " values (@Serial, @CarCode, @InTime, @OutTime, @StopTime, @ChargeRuleID, @Amount, @FreeAmount, @DiscountAmount,"
                + " @ChannelID, @ParkingLotID, @OperatorId, @DeviceId, @InvoiceStatus, @InvoiceType, 0)",
                DbHelperMySQL.P("@Serial", Serial ?? ""), DbHelperMySQL.P("@CarCode", CarCode ?? ""),
                DbHelperMySQL.P("@InTime", InTime), DbHelperMySQL.P("@OutTime", OutTime), DbHelperMySQL.P("@StopTime", StopTime ?? ""),
                DbHelperMySQL.P("@ChargeRuleID", ChargeRuleID), DbHelperMySQL.P("@Amount", Amount), DbHelperMySQL.P("@FreeAmount", FreeAmount),
                DbHelperMySQL.P("@DiscountAmount", DiscountAmount), DbHelperMySQL.P("@ChannelID", ChannelID),
                DbHelperMySQL.P("@ParkingLotID", ParkingLotID), DbHelperMySQL.P("@OperatorId", OperatorId),
                DbHelperMySQL.P("@DeviceId", info.DeviceId), DbHelperMySQL.P("@InvoiceStatus", info.InvoiceStatus),
                DbHelperMySQL.P("@InvoiceType", info.InvoiceType));
        }
    }
}
