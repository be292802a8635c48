/*
 * Plain data holder for one charging request, with no methods. IsBoxPrintBarCode and IsCharge
 * start true, so a new instance asks for a charge and a printed bar code unless the caller clears
 * them.
 */
using System;

using ACS_SocketLib;
using ACS_SocketLib.Function;
using ACS_Parking.Commons;
using ACS_Parking.BLL;
using Rennemex.Parking.TicketBox;
using ACS_Parking.Model;

namespace Rennemex.Parking.TicketBox
{
    public class TicketBoxChargeInfo
    {
        //消息类型
        public char dType;
        //业务站编号
        public string StationNo;
        public int DeviceSysID;
        public int ChannleID;
        //卡内码
        public string Serial;
        //图像系统关联编号
        public string CarCode;
        //入场时间
        public DateTime InTime;
        //出场时间
        public DateTime OutTime;
        //收费策略
        public int ChargeRuleId;
        //月租卡管理关联编号
        public string ChargeNo;

        //指定收费的类型
        public string ChannelType;
        public string ChargeSerial;
        /// <summary>
        /// Defaults to false, as does IsFixed below.
        /// </summary>
        public bool Is_CarmeraByServer;
        //是否需要打印条码
        public bool IsBoxPrintBarCode = true;
        public bool IsFixed;
        //是否需要收费，如果不需要收费，票箱上报需要收费信息为这个字段传值为false，
        //告诉票箱不需要收费，此时相当于一次过车记录，比较简洁
        public bool IsCharge = true;
    }
}
