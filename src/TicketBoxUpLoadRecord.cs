/*
 * Plain data holder for one uploaded pass record, with no methods. Most strings start empty, but
 * EventDt and IsIn start null. UserCardType starts at 1, OnLine and CheckRepeat at 0, and
 * IsBoxPrintBarCode at true.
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
    /// Unlike ProcessUpLoadSerial, StationType and ReaderType here are single chars and InTime is a
    /// DateTime, so values copied between the two need converting.
    /// </summary>
    public class TicketBoxUpLoadRecord
    {
        //业务工作站编号
        public char StationType;
        //业务站编号
        public string StationNo = string.Empty;


        //卡内码
        public string Serial = string.Empty;
        //缴费卡的流水号，主要用来进行卡的关联
        public string ChargeSerial = string.Empty;

       
        //用户卡类型，扣费卡填2
        public int UserCardType = 1;
        //卡类型
        public char CardType;
        //记录类型
        public int RecordType;
        //月租卡管理关联编号
        public int ChargeRuleId;
        //消费金额
        public int Consume;
        //操作时间
        public string EventDt;
        //进/出标志
        public string IsIn;
        //通行权限
        public int iPass;
        //卡在系统中的序号
        public int CardOrder;
        //报警区域
        public int WarnType;
        //读头的信息
        public char ReaderType;
        //读头编号
        public int ReaderId;

        //输入端口功能
        public int InputFunc;
        //输入端口方式
        public int InputMode;
        //输出端口功能
        public int OutputFunc;
        //输出端口方式
        public int OutputMode;
        
        //BOB控制板编号
        public int DeviceSysId;
        //所连接的通道编号
        public int ChannelID;
        //触发方式
        public int TriggerMode;
        //摄像机抓拍的图象编号
        public string CarCode = string.Empty;
        //对应车辆的出口进入时间
        public DateTime InTime;

        //扩展为1时表示需要输出标签纸，否则为0
        public string ChannelType = string.Empty;
        //是否在线
        public int OnLine = 0;
        //检查重复卡
        public int CheckRepeat = 0;
        //票箱打印机打印条码
        public bool IsBoxPrintBarCode = true;
    }
}
