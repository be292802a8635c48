/*
 * Receives card reads and transaction records from ticket box, entry and exit stations through
 * static delegates that wrap the callback methods. Each upload is passed to application code on
 * its own background thread. A card read becomes a TicketBoxUpLoadCardNo for the
 * ProcessTicketBoxUpLoadCardNo action. A record becomes a TicketBoxUpLoadRecord for
 * ProcessTicketBoxUpLoadRecord, after the direction is worked out from the station type. Both
 * actions are shared static state and are checked for null only when the thread runs, so an upload
 * that arrives while they are unset is logged and then dropped. When an outgoing card of type 'l'
 * still owes a fee, the record callback starts a charge-prompt thread and returns 2 instead of
 * forwarding the record.
 */
using System;
using System.Text;
using System.Threading;
using ACS_Parking.Commons;
using ACS_SocketLib;
using ACS_SocketLib.Tble;

namespace Rennemex.Parking.TicketBox
{
    /// <summary>
    /// 票箱服务器类
    /// </summary>
    public class TicketBox_Service
    {
        #region 公共变量、实例初始

        private static TicketBox_Service service = new TicketBox_Service();

        private static Object objLock = new Object();

        /// <summary>
        /// 读卡
        /// </summary>
        public static comm_util.delegate_TB_ReadCard readcard =
            new comm_util.delegate_TB_ReadCard(TicketBox_ReadCard);

        /// <summary>
        /// 记录
        /// </summary>
        public static comm_util.delegate_TB_Record record =
            new comm_util.delegate_TB_Record(TicketBox_Record);

        /// <summary>
        /// 历史记录
        /// </summary>
        public static comm_util.delegate_TicketBox_HistoryRecord HistoryRecord =
            new comm_util.delegate_TicketBox_HistoryRecord(TicketBox_HistoryRecord);

        /// <summary>
        /// 接收票箱上传的记录数据
        /// </summary>
        public static Action<TicketBoxUpLoadRecord> ProcessTicketBoxUpLoadRecord = null;

        /// <summary>
        /// 接收票箱上传的条码值
        /// </summary>
        public static Action<TicketBoxUpLoadCardNo> ProcessTicketBoxUpLoadCardNo = null;

        #endregion

        #region 委托回调方法
        /// <summary>
        /// 票箱上传条码值
        /// </summary>
        /// <param name="StationType"></param>
        /// <param name="StationNo"></param>
        /// <param name="CardType"></param>
        /// <param name="Serial"></param>
        /// <param name="EventDt"></param>
        /// <returns></returns>
        public static int TicketBox_ReadCard(char StationType, string StationNo, char CardType, string Serial, string EventDt)
        {
            // Only the logging and the object build run on the caller's thread. The handler runs
            // on a new background thread, so the device callback returns without waiting for it,
            // and that thread does not keep the process alive at shutdown.
            try
            {
                string carddesc = string.Format("StationType:{0},Station:{1},CardType:{2},Serial:{3},datetime:{4}",
                                                StationType, StationNo, CardType, Serial, EventDt);
                Util.LogFile.WriteLogMessage("上传卡号:" + carddesc);

                TicketBoxUpLoadCardNo tb_cardNo = new TicketBoxUpLoadCardNo();
                tb_cardNo.StationType = StationType;
                tb_cardNo.StationNo = StationNo;
                tb_cardNo.CardType = CardType;
                tb_cardNo.Serial = Serial;
                tb_cardNo.EventDt = EventDt;


                // Each upload gets its own thread, so two reads that arrive close together may
                // reach the handler in either order.
                Thread Thr = new Thread(new ParameterizedThreadStart(DealTicketBoxCardNo));
                Thr.IsBackground = true;
                Thr.Start(tb_cardNo); //把参数传进去。
            }
            catch (Exception e)
            {
                Util.LogFile.WriteErrorLogMessage("接收票箱上传卡号失败，" + e.ToString());
            }

            
            // Returns 0 whether or not the hand-off succeeded; a failure shows only in the error
            // log.
            return 0;
        }

