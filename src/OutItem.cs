/*
 * Plain data holder of public fields with no behaviour. Every string field starts as an empty
 * string and every numeric field as zero, so a new instance has no null strings; EventDt has no
 * initializer and so holds the DateTime default.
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
    /// <summary>
    /// 车场图片计费ITEM
    /// 该类型专用于车场图片查询计费．
    /// </summary>
    public class OutItem
    {
        #region 参数
        //车辆设备进口事件
        public DateTime EventDt;
        //业务工作站编号
        public string StationNo = string.Empty;
        //卡内码
        public string Serial = string.Empty;
        //进出io图片识别内容，读卡服务有用
        public string CarCode = string.Empty;
        //收费
        public double Consume = 0;
        //收费规则ID
        public int ChargeID = 0;
        //月租卡关联编号
        public string ChargeNo = string.Empty;
        //停留时间
        public decimal StopTime = 0;
        /// <summary>
        /// Starts at 0 like the other numeric fields; nothing in this class sets or reads it.
        /// </summary>
        public int FirstUseID = 0;
        #endregion
    }
}
