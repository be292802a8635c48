using ACS_SocketLib;
using ACS_SocketLib.Function;
using ACS_Parking.Commons;
using ACS_Parking.BLL;
using Rennemex.Parking.TicketBox;
using ACS_Parking.Model;
namespace Rennemex.Parking.TicketBox
{
    //这个类是上报过车记录后，还需要继续发送过车记录和收费信息时使用到的类
    public class ProcessUpLoadSerial
    {
        //业务工作站编号
        public string StationType;
        //业务站编号
        public string StationNo;
        //所连接的通道编号
        public int DeviceSysId;
        /// <summary>
        /// Channel on the control board named by DeviceSysId; the two together identify one lane.
        /// </summary>
        public int ChannelID;
        /// <summary>
        /// Car park the passage belongs to.
        /// </summary>
        public int ParkingLotID;

        //进/出标志
        public string Isin;
        //操作时间
        public string InOrOutTime;
        //上传方式
        public bool UpLoadMode;
        //是否在线
        public int Online;
        //检查重复 1表示检查 0表示不检查
        public int CheckRepeat;
        //读头的信息
        public string ReaderType;
        //卡离开次序  1--启动离开--3秒 2--启动离开--1秒 3--启动离开--清除
        //4--触发离开--3秒 5--触发离开--1秒  6--触发离开--清除 7--禁止离开
        //8--不比较卡号，发送离开摄像校正 9--离开后无摄像校正 11--不比较卡号
        //12--等待道闸升起无车通知后发送离开
        public int CardAwayType; 
        //卡类型 M1卡、复合卡、身份证、长期卡、凭条码
        public string CardType;
        //卡内码
        public string Serial;
        //卡流水号,主要用在长期卡、储值卡的系统中
        public string ChargeSerial;
        //关联摄像机抓拍的图象编号
        public string CarCode;
        //触发控制返回触发信号
        public bool IsExist_Trigger;
       //月租卡管理关联编号
        public string ChargeNo;
        //关联摄像机抓拍的图象
        public string CarImage;
        //收费策略（两个计费策略输入）
        public int RuleId;
        //触发方式
        public int TriggerMode;
       //出口模式 
       //0表示出口只读卡 
       //1表示只手动 
       //2表示出口设计为IC卡和快速通道卡任一种方式控制出口放行 
       //3表示出口读卡属于手动放行 
       //4表示出口设计为快速通道卡和手动任一种方式控制出口放行 
       //5表示出口设计为IC卡、手动和快速通道卡任一种方式控制出口放行 
       //6表示出口设计为IC卡和手动任一种方式控制出口放行 
        public string ChannelMode;
        //消费
        public int Consume;
        //是否为图像抓拍系统摄像 true 是，false 不是
        public bool Is_CarmeraByServer = false;
        /// <summary>
        /// Set with Is_CarmeraByServer and IsBoxPrintBarCode when a charge is forwarded; it is
        /// false unless set.
        /// </summary>
        public bool IsFixed = false;
        //记录类型 0入场（0--IC卡正确入场 1--临时车入场 2--禁止车入场 
        //3--套卡入场 4--读卡错误 5--非本场卡 6--非本场禁止车 
        //7--拒绝入场 8--已在场内 9--图像对比有误，系统取消 10--其它
        //1出场（1--IC卡正常出场 2--临时车出场 3--禁止车出场 4--储值卡出场
        //5--长期卡出场 6--月租车基站扫描出场 7--读卡错误 
        //8--非本场卡 9--非本场禁止车 10--卡内金额不足 11--未在场内
        //12--已出场（卡未结算离开） 13--图像对比结果有误，系统取消
        //14--拒绝出场 15--其它）
        public int RecordType;
        //通行权限
        public int iPass;
        //卡在系统中的序号
        public int CardOrder;
        //报警区域
        public int WarnType;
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
        //对应车辆的出口进入时间
        public string InTime;
        //票箱收费模式要不要发送条码打印
        public bool IsBoxPrintBarCode = true;
    }
}