        /// <summary>
        /// 票箱上传记录
        /// </summary>
        /// <param name="dType"></param>
        /// <param name="StationNo"></param>
        /// <param name="RecordType"></param>
        /// <param name="CardType"></param>
        /// <param name="ChargeRuleId"></param>
        /// <param name="Serial"></param>
        /// <param name="ChargeSerial"></param>
        /// <param name="char_isIn"></param>
        /// <param name="Consume"></param>
        /// <param name="iPass"></param>
        /// <param name="CardOrder"></param>
        /// <param name="WarnType"></param>
        /// <param name="ReaderType"></param>
        /// <param name="ReaderId"></param>
        /// <param name="InputFunc"></param>
        /// <param name="InputMode"></param>
        /// <param name="OutputFunc"></param>
        /// <param name="OutputMode"></param>
        /// <param name="EventDt"></param>
        /// <returns></returns>
        private static int TicketBox_Record(char dType, string StationNo, int RecordType, char CardType,
                                            int ChargeRuleId, string Serial, string ChargeSerial, int Consume,
                                            char char_isIn, int iPass, int CardOrder, int WarnType, char ReaderType,
                                            int ReaderId, int InputFunc, int InputMode, int OutputFunc,
                                            int OutputMode, string EventDt)
        {
            try
            {
                string carddesc = string.Format("StationType:{0},StationNo:{1},CardType:{2},Serial:{3},ChargeSerial:{4},IsIn:{5},Consume:{6},datetime:{7},ChargeRuleId:{8},RecordType:{9},WarnType:{10},InputMode:{11}",
                    dType.ToString(), StationNo, CardType.ToString(), Serial, ChargeSerial, char_isIn.ToString(), Consume, EventDt, ChargeRuleId, RecordType, WarnType, InputMode);
                Util.LogFile.WriteLogMessage("上传记录：" + carddesc);

                TicketBoxUpLoadRecord tb_upload = new TicketBoxUpLoadRecord();
                tb_upload.StationType = dType;
                tb_upload.StationNo = StationNo;
                tb_upload.RecordType = RecordType;
                tb_upload.CardType = CardType;
                tb_upload.ChargeRuleId = ChargeRuleId;
                tb_upload.Serial = Serial;
                tb_upload.ChargeSerial = ChargeSerial;
                tb_upload.Consume = Consume;
                tb_upload.IsIn = char_isIn.ToString();
                tb_upload.iPass = iPass;
                tb_upload.CardOrder = CardOrder;
                tb_upload.WarnType = WarnType;
                tb_upload.ReaderType = ReaderType;
                tb_upload.ReaderId = ReaderId;
                tb_upload.InputFunc = InputFunc;
                tb_upload.InputMode = InputMode;
                tb_upload.OutputFunc = OutputFunc;
                tb_upload.OutputMode = OutputMode;
                tb_upload.EventDt = EventDt;
                // The station type overrides the direction the device reported: 'B' sets "0" (in),
                // 'E' sets "1" (out), and 'D' asks the device for its current mode. Any other
                // station type keeps char_isIn as sent.
                switch (tb_upload.StationType)
                {
                    case 'B': //入口
                        tb_upload.IsIn = "0";
                        break;
                    case 'E'://出口
                        tb_upload.IsIn = "1";
                        break;
                    case 'D'://票箱
                        //查询当前票箱模式
                        StringBuilder strDeviceMode =new StringBuilder();
                        // The call writes the mode into the StringBuilder, and the whole string is
                        // compared, so only exactly "I" counts as entry and every other mode value
                        // gives "1".
                        comm_util.TOCS_TB_GetDeviceMode(tb_upload.StationType, tb_upload.StationNo,strDeviceMode);
                        if (strDeviceMode.ToString() == "I")
                        {
                            tb_upload.IsIn = "0";
                        }
                        else
                        {
                            tb_upload.IsIn = "1";
                        }
                        break;
                }

                // This test uses the IsIn value set just above, so for 'B', 'E' and 'D' stations
                // the reported char_isIn plays no part in deciding whether a fee is checked.
                if (CardType == 'l' && tb_upload.IsIn == "1")
                {
                    Util.LogFile.WriteLogMessage("开始处理是否吞卡...");

                    PakingVideo_ParkingCharge.ParkingChargeClass parkClass = new PakingVideo_ParkingCharge.ParkingChargeClass();

                    ACS_Parking.BLL.tc_usercrdtm_in bll_crdtmIn = new ACS_Parking.BLL.tc_usercrdtm_in();
                    // Looks up the stored in-record by card serial. With no match, the fee check
                    // is skipped and the card is forwarded as a normal record.
                    ACS_Parking.Model.tc_usercrdtm_in inModel = bll_crdtmIn.GetModelBySerial(Serial);
                    if (inModel != null)
                    {
                        // The amount due is computed for the current time and converted to double.
                        // Any positive result, however small, stops the record from being
                        // forwarded.
                        double readMoney =
                            Convert.ToDouble(parkClass.GetReceivableAmount(inModel, DateTime.Now, 0));

                        if (readMoney > 0)
                        {
                            Util.LogFile.WriteLogMessage(Serial + "卡片不能吞进去，收费金额：" + readMoney + "元");
                            //弹框信息上送服务器
                            object[] pm = { readMoney,dType,StationNo};
                            Process_TicketBox tb = new Process_TicketBox();

                            Thread Thr = new Thread(new ParameterizedThreadStart(tb.Process_NeedChargeMethodThread));
                            Thr.IsBackground = true;
                            Thr.Start(pm); //把参数传进去。

                            // Returning 2 ends the call before the record thread starts, so a card
                            // refused here never reaches ProcessTicketBoxUpLoadRecord.
                            return 2;
                        }
                        else
                        {
                            Util.LogFile.WriteLogMessage(Serial + ":" + "收费金额0元，卡片可以吞进去");
                        }
                    }
                    else
                    {
                        Util.LogFile.WriteLogMessage(Serial + ":" + "场内记录找不到，直接放行");
                    }
                }
                // A card let through to be swallowed goes on as a record like any other.
                {
                    Thread Thr = new Thread(new ParameterizedThreadStart(DealTicketBoxRecord));
                    Thr.IsBackground = true;
                    Thr.Start(tb_upload); //把参数传进去。
                }
            }
            catch (Exception e)
            {
                Util.LogFile.WriteErrorLogMessage("接收票箱上传记录失败，" + e.ToString());
            }

            // Returns 0 both after a normal hand-off and after a caught exception.
            return 0;
        }

