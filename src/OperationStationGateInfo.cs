using ACS_SocketLib;
using ACS_SocketLib.Function;
using ACS_Parking.Commons;
using ACS_Parking.BLL;
using Rennemex.Parking.TicketBox;
using ACS_Parking.Model;

namespace Rennemex.Parking.TicketBox
{
    //该类型不是一条完整的过车记录，不计费，不存图像，
    //主要是通道声音控制，打开关闭或写内置卡相关记录时，发送这条记录通知业务平台
    public class OperationStationGateInfo
    {
        //消息类型
        public char dType;

        //业务站编号
        public string StationNo;

        //卡内码
        public string Serial;
       
        //进出标志
        public string InorOut;
        //这条记录的类型
        public string ReaderType;
        //月租卡管理关联编号
        public string ChargeNo;
    }
}
