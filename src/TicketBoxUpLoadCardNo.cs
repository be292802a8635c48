/*
 * Plain data holder of public fields for a card serial upload, with no methods and no field
 * defaults, so the strings start null.
 */
using ACS_SocketLib;
using ACS_SocketLib.Function;
using ACS_Parking.Commons;
using ACS_Parking.BLL;
using Rennemex.Parking.TicketBox;
using ACS_Parking.Model;


namespace Rennemex.Parking.TicketBox
{
    public class TicketBoxUpLoadCardNo
    {
        //业务工作站编号
        public char StationType;
        //业务站编号
        public string StationNo;
        //卡内码，有几张卡就上传几张卡内码
        public char CardType;
        public string Serial;
        //操作时间
        public string EventDt;
        //进/出标志
        public string IsIn;
    }
}