        /// <summary>
        /// 处理票箱上传记录
        /// </summary>
        /// <param name="objValues"></param>
        private static void DealTicketBoxRecord(object objValues)
        {
            try
            {
                // The cast relies on the thread having been started with a TicketBoxUpLoadRecord.
                // An exception from the cast or from the handler is logged and ends only this
                // thread.
                TicketBoxUpLoadRecord record = (TicketBoxUpLoadRecord)objValues;

                if (ProcessTicketBoxUpLoadRecord != null)
                {
                    ProcessTicketBoxUpLoadRecord(record);
                }
            }
            catch (Exception e)
            {
                Util.LogFile.WriteErrorLogMessage("处理票箱上传条码出错！" + e.ToString());
            }
        }

        /// <summary>
        /// 票箱上传条码值
        /// </summary>
        /// <param name="objValues"></param>
        private static void DealTicketBoxCardNo(object objValues)
        {
            try
            {
                // The cast relies on the thread having been started with a TicketBoxUpLoadCardNo.
                // Any exception here or in the handler stays on this background thread and is only
                // logged.
                TicketBoxUpLoadCardNo tb_record = (TicketBoxUpLoadCardNo)objValues;


                if (ProcessTicketBoxUpLoadCardNo != null)
                {
                    ProcessTicketBoxUpLoadCardNo(tb_record);
                }
            }
            catch (Exception e)
            {
                Util.LogFile.WriteErrorLogMessage("处理票箱上传条码出错！" + e.ToString());
            }
        }

        /// <summary>
        /// 票箱历史记录
        /// </summary>
        /// <param name="dType"></param>
        /// <param name="StationNo"></param>
        /// <param name="Records_JSON"></param>
        /// <returns></returns>
        public static int TicketBox_HistoryRecord(char dType, string StationNo, string Records_JSON)
        {

            // Returns 0 without reading the station or the JSON text.
            return 0;
        }

        #endregion


        ValidationGateClass validationGateClass = new ValidationGateClass();
    }
}
