/*
 * Turns card reads and record uploads from parking ticket boxes into gate decisions, in-field and
 * in/out records, charge records, free-space counts and LED or voice output on the box.
 * ProcessTicketBoxCardNo and ProcessTicketBox wrap the two upload handlers. Under lock(this),
 * these resolve the station, its direction, online state, user and lane kind, then fill a
 * ProcessUpLoadSerial and start a background thread on Process_UploadSerial. That worker runs
 * Judge_CardLocation, Judge_TriggerRecord, the charge-slip lookup and Judge_RepeatInOut in that
 * order, and only then hands over to Process_InRecordTicketBox or Process_OutRecordTicketBox. The
 * out handler takes the same lock again because exits share the model_UserCrdtmIn field. The
 * static Operation_StationGate and Show_CwNumInfo open the barrier with retries and push the new
 * free-space count to the displays and, when configured, to the mobile service.
 */
using ACS_Parking.BLL;
using ACS_Parking.Commons;
using ACS_Parking.Commons.CommonBusiness;
using ACS_Parking.Commons.PayClass;
using ACS_Parking.Model;
using ACS_SocketLib;
using ACS_SocketManage;
using PakingVideo_ParkingCharge;
using Rennemex.Parking.Process_Trigger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Util;

namespace Rennemex.Parking.TicketBox
{
    /// <summary>
    /// Each instance holds its own BLL helpers and one display helper, and uses itself as the lock
    /// object. Every handler that can write parkingLotInfo or model_UserCrdtmIn must go through
    /// that same lock.
    /// </summary>
    public class Process_TicketBox
    {
        #region 成员变量

        /// <summary>
        /// Sends LED text, images and voice prompts to a box for the instance methods. The static
        /// Operation_StationGate cannot reach this field and builds its own helper.
        /// </summary>
        ProcessRequests_TicketBoxTcpService ticketBoxLed = new ProcessRequests_TicketBoxTcpService();
        /// <summary>
        /// Looks users up by card serial. The upload handlers read a user's property, charge rule
        /// and plate through it, and both handlers read a user's away-card type, which
        /// Judge_CardLocation checks for long-range readers.
        /// </summary>
        ACS_Parking.BLL.tc_userinfo bll_user = new ACS_Parking.BLL.tc_userinfo();
        /// <summary>
        /// Validation helper used for several checks: auxiliary-lane detection, parking-full,
        /// blacklist, long-term expiry, the in-field validity of a recognised plate, and plate
        /// comparison on charge slips.
        /// </summary>
        ValidationGateClass GateClass = new ValidationGateClass();
        /// <summary>
        /// This field is overwritten on every exit. Only the out handler uses it, under the
        /// instance lock; the in handler keeps its own.
        /// </summary>
        public ACS_Parking.Model.tc_usercrdtm_in model_UserCrdtmIn = new ACS_Parking.Model.tc_usercrdtm_in();
        /// <summary>
        /// Answers whether lane control lets a given charge rule pass at the current time. Both
        /// entry branches ask it before the barrier is opened.
        /// </summary>
        private ACS_Parking.BLL.tc_channelcontrol channelControlBll = new ACS_Parking.BLL.tc_channelcontrol();
        /// <summary>
        /// Clears abnormal-exit rows for the lane, plate and entry time once a main-lane exit has
        /// passed normally.
        /// </summary>
        private ACS_Parking.BLL.tc_usercrdtmout_anomaly bll_crdtmout = new ACS_Parking.BLL.tc_usercrdtmout_anomaly();

        /// <summary>
        /// Resolves a scanned charge-slip barcode into the card serial, plate and entry time of the
        /// charge record it was printed for.
        /// </summary>
        private ACS_Parking.BLL.tc_chargerecordinfo chargeRecordInfoBll = new ACS_Parking.BLL.tc_chargerecordinfo();

        /// <summary>
        /// 收费类对象
        /// </summary>
        public ParkingChargeClass chargeClass = new ParkingChargeClass();


        /// <summary>
        /// Reads, and on exit deletes, the in-field table of vehicles currently parked. Repeat
        /// checks, exits and the system-card exit all search it by serial or by plate.
        /// </summary>
        private ACS_Parking.BLL.tc_usercrdtm_in bll_crdtmIn = new ACS_Parking.BLL.tc_usercrdtm_in();
        /// <summary>
        /// Each time an in-field row is deleted, its auxiliary copy is removed by plate right after
        /// it, so the two tables keep the same set of vehicles.
        /// </summary>
        private ACS_Parking.BLL.tc_usercrdtm_in_auxiliary blltc_usercrdtm_in_auxiliary = new ACS_Parking.BLL.tc_usercrdtm_in_auxiliary();

        /// <summary>
        /// Card event history used for time-window checks: whether the same card already produced
        /// an event within RepeatRecordTime, and the last entry or exit time for long-range cards.
        /// </summary>
        private ACS_Parking.BLL.tc_usercrdtm bll_crdtm = new ACS_Parking.BLL.tc_usercrdtm();
        /// <summary>
        /// Used only to turn a station number into the device id stored with exit charge records.
        /// </summary>
        private ACS_Parking.BLL.pb_station bll_station = new ACS_Parking.BLL.pb_station();
        /// <summary>
        /// Plate-recognition trigger records per lane. They supply the plate and image for a card
        /// event, they are deleted after a vehicle passes, and their state is edited when a repeat
        /// check rejects the card.
        /// </summary>
        private ACS_Parking.BLL.tc_cartriggerrecords bll_trigger = new ACS_Parking.BLL.tc_cartriggerrecords();
        /// <summary>
        /// Gives a lane's direction for type "D" boxes and the lane's trigger mode for a given user
        /// property.
        /// </summary>
        private ACS_Parking.BLL.tc_channel bll_channel = new ACS_Parking.BLL.tc_channel();
        #endregion

        #region 属性
        /// <summary>
        /// This is filled by reference in IsAuxiliaryChannelInOrOut during each upload. The in
        /// handler runs after the lock is released, so its parking-full checks find their own lot.
        /// </summary>
        ACS_Parking.Model.tc_parkinglotinfo parkingLotInfo = null;
        #endregion

        #region 绑定界面事件
        /// <summary>
        /// The arguments are the serial, the direction (0 in, 1 out), the lane id and a display
        /// index. Callers here pass index 1 only for a long-range registered card that still owes a
        /// fee at exit, and 0 in every other case.
        /// </summary>
        public delegate void delegate_Bind_InOutListBySerial(string serial, int inOrOut, int channelID, int showIndex);

        /// <summary>
        /// Static, so one subscriber list serves every instance. When no handler is attached, each
        /// caller sends the same four values through Send_ClientMessage.SendClientInOrOutEvent
        /// instead.
        /// </summary>
        public static event delegate_Bind_InOutListBySerial Bind_InOutListBySerialEvent;
        #endregion

        /// <summary>
        /// 处理票箱上传 卡号
        /// </summary>
        /// <param name="cardNo"></param>
        public void ProcessTicketBoxCardNo(TicketBoxUpLoadCardNo cardNo)
        {
            // Keeps any exception from card-number processing away from the receiving code, so a
            // bad upload only produces a log line.
            try
            {
                ProcessTicketBoxUploadCardNo(cardNo);
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理票箱上传卡号失败！" + ex.ToString());
            }
        }

        /// <summary>
        /// 处理票箱上传 条码
        /// </summary>
        /// <param name="record"></param>
        public void ProcessTicketBox(TicketBoxUpLoadRecord record)
        {
            // Same guard for barcode or record uploads: a failure is logged and the caller carries
            // on.
            try
            {
                ProcessTicketBoxUploadRecord(record);
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理票箱上传条码失败！" + ex.ToString());
            }
        }
        /// <summary>
        /// 处理票箱上传卡号
        /// </summary>
        public void ProcessTicketBoxUploadCardNo(TicketBoxUpLoadCardNo UpLoadCardNo)
        {
            try
            {
                // Logged before the lock is taken, so every upload leaves a trace even while
                // another upload holds the lock. A null argument throws here and ends in the catch
                // below.
                LogFile.WriteLogMessage("《接收到上传卡号，StationNo：》..." + UpLoadCardNo.StationNo);
                // Serialises card uploads, record uploads and exit processing on this instance.
                // Inside the lock, the parkingLotInfo field is written. The worker thread started
                // further down does its gate work only after this block exits, except for the part
                // it locks again itself.
                lock (this)
                {
                    ACS_Parking.Model.pb_station stationInfo = null;

                    // Matches the station by its number in the cached station list. When several
                    // cached stations share a number, the first match is used, and an unknown
                    // number ends the upload without any display.
                    var liststation = TableDataCache.AllStationInfoList.FindAll(o => o.StationNo == UpLoadCardNo.StationNo);
                    if (liststation == null || liststation.Count == 0)
                    {
                        LogFile.WriteLogMessage("未找到票箱记录，StationNo：" + UpLoadCardNo.StationNo);
                        return;
                    }
                    stationInfo = liststation[0];
                    if (UpLoadCardNo.CardType.ToString() == "")
                    {
                        LogFile.WriteLogMessage("《CardType=空，return，StationNo：》..." + UpLoadCardNo.StationNo);
                        return;
                    }
                    // The station type letter sets the direction. "B" always means entry (IsIn
                    // "0") and "E" always means exit ("1"). "D" asks the lane for its direction by
                    // ChannelID. Any other letter keeps whatever IsIn the box sent.
                    switch (UpLoadCardNo.StationType.ToString())
                    {
                        case "B":
                            UpLoadCardNo.IsIn = "0";
                            break;
                        case "E":
                            UpLoadCardNo.IsIn = "1";
                            break;
                        case "D":
                            UpLoadCardNo.IsIn = bll_channel.Get_InorOutByChannelID(stationInfo.ChannelID);
                            LogFile.WriteLogMessage("《根据通道赋值后进出状态，IsIn：》..." + UpLoadCardNo.IsIn);
                            break;
                        default:
                            break;
                    }
                    //查询票箱通讯状态和判断是否重复进出功能是否开启
                    LogFile.WriteLogMessage("《判断是否联机，是否重复进出，StationNo：》..." + UpLoadCardNo.StationNo);
                    // Both values start at 0 and are filled by reference by the mode query on the
                    // next line. Online decides whether the server drives the gate, and
                    // CheckRepeat turns the repeat entry/exit checks on or off later.
                    int Online = 0;
                    int CheckRepeat = 0;

                    comm_util.TOCS_TB_GetMachineMode(UpLoadCardNo.StationType, UpLoadCardNo.StationNo, ref Online, ref CheckRepeat);
                    LogFile.WriteLogMessage("处理上传卡号，是否联机：" + Online + ",是否判断重复进出：" + CheckRepeat);
                    // An offline reading is queried again up to two more times, 50 ms apart, and
                    // the loop stops at the first online reading. For example, readings 0, 0, 1
                    // give Online = 1 after about 100 ms. All of this time is spent inside the
                    // lock.
                    if (Online == 0)
                    {
                        //脱机模式时，多查询2次，确定是否是脱机，还是网络状态引起查询状态为脱机
                        for (int i = 0; i < 2; i++)
                        {
                            Thread.Sleep(50);
                            LogFile.WriteLogMessage("处理上传卡号,脱机模式时，多查询2次，确定是否是脱机，还是网络状态引起查询状态为脱机, 是否联机：" + Online + ",是否判断重复进出：" + CheckRepeat);
                            comm_util.TOCS_TB_GetMachineMode(UpLoadCardNo.StationType, UpLoadCardNo.StationNo, ref Online, ref CheckRepeat);
                            if (Online == 1)
                                break;
                        }
                    }
                    LogFile.WriteLogMessage("《判断是否长期用户，StationNo：》..." + UpLoadCardNo.StationNo);
                    // Property -1 stands for "no user found for this serial". The switch below
                    // sends it to the default worker path along with every other property except 2
                    // and 3. ChargeRuleId 0 and an empty CarCode are the matching no-user
                    // defaults.
                    int Property = -1;
                    int ChargeRuleId = 0;
                    string CarCode = string.Empty;
                    // One lookup by serial supplies the user's property, charge rule and plate for
                    // everything that follows in this handler.
                    ACS_Parking.Model.tc_userinfo UserInfo = bll_user.GetModelBySerial(UpLoadCardNo.Serial);//判断是否是临时卡
                    if (UserInfo != null)
                    {
                        Property = UserInfo.UserPropertiy;
                        ChargeRuleId = UserInfo.ChargeRuleID;
                        if (UserInfo.CarCode != null)
                            CarCode = UserInfo.CarCode;
                        else
                            CarCode = "";
                    }

                    // A long-range read ("R") forces property 0 whatever the user record says.
                    // That value is used both for the lane's trigger-mode lookup and as the
                    // CardType text that the worker checks.
                    if (UpLoadCardNo.CardType.ToString() == "R") //如果是远距离卡，上传CardType=0时，此卡是长期卡。
                    {
                        Property = 0;
                    }
                    // The trigger mode depends on the lane and the property. Mode 1 ends the
                    // upload here with only a log line, so the box shows nothing. The value is
                    // also copied into the worker's data for Judge_TriggerRecord.
                    int TriggerMode = bll_channel.Get_TriggerMode(stationInfo.ChannelID.ToString(), Property.ToString());

                    if (TriggerMode == 1)
                    {
                        LogFile.WriteLogMessage(UpLoadCardNo.StationNo + "通道车牌识别模式，刷卡无效");
                        return;
                    }

                    LogFile.WriteLogMessage("《判断通道类型，StationNo：》..." + UpLoadCardNo.StationNo);
                    // ChannelMode becomes "1" when IsAuxiliaryChannelInOrOut reports an auxiliary
                    // lot and "0" for a main lane. The worker uses it to choose between in-field
                    // records and auxiliary-lane records.
                    string ChannelMode = "0";
                    ChannelMode = GateClass.IsAuxiliaryChannelInOrOut(stationInfo.ParkingLotID, TableDataCache.AllParkinglotinfoList, ref parkingLotInfo) ? "1" : "0";

                    //long user直接显示车牌号
                    if (ChannelMode == "0" && UpLoadCardNo.IsIn == "0" && !string.IsNullOrEmpty(CarCode))
                    {
                        // Shown only for a main-lane entry of a user with a stored plate, and
                        // before any gate check. A card that is rejected later has still had its
                        // plate shown on the lane display.
                        LogFile.WriteLogMessage("《显示车牌号条屏，StationNo：》..." + UpLoadCardNo.StationNo);
                        OutUserinfo outUserinfo = new OutUserinfo();
                        outUserinfo.NewCarCode = CarCode;
                        outUserinfo.ChannelID = stationInfo.ChannelID;
                        outUserinfo.InOrOut = int.Parse(UpLoadCardNo.IsIn);
                        outUserinfo.LedShowMoney();
                    }
                    // The whitelist lookup used by system cards (property 2) and management cards
                    // (property 3).
                    ACS_Parking.BLL.tc_userinfo_station station = new ACS_Parking.BLL.tc_userinfo_station();
                    //UserPropertiy:1临时车2系统卡3管理卡
                    switch (Property)
                    {

                        //处理系统卡放行
                        case 2:
                            // A system card acts only when the box is online. When offline it
                            // falls through to the break with no display. When online, a card
                            // missing from the whitelist gets a message and the barrier stays
                            // closed.
                            if (Online == 1)
                            {
                                LogFile.WriteLogMessage("《系统卡放行，StationNo：》..." + UpLoadCardNo.StationNo);

                                // Only whitelisted system cards reach Process_OnlineSystemCard,
                                // which then requires an administrator bound to the card before it
                                // opens the barrier.
                                if (!station.IsExistBySerial(UpLoadCardNo.Serial))
                                {
                                    ticketBoxLed.Set_LedInfo(UpLoadCardNo.StationType, UpLoadCardNo.StationNo, " 系统卡 ", "无白名单");
                                }
                                else
                                {
                                    Process_OnlineSystemCard(UpLoadCardNo.StationType.ToString(), UpLoadCardNo.StationNo,
                                        stationInfo.RecordID, stationInfo.ChannelID, UpLoadCardNo.IsIn, UpLoadCardNo.Serial, stationInfo.ParkingLotID);

                                }
                            }
                            break;
                        //处理管理卡放行
                        case 3:
                            // A management card never opens the barrier in this handler. It only
                            // shows a message, whose second line is left blank when the card is
                            // whitelisted.
                            LogFile.WriteLogMessage("《管理卡放行，StationNo：》..." + UpLoadCardNo.StationNo);
                            if (!station.IsExistBySerial(UpLoadCardNo.Serial))
                                ticketBoxLed.Set_LedInfo(UpLoadCardNo.StationType, UpLoadCardNo.StationNo, " 管理卡 ", "无白名单");
                            else
                                ticketBoxLed.Set_LedInfo(UpLoadCardNo.StationType, UpLoadCardNo.StationNo, " 管理卡 ", "");
                            break;
                        default:
                            // Every other property (including -1, 0 and 1) is copied into a
                            // ProcessUpLoadSerial for the worker. CardType carries the user
                            // property as text, and ReaderType carries the box's card-type letter.
                            LogFile.WriteLogMessage("《TicketBoxUpLoadCardNo转ProcessUpLoadSerial，StationNo：》..." + UpLoadCardNo.StationNo);
                            ProcessUpLoadSerial UpLoadSerial = new ProcessUpLoadSerial();
                            UpLoadSerial.StationType = UpLoadCardNo.StationType.ToString();
                            UpLoadSerial.StationNo = UpLoadCardNo.StationNo;
                            UpLoadSerial.Isin = UpLoadCardNo.IsIn;
                            UpLoadSerial.DeviceSysId = stationInfo.RecordID;
                            UpLoadSerial.ChannelID = stationInfo.ChannelID;
                            UpLoadSerial.InOrOutTime = UpLoadCardNo.EventDt;
                            UpLoadSerial.CardType = Property.ToString();
                            UpLoadSerial.ReaderType = UpLoadCardNo.CardType.ToString();
                            UpLoadSerial.Serial = UpLoadCardNo.Serial;
                            UpLoadSerial.Online = Online;
                            UpLoadSerial.CheckRepeat = CheckRepeat;
                            // UpLoadMode true marks a card-number upload (record uploads set
                            // false). Judge_RepeatInOut runs its long-term repeat check only for
                            // uploads with this flag.
                            UpLoadSerial.UpLoadMode = true;
                            UpLoadSerial.TriggerMode = TriggerMode;
                            UpLoadSerial.CarCode = CarCode;
                            UpLoadSerial.ChannelMode = ChannelMode;
                            UpLoadSerial.RuleId = ChargeRuleId;
                            UpLoadSerial.ParkingLotID = stationInfo.ParkingLotID;
                            // The away-card type comes from the user table. For an "R" reader,
                            // Judge_CardLocation rejects the values -1 and 0.
                            UpLoadSerial.CardAwayType = bll_user.Get_CardType(UpLoadCardNo.Serial);
                            // The lane's latest trigger record (second argument 0) supplies the
                            // image in every case, and the plate only when the user record gave
                            // none.
                            ACS_Parking.Model.tc_cartriggerrecords model_CarTrigger = bll_trigger.GetModelByChannelID(stationInfo.ChannelID, 0);
                            if (model_CarTrigger != null)
                            {

                                // A user's stored plate wins over the recognised one. The trigger
                                // plate fills CarCode only when it is still empty after the user
                                // lookup.
                                if (string.IsNullOrEmpty(UpLoadSerial.CarCode))//如果已经识别到了车牌。覆盖车牌
                                {
                                    UpLoadSerial.CarCode = model_CarTrigger.CarCode;
                                }
                                UpLoadSerial.CarImage = model_CarTrigger.CarImage;
                            }

                            // A remote card issue is pending when the static flags on the socket
                            // service are set for this exact station. A long-range read at that
                            // station is then registered as a new card through Set_RemoteCard
                            // instead of going through the gate.
                            if (UpLoadSerial.ReaderType == "R" && ProcessRequests_TicketBoxTcpService.Is_RemoteCard && ProcessRequests_TicketBoxTcpService.StationNo == UpLoadCardNo.StationNo)
                            {
                                LogFile.WriteLogMessage("《发远程卡，StationNo：》..." + UpLoadCardNo.StationNo);
                                Set_RemoteCard(UpLoadSerial);
                            }
                            else
                            {
                                LogFile.WriteLogMessage("《处理上传卡号，StationNo：》..." + UpLoadCardNo.StationNo);
                                // The gate decision runs on a background thread, so the upload
                                // handler can release the lock without waiting for barrier
                                // retries, database writes or display updates. Uploads from
                                // different boxes may therefore finish in any order.
                                Thread UploadSerialthread = new Thread(new ParameterizedThreadStart(Process_UploadSerial));
                                UploadSerialthread.IsBackground = true;
                                UploadSerialthread.Start(UpLoadSerial);
                            }
                            LogFile.WriteLogMessage("处理上传卡号完成...");
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理上传卡号失败，" + ex.ToString());
            }
        }

        /// <summary>
        /// 处理票箱上传记录
        /// </summary>
        public void ProcessTicketBoxUploadRecord(TicketBoxUpLoadRecord UpLoadRecord)
        {
            try
            {
                // Same entry log as for card uploads, written before the lock so that waiting
                // uploads are still traced.
                LogFile.WriteLogMessage("《接收到上传记录，StationNo：》..." + UpLoadRecord.StationNo);
                // Same lock as the card handler. The station lookup, the mode query and the
                // parkingLotInfo field update must not interleave with a card upload or an exit.
                lock (this)
                {
                    ACS_Parking.Model.pb_station stationInfo = null;

                    var liststation = TableDataCache.AllStationInfoList.FindAll(o => o.StationNo == UpLoadRecord.StationNo);
                    if (liststation == null || liststation.Count == 0)
                    {
                        LogFile.WriteLogMessage("《未找到票箱记录，StationNo：》" + UpLoadRecord.StationNo);
                        return;
                    }

                    // The first cached station with this number is used. Its RecordID and
                    // ChannelID are copied onto the record further down.
                    stationInfo = liststation[0];
                    if (UpLoadRecord.CardType.ToString() == "")
                    {
                        LogFile.WriteLogMessage("《CardType=空，return。，StationNo：》..." + UpLoadRecord.StationNo);
                        return;
                    }
                    //查询票箱通讯状态和判断是否重复进出功能是否开启
                    LogFile.WriteLogMessage("《判断票箱重复进出和是否在网，StationNo：》..." + UpLoadRecord.StationNo);
                    // Unlike the card handler, the online and repeat flags are written straight
                    // into the record's own OnLine and CheckRepeat fields by reference, and then
                    // copied from there into the worker data.
                    comm_util.TOCS_TB_GetMachineMode(UpLoadRecord.StationType, UpLoadRecord.StationNo, ref UpLoadRecord.OnLine, ref UpLoadRecord.CheckRepeat);
                    LogFile.WriteLogMessage("《处理上传记录,是否联机：" + UpLoadRecord.OnLine + ",是否判断重复进出：" + UpLoadRecord.CheckRepeat);
                    // The same two extra 50 ms queries as in the card handler, to tell a true
                    // offline box from a failed query.
                    if (UpLoadRecord.OnLine == 0)
                    {
                        //脱机模式时，多查询2次，确定是否是脱机，还是网络状态引起查询状态为脱机
                        for (int i = 0; i < 2; i++)
                        {
                            Thread.Sleep(50);
                            LogFile.WriteLogMessage("处理上传记录,脱机模式时，多查询2次，确定是否是脱机，还是网络状态引起查询状态为脱机, 是否联机：" + UpLoadRecord.OnLine + ",是否判断重复进出：" + UpLoadRecord.CheckRepeat);
                            comm_util.TOCS_TB_GetMachineMode(UpLoadRecord.StationType, UpLoadRecord.StationNo, ref UpLoadRecord.OnLine, ref UpLoadRecord.CheckRepeat);
                            if (UpLoadRecord.OnLine == 1)
                                break;
                        }
                    }
                    LogFile.WriteLogMessage("《开始判断是否长期用户，StationNo：》..." + UpLoadRecord.StationNo);
                    // When a user is found, the record's UserCardType, ChargeRuleId and CarCode
                    // are overwritten. When no user is found, these fields keep whatever values
                    // arrived with the upload.
                    ACS_Parking.Model.tc_userinfo UserInfo = bll_user.GetModelBySerial(UpLoadRecord.Serial);//判断是否是临时卡
                    if (UserInfo != null)
                    {
                        UpLoadRecord.UserCardType = UserInfo.UserPropertiy;
                        UpLoadRecord.ChargeRuleId = UserInfo.ChargeRuleID;
                        if (UserInfo.CarCode != null)
                            UpLoadRecord.CarCode = UserInfo.CarCode;
                        else
                            UpLoadRecord.CarCode = "";
                    }

                    UpLoadRecord.DeviceSysId = stationInfo.RecordID;
                    UpLoadRecord.ChannelID = stationInfo.ChannelID;

                    LogFile.WriteLogMessage("《开始判断通道类型，StationNo：》..." + UpLoadRecord.StationNo);
                    // ChannelType uses the same "1"/"0" rule as ChannelMode in the card handler.
                    UpLoadRecord.ChannelType = GateClass.IsAuxiliaryChannelInOrOut(stationInfo.ParkingLotID, TableDataCache.AllParkinglotinfoList, ref parkingLotInfo) ? "1" : "0";

                    //处理系统卡放行
                    switch (UpLoadRecord.CardType.ToString())
                    {

                        // A record with card type "S" goes straight to Process_OnlineSystemCard.
                        // There is no online test and no whitelist test here, unlike the
                        // card-upload path. The return inside the lock skips the closing log line.
                        case "S":
                            LogFile.WriteLogMessage("《处理上传记录 刷系统卡，StationNo：》..." + UpLoadRecord.StationNo);
                            Process_OnlineSystemCard(UpLoadRecord.StationType.ToString(), UpLoadRecord.StationNo,
                                    stationInfo.RecordID, stationInfo.ChannelID, UpLoadRecord.IsIn, UpLoadRecord.Serial, stationInfo.ParkingLotID);
                            return;
                        default:
                        // Besides the fields the card handler fills, a record also carries
                        // ChargeSerial, Consume, RecordType, iPass, CardOrder, WarnType and the
                        // input and output fields.
                        LogFile.WriteLogMessage("《TicketBoxUpLoadRecord转processUpLoadSerial转换赋值，StationNo：》..." + UpLoadRecord.StationNo);
                            ProcessUpLoadSerial processUpLoadSerial = new ProcessUpLoadSerial();
                            processUpLoadSerial.StationType = UpLoadRecord.StationType.ToString();
                            processUpLoadSerial.StationNo = UpLoadRecord.StationNo;
                            processUpLoadSerial.Isin = UpLoadRecord.IsIn;
                            processUpLoadSerial.DeviceSysId = UpLoadRecord.DeviceSysId;
                            processUpLoadSerial.ChannelID = UpLoadRecord.ChannelID;
                            processUpLoadSerial.InOrOutTime = UpLoadRecord.EventDt;
                            // CardType here is the user property taken from the user table, or the
                            // uploaded UserCardType when no user was found, and not the record's
                            // card-type letter, which goes into ReaderType.
                            processUpLoadSerial.CardType = UpLoadRecord.UserCardType.ToString();
                            processUpLoadSerial.ReaderType = UpLoadRecord.CardType.ToString();
                            processUpLoadSerial.Serial = UpLoadRecord.Serial;
                            processUpLoadSerial.Online = UpLoadRecord.OnLine;
                            processUpLoadSerial.CheckRepeat = UpLoadRecord.CheckRepeat;
                            // The charge slip serial is copied. The worker later replaces Serial
                            // with the card looked up from this slip.
                            processUpLoadSerial.ChargeSerial = UpLoadRecord.ChargeSerial;
                            processUpLoadSerial.Consume = UpLoadRecord.Consume;
                            processUpLoadSerial.RuleId = UpLoadRecord.ChargeRuleId;
                            // False marks the data as coming from a record upload, so the
                            // long-term RepeatInOut check in Judge_RepeatInOut is skipped for it.
                            processUpLoadSerial.UpLoadMode = false;
                            processUpLoadSerial.TriggerMode = UpLoadRecord.TriggerMode;
                            processUpLoadSerial.CarCode = UpLoadRecord.CarCode;
                            processUpLoadSerial.ChannelMode = UpLoadRecord.ChannelType;
                            processUpLoadSerial.ParkingLotID = stationInfo.ParkingLotID;
                            processUpLoadSerial.CardAwayType = bll_user.Get_CardType(UpLoadRecord.Serial);
                            processUpLoadSerial.RecordType = UpLoadRecord.RecordType;
                            processUpLoadSerial.iPass = UpLoadRecord.iPass;
                            processUpLoadSerial.CardOrder = UpLoadRecord.CardOrder;
                            processUpLoadSerial.WarnType = UpLoadRecord.WarnType;
                            processUpLoadSerial.InputFunc = UpLoadRecord.InputFunc;
                            processUpLoadSerial.InputMode = UpLoadRecord.InputMode;
                            processUpLoadSerial.OutputFunc = UpLoadRecord.OutputFunc;
                            processUpLoadSerial.OutputMode = UpLoadRecord.OutputMode;
                            // The plate from the trigger record is used only when the record has
                            // none. With no trigger and no plate, the fixed placeholder plate is
                            // stored. The in handler replaces that placeholder with an id built
                            // from the serial, and Show_CwNumInfo checks for it.
                            ACS_Parking.Model.tc_cartriggerrecords model_CarTrigger = bll_trigger.GetModelByChannelID(stationInfo.ChannelID, 0);
                            if (model_CarTrigger != null)
                            {

                                if (string.IsNullOrEmpty(UpLoadRecord.CarCode))//如果已经识别到了车牌。覆盖车牌
                                {
                                    processUpLoadSerial.CarCode = model_CarTrigger.CarCode;
                                }
                                processUpLoadSerial.CarImage = model_CarTrigger.CarImage;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(UpLoadRecord.CarCode))
                                {
                                    LogFile.WriteLogMessage("卡号：" + UpLoadRecord.Serial + ";没有触发记录，默认车牌：无车牌");
                                    processUpLoadSerial.CarCode = "无车牌";
                                }
                            }

                            // RecordType 1 is a pass event and goes to the worker thread. Type 2
                            // is an alarm, saved only when its description is found. Type 3 is an
                            // input-port action, handled synchronously inside the lock by
                            // Process_AlarmRecord. Type 4 and any other value are ignored.
                            switch (UpLoadRecord.RecordType)
                            {
                                case 1:
                                    LogFile.WriteLogMessage("《处理刷卡记录,处理进出场记录，StationNo：》..." + UpLoadRecord.StationNo);
                                    var UploadSerialthread = new Thread(new ParameterizedThreadStart(Process_UploadSerial));

                                    UploadSerialthread.IsBackground = true;
                                    UploadSerialthread.Start(processUpLoadSerial);
                                    break;
                                case 2:
                                    // The alarm text is looked up by dictionary type name and by
                                    // WarnType as text. When it is missing, only a log line is
                                    // written and no alarm is saved.
                                    var Description = new ACS_Parking.BLL.pb_dictype().Get_DicTypeName("通道警报类型", processUpLoadSerial.WarnType.ToString());

                                    if (string.IsNullOrEmpty(Description))
                                    {
                                        LogFile.WriteLogMessage(string.Format("没有找到对应报警描述,通道id;{0}, 报警类型:{1}", processUpLoadSerial.ChannelID, processUpLoadSerial.WarnType));
                                    }
                                    else
                                    {
                                        PublicClass.Save_SystemAlarm(processUpLoadSerial.ChannelID, UpLoadRecord.StationNo, processUpLoadSerial.WarnType, Description);
                                    }
                                    break;
                                case 3:
                                    LogFile.WriteLogMessage("《输入口动作记录，StationNo：》..." + UpLoadRecord.StationNo);
                                    Process_AlarmRecord(processUpLoadSerial);
                                    break;
                                case 4: break;
                            }
                            break;
                    }
                    LogFile.WriteLogMessage("《处理上传记录完成》...");
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理上传记录失败," + ex.ToString());
            }
        }

        /// <summary>
        /// 处理进出车，判断是否开闸
        /// </summary>
        /// <param name="obj"></param>
        private void Process_UploadSerial(object obj)
        {
            try
            {
                // Started only through the two upload handlers, which always pass a
                // ProcessUpLoadSerial. Any other object would throw here, and the catch below
                // would log it.
                ProcessUpLoadSerial UpLoadInfo = (ProcessUpLoadSerial)obj;


                // The checks run in a fixed order: card location, trigger record, charge slip
                // (only when no trigger matched), then repeat entry/exit, then entry or exit. Each
                // failing check has already set the box display before the early return.
                LogFile.WriteLogMessage("《票箱开始处理进出车，判断是否开闸，StationNo：》..." + UpLoadInfo.StationNo);
                //判断刷卡位置正确与否
                if (!Judge_CardLocation(UpLoadInfo))
                {
                    LogFile.WriteLogMessage("《判断刷卡位置不对，return返回，StationNo：》..." + UpLoadInfo.StationNo);
                    return;
                }
                //判断是否存在触发记录和触发方式
                if (!Judge_TriggerRecord(UpLoadInfo, out UpLoadInfo.IsExist_Trigger))
                {
                    LogFile.WriteLogMessage("《票箱开始判断触发模式，return返回，StationNo：》..." + UpLoadInfo.StationNo);
                    return;
                }

                // IsExist_Trigger was filled by the out parameter above. Only trigger mode 3 with
                // a matching trigger sets it to true, so in every other case a paper slip goes on
                // to the lookup below.
                if (!UpLoadInfo.IsExist_Trigger)
                {
                    LogFile.WriteLogMessage("《不存在触发记录时，判断是否收费小票，StationNo：》..." + UpLoadInfo.StationNo);
                    //判断是否收费小票
                    if (UpLoadInfo.ReaderType == "T")
                    {
                        // StationType here is a local variable filled by the barcode parser, and
                        // is separate from the upload's StationType. A value of "S" later skips
                        // the lane trigger checks.
                        string StationType = string.Empty;
                        UpLoadInfo.IsBoxPrintBarCode = ParseBarCodeClass.Is_BoxPrintBarCode(UpLoadInfo.Serial, ref StationType);

                        if (!UpLoadInfo.IsBoxPrintBarCode)
                        {
                            LogFile.WriteLogMessage("《收费条码,根据最近的识别记录，判断放行，StationNo：》..." + UpLoadInfo.StationNo);

                            // The scanned barcode is kept in ChargeSerial before Serial is
                            // replaced with the card from the charge record. A non-empty
                            // ChargeSerial later makes the out handler search by plate and entry
                            // time.
                            UpLoadInfo.ChargeSerial = UpLoadInfo.Serial;

                            // Serial, CarCode and InTime are filled from the charge record found
                            // by barcode. When no record is found, the lookup shows its own
                            // message and processing stops here.
                            if (!GetSerialAndCarCodeByChargeSerial(UpLoadInfo, ref UpLoadInfo.Serial, ref UpLoadInfo.CarCode, ref UpLoadInfo.InTime))
                            {
                                LogFile.WriteLogMessage("《找不到收费小票对应车辆信息，返回不处理，StationNo：》..." + UpLoadInfo.StationNo);
                                return;
                            }

                            // For slips whose parsed type is not "S", three conditions must hold:
                            // the lane must have a trigger record, its vehicle must not still be
                            // valid in the field, and its plate must match the plate on the slip.
                            if (StationType != "S")
                            {
                                ACS_Parking.BLL.tc_cartriggerrecords bll = new ACS_Parking.BLL.tc_cartriggerrecords();
                                // The query already sorts by trigger date descending, and the
                                // in-memory sort on the next line repeats it, so element 0 is the
                                // newest trigger of this lane.
                                System.Collections.Generic.List<ACS_Parking.Model.tc_cartriggerrecords> lst = bll.GetModelList("ChannelID=" + UpLoadInfo.ChannelID + " order by  TriggerDate desc");
                                if (lst == null || lst.Count == 0)
                                {
                                    LogFile.WriteLogMessage("该通道未找到触发记录，ChannelID：" + UpLoadInfo.ChannelID + ",time：" + DateTime.Now.ToString());
                                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "未找到", "待放行车");
                                    return;
                                }
                                var ChannelTrigger = lst.OrderByDescending(o => o.TriggerDate).ToList()[0];
                                // When ValidationInField accepts the recognised vehicle, the slip
                                // is refused as invalid. The box plays a prompt and shows either
                                // an image or LED text, depending on its version.
                                if (GateClass.ValidationInField(ChannelTrigger))
                                {                                    
                                    ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "WXTM");

                                    if (ConfigInfo.IsThreeVersionTicketBox)
                                    {
                                        ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 28);
                                    }
                                    else
                                    {
                                        ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "无效条码", "");
                                    }
                                    LogFile.WriteLogMessage("《车牌识别正确，且还在场内，无效条码return，StationNo：》..." + UpLoadInfo.StationNo);
                                    return;
                                }

                                // The plate printed with the charge record is compared with the
                                // plate just recognised at the lane. A mismatch stops the exit
                                // before the repeat checks run.
                                if (!GateClass.CompareCarCode(UpLoadInfo.CarCode, ChannelTrigger.CarCode))
                                {
                                    LogFile.WriteLogMessage("刷收费小票出场比较当前识别车牌异常，小票对应车牌：" + UpLoadInfo.CarCode + ",识别车牌：" + ChannelTrigger.CarCode);
                                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "车牌不匹配", "");
                                    LogFile.WriteLogMessage("《刷收费小票出场比较当前识别车牌异常，不匹配return，StationNo：》..." + UpLoadInfo.StationNo);
                                    return;
                                }
                            }
                            LogFile.WriteLogMessage("不是票箱打印条码,卡号：" + UpLoadInfo.Serial + ",车牌号：" + UpLoadInfo.CarCode);
                        }
                    }
                }

                //判断是否存在重复进出记录
                if (!Judge_RepeatInOut(UpLoadInfo))
                {
                    // A false from Judge_RepeatInOut means the card is rejected. The LED text sent
                    // here follows any prompt the repeat check has already sent.
                    LogFile.WriteLogMessage("存在重复进出记录,卡号：" + UpLoadInfo.Serial + ",车牌号：" + UpLoadInfo.CarCode);
                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "重复进出", "");
                    return;
                }

                // Isin "0" means entry. Any other value, including an unparsed direction, goes to
                // exit handling.
                if (UpLoadInfo.Isin == "0")
                    Process_InRecordTicketBox(UpLoadInfo);
                else
                    Process_OutRecordTicketBox(UpLoadInfo);

            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("票箱处理进出车，判断是否开闸失败，" + ex.ToString());
            }
        }

        /// <summary>
        /// 处理票箱进场记录
        /// </summary>
        /// <param name="processUpLoadSerial"></param>
        public void Process_InRecordTicketBox(ProcessUpLoadSerial processUpLoadSerial)
        {
            try
            {
                LogFile.WriteLogMessage("《处理票箱刷卡进场，StationNo：》..." + processUpLoadSerial.StationNo);
                // The event time from the upload is parsed first. A string that cannot be parsed
                // throws to the catch, and nothing is saved or opened.
                DateTime InOrOutTime = DateTime.Parse(processUpLoadSerial.InOrOutTime);
                // A local variable that hides the field. It is looked up by this upload's lot id
                // in the cache, so the parking-full checks here never see a value written by
                // another upload. It can be null when the lot is not cached.
                var parkingLotInfo = TableDataCache.AllParkinglotinfoList.Find(b => b.RecordId == processUpLoadSerial.ParkingLotID);
                // CardType "0" marks a long-term user. This flag decides whether the user's own
                // rule is used, whether expiry is checked, and what lane control is told. The
                // one-car-several-places check and a rule mismatch can clear it.
                bool isNeedChangeRuleId = processUpLoadSerial.CardType == "0";
                ACS_Parking.Model.tc_userinfo UserInfo = null;
                int ChargeRuleId = processUpLoadSerial.RuleId;
                // The placeholder plate is swapped for an id built from the card serial, so the
                // saved in-field and in/out records carry a key per card.
                // processUpLoadSerial.CarCode itself keeps the placeholder.
                var CarCode = "无车牌".Equals(processUpLoadSerial.CarCode) ? OperateDataClass.BuildPXOpenid(processUpLoadSerial.Serial) : processUpLoadSerial.CarCode;
                if (isNeedChangeRuleId)
                {

                    // Long-term users are read again by serial so that their current charge rule
                    // replaces the rule carried in the upload.
                    UserInfo = bll_user.GetModelBySerial(processUpLoadSerial.Serial);
                    if (UserInfo != null)
                        ChargeRuleId = UserInfo.ChargeRuleID;
                }

                // Main lane ("0"): checks, barrier, in-field record and in/out record. The else
                // branch handles auxiliary lanes, where only a combined record and an auxiliary
                // record are saved.
                if (processUpLoadSerial.ChannelMode == "0")
                {

                    // Only an online box with a long-term card gets the full set of checks and a
                    // barrier command from here. Every other case just has the free-space count
                    // updated, and still gets its in-field record saved below.
                    if (processUpLoadSerial.CardType == "0" && processUpLoadSerial.Online == 1)
                    {
                        LogFile.WriteLogMessage(processUpLoadSerial.Serial + "开始进场判断....");

                        List<ACS_Parking.Model.tc_usercrdtm_in> list = null;

                        LogFile.WriteLogMessage("《判断是否一车多位，StationNo：》..." + processUpLoadSerial.StationNo);
                        // When one vehicle holds several places and LongUerInTempUserCharge
                        // reports it must pay as a temporary car, the lane's rule is used.
                        // Clearing the flag also makes the expiry check and lane control treat it
                        // as temporary.
                        if (isNeedChangeRuleId && GateClass.LongUerInTempUserCharge(processUpLoadSerial.CarCode, UserInfo, ref list))
                        {
                            isNeedChangeRuleId = false;

                            var Channelinfo = TableDataCache.AllChannelList.Find(b => b.ChannelID == processUpLoadSerial.ChannelID);
                            if (Channelinfo != null)
                                ChargeRuleId = Channelinfo.ChargeRuleID;
                        }

                        LogFile.WriteLogMessage("《判断是否车位已满，StationNo：》..." + processUpLoadSerial.StationNo);
                        // The full check is skipped when IsFullComeIn allows entry into a full
                        // lot. A full lot stops entry before any record is written, and the prompt
                        // is only shown when IsCarInRecord is set.
                        if (!ConfigInfo.IsFullComeIn)
                        {
                            if (GateClass.Judge_ParkingFull(ChargeRuleId, TableDataCache.AllChargeruleList, parkingLotInfo, true))
                            {

                                if (ConfigInfo.IsCarInRecord)
                                {
                                    ticketBoxLed.Paly_Voice(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, 0, "cwym");
                                    if (ConfigInfo.IsThreeVersionTicketBox)
                                        ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, 43);
                                    else
                                        ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车位已满", "");
                                    LogFile.WriteLogMessage(processUpLoadSerial.StationNo + ",车位已满");
                                }
                                return;
                            }
                        }

                        LogFile.WriteLogMessage("《判断是否黑名单，StationNo：》..." + processUpLoadSerial.StationNo);
                        // The blacklist is checked against the upload's plate, which may still be
                        // the placeholder. A hit shows a refusal and stops before the barrier.
                        string AllowAwayCarCode = string.Empty;
                        if (GateClass.IsBlackCarCode(processUpLoadSerial.CarCode, ref AllowAwayCarCode))
                        {
                            LogFile.WriteLogMessage("黑名单不允许进场");
                            ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "黑名单车", "不允许进");
                            return;
                        }
                        LogFile.WriteLogMessage("《判断是否长期车是否超期，StationNo：》..." + processUpLoadSerial.StationNo);
                        bool isExpired = false;
                        // Expiry is checked only when configuration forbids expired users from
                        // entering and the car is still treated as long-term. A true result from
                        // EachIssue_IsValidity is read as "expired" here.
                        if (ConfigInfo.LongUserExpiredComeIn == false && isNeedChangeRuleId)
                        {
                            if (UserInfo != null)
                                isExpired = GateClass.EachIssue_IsValidity(UserInfo);
                            if (isExpired)
                            {
                                LogFile.WriteLogMessage("长期车辆：" + processUpLoadSerial.Serial + "超过有效期，不允许进场");
                                ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "用户过期", "不允许进");
                                return;
                            }
                        }


                        LogFile.WriteLogMessage("《判断是否通道管制，StationNo：》..." + processUpLoadSerial.StationNo);
                        // Lane control is asked with the chosen rule and the current clock time,
                        // not the upload's event time.
                        if (!channelControlBll.Judge_ChannleCutUserIsGate(processUpLoadSerial.ChannelID, ChargeRuleId, DateTime.Now.ToString(), isNeedChangeRuleId, TableDataCache.AllChannelcontrol))
                        {
                            LogFile.WriteLogMessage("通道管制，请从其他通道出入 车牌：" + processUpLoadSerial.Serial + " 时间：" + processUpLoadSerial.InOrOutTime);
                            ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "请从其他", "通道出入");
                            return;
                        }
                        // Reached only after every check has passed. Operation_StationGate opens
                        // the barrier, shows the welcome prompt and updates the free-space count
                        // in a single call.
                        LogFile.WriteLogMessage(processUpLoadSerial.Serial + "进场判断结束....");
                        //打开进场道闸
                        Operation_StationGate(processUpLoadSerial);
                    }
                    else
                    {
                        LogFile.WriteLogMessage("《临时车进场修改余位，StationNo：》..." + processUpLoadSerial.StationNo);
                        // Without a barrier command from the server, only the free-space count and
                        // its displays are updated.
                        Show_CwNumInfo(processUpLoadSerial);
                    }
                    //添加一条进场记录
                    string InRecordGuid = ConfigInfo.GetGUID();
                    // A fresh GUID links the in-field record to the in/out record saved right
                    // after it. The second GUID argument is passed empty.
                    string recordGuid = "";

                    LogFile.WriteLogMessage("《添加进场记录，StationNo：》..." + processUpLoadSerial.StationNo);
                    // Saved for every main-lane entry that got past the checks or skipped them,
                    // using the substituted CarCode and the final ChargeRuleId.
                    CarInOutRecords.Save_CarInRecordByCarCode(processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID, CarCode, "", InOrOutTime,
                    processUpLoadSerial.CarImage, ChargeRuleId, InRecordGuid, recordGuid, 0, "", "", "", "", processUpLoadSerial.Serial);


                    //添加一次进出记录
                    LogFile.WriteLogMessage("《添加进出记录，StationNo：》..." + processUpLoadSerial.StationNo);
                    int add_ResultInOut = 0;
                    // The in/out record uses direction 0 and the same GUID, so the exit handler
                    // can later link its own record to this entry.
                    CarInOutRecords.Save_CarInOrOutRecordByCarCode(processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID, CarCode, "", InOrOutTime,
                    0, processUpLoadSerial.CarImage, ChargeRuleId, InRecordGuid, 0, "", "", "", "", ref add_ResultInOut, processUpLoadSerial.Serial);


                    //删除当前车牌触发记录
                    LogFile.WriteLogMessage("《删除当前车牌触发记录，StationNo：》..." + processUpLoadSerial.StationNo);
                    // Triggers for the upload's plate are removed first, then the lane's older
                    // triggers, so that a later card at this lane does not pick up this vehicle's
                    // recognition.
                    if (!string.IsNullOrEmpty(processUpLoadSerial.CarCode))
                        bll_trigger.Delete_TriggerRecodes(processUpLoadSerial.CarCode);

                    //删除5分钟当前通道以前的触发记录                    
                    LogFile.WriteLogMessage("《删除5分钟当前通道以前的触发记录，StationNo：》..." + processUpLoadSerial.StationNo);
                    bll_trigger.DeleteByChannelIDAndTime(processUpLoadSerial.ChannelID.ToString());

                    LogFile.WriteLogMessage("《界面显示，StationNo：》..." + processUpLoadSerial.StationNo);
                    // The interface is refreshed only for uploads with a serial, through the event
                    // when it has subscribers and through a client message otherwise.
                    if (!string.IsNullOrEmpty(processUpLoadSerial.Serial))
                    {
                        if (Bind_InOutListBySerialEvent != null)
                            Bind_InOutListBySerialEvent(processUpLoadSerial.Serial, 0, processUpLoadSerial.ChannelID, 0);
                        else
                        {
                            Send_ClientMessage send = new Send_ClientMessage();
                            send.SendClientInOrOutEvent(processUpLoadSerial.Serial, 0, processUpLoadSerial.ChannelID, 0);
                        }
                    }
                }
                else
                {
                    // Auxiliary lane: the lane's own rule and lot id are taken as defaults, and an
                    // in-field record for the card then replaces the rule.
                    LogFile.WriteLogMessage("《判断是否存在场内记录，StationNo：》..." + processUpLoadSerial.StationNo);
                    // Stays 0 when the lane is not in the cache, and that 0 is what the two
                    // records below are saved with.
                    int ParkingLotId = 0;
                    var Channelinfo = TableDataCache.AllChannelList.Find(b => b.ChannelID == processUpLoadSerial.ChannelID);
                    if (Channelinfo != null)
                    {
                        ChargeRuleId = Channelinfo.ChargeRuleID;
                        ParkingLotId = Channelinfo.ParkingLotID;
                    }
                    //判断是否存在场内记录
                    var model_UserCrdtmIn = bll_crdtmIn.GetModelBySerial(processUpLoadSerial.Serial);
                    // With an in-field record, that record's rule is used. When a long-term user's
                    // own rule differs from it, the car is treated as temporary: for example, user
                    // rule 3 with in-field rule 5 clears isNeedChangeRuleId.
                    if (model_UserCrdtmIn != null)
                    {
                        ChargeRuleId = model_UserCrdtmIn.ChargeRuleID;
                        if (isNeedChangeRuleId)
                        {
                            int model_UserInfoChargeRuleId = 0;
                            if (UserInfo != null)
                                model_UserInfoChargeRuleId = UserInfo.ChargeRuleID;
                            if (model_UserInfoChargeRuleId != model_UserCrdtmIn.ChargeRuleID)
                            {
                                isNeedChangeRuleId = false;
                            }
                        }
                    }
                    else
                    {
                        // With no in-field record the box shows a recognition failure, but
                        // processing goes on, and long-term users fall back to their own rule.
                        ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "识别失败", "未找到场内记录");
                        if (isNeedChangeRuleId)
                        {
                            if (UserInfo != null)
                                ChargeRuleId = UserInfo.ChargeRuleID;
                        }
                    }

                    LogFile.WriteLogMessage("《车位已满是否允许进场，StationNo：》..." + processUpLoadSerial.StationNo);


                    // The same full-lot check as on the main lane, using the local cached lot and
                    // the rule chosen above.
                    if (ConfigInfo.IsFullComeIn == false)
                    {
                        if (GateClass.Judge_ParkingFull(ChargeRuleId, TableDataCache.AllChargeruleList, parkingLotInfo, true))
                        {
                            if (ConfigInfo.IsCarInRecord)
                            {
                                ticketBoxLed.Paly_Voice(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, 0, "cwym");
                                if (ConfigInfo.IsThreeVersionTicketBox)
                                    ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, 43);
                                else
                                    ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车位已满", "");

                            }
                            LogFile.WriteLogMessage("车位已满，无法开闸...");
                            return;
                        }
                    }
                    LogFile.WriteLogMessage("《判断是否长期车是否超期，StationNo：》..." + processUpLoadSerial.StationNo);
                    bool isExpired = false;
                    // Auxiliary lanes use their own switch, LongUserExpiredComeInInner, for
                    // whether expired long-term users may enter.
                    if ((ConfigInfo.LongUserExpiredComeInInner == false && isNeedChangeRuleId == true))
                    {
                        if (UserInfo != null)
                            isExpired = GateClass.EachIssue_IsValidity(UserInfo);
                        if (isExpired)
                        {
                            LogFile.WriteLogMessage("长期车辆：" + processUpLoadSerial.Serial + "超过有效期，不允许进内场");
                            ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "用户过期", "不允许进");
                            return;
                        }
                    }
                    LogFile.WriteLogMessage("《判断是否通道管制，StationNo：》..." + processUpLoadSerial.StationNo);
                    // Rule 0 is refused outright whenever any lane-control row exists. Otherwise
                    // the usual lane-control check decides.
                    if ((ChargeRuleId == 0 && TableDataCache.AllChannelcontrol != null && TableDataCache.AllChannelcontrol.Count != 0)
                        || !channelControlBll.Judge_ChannleCutUserIsGate(processUpLoadSerial.ChannelID, ChargeRuleId, DateTime.Now.ToString(), isNeedChangeRuleId, TableDataCache.AllChannelcontrol))
                    {
                        LogFile.WriteLogMessage("通道管制，请从其他通道出入 卡号：" + processUpLoadSerial.Serial + " 时间：" + processUpLoadSerial.InOrOutTime);
                        ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "请从其他", "通道出入");
                        return;
                    }
                    // Only an online box gets a barrier command. Offline, only the free-space
                    // count is updated.
                    if (processUpLoadSerial.Online == 1)
                    {
                        //打开出场道闸及修改车位
                        LogFile.WriteLogMessage("《打开道闸，StationNo：》..." + processUpLoadSerial.StationNo);
                        Operation_StationGate(processUpLoadSerial);
                    }
                    else
                    {
                        LogFile.WriteLogMessage("《修改余位，StationNo：》..." + processUpLoadSerial.StationNo);
                        Show_CwNumInfo(processUpLoadSerial);
                    }

                    // With IsFieldCharge set, the saved record carries the lane's rule instead of
                    // the in-field one, as long as the lane is in the cache.
                    if (ConfigInfo.IsFieldCharge)
                    {
                        if (Channelinfo != null)
                            ChargeRuleId = Channelinfo.ChargeRuleID;
                    }

                    //添加出入场合并记录
                    LogFile.WriteLogMessage("《添加进出记录，StationNo：》..." + processUpLoadSerial.StationNo);
                    // The combined record links to the in-field GUID when one was found and to an
                    // empty GUID otherwise.
                    CarInOutRecords.Save_CarInOrOutRecordByCarCode(processUpLoadSerial.ChannelID, ParkingLotId, CarCode, "", InOrOutTime,
            0, processUpLoadSerial.CarImage, ChargeRuleId, (model_UserCrdtmIn != null) ? model_UserCrdtmIn.GUID : "", 0, "", "", "", processUpLoadSerial.Serial, "");




                    LogFile.WriteLogMessage("《添加副通道记录，StationNo：》..." + processUpLoadSerial.StationNo);
                    // An auxiliary in/out record is also written for every auxiliary entry that
                    // passed the checks. The auxiliary exit branch deletes these by serial and
                    // lot.
                    CarInOutRecords.SaveAuxiliaryChannelInOutRecord(processUpLoadSerial.ChannelID, ParkingLotId, CarCode, "", InOrOutTime, 0, processUpLoadSerial.CarImage, processUpLoadSerial.Serial);
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理票箱进场失败，" + ex.ToString());
            }
        }

        /// <summary>
        /// 处理票箱出场记录
        /// </summary>
        /// <param name="processUpLoadSerial"></param>
        public void Process_OutRecordTicketBox(ProcessUpLoadSerial processUpLoadSerial)
        {
            try
            {
                // When called from Process_UploadSerial, this runs on the worker thread and waits
                // here until the upload handler that started the thread has released the lock.
                LogFile.WriteLogMessage("《处理票箱刷卡出场，StationNo：》..." + processUpLoadSerial.StationNo);
                // This lock is re-entered on the worker thread. It serialises exits against the
                // upload handlers and against other exits, because exits share model_UserCrdtmIn.
                lock (this)
                {
                    // The fee is computed up to the moment of processing, not up to the upload's
                    // event time.
                    DateTime outtime = DateTime.Now;
                    if (processUpLoadSerial.ChannelMode == "0")
                    {
                        // The shared field is cleared first, so a previous exit's record can never
                        // be charged again when this exit's lookup finds nothing.
                        model_UserCrdtmIn = null;
                        LogFile.WriteLogMessage("《收费小票根据车牌号和进场时间查找场内车辆信息，StationNo：》..." + processUpLoadSerial.StationNo);
                        // A paper-slip exit with a ChargeSerial set by the worker searches by
                        // plate and by the entry time taken from the charge record. A missing
                        // plate is searched as the placeholder plate.
                        if (processUpLoadSerial.ReaderType == "T" && !string.IsNullOrEmpty(processUpLoadSerial.ChargeSerial))
                        {
                            var CarCode = !string.IsNullOrEmpty(processUpLoadSerial.CarCode) ? processUpLoadSerial.CarCode : "无车牌";
                            LogFile.WriteLogMessage(string.Format("《收费小票根据车牌号和进场时间查找场内车辆信息，ChargeSerial：{0},CarCode:{1},InTime:{2}》...", processUpLoadSerial.ChargeSerial, CarCode, processUpLoadSerial.InTime));
                            model_UserCrdtmIn = bll_crdtmIn.GetModelByCarCode(CarCode, Convert.ToDateTime(processUpLoadSerial.InTime));
                        }
                        else
                        {
                            // Any other exit searches by serial when there is one, and otherwise
                            // by plate.
                            if (!string.IsNullOrEmpty(processUpLoadSerial.Serial))
                                model_UserCrdtmIn = bll_crdtmIn.GetModelBySerial(processUpLoadSerial.Serial);
                            else
                                model_UserCrdtmIn = bll_crdtmIn.GetModelByCarCode(processUpLoadSerial.CarCode);

                        }

                        // The "not found" message is always sent with station type 'E', whatever
                        // type the station actually has.
                        if (model_UserCrdtmIn == null)
                        {
                            LogFile.WriteLogMessage("未找到场内记录，卡号：" + processUpLoadSerial.Serial + ",车牌号：" + processUpLoadSerial.CarCode);
                            ticketBoxLed.Set_LedInfo('E', processUpLoadSerial.StationNo, "未找到", "场内记录");
                            return;
                        }

                        // The entry time and rule of the in-field record replace the upload's
                        // values. Process_OutInfo later parses InOrOutTime as the entry time of
                        // the unpaid exit record.
                        processUpLoadSerial.InOrOutTime = model_UserCrdtmIn.Crdtm.ToString();
                        processUpLoadSerial.RuleId = model_UserCrdtmIn.ChargeRuleID;
                        ChargeClassModelEx processInfo = new ChargeClassModelEx();
                        // The device id, invoice status and invoice type travel with every charge
                        // record this exit saves. Type 2 is the value this code stores for box
                        // invoices.
                        processInfo.DeviceId = bll_station.Get_DeviceIDByStationNo(processUpLoadSerial.StationNo);
                        //是否进页面发卡
                        processInfo.InvoiceStatus = ConfigInfo.IsDefultInvoice ? 1 : 0;
                        processInfo.InvoiceType = 2;//票箱发票

                        int SFpreCw = 0;
                        // The stay length is used only for the log line. The fee calculation gets
                        // the in-field record and outtime itself.
                        var StopTimeMinut = outtime - model_UserCrdtmIn.Crdtm;
                        var Msg = string.Format(" 收费规则：{0},进场时间：{1},当前时间：{2}, 停车时长：{3},", model_UserCrdtmIn.ChargeRuleID, model_UserCrdtmIn.Crdtm, outtime, StopTimeMinut.TotalMinutes);
                        LogFile.WriteLogMessage("卡号：" + processUpLoadSerial.Serial + ",在场内,已缴费或免费时间内放行。" + Msg);

                        // With an online box, the server calculates the fee for long-term cards
                        // and paper slips. Otherwise the amount the box calculated itself
                        // (Consume) is used.
                        if ((processUpLoadSerial.CardType == "0" || processUpLoadSerial.ReaderType == "T")
                            && processUpLoadSerial.Online == 1)
                        {
                            LogFile.WriteLogMessage("《联机，长期车或者纸票时系统处理算费开闸，StationNo：》..." + processUpLoadSerial.StationNo);
                            decimal ReceivableAmount = 0;
                            decimal FreeAmount = 0;
                            decimal DiscountAmount = 0;
                            decimal ConsumeAmount = 0;
                            decimal AllConsume = 0;
                            int FreeStopTime = 0;
                            string FreeInfo = "";
                            List<DateTime> SFTime = null;
                            decimal YPAmount = 0;
                            decimal CYAmount = 0;
                            decimal CZAmount = 0;

                            // The holiday-aware fee calculation fills all amounts by reference, and
                            // CZAmount is read below.
                            ReceivableAmount = chargeClass.GetReceivableAmount(model_UserCrdtmIn, outtime,
                             ref FreeAmount, ref DiscountAmount, ref ConsumeAmount, ref AllConsume,
                             ref FreeStopTime, ref FreeInfo, ref SFTime, ref YPAmount, ref CYAmount, ref CZAmount, 0d);
                            // At zero, the car leaves free. A pre-business record is saved when
                            // CZAmount is positive, then the barrier opens, the in-field and
                            // auxiliary rows are deleted, and an in/out record and a zero charge
                            // record are written.
                            if (ReceivableAmount == 0)
                            {
                                //MQ计费修复 计费为0 的业务
                                if (CZAmount > 0)
                                {
                                    // Passed by value as 1. The call cannot change it.
                                    int ResultPreBusines = 1;
                                    chargeClass.Save_PreBusiness(processUpLoadSerial.Serial, model_UserCrdtmIn.CarCode, model_UserCrdtmIn.CarCode2,
                                    model_UserCrdtmIn.Crdtm, model_UserCrdtmIn.ChargeRuleID, outtime, CZAmount, processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID, PublicClass.Get_StopTime(outtime, model_UserCrdtmIn.Crdtm), ResultPreBusines);

                                }
                                //金额为0，直接开闸，根据规则修改余位数
                                LogFile.WriteLogMessage("《无需缴费，打开道闸，StationNo：》..." + processUpLoadSerial.StationNo);
                                // The barrier opens before any row is deleted.
                                // Operation_StationGate also updates the free-space count, so this
                                // path has no separate count update.
                                Operation_StationGate(processUpLoadSerial);
                                LogFile.WriteLogMessage("《删除场内记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                bll_crdtmIn.Delete(model_UserCrdtmIn.RecordID);
                                blltc_usercrdtm_in_auxiliary.DeleteByCarCode(model_UserCrdtmIn.CarCode);
                                LogFile.WriteLogMessage("《添加进出记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                // Direction 1 and the in-field GUID link this exit to its entry.
                                // SFpreCw is filled by reference.
                                CarInOutRecords.Save_CarInOrOutRecordByCarCode(processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID,
                                model_UserCrdtmIn.CarCode, model_UserCrdtmIn.CarCode2,
                                outtime, 1, processUpLoadSerial.CarImage, model_UserCrdtmIn.ChargeRuleID,
                                model_UserCrdtmIn.GUID, 0, "", "", "", "", ref SFpreCw, processUpLoadSerial.Serial);
                                LogFile.WriteLogMessage("《添加收费记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                //开闸并打印小票

                                chargeClass.Save_BusinessByCarCode(0, 0, 0, "", outtime,
                               model_UserCrdtmIn.CarCode, 0, 1, processUpLoadSerial.ChannelID,
                               processUpLoadSerial.ParkingLotID, model_UserCrdtmIn.Crdtm, model_UserCrdtmIn.ChargeRuleID,
                               PublicClass.Get_StopTime(outtime, model_UserCrdtmIn.Crdtm), "", 0, 0, 0, processInfo, model_UserCrdtmIn.Serial);
                                LogFile.WriteLogMessage("《删除当前车牌触发记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                if (!string.IsNullOrEmpty(processUpLoadSerial.CarCode))
                                    bll_trigger.Delete_TriggerRecodes(processUpLoadSerial.CarCode);

                                LogFile.WriteLogMessage("《删除5分钟当前通道以前的触发记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                bll_trigger.DeleteByChannelIDAndTime(processUpLoadSerial.ChannelID.ToString());




                            }
                            else
                            {
                                // An amount is owed. The box shows it, an unpaid exit record is
                                // saved, and the method returns with the in-field row kept, so the
                                // car stays in the field until it is paid.
                                LogFile.WriteLogMessage("车牌号：" + model_UserCrdtmIn.CarCode + ",欠费：" + ReceivableAmount);

                                ticketBoxLed.TicketBoxLedShowReceivableAmount(processUpLoadSerial.StationNo, ReceivableAmount);
                                Process_OutInfo(processUpLoadSerial, ReceivableAmount);

                                // Only long-range cards whose away-card type is 1 also push the
                                // vehicle to the client with display index 1.
                                if (processUpLoadSerial.ReaderType == "R" && processUpLoadSerial.CardAwayType == 1)
                                {
                                    LogFile.WriteLogMessage("《远距离卡发送客户端实时监控界面显示车辆收费信息，StationNo：》..." + processUpLoadSerial.StationNo);
                                    if (Bind_InOutListBySerialEvent != null)
                                        Bind_InOutListBySerialEvent(processUpLoadSerial.Serial, 1, processUpLoadSerial.ChannelID, 1);
                                    else
                                    {
                                        Send_ClientMessage send = new Send_ClientMessage();
                                        send.SendClientInOrOutEvent(processUpLoadSerial.Serial, 1, processUpLoadSerial.ChannelID, 1);
                                    }
                                }
                                return;
                            }
                        }
                        else
                        {
                            LogFile.WriteLogMessage("《脱机或者临时卡吞卡，票箱自己处理算费和开闸，上传费用保存，StationNo：》..." + processUpLoadSerial.StationNo);
                            // The box's Consume is scaled by the configured unit: "角" divides by
                            // 10, "分" by 100, and any other unit is taken as is. For example,
                            // Consume 250 with "分" gives 2.50.
                            decimal Amount = (decimal)processUpLoadSerial.Consume;
                            switch (ConfigInfo.ChargesUnit)
                            {
                                case "角":
                                    Amount = (decimal)processUpLoadSerial.Consume / 10;
                                    break;
                                case "分":
                                    Amount = (decimal)processUpLoadSerial.Consume / 100;
                                    break;
                                default:
                                    break;
                            }
                            //金额为0，直接开闸，根据规则修改余位数
                            if (Amount == 0)
                            {
                                // A free offline or temporary exit deletes the in-field rows and
                                // writes the records. Only the free-space count is updated here;
                                // no barrier command is sent.
                                LogFile.WriteLogMessage("《无需缴费，删除场内记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                bll_crdtmIn.Delete(model_UserCrdtmIn.RecordID);
                                blltc_usercrdtm_in_auxiliary.DeleteByCarCode(model_UserCrdtmIn.CarCode);
                                CarInOutRecords.Save_CarInOrOutRecordByCarCode(processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID,
                                model_UserCrdtmIn.CarCode, model_UserCrdtmIn.CarCode2,
                                outtime, 1, processUpLoadSerial.CarImage, model_UserCrdtmIn.ChargeRuleID,
                                model_UserCrdtmIn.GUID, 0, "", "", "", "",
                                ref SFpreCw, processUpLoadSerial.Serial);
                                LogFile.WriteLogMessage("《无需缴费，添加收费记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                //结算一条收费纪录
                                chargeClass.Save_BusinessByCarCode(0, 0, 0, "", outtime,
                                       model_UserCrdtmIn.CarCode, 0, 1, processUpLoadSerial.ChannelID,
                                       processUpLoadSerial.ParkingLotID, model_UserCrdtmIn.Crdtm, model_UserCrdtmIn.ChargeRuleID,
                                       PublicClass.Get_StopTime(outtime, model_UserCrdtmIn.Crdtm), "", 0, 0, 0, processInfo, model_UserCrdtmIn.Serial);

                                // Here Show_CwNumInfo stands in for Operation_StationGate, so the
                                // free-space count still moves although the server did not open
                                // the barrier.
                                LogFile.WriteLogMessage("《无需缴费，修改余位，StationNo：》..." + processUpLoadSerial.StationNo);
                                Show_CwNumInfo(processUpLoadSerial);
                                LogFile.WriteLogMessage("《无需缴费，删除当前车牌触发记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                if (!string.IsNullOrEmpty(processUpLoadSerial.CarCode))
                                    bll_trigger.Delete_TriggerRecodes(processUpLoadSerial.CarCode);

                                LogFile.WriteLogMessage("《无需缴费，删除5分钟当前通道以前的触发记录，StationNo：》..." + processUpLoadSerial.StationNo);
                                bll_trigger.DeleteByChannelIDAndTime(processUpLoadSerial.ChannelID.ToString());
                            }
                            else
                            {
                                // A nonzero box-computed amount is only stored as an unpaid exit
                                // record. The in-field row stays, and the interface refresh below
                                // is skipped.
                                LogFile.WriteLogMessage("《保存临时卡收费信息，StationNo：》..." + processUpLoadSerial.StationNo);
                                Process_OutInfo(processUpLoadSerial, Amount);
                                return;
                            }
                        }
                        // Reached only by the two zero-amount paths, since both nonzero paths
                        // return earlier.
                        LogFile.WriteLogMessage("《刷新界面信息，StationNo：》..." + processUpLoadSerial.StationNo);
                        //刷新界面显示相关信息
                        if (!string.IsNullOrEmpty(processUpLoadSerial.Serial))
                        {
                            if (Bind_InOutListBySerialEvent != null)
                                Bind_InOutListBySerialEvent(processUpLoadSerial.Serial, 1, processUpLoadSerial.ChannelID, 0);
                            else
                            {
                                Send_ClientMessage send = new Send_ClientMessage();
                                send.SendClientInOrOutEvent(processUpLoadSerial.Serial, 1, processUpLoadSerial.ChannelID, 0);
                            }
                        }

                        LogFile.WriteLogMessage("《正常放行后删除异常出车记录，StationNo：》..." + processUpLoadSerial.StationNo);
                        // Runs only after the free-space count has been updated, and uses the
                        // in-field plate and entry time of the record just deleted.
                        bll_crdtmout.DeleteByChannelID(processUpLoadSerial.ChannelID, model_UserCrdtmIn.CarCode, model_UserCrdtmIn.Crdtm);
                    }
                    else
                    {
                        //处理副通道（打开出道闸）
                        if (processUpLoadSerial.Online == 1)
                        {
                            // Auxiliary exits open the barrier before any lookup. No fee is
                            // computed here, and the shared field is set again further down.
                            LogFile.WriteLogMessage("《副通道开闸，StationNo：》..." + processUpLoadSerial.StationNo);
                            Operation_StationGate(processUpLoadSerial);
                        }
                        else
                        {
                            LogFile.WriteLogMessage("《副通道修改余位，StationNo：》..." + processUpLoadSerial.StationNo);
                            Show_CwNumInfo(processUpLoadSerial);
                        }


                        LogFile.WriteLogMessage("《判断是否存在场内记录，StationNo：》..." + processUpLoadSerial.StationNo);
                        //判断场内是否有记录


                        int model_UserCrdtmIn_ChargeRuleId = 0;
                        // The shared field is overwritten by a serial lookup. When a row exists,
                        // the lane's rule, read from the database rather than the cache, replaces
                        // the row's rule for the saved record.
                        model_UserCrdtmIn = bll_crdtmIn.GetModelBySerial(processUpLoadSerial.Serial);
                        if (model_UserCrdtmIn != null)
                        {
                            model_UserCrdtmIn_ChargeRuleId = model_UserCrdtmIn.ChargeRuleID;
                            var Channelinfo = new ACS_Parking.BLL.tc_channel().GetModel(processUpLoadSerial.ChannelID);
                            if (Channelinfo != null)
                                model_UserCrdtmIn_ChargeRuleId = Channelinfo.ChargeRuleID;
                        }

                        // The record uses the upload's plate, not the in-field plate, and an empty
                        // GUID when no in-field row was found.
                        LogFile.WriteLogMessage("《保存进出记录，StationNo：》..." + processUpLoadSerial.StationNo);
                        //添加一次进出记录
                        CarInOutRecords.Save_CarInOrOutRecordByCarCode(processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID,
                        processUpLoadSerial.CarCode, "",
                        outtime, 1, processUpLoadSerial.CarImage, model_UserCrdtmIn_ChargeRuleId,
                        (model_UserCrdtmIn != null) ? model_UserCrdtmIn.GUID : "", 0, "", "", "", processUpLoadSerial.Serial, "");


                        //删除场内记录
                        ACS_Parking.BLL.tc_auxiliarychannelinoutrecord auxiliaryChannelBLL = new ACS_Parking.BLL.tc_auxiliarychannelinoutrecord();
                        LogFile.WriteLogMessage("《辅通道出场删除对应的场内记录，StationNo：》..." + processUpLoadSerial.StationNo);

                        // Removes the auxiliary in/out rows of this card in this lot. The in-field
                        // table itself is left untouched on auxiliary lanes.
                        auxiliaryChannelBLL.DeleteBySerial(processUpLoadSerial.Serial, processUpLoadSerial.ParkingLotID.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理票箱出场失败，" + ex.ToString());
            }
        }

        /// <summary>
        /// 上传卡号处理系统卡
        /// </summary>
        public void Process_OnlineSystemCard(string StationType, string StationNo, int DeviceSysId, int ChannelID, string IsIn, string SystemSerial, int ParkingLotID)
        {

            // Has no try block of its own, so exceptions reach the upload handler's catch.
            ACS_Parking.BLL.tc_systemcard systemcard = new ACS_Parking.BLL.tc_systemcard();

            // A UserId of 0 means no administrator is bound to this system card. The box plays a
            // prompt and shows a message, and the barrier stays closed.
            int UserId = systemcard.Get_SystemCard(SystemSerial);
            if (UserId == 0)
            {
                ticketBoxLed.Paly_Voice(char.Parse(StationType), StationNo, 0, "SYScard");
                ticketBoxLed.Set_LedInfo(char.Parse(StationType), StationNo, " 系统卡 ", "缺管理员");
            }
            else
            {
                // The barrier is opened with a single call and no retry loop, before any record
                // work for the exit.
                comm_util.TOCS_TB_OpenBarrier(char.Parse(StationType), StationNo, 1);
                // On exit, Process_BrushSystemCard settles the newest unpaid exit record at this
                // station. Its true/false result does not change what the box shows.
                if (IsIn == "1")//出场
                {
                    Process_BrushSystemCard(StationType, StationNo, DeviceSysId, ChannelID, "1", UserId, ParkingLotID);
                    ticketBoxLed.Paly_Voice(char.Parse(StationType), StationNo, 0, "GTrip");
                    ticketBoxLed.Set_LedInfo(char.Parse(StationType), StationNo, "  祝您  ", "一路顺风");

                }
                else//进场
                {
                    ticketBoxLed.Paly_Voice(char.Parse(StationType), StationNo, 0, "OK");
                    ticketBoxLed.Set_LedInfo(char.Parse(StationType), StationNo, "刷卡成功", "");
                }
                //刷卡后 修改余位数。
                int PreCount = 0;
                // The free-space count is adjusted in both directions. A non-numeric IsIn makes
                // int.Parse throw, and the caller's catch logs it.
                CarInOutRecords.Edit_ParkingNumber(int.Parse(IsIn), ParkingLotID, ChannelID, ref PreCount);

                // Sends the new free-space count to the lot's displays.
                SendLedDate sendLedDate = new SendLedDate();
                sendLedDate.InOrOut = int.Parse(IsIn);
                sendLedDate.PreCount = PreCount;
                sendLedDate.ParkingLotInfoID = ParkingLotID;
                sendLedDate.LedShowPreCount();


                // Clears the money display for the lane, with zero paid and a zero stay, since
                // both times are the current time.
                OutUserinfo outUserinfo = new OutUserinfo();
                outUserinfo.ChannelID = ChannelID;
                outUserinfo.PaidAmount = 0;
                outUserinfo.StopTime = PublicClass.Get_StopTime(DateTime.Now, DateTime.Now);
                outUserinfo.IsChargeOK = false;
                outUserinfo.LedShowMoney();
            }
        }

        /// <summary>
        /// 刷系统卡出场
        /// </summary>
        private bool Process_BrushSystemCard(string StationType, string StationNo, int DeviceSysId, int ChannelID, string IsIn, int UserId, int ParkingLotID)
        {
            // Stays false for every early return and for an exception, and becomes true only after
            // the out row is deleted and the records are saved.
            bool IsResult = false;
            try
            {
                // Rejects an empty station number or any character that is not a letter or digit,
                // before the number is joined into the text filter below.
                if (string.IsNullOrEmpty(StationNo) || !StationNo.All(char.IsLetterOrDigit))
                {
                    LogFile.WriteLogMessage("票箱编号无效，" + StationNo);
                    return false;
                }
                ACS_Parking.BLL.tc_usercrdtm_out outRecordBll = new ACS_Parking.BLL.tc_usercrdtm_out();
                ACS_Parking.Model.tc_usercrdtm_out outRecordModel = null;
                // All exit records for the station. The newest by OutEventTime is the one that
                // gets settled.
                var rows = outRecordBll.GetModelList("StationNo=" + StationNo);
                if (rows == null || rows.Count == 0)
                {
                    LogFile.WriteLogMessage("当前通道没有出场记录，" + StationNo);
                    return false;
                }
                outRecordModel = rows.OrderByDescending(o => o.OutEventTime).ToList()[0];
                var values = string.Format("卡号：{0},出场时间：{1},收费规则:{2},金额:{3},规则编号:{4},车牌号:{5},收费编号：{6}",
                    outRecordModel.Serial, outRecordModel.OutEventTime, outRecordModel.ChargeRuleID, outRecordModel.Amount, outRecordModel.ChargeRuleID, outRecordModel.CarCode, outRecordModel.ChargeNo);
                LogFile.WriteLogMessage("刷系统卡出场内容：" + values);

                // For a long-term user on a lane in plate-or-card mode (2), a card event inside
                // RepeatRecordTime means the plate has already been handled, so the system card
                // does nothing more.
                if (!string.IsNullOrEmpty(outRecordModel.Serial))
                {
                    int Property = -1;
                    var UserInfo = bll_user.GetModelBySerial(outRecordModel.Serial);
                    if (UserInfo != null)
                        Property = UserInfo.UserPropertiy;

                    // With no user, Property stays -1, the trigger mode is never looked up and
                    // stays -1, and the mode-2 skip cannot apply.
                    int TriggerMode = -1;
                    if (Property != -1)
                    {
                        TriggerMode = bll_channel.Get_TriggerMode(ChannelID.ToString(), Property.ToString());
                    }
                    if (TriggerMode == 2 && Property == 0)
                    {
                        ACS_Parking.BLL.tc_usercrdtm usercrdtmBLL = new ACS_Parking.BLL.tc_usercrdtm();
                        //true 则未超出设置时间
                        if (usercrdtmBLL.TimeInOneMintuesBySerial(outRecordModel.Serial, ConfigInfo.RepeatRecordTime, IsIn))
                        {
                            LogFile.WriteLogMessage("长期车，车牌或卡模式出场，车牌识别已先处理，不处理卡片");
                            return false;
                        }
                    }
                }


                ACS_Parking.BLL.tc_chargerecordinfo chargeRecordBll = new ACS_Parking.BLL.tc_chargerecordinfo();
                ACS_Parking.BLL.tc_usercrdtm_in inRecordBLL = new ACS_Parking.BLL.tc_usercrdtm_in();
                ACS_Parking.Model.tc_usercrdtm_in inRecordModel = null;
                // When the exit record has a serial, the in-field row is found by that serial.
                // When it has none, the row is found by plate.
                if (outRecordModel.Serial != string.Empty)
                {
                    inRecordModel = inRecordBLL.GetModelBySerial(outRecordModel.Serial);
                }
                else
                {
                    inRecordModel = inRecordBLL.GetModelByCarCode(outRecordModel.CarCode);
                }

                if (inRecordModel == null)
                {
                    LogFile.WriteLogMessage("刷系统卡时，没有没有场内记录，不添加出场记录和收费记录");
                    return false;
                }
                // A charge record for the same serial inside RepeatRecordTime means this exit is
                // already settled.
                if (chargeRecordBll.IsExistOneMintuesBySerial(inRecordModel.Serial, ConfigInfo.RepeatRecordTime))
                {
                    LogFile.WriteLogMessage("刷系统卡时，存在此车牌1分钟以内的收费记录，不添加出场记录和收费记录,卡号:" + inRecordModel.Serial);
                    return false;
                }
                // An entry later than the exit record's time belongs to a different visit, so
                // nothing is settled.
                if (inRecordModel.Crdtm > outRecordModel.OutEventTime)
                {
                    LogFile.WriteLogMessage("刷系统卡时，进场时间大于收费时间，不添加出场记录和收费记录,卡号:" + inRecordModel.Serial);
                    return false;
                }
                // The exit, in-field and auxiliary rows are deleted before the new records are
                // saved. A failure partway through leaves them deleted.
                outRecordBll.Delete(outRecordModel.RecordID);
                inRecordBLL.Delete(inRecordModel.RecordID);
                blltc_usercrdtm_in_auxiliary.DeleteByCarCode(inRecordModel.CarCode);
                //保存一次进出记录
                string carimage = string.Empty;
                // Uses the overload without the second argument to take the lane's latest trigger
                // image. With no trigger, the image stays empty.
                ACS_Parking.Model.tc_cartriggerrecords trigger = bll_trigger.GetModelByChannelID(ChannelID);
                if (trigger != null)
                    carimage = trigger.CarImage;


                // The in/out record carries the time of the exit record, not the time of the
                // swipe.
                CarInOutRecords.Save_CarInOrOutRecordByCarCode(ChannelID, ParkingLotID, inRecordModel.CarCode, "",
                outRecordModel.OutEventTime, 1, carimage,
                inRecordModel.ChargeRuleID, (inRecordModel != null) ? inRecordModel.GUID : "", 0, "", "", "", "", inRecordModel.Serial);

                ChargeClassModelEx processInfo = new ChargeClassModelEx();
                processInfo.DeviceId = DeviceSysId;
                processInfo.InvoiceStatus = ConfigInfo.IsDefultInvoice ? 1 : 0;
                processInfo.InvoiceType = 2;

                // The charge record stores the amount from the exit record and the system card's
                // user id, again using the exit record's time.
                chargeClass.Save_BusinessByCarCode(0, outRecordModel.Amount, 0, "",
                outRecordModel.OutEventTime, inRecordModel.CarCode,
                UserId, 1, inRecordModel.ChannelID, inRecordModel.ParkingLotID,
                inRecordModel.Crdtm, inRecordModel.ChargeRuleID,
                PublicClass.Get_StopTime(outRecordModel.OutEventTime, inRecordModel.Crdtm), "", 0, 0, 0, processInfo, inRecordModel.Serial);
                LogFile.WriteLogMessage("刷系统卡成功(删除场内记录，添加出场纪录，抓拍图像),卡号：" + inRecordModel.Serial
                    + ",车牌号：" + inRecordModel.CarCode);
                IsResult = true;
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理刷系统卡操作失败," + ex.ToString());
            }
            return IsResult;

        }

        /// <summary>
        /// 保存出场信息
        /// </summary>
        /// <param name="processUpLoadSerial"></param>
        /// <param name="Amount"></param>
        private void Process_OutInfo(ProcessUpLoadSerial processUpLoadSerial, decimal Amount)
        {
            try
            {
                // Writes an unpaid exit record at most once per vehicle visit.
                ACS_Parking.BLL.tc_usercrdtm_out outInfoBLL = new ACS_Parking.BLL.tc_usercrdtm_out();
                bool IsExistOutInfo = false;
                // The duplicate check uses the serial when there is one and the plate otherwise,
                // always paired with the entry time in InOrOutTime. Swiping again while a fee is
                // still owed adds no second row.
                if (processUpLoadSerial.Serial == string.Empty)
                {
                    if (outInfoBLL.IsExistByCarCodeAndInTime(processUpLoadSerial.CarCode, DateTime.Parse(processUpLoadSerial.InOrOutTime)))
                        IsExistOutInfo = true;
                }
                else
                {

                    if (outInfoBLL.IsExistBySerialAndInTime(processUpLoadSerial.Serial, DateTime.Parse(processUpLoadSerial.InOrOutTime)))
                        IsExistOutInfo = true;
                }
                if (!IsExistOutInfo)
                {
                    ACS_Parking.Model.tc_usercrdtm_out model = new ACS_Parking.Model.tc_usercrdtm_out();
                    model.Serial = processUpLoadSerial.Serial;
                    model.CarCode = processUpLoadSerial.CarCode;
                    // The entry time is parsed from InOrOutTime, which the out handler set to the
                    // in-field entry time. OutEventTime is the time this row is written.
                    model.InTime = DateTime.Parse(processUpLoadSerial.InOrOutTime);
                    model.ChargeRuleID = processUpLoadSerial.RuleId;
                    model.StationNo = processUpLoadSerial.StationNo;
                    model.Amount = Amount;
                    // ChargeNo is copied from whatever the upload object carries in that field.
                    model.ChargeNo = processUpLoadSerial.ChargeNo;
                    model.OutEventTime = DateTime.Now;
                    outInfoBLL.Add(model);
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("添加出场纪录失败，" + ex.ToString());
            }
        }

        /// <summary>
        /// 进出场处理道闸
        /// </summary>
        /// <param name="UpLoadInfo"></param>
        public static bool Operation_StationGate(ProcessUpLoadSerial UpLoadInfo)
        {
            // Static, so it builds its own display helper instead of using the instance field.
            ProcessRequests_TicketBoxTcpService ticketBoxLed = new ProcessRequests_TicketBoxTcpService();
            // Turns false only when an exception is thrown. Failed barrier attempts leave it true.
            bool IsRet = true;
            int lRet = 0;
            try
            {
                // Isin "0" opens the entry barrier and "1" the exit barrier. Any other value skips
                // both, but the free-space count is still updated below.
                switch (UpLoadInfo.Isin)
                {
                    case "0":
                        //打开进闸
                        for (int i = 0; i < 5; i++)
                        {
                            // Up to five attempts: 200 ms pause after each nonzero result and 100
                            // ms after success. For example, fail, fail, succeed takes about 500
                            // ms. Even after five failures, the prompts and the count update still
                            // run.
                            lRet = comm_util.TOCS_TB_OpenBarrier(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 1);
                            if (lRet != 0)
                            {
                                LogFile.WriteLogMessage("打开进场道闸失败，重新打开进场道闸：" + lRet);
                                System.Threading.Thread.Sleep(200);
                            }
                            else
                            {
                                LogFile.WriteLogMessage("打开进场道闸,dType:" + char.Parse(UpLoadInfo.StationType) + "Station:" + UpLoadInfo.StationNo + "返回值：" + lRet);
                                System.Threading.Thread.Sleep(100);
                                break;
                            }
                        }
                        //是否发送车牌号
                        if (ModelInfo.IsPlayCarCodeVoice && !string.IsNullOrEmpty(UpLoadInfo.CarCode))
                        {
                            // The plate prompt drops the first character before Get_NewCarCode
                            // converts it. A one-character plate gives an empty prompt, and an
                            // empty plate never reaches here.
                            string newCarCode = PublicClass.Get_NewCarCode(UpLoadInfo.CarCode.Substring(1, (UpLoadInfo.CarCode.Length - 1)));
                            ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 1, newCarCode);
                            ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "车牌号码", UpLoadInfo.CarCode);
                        }
                        else
                        {
                            ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "OK");
                            if (ConfigInfo.IsThreeVersionTicketBox)
                                ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 54);
                            else
                                ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "刷卡成功", "");
                        }


                        // Seeded with the configured value and filled by reference for long-term
                        // users. A reminder is shown at 9 or fewer, right-aligned to two
                        // characters, so 5 becomes " 5".
                        int Validity_RemindVal = ModelInfo.Validity_Remind;
                        if (PublicClass.GetLongUserInforBySerial(UpLoadInfo.Serial, ref Validity_RemindVal))
                        {
                            if (Validity_RemindVal <= 9)
                            {
                                System.Threading.Thread.Sleep(100);
                                ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "OTcard");
                                if (ConfigInfo.IsThreeVersionTicketBox)
                                    ticketBoxLed.Set_ThreeVersionTicketBoxLed(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "1", "有效期剩余:" + Validity_RemindVal.ToString().PadLeft(2, ' ') + "天");
                                else
                                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, " 有效期 ", "剩余" + Validity_RemindVal.ToString().PadLeft(2, ' ') + "天");
                            }
                        }
                        break;
                    case "1":
                        //打开出闸
                        for (int i = 0; i < 5; i++)
                        {
                            // The exit barrier uses the same five-attempt loop and the same
                            // timings as the entry barrier.
                            lRet = comm_util.TOCS_TB_OpenBarrier(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 1);
                            if (lRet != 0)
                            {
                                LogFile.WriteLogMessage("打开出道闸失败，重新打开进场道闸：" + lRet);
                                System.Threading.Thread.Sleep(200);

                            }
                            else
                            {
                                LogFile.WriteLogMessage("打开出场道闸,dType:" + char.Parse(UpLoadInfo.StationType) + "StationNo:" + UpLoadInfo.StationNo + "返回值：" + lRet);
                                System.Threading.Thread.Sleep(100);

                                break;
                            }
                        }
                        // On exit the plate is only spoken, never shown as LED text, unlike on
                        // entry.
                        if (ModelInfo.IsPlayCarCodeVoice && !string.IsNullOrEmpty(UpLoadInfo.CarCode))
                        {
                            string newCarCode = PublicClass.Get_NewCarCode(UpLoadInfo.CarCode.Substring(1, (UpLoadInfo.CarCode.Length - 1)));
                            ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 1, newCarCode);
                            System.Threading.Thread.Sleep(100);
                        }
                        int _Validity_RemindVal = ModelInfo.Validity_Remind;
                        if (PublicClass.GetLongUserInforBySerial(UpLoadInfo.Serial, ref _Validity_RemindVal))
                        {
                            if (_Validity_RemindVal <= 9)
                            {
                                // The remaining count is sent as a voice prompt with a "D" suffix,
                                // for example 7 becomes "7D", after a fixed prompt.
                                string _Validity_RemindStr = _Validity_RemindVal + "D";
                                ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "NDYXQSY");
                                ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 1, _Validity_RemindStr);
                                if (ConfigInfo.IsThreeVersionTicketBox)
                                    ticketBoxLed.Set_ThreeVersionTicketBoxLed(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "1", "有效期剩余:" + _Validity_RemindVal.ToString().PadLeft(2, ' ') + "天");
                                else
                                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, " 有效期 ", "剩余" + _Validity_RemindVal.ToString().PadLeft(2, ' ') + "天");
                            }
                            else
                            {
                                ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "GTrip");
                                if (ConfigInfo.IsThreeVersionTicketBox)
                                    ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 24);
                                else
                                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "  祝您  ", "一路顺风");
                            }

                        }
                        else
                        {
                            // Non-long-term cards always get the farewell prompt on exit.
                            ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "GTrip");
                            if (ConfigInfo.IsThreeVersionTicketBox)
                                ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 24);
                            else
                                ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "  祝您  ", "一路顺风");
                        }
                        break;
                }
                // Runs after every direction, so each successful call also updates the count and
                // the free-space display.
                Show_CwNumInfo(UpLoadInfo);
            }
            catch (Exception ex)
            {
                IsRet = false;
                LogFile.WriteErrorLogMessage("打开道闸失败，" + ex.ToString());
            }
            return IsRet;
        }

        /// <summary>
        /// 修改车位数
        /// </summary>
        /// <param name="UpLoadInfo"></param>
        public static void Show_CwNumInfo(ProcessUpLoadSerial UpLoadInfo)
        {
            //如果计费方式固定车位则不用修改余位数
            var Chargerule = TableDataCache.AllChargeruleList.Find(b => b.ChargeRuleID == UpLoadInfo.RuleId);
            // A rule with IsFixed set leaves everything unchanged: no count change, no LED update
            // and no mobile upload.
            if (Chargerule != null && Chargerule.IsFixed)
            {

            }
            else
            {
                int PreCwNum = 0;
                //判断身份选择余位数
                ACS_Parking.BLL.pb_sysParam yanzhengS = new ACS_Parking.BLL.pb_sysParam();
                // When the system parameter with id 35 has IntParam 0 and the plate is the
                // placeholder, the cached free count is shown as it is. In every other case, the
                // count is changed by Edit_ParkingNumber.
                ACS_Parking.Model.pb_sysparam modelS = yanzhengS.GetModel(35);
                if (modelS.IntParam.Value == 0 && UpLoadInfo.CarCode == "无车牌")
                {
                    var parkingLotInfo = TableDataCache.AllParkinglotinfoList.Find(b => b.RecordId == UpLoadInfo.ParkingLotID);
                    if (parkingLotInfo != null)
                        PreCwNum = parkingLotInfo.PrepCw;
                }
                else
                {
                    // Adds or removes one place for the direction and returns the new count by
                    // reference.
                    CarInOutRecords.Edit_ParkingNumber(int.Parse(UpLoadInfo.Isin), UpLoadInfo.ParkingLotID, UpLoadInfo.ChannelID, ref PreCwNum);
                }
                LogFile.WriteLogMessage("打开道闸修改车位数,当前余位数：" + PreCwNum);
                SendLedDate sendLedDate = new SendLedDate();
                sendLedDate.InOrOut = int.Parse(UpLoadInfo.Isin);
                sendLedDate.PreCount = PreCwNum;
                sendLedDate.ParkingLotInfoID = UpLoadInfo.ParkingLotID;
                sendLedDate.LedShowPreCount();


                // With mobile upload on, the count is sent either directly to the mobile server or
                // through the service, and each task is waited on, so this call blocks until the
                // send finishes.
                if (ConfigInfo.IsUpLoadMobilceService)
                {

                    ParkingNumberInfo ParkingNumberInfo = new ParkingNumberInfo();
                    ParkingNumberInfo.emptyNum = PreCwNum;

                    if (!ConfigInfo.IsTickBoxServiceUseableByServer)
                    {
                        var task = System.Threading.Tasks.Task<bool>.Factory.StartNew(() =>
                        Send_MobileServerMessage.SetParkingNumber(ParkingNumberInfo)
                        );
                        task.Wait();
                    }
                    else
                    {
                        Send_ServiceMessage send = new Send_ServiceMessage();
                        var task = System.Threading.Tasks.Task<bool>.Factory.StartNew(() =>
    send.SetParkingNumber(ParkingNumberInfo)
    );
                        task.Wait();
                    }
                }
            }
        }

        /// <summary>
        /// 判断是否存在触发记录和触发方式
        /// </summary>
        /// <param name="processUpLoadSerial"></param>
        public bool Judge_TriggerRecord(ProcessUpLoadSerial processUpLoadSerial, out bool IsExist_Trigger)
        {
            string ImagePathFile = string.Empty;
            // Starts true and never changes, so only the explicit return false statements reject a
            // card.
            bool IsResult = true;
            IsExist_Trigger = false;
            // Only long-term cards (CardType "0") go through the trigger-mode checks. Every other
            // card returns true with IsExist_Trigger false.
            if (processUpLoadSerial.CardType == "0")
            {
                if (processUpLoadSerial.TriggerMode == 0)//通道为卡模式
                {
                    ACS_Parking.Model.tc_cartriggerrecords trigger = bll_trigger.GetModelByChannelID(processUpLoadSerial.ChannelID,0);
                    if (trigger != null)
                    {
                        ACS_Parking.Model.tc_userinfo userInfo = bll_user.GetModelByCarCode(processUpLoadSerial.CarCode);
                        if (userInfo != null)
                            if (userInfo.Serial == processUpLoadSerial.Serial)
                                ImagePathFile = trigger.CarImage;
                    }
                }
                // Plate-or-card mode (2) needs a plate that InsertCarCodeList accepts. Without
                // one, the card is allowed through unchanged.
                if (processUpLoadSerial.TriggerMode == 2)//通道为车牌+卡模式
                {
                    if (string.IsNullOrEmpty(processUpLoadSerial.CarCode))
                        return IsResult;
                    if (!Process_CarCodeOrSerial.InsertCarCodeList(true, processUpLoadSerial.CarCode))
                        return IsResult;

                    if (processUpLoadSerial.Isin == "0")//如果是进场,通道模式为车牌加卡模式
                    {
                        //验证在设置时间内是否已经存卡片记录
                        if (bll_crdtm.TimeInOneMintuesBySerial(processUpLoadSerial.Serial, ConfigInfo.RepeatRecordTime, processUpLoadSerial.Isin))
                        {
                            // A card event inside RepeatRecordTime means the plate has already
                            // handled this entry, so the card is rejected.
                            ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车牌或卡模式  ", "车牌识别已先处理");

                            Util.LogFile.WriteLogMessage("车牌或卡模式进场，车牌识别已先处理，不处理卡片");
                            return false;
                        }
                        var parkinglotinfo = TableDataCache.AllParkinglotinfoList.Find(b => b.RecordId == processUpLoadSerial.ParkingLotID);
                        // The repeat-parking check runs only for lanes of a top-level lot
                        // (ParentId 0) with CarCodeOrSerialIsRepeatParking on. An existing
                        // in-field row then means repeat parking.
                        if (parkinglotinfo != null && parkinglotinfo.ParentId == 0)//判断是否是停车场下的通道
                        {
                            if (!ConfigInfo.CarCodeOrSerialIsRepeatParking)
                            {
                            }
                            else
                            {
                                ACS_Parking.Model.tc_usercrdtm_in model = bll_crdtmIn.GetModelBySerial(processUpLoadSerial.Serial);//判断是否场内重复停车
                                if (model != null)
                                {
                                    ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车牌或卡模式  ", "车牌识别已先处理");
                                    ticketBoxLed.ShowInRepeatParking(processUpLoadSerial.StationType, processUpLoadSerial.StationNo);
                                    Util.LogFile.WriteLogMessage("车牌或卡模式进场，重复停车");
                                    return false;
                                }
                            }
                        }
                    }
                    else//出场
                    {
                        //验证在设置时间内是否已经存卡片记录
                        ACS_Parking.BLL.tc_usercrdtm bllUserCrdtm = new ACS_Parking.BLL.tc_usercrdtm();
                        ACS_Parking.Model.tc_userinfo userInfo = bll_user.GetModelBySerial(processUpLoadSerial.Serial);//判断是否是临时卡
                        // On exit, a recent card event rejects the card in the same way as on
                        // entry.
                        if (bllUserCrdtm.TimeInOneMintuesBySerial(processUpLoadSerial.Serial, ConfigInfo.RepeatRecordTime, processUpLoadSerial.Isin))//因为之前已经判断入场时间，此卡片已经划超，所以这边的判断必须加上处理。
                        {
                            ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车牌或卡模式  ", "车牌识别已先处理");
                            Util.LogFile.WriteLogMessage("车牌或卡模式出场，车牌识别已先处理，不处理卡片");
                            return false;
                        }
                        else
                        {
                            // For a known user, a recent exit by any of the user's five plates
                            // means the plate already let the car out. With no user and the repeat
                            // flag set, a missing in-field row rejects the card as never entered.
                            if (userInfo != null)
                            {
                                //新增驶离限制处理
                                //如果该车牌驶离超出限制，卡片正常放行
                                if (bll_trigger.OutTimeInOneMintuesByCarCode(userInfo.CarCode, ConfigInfo.RepeatRecordTime) || bll_trigger.OutTimeInOneMintuesByCarCode(userInfo.CarCode1, ConfigInfo.RepeatRecordTime) || bll_trigger.OutTimeInOneMintuesByCarCode(userInfo.CarCode2, ConfigInfo.RepeatRecordTime) || bll_trigger.OutTimeInOneMintuesByCarCode(userInfo.CarCode3, ConfigInfo.RepeatRecordTime) || bll_trigger.OutTimeInOneMintuesByCarCode(userInfo.CarCode4, ConfigInfo.RepeatRecordTime))
                                {
                                    ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车牌或卡模式  ", "车牌识别已先处理");
                                    Util.LogFile.WriteLogMessage("车牌或卡模式出场，车牌识别已先处理，不处理卡片");
                                    return false;
                                }
                            }
                            else
                            {
                                if (ConfigInfo.CarCodeOrSerialIsRepeatParking)
                                {
                                    ACS_Parking.Model.tc_usercrdtm_in m_In = bll_crdtmIn.GetModelBySerial(processUpLoadSerial.Serial);
                                    if (m_In == null)
                                    {
                                        ticketBoxLed.ShowOutRepeatParking(processUpLoadSerial.StationType, processUpLoadSerial.StationNo);
                                        Util.LogFile.WriteLogMessage("车牌或卡模式出场，未入场");
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                // Long-term plate-and-card mode (3) needs the lane's latest trigger to name a
                // plate whose user has this exact serial, and the trigger must be in state 1.
                if (processUpLoadSerial.TriggerMode == 3)//长期车车牌和卡模式
                {
                    ACS_Parking.Model.tc_cartriggerrecords trigger = bll_trigger.GetModelByChannelID(processUpLoadSerial.ChannelID,0);
                    //验证卡片卡号和触发记录是否对应
                    if (trigger != null && !string.IsNullOrEmpty(trigger.CarCode))
                    {
                        // When no user has the trigger's plate, the department view is only
                        // consulted for the log line. The card is still rejected below.
                        ACS_Parking.Model.tc_userinfo userInfo = bll_user.GetModelByCarCode(trigger.CarCode);
                        ACS_Parking.Model.view_deptuser deptUser = null;
                        if (userInfo == null)
                        {
                            // This looks the plate up in the department view; the line is logged
                            // only when a department row was found.
                            deptUser = new ACS_Parking.BLL.view_deptuser().GetModelByCarCode(trigger.CarCode);
                            if (deptUser != null)
                                Util.LogFile.WriteLogMessage("单位车辆，存在触发记录，单位ID【" + deptUser.DeptId + "】，车牌号【" + deptUser.CarCode + "】");
                        }
                        // A matching trigger in state 1 replaces the upload's plate with the
                        // recognised one and marks IsExist_Trigger, which skips the slip handling
                        // in the worker.
                        if (userInfo != null && userInfo.Serial == processUpLoadSerial.Serial)
                        {
                            ImagePathFile = trigger.CarImage;
                            IsExist_Trigger = true;
                            if (trigger.TriggerState != 1)//验证触发记录和卡片模式不对应的触发记录。
                            {
                                ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "  车牌  ", "识别失败");
                                return false;
                            }
                            else
                            {
                                //选择服务器正确匹配的车牌号
                                processUpLoadSerial.CarCode = trigger.CarCode;
                                Util.LogFile.WriteLogMessage("长期车车牌和卡模式，已经存在车牌识别触发记录,卡号：" + processUpLoadSerial.Serial + "触发车牌：" + trigger.CarCode);
                            }
                        }
                        else
                        {
                            ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车牌和卡模式  ", "未找到车牌识别记录");
                            // A mismatched or missing trigger saves a new trigger record for this
                            // card event, with the direction parsed from Isin and the upload time,
                            // and rejects the card.
                            bll_trigger.Save_TriggerRecord(processUpLoadSerial.StationNo, int.Parse(processUpLoadSerial.Isin),
                                processUpLoadSerial.CarCode, "", null, "", 1, 1, processUpLoadSerial.ChannelID, DateTime.Parse(processUpLoadSerial.InOrOutTime));
                            Util.LogFile.WriteLogMessage("长期车车牌和卡模式，不存在对应卡号的车牌识别触发记录,卡号：" + processUpLoadSerial.Serial + "触发车牌：" + trigger.CarCode);
                            return false;
                        }
                    }
                    else
                    {
                        ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "车牌和卡模式  ", "未找到车牌识别记录");
                        bll_trigger.Save_TriggerRecord(processUpLoadSerial.StationNo, int.Parse(processUpLoadSerial.Isin),
                               processUpLoadSerial.CarCode, "", null, "", 1, 1, processUpLoadSerial.ChannelID, DateTime.Parse(processUpLoadSerial.InOrOutTime));
                        Util.LogFile.WriteLogMessage("长期车车牌和卡模式，不存在车牌识别触发记录,卡号：" + processUpLoadSerial.Serial);
                        return false;
                    }
                }
            }
            // Returns true for every path that did not reject, including all non-long-term cards.
            return IsResult;
        }

        /// <summary>
        /// 根据收费小票获取卡号和车牌号
        /// </summary>
        /// <param name="UpLoadInfo"></param>
        /// <param name="Serial"></param>
        /// <param name="CarCode"></param>
        public bool GetSerialAndCarCodeByChargeSerial(ProcessUpLoadSerial UpLoadInfo, ref string Serial, ref string CarCode, ref string InTime)
        {
            bool IsSuccess = true;
            // Only paper slips ("T") that were not printed by a box are looked up. Every other
            // case returns true with the three references unchanged.
            if (!UpLoadInfo.IsBoxPrintBarCode)
            {
                if (UpLoadInfo.ReaderType == "T")
                {
                    // Serial is passed by reference and is the same field that is read here. The
                    // lookup uses the barcode before Serial is replaced with the charge record's
                    // card.
                    var model = chargeRecordInfoBll.GetChargeRecordInfoByBarcode(UpLoadInfo.Serial);
                    if (model != null)
                    {
                        CarCode = model.CarCode;
                        Serial = model.Serial;
                        // InTime is stored as text, and the out handler turns it back into a
                        // DateTime when it looks up the in-field row by plate.
                        InTime = model.InTime.ToString();
                    }
                    else
                    {
                        LogFile.WriteLogMessage("未找到收费记录，条码号：" + UpLoadInfo.Serial);
                        ticketBoxLed.Set_LedInfo('E', UpLoadInfo.StationNo, "未找到", "收费记录");
                        return false;
                    }
                }
            }

            return IsSuccess;
        }

        /// <summary>
        /// 判断重复进出
        /// </summary>
        /// <param name="UpLoadInfo"></param>
        public bool Judge_RepeatInOut(ProcessUpLoadSerial UpLoadInfo)
        {
            // Stays true unless a check rejects. An offline box skips every repeat check and is
            // always let through.
            bool IsSuccess = true;
            //基于联机状态
            if (UpLoadInfo.Online == 1)
            {
                try
                {
                    bool Is_In = false;
                    // Is_In means "already inside": on main lanes an in-field row, and on
                    // auxiliary lanes an auxiliary record in this lot, found by serial, or by
                    // plate when there is no serial.
                    if (UpLoadInfo.ChannelMode == "0")
                    {
                        ACS_Parking.Model.tc_usercrdtm_in model = null;
                        if (!string.IsNullOrEmpty(UpLoadInfo.Serial))
                            model = bll_crdtmIn.GetModelBySerial(UpLoadInfo.Serial);
                        else
                            model = bll_crdtmIn.GetModelByCarCode(UpLoadInfo.CarCode);
                        if (model != null)
                        {
                            Is_In = true;
                        }
                    }
                    else
                    {
                        ACS_Parking.BLL.tc_auxiliarychannelinoutrecord bll = new ACS_Parking.BLL.tc_auxiliarychannelinoutrecord();
                        ACS_Parking.Model.tc_auxiliarychannelinoutrecord model = null;
                        if (!string.IsNullOrEmpty(UpLoadInfo.Serial))
                            model = bll.GetModelBySerial(UpLoadInfo.Serial, UpLoadInfo.ParkingLotID.ToString());

                        else
                            model = bll.GetModelByCarCode(UpLoadInfo.CarCode, UpLoadInfo.ParkingLotID.ToString());

                        if (model != null)
                        {
                            Is_In = true;
                        }
                    }

                    // Long-range cards, when remote-card processing is on, use CheckRepeat for the
                    // in/out repeat checks. The blocking-time window is checked for them even when
                    // CheckRepeat is off.
                    if (ModelInfo.Process_RemoteCard && UpLoadInfo.ReaderType == "R")//处理远距离卡来车进出屏障时间。
                    {
                        if (UpLoadInfo.CheckRepeat == 1)
                        {
                            if (In_RepeatParking(Is_In, UpLoadInfo))//远距离卡片重复停车。
                                return false;
                            if (Out_RepeatParking(Is_In, UpLoadInfo))//远距离卡片重复停车。
                                return false;
                        }
                        if (InOut_TimeRepeatParking(Is_In, UpLoadInfo))//远距离卡片重复停车。
                            return false;
                    }
                    else
                    {
                        // Other readers are checked only when CheckRepeat is on: long-term card
                        // uploads through RepeatInOut, and paper slips through Judgment_BarCode.
                        if (UpLoadInfo.CheckRepeat == 1)
                        {
                            if (UpLoadInfo.UpLoadMode && UpLoadInfo.CardType == "0" && RepeatInOut(Is_In, UpLoadInfo))//处理重复进出
                                return false;
                            if (UpLoadInfo.ReaderType == "T" && Judgment_BarCode(UpLoadInfo, Is_In))//处理收费小票出入场
                                return false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the checks is logged, and the card is then let through,
                    // since the result stays true.
                    LogFile.WriteErrorLogMessage("处理联机重复进出错误，" + ex.ToString());
                }
            }
            return IsSuccess;
        }

        /// <summary>
        /// 远距离卡片重复进场
        /// </summary>
        /// <param name="Is_In"></param>
        /// <param name="UpLoadInfo"></param>
        /// <returns></returns>
        public bool In_RepeatParking(bool Is_In, ProcessUpLoadSerial UpLoadInfo)
        {
            // Returns true (reject) whenever a card that is already inside is read at an entry,
            // whether or not a message is shown.
            bool IsSuccess = false;
            if (Is_In && UpLoadInfo.Isin == "0")
            {
                // With no stored entry time, the repeat message is shown at once. With an entry
                // time, the message is shown only after BlockingTime seconds.
                var TimeIn = bll_crdtmIn.GetInTimeBySerial(UpLoadInfo.Serial);
                if (TimeIn != "")
                {
                    var InTime = Convert.ToDateTime(TimeIn);
                    var StopTime = Convert.ToDateTime(UpLoadInfo.InOrOutTime) - InTime;
                    // For example, BlockingTime 30, entry at 10:00:00 and a read at 10:00:20 gives
                    // 20 s, so only a log line is written, and the read is still rejected.
                    if (StopTime.TotalSeconds > ModelInfo.BlockingTime)
                    {
                        ticketBoxLed.ShowInRepeatParking(UpLoadInfo.StationType, UpLoadInfo.StationNo);
                        Util.LogFile.WriteLogMessage("远距离卡片重复停车");
                        // On lanes that are not in card mode, the trigger record is marked state 3
                        // so that the plate side sees the rejection too.
                        if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                        {
                            bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 3);
                            Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                        }
                    }
                    else
                    {
                        LogFile.WriteLogMessage("远距离卡片重复停车时间限制，进场时间：" + InTime + "当前时间：" + UpLoadInfo.InOrOutTime);
                    }
                }
                else
                {
                    ticketBoxLed.ShowInRepeatParking(UpLoadInfo.StationType, UpLoadInfo.StationNo);
                    Util.LogFile.WriteLogMessage("远距离卡片重复停车");
                    if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                    {
                        bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 3);
                        Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                    }
                }
                IsSuccess = true;
            }
            return IsSuccess;
        }

        /// <summary>
        /// 远距离卡片未入场
        /// </summary>
        /// <param name="Is_In"></param>
        /// <param name="UpLoadInfo"></param>
        /// <returns></returns>
        public bool Out_RepeatParking(bool Is_In, ProcessUpLoadSerial UpLoadInfo)
        {
            bool IsSuccess = false;
            // Mirror of the entry check: a card not inside, read at an exit, is always rejected,
            // and the message and trigger state 4 follow the same time rules.
            if (!Is_In && UpLoadInfo.Isin == "1")
            {
                // Looks up the card's last exit time by serial. An empty string means no exit is
                // on record, and the message is then shown at once.
                var TimeOut = bll_crdtm.Get_OutTime(UpLoadInfo.Serial);//查询最近通道信息是否有进出记录，避免其他通道有记录影响，用卡号查询
                if (TimeOut != "")//可查询出记录
                {
                    DateTime OutTime = Convert.ToDateTime(TimeOut);
                    var CurrentTime = Convert.ToDateTime(UpLoadInfo.InOrOutTime);
                    var StopTime = CurrentTime - OutTime;
                    if (StopTime.TotalSeconds > ModelInfo.BlockingTime)
                    {
                        ticketBoxLed.ShowOutRepeatParking(UpLoadInfo.StationType, UpLoadInfo.StationNo);
                        Util.LogFile.WriteLogMessage("远距离卡片未入场,触发状态：4");
                        if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                        {
                            bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 4);
                            Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                        }
                    }
                    else
                    {
                        Util.LogFile.WriteLogMessage("远距离卡片未入场屏蔽，当前时间：" + UpLoadInfo.InOrOutTime + "出场时间：" + TimeOut);
                    }
                }
                else
                {
                    ticketBoxLed.ShowOutRepeatParking(UpLoadInfo.StationType, UpLoadInfo.StationNo);
                    Util.LogFile.WriteLogMessage("远距离卡片未入场,触发状态：4");
                    if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                    {
                        bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 4);
                        Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                    }
                }
                IsSuccess = true;
            }
            return IsSuccess;
        }

        /// <summary>
        /// 远距离卡片出入时间大于设置时间
        /// </summary>
        /// <param name="Is_In"></param>
        /// <param name="UpLoadInfo"></param>
        /// <returns></returns>
        public bool InOut_TimeRepeatParking(bool Is_In, ProcessUpLoadSerial UpLoadInfo)
        {
            bool IsSuccess = false;
            // Rejects a long-range read that comes within BlockingTime seconds of the card's last
            // event in the opposite direction.
            if (UpLoadInfo.Isin == "0")
            {
                var TimeOut = bll_crdtm.Get_OutTime(UpLoadInfo.Serial);//查询最近通道信息是否有进出记录，避免其他通道有记录影响，用卡号查询
                if (TimeOut != "")
                {

                    var CurrentTime = Convert.ToDateTime(UpLoadInfo.InOrOutTime);
                    var StopTime = CurrentTime - Convert.ToDateTime(TimeOut);
                    // Entry example: last exit at 09:59:50, read at 10:00:05 with BlockingTime 30
                    // gives 15 s, so the entry is rejected. At 31 s it passes.
                    if (StopTime.TotalSeconds <= ModelInfo.BlockingTime)
                    {
                        Util.LogFile.WriteLogMessage("远距离卡片入场屏蔽，当前进场时间：" + UpLoadInfo.InOrOutTime + "出场时间：" + TimeOut);
                        IsSuccess = true;
                    }
                }
            }
            else
            {
                // On exit, the card's last entry time is used with the same comparison.
                var TimeIn = bll_crdtm.Get_InTime(UpLoadInfo.Serial);//查询最近通道信息是否有进出记录，避免其他通道有记录影响，用卡号查询
                if (TimeIn != "")
                {

                    var CurrentTime = Convert.ToDateTime(UpLoadInfo.InOrOutTime);
                    var StopTime = CurrentTime - Convert.ToDateTime(TimeIn);
                    if (StopTime.TotalSeconds <= ModelInfo.BlockingTime)
                    {
                        Util.LogFile.WriteLogMessage("远距离卡片出场屏蔽，进场时间：" + TimeIn + "当前出场时间：" + UpLoadInfo.InOrOutTime);
                        IsSuccess = true;
                    }
                }
            }
            return IsSuccess;
        }

        /// <summary>
        /// 重复进出处理
        /// </summary>
        /// <param name="Is_In"></param>
        /// <param name="UpLoadInfo"></param>
        public bool RepeatInOut(bool Is_In, ProcessUpLoadSerial UpLoadInfo)
        {
            bool IsSuccess = false;
            // Entering while inside shows repeat parking and sets trigger state 3. Leaving while
            // not inside shows not-entered and sets state 4. Both return true, which means reject.
            if (Is_In && UpLoadInfo.Isin == "0")
            {
                ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "AgainSt");
                if (ConfigInfo.IsThreeVersionTicketBox)
                    ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 34);
                else
                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "重复停车", "");
                if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                {
                    bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 3);

                    Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                }
                return true;
            }
            else if (!Is_In && UpLoadInfo.Isin == "1")
            {
                ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "unin");
                if (ConfigInfo.IsThreeVersionTicketBox)
                    ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 26);
                else
                    ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, " 未入场 ", "");

                if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                {
                    bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 4);

                    Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                }
                return true;
            }

            return IsSuccess;
        }
        /// <summary>
        /// 重复进出判断
        /// </summary>
        /// <param name="UpLoadInfo"></param>
        /// <param name="StrType"></param>
        /// <param name="SerialOrCarCode"></param>
        public bool RepeatInOut(ProcessUpLoadSerial UpLoadInfo, string StrType, string SerialOrCarCode)
        {
            bool IsSuccess = false;
            // This overload finds Is_In itself: by serial when StrType is "1", and by plate for
            // any other value. Its message text comes from the display helper.
            bool Is_In = false;

            ACS_Parking.Model.tc_usercrdtm_in model;
            if (StrType == "1")
            {
                model = bll_crdtmIn.GetModelBySerial(SerialOrCarCode);
                if (model != null)
                    Is_In = true;
            }
            else
            {
                model = bll_crdtmIn.GetModelByCarCode(SerialOrCarCode);
                if (model != null)
                    Is_In = true;
            }

            // Same two rejections and trigger states as the other RepeatInOut, but the message is
            // shown through ShowInRepeatParking or ShowOutRepeatParking.
            if (Is_In && UpLoadInfo.Isin == "0")
            {
                ticketBoxLed.ShowInRepeatParking(UpLoadInfo.StationType, UpLoadInfo.StationNo);

                if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                {
                    bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 3);

                    Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                }

                return true;
            }
            else if (!Is_In && UpLoadInfo.Isin == "1")
            {
                ticketBoxLed.ShowOutRepeatParking(UpLoadInfo.StationType, UpLoadInfo.StationNo);

                if (UpLoadInfo.TriggerMode != 0)//修改不是卡模式的记录
                {
                    bll_trigger.Edit_TriggerState(UpLoadInfo.StationNo, UpLoadInfo.CarCode, 4);
                    Refresh_TriggerRecord(UpLoadInfo.ChannelID.ToString());
                }
                return true;
            }
            return IsSuccess;
        }

        /// <summary>
        /// 判断收费小票出入场
        /// </summary>
        /// <param name="UpLoadInfo"></param>
        /// <param name="Is_In"></param>
        public bool Judgment_BarCode(ProcessUpLoadSerial UpLoadInfo, bool Is_In)
        {
            bool IsSuccess = false;
            // Slips not printed by a box are checked by their own serial or plate. Box-printed
            // slips reuse the Is_In the caller already found.
            if (!UpLoadInfo.IsBoxPrintBarCode)
            {
                // An empty serial falls back to the plate. With both empty, nothing is checked and
                // the slip passes.
                if (UpLoadInfo.Serial == string.Empty)
                {
                    //如果没有进行车牌识别，则不处理
                    if (UpLoadInfo.CarCode != "")
                    {
                        if (RepeatInOut(UpLoadInfo, "2", UpLoadInfo.CarCode))
                        {
                            IsSuccess = true;
                        }
                    }
                }
                else
                {
                    if (RepeatInOut(UpLoadInfo, "1", UpLoadInfo.Serial))
                    {
                        IsSuccess = true;
                    }
                }

            }
            else
            {
                if (RepeatInOut(Is_In, UpLoadInfo))
                {
                    IsSuccess = true;
                }
            }

            return IsSuccess;
        }

        /// <summary>
        /// 刷新触发记录
        /// </summary>
        private void Refresh_TriggerRecord(string ChannelID)
        {
        }

        /// <summary>
        /// 判断刷卡位置和卡片是否正确
        /// </summary>
        /// <param name="UpLoadInfo"></param>
        /// <returns></returns>
        public bool Judge_CardLocation(ProcessUpLoadSerial UpLoadInfo)
        {
            bool IsSuccess = true;
            // Card readers ("C") and long-range readers ("R") are checked here. Any other reader
            // type, such as paper slips, passes unchanged.
            switch (UpLoadInfo.ReaderType)
            {
                case "C":
                    // CardType "-1" is the no-user value from the upload handlers, so a card
                    // without any user record is refused as illegal.
                    if (UpLoadInfo.CardType == "-1")
                    {
                        ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "LLLcard");
                        if (ConfigInfo.IsThreeVersionTicketBox)
                            ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 29);
                        else
                            ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, " 非法卡 ", "");
                        Util.LogFile.WriteLogMessage("卡号：" + UpLoadInfo.Serial + "数据库中没有对应的卡片信息。");
                        IsSuccess = false;
                    }
                    else
                    {

                        //判断临时车刷卡
                        if (UpLoadInfo.CardType == "1")
                        {
                            // Temporary cards (property "1") are always refused at the server. The
                            // prompt tells the driver to insert the card at exits of non-"D"
                            // boxes, and shows a temporary-card message everywhere else.
                            switch (UpLoadInfo.StationType)
                            {
                                case "D":
                                    ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "Temp");
                                    if (ConfigInfo.IsThreeVersionTicketBox)
                                    {
                                        ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 44);
                                    }
                                    else
                                    {
                                        ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, " 临时卡 ", "");
                                    }
                                    break;
                                default:
                                    if (UpLoadInfo.Isin == "1")
                                    {
                                        ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "tunka");
                                        if (ConfigInfo.IsThreeVersionTicketBox)
                                            ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 45);
                                        else
                                            ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "请把卡放", "进吞卡口");

                                    }
                                    else
                                    {
                                        ticketBoxLed.Paly_Voice(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 0, "Temp");
                                        if (ConfigInfo.IsThreeVersionTicketBox)
                                        {
                                            ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 44);
                                        }
                                        else
                                        {
                                            ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, " 临时卡 ", "");
                                        }
                                    }
                                    break;

                            }
                            IsSuccess = false;
                        }
                    }
                    break;
                case "R":
                    // For long-range readers, the away-card types -1 and 0 are refused. Only one
                    // of the two branches can match a given value.
                    if (UpLoadInfo.CardAwayType == -1)
                    {
                        if (ConfigInfo.IsThreeVersionTicketBox)
                            ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 44);
                        else
                            ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, " 未注册", "");
                        IsSuccess = false;
                    }

                    if(UpLoadInfo.CardAwayType==0)
                    {
                        if (ConfigInfo.IsThreeVersionTicketBox)
                            ticketBoxLed.Set_ThreeVersionTicketBoxImage(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, 44);
                        else
                            ticketBoxLed.Set_LedInfo(char.Parse(UpLoadInfo.StationType), UpLoadInfo.StationNo, "近距离卡", "");
                        IsSuccess = false;
                    }
                    break;
                default:
                    break;
            }
            return IsSuccess;
        }

        /// <summary>
        /// 设置远程发卡
        /// </summary>
        public void Set_RemoteCard(ProcessUpLoadSerial processUpLoadSerial)
        {
            try
            {
                // A registered card gets a success message and is then either processed at once or
                // sent on a background thread as "serial&lane&station". A false result shows that
                // the card already exists.
                if (PublicClass.Save_RemoteCardNo(processUpLoadSerial.Serial, processUpLoadSerial.InOrOutTime, processUpLoadSerial.StationNo))
                {
                    ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "远程发卡", "  成功  ");
                    if (!ConfigInfo.IsTickBoxServiceUseableByServer)
                        ACS_SocketLib.Receive_ServerMessage.ProcessRemoteCard();
                    else
                    {
                        string recordInfo = processUpLoadSerial.Serial + "&" + processUpLoadSerial.ChannelID + "&" + processUpLoadSerial.StationNo;

                        Send_ClientMessage send = new Send_ClientMessage();
                        Thread sendMess_Thead = new Thread(new ParameterizedThreadStart(send.Send_RemoteCard));
                        sendMess_Thead.IsBackground = true;
                        sendMess_Thead.Start(recordInfo);

                    }
                }
                else
                {
                    ticketBoxLed.Set_LedInfo(char.Parse(processUpLoadSerial.StationType), processUpLoadSerial.StationNo, "卡号已经", "  存在  ");
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("设置远程发卡失败，" + ex.ToString());
            }
        }

        /// <summary>
        /// 处理手控上报警报记录
        /// </summary>
        /// <param name="processUpLoadSerial"></param>
        void Process_AlarmRecord(ProcessUpLoadSerial processUpLoadSerial)
        {
            try
            {
                // Only input-port records (type 3) are handled. Other types return without any
                // effect.
                if (processUpLoadSerial.RecordType == 3)
                {
                    // Starts at the enum's default value. Only InputFunc values 19 to 22 change
                    // it, and any other value leaves nothing to record.
                    ACS_Parking.Commons.VideoRecognition.OpenGateType gateType = new ACS_Parking.Commons.VideoRecognition.OpenGateType();
                    switch (processUpLoadSerial.InputFunc)
                    {
                        case 19:
                            gateType = ACS_Parking.Commons.VideoRecognition.OpenGateType.手控抬闸;
                            break;
                        case 20:
                            gateType = ACS_Parking.Commons.VideoRecognition.OpenGateType.手控落闸;
                            break;
                        case 21:
                            gateType = ACS_Parking.Commons.VideoRecognition.OpenGateType.手控道闸_停止;
                            break;
                        case 22:
                            gateType = ACS_Parking.Commons.VideoRecognition.OpenGateType.手控道闸_吸闸;
                            break;
                        default:
                            break;
                    }
                    DateTime openWayTime = DateTime.Now;
                    //记录抬落闸信息
                    if (gateType != ACS_Parking.Commons.VideoRecognition.OpenGateType.None)
                    {
                        // Any manual gate action other than None is logged with the lane and the
                        // upload time, with no image and operator 0.
                        ACS_Parking.BLL.tc_opengaterecord bll = new ACS_Parking.BLL.tc_opengaterecord();
                        ACS_Parking.Model.tc_opengaterecord model = new ACS_Parking.Model.tc_opengaterecord();
                        model.ChannelID = processUpLoadSerial.ChannelID;
                        model.GateType = System.Convert.ToInt32(gateType);
                        model.ImagePath = "";
                        model.OperatorDate = DateTime.Parse(processUpLoadSerial.InOrOutTime);
                        model.OperatorId = 0;
                        int ResultSave = bll.Add(model);
                        Util.LogFile.WriteLogMessage("《输入口动作----->添加手控盒开关闸记录,StationNo：》..." + processUpLoadSerial.StationNo + "保存结果：" + ResultSave);
                    }
                    // Only a manual raise also turns the lane's latest trigger into in or out
                    // records, as if a car had passed.
                    if (gateType == ACS_Parking.Commons.VideoRecognition.OpenGateType.手控抬闸)
                    {
                        int OperatordId = 0;
                        //判断进出场抬杆
                        if (processUpLoadSerial.Isin == "0")//进口处理
                        {
                            ACS_Parking.Model.tc_cartriggerrecords trigger;
                            // Saves entry records from the latest trigger and gets back the new
                            // record id. 0 means no trigger was found, so nothing is uploaded and
                            // the count is not changed.
                            OperatordId = AddParkingInRecordsByCameraID(processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID, openWayTime, out trigger);
                            if (ConfigInfo.IsUpLoadMobilceService && OperatordId != 0 && trigger != null)//进场上传信息
                            {
                                ACS_Parking.BLL.tc_userinfo bllUser = new ACS_Parking.BLL.tc_userinfo();
                                // Plates that belong to long-term users are never uploaded to the
                                // mobile platform.
                                if (bllUser.Get_UserInfo(trigger.CarCode))
                                {
                                    Util.LogFile.WriteLogMessage(trigger.CarCode + "长期用户不上传记录和图片到手机云平台");
                                }
                                else
                                {
                                    if (!ConfigInfo.IsTickBoxServiceUseableByServer)
                                    {
                                        ACS_SocketLib.UpLoadInOutInfoToMobileService.UpLoadInOutImages("0", trigger.CarImage, OperatordId);
                                        ACS_SocketLib.UpLoadInOutInfoToMobileService.UpLoadInOutRecords("0", OperatordId, trigger.CarCode, openWayTime.ToString(), trigger.CarImage);
                                    }
                                    else
                                    {
                                        // The service path serialises a record and strips
                                        // auto-property backing-field naming ("k__BackingField"
                                        // and the angle brackets) from the JSON before the image
                                        // and the record are sent on two background threads.
                                        UpLoadInRecordsInfo record = new UpLoadInRecordsInfo();
                                        record.record_id = OperatordId.ToString();
                                        record.inTime = openWayTime.ToString("yyyy-MM-dd HH:mm:ss");
                                        record.licensePlateNumber = trigger.CarCode;
                                        record.imgName = trigger.CarImage;
                                        record.key = "0";
                                        string recordInfo = Util.JSONConvert.GetJson(record);
                                        recordInfo = recordInfo.Replace("k__BackingField", "").Replace("<", "").Replace(">", "");
                                        Send_ServiceMessage send = new Send_ServiceMessage();
                                        Thread imageThread = new Thread(new ParameterizedThreadStart(send.UploadInOutImageToService));
                                        imageThread.IsBackground = true;
                                        imageThread.Start(recordInfo);

                                        Thread recordThread = new Thread(new ParameterizedThreadStart(send.UploadInOutRecordsToService));
                                        recordThread.IsBackground = true;
                                        recordThread.Start(recordInfo);

                                    }
                                }
                            }
                        }
                        if (processUpLoadSerial.Isin == "1")//出口处理
                        {
                            ACS_Parking.Model.tc_cartriggerrecords trigger;
                            // The exit counterpart of the entry branch: it deletes the in-field
                            // row for the trigger plate and saves an out record.
                            OperatordId = AddParkingOutRecordsByCameraID(processUpLoadSerial.ChannelID, processUpLoadSerial.ParkingLotID, openWayTime, out trigger);
                            if (ConfigInfo.IsUpLoadMobilceService && OperatordId != 0 && trigger != null)
                            {
                                ACS_Parking.BLL.tc_userinfo bllUser = new ACS_Parking.BLL.tc_userinfo();
                                if (bllUser.Get_UserInfo(trigger.CarCode))
                                {
                                    Util.LogFile.WriteLogMessage(trigger.CarCode + "长期用户不上传记录和图片到手机云平台");
                                }
                                else
                                {
                                    if (!ConfigInfo.IsTickBoxServiceUseableByServer)
                                    {
                                        ACS_SocketLib.UpLoadInOutInfoToMobileService.UpLoadInOutImages("1", trigger.CarImage, OperatordId);
                                        ACS_SocketLib.UpLoadInOutInfoToMobileService.UpLoadInOutRecords("1", OperatordId, trigger.CarCode, openWayTime.ToString(), trigger.CarImage);
                                    }
                                    else
                                    {
                                        UpLoadInRecordsInfo record = new UpLoadInRecordsInfo();
                                        record.record_id = OperatordId.ToString();
                                        record.inTime = openWayTime.ToString("yyyy-MM-dd HH:mm:ss");
                                        record.licensePlateNumber = trigger.CarCode;
                                        record.imgName = trigger.CarImage;
                                        record.key = "1";
                                        string recordInfo = Util.JSONConvert.GetJson(record);
                                        recordInfo = recordInfo.Replace("k__BackingField", "").Replace("<", "").Replace(">", "");
                                        Send_ServiceMessage send = new Send_ServiceMessage();
                                        Thread imageThread = new Thread(new ParameterizedThreadStart(send.UploadInOutImageToService));
                                        imageThread.IsBackground = true;
                                        imageThread.Start(recordInfo);

                                        Thread recordThread = new Thread(new ParameterizedThreadStart(send.UploadInOutRecordsToService));
                                        recordThread.IsBackground = true;
                                        recordThread.Start(recordInfo);

                                    }
                                }
                            }
                        }

                        // The free-space count changes only when a record was actually saved, that
                        // is when the id is nonzero.
                        if (OperatordId != 0)//进出更改余位,并修改车位数
                            Show_CwNumInfo(processUpLoadSerial);

                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理手控盒上传警报记录失败" + ex.ToString());
            }
        }

        /// <summary>
        /// 对刷卡上传处理进出场记录
        /// </summary>
        /// <param name="ChannelID"></param>
        /// <param name="ParkingLotID"></param>
        /// <param name="openWayTime"></param>
        /// <param name="modelTrigger"></param>
        /// <returns></returns>
        public static int AddParkingInRecordsByCameraID(int ChannelID, int ParkingLotID, DateTime openWayTime, out ACS_Parking.Model.tc_cartriggerrecords modelTrigger)
        {
            // Stays 0 unless the in/out save returns an id by reference. The caller treats 0 as
            // "nothing saved".
            int OperatordId = 0;
            modelTrigger = null;
            ACS_Parking.BLL.tc_cartriggerrecords bllTrigger = new ACS_Parking.BLL.tc_cartriggerrecords();
            // Only the lane's latest trigger (second argument 0) is used. Without one, only the
            // missing-trigger log line is written.
            modelTrigger = bllTrigger.GetModelByChannelID(ChannelID,0);
            if (modelTrigger != null)
            {
                string InRecordGuid = ConfigInfo.GetGUID();
                string recordGuid = "";
                // Manual entries are saved with rule 0 and a fresh GUID that links the in-field
                // record and the in/out record.
                ACS_Parking.Commons.CarInOutRecords.Save_CarInRecordByCarCode(ChannelID, ParkingLotID, modelTrigger.CarCode, "",
                    openWayTime, modelTrigger.CarImage, 0, InRecordGuid, recordGuid, 0, "", "", "", "", "");

                ACS_Parking.Commons.CarInOutRecords.Save_CarInOrOutRecordByCarCode(ChannelID, ParkingLotID, modelTrigger.CarCode, "",
                openWayTime, 0, modelTrigger.CarImage, 0, InRecordGuid, 0, "", "", "", "", ref OperatordId, "");

                // The trigger is deleted after use, and its image is attached to the lane's
                // gate-action record when there is one.
                bllTrigger.Delete(modelTrigger.Id);
                if (!string.IsNullOrEmpty(modelTrigger.CarImage))
                {
                    ACS_Parking.BLL.tc_opengaterecord bll = new ACS_Parking.BLL.tc_opengaterecord();
                    bll.EditOpenWayImagePathByChannelID(ChannelID, modelTrigger.CarImage);
                }
            }
            else
            {
                Util.LogFile.WriteLogMessage(string.Format("车位已满时，进口通道没有找到对应的触发记录{0}", ChannelID));
            }
            return OperatordId;
        }

        /// <summary>
        /// 对刷卡上传处理出场记录
        /// </summary>
        /// <param name="ChannelID"></param>
        /// <param name="ParkingLotID"></param>
        /// <param name="openWayTime"></param>
        /// <param name="modelTrigger"></param>
        /// <returns></returns>
        public static int AddParkingOutRecordsByCameraID(int ChannelID, int ParkingLotID, DateTime openWayTime, out ACS_Parking.Model.tc_cartriggerrecords modelTrigger)
        {
            int OperatordId = 0;
            modelTrigger = null;
            ACS_Parking.BLL.tc_cartriggerrecords bllTrigger = new ACS_Parking.BLL.tc_cartriggerrecords();
            modelTrigger = bllTrigger.GetModelByChannelID(ChannelID,0);
            if (modelTrigger != null)
            {
                // "0" is the link used when no in-field row is found. Placeholder plates skip the
                // lookup and always use it.
                string InRecordGuid = "0";
                if (modelTrigger.CarCode != "无车牌")
                {
                    ACS_Parking.BLL.tc_usercrdtm_in bllUserCrdtmIn = new ACS_Parking.BLL.tc_usercrdtm_in();
                    ACS_Parking.BLL.tc_usercrdtm_in_auxiliary bllUserCrdtmInAxu = new ACS_Parking.BLL.tc_usercrdtm_in_auxiliary();
                    ACS_Parking.Model.tc_usercrdtm_in model = bllUserCrdtmIn.GetModelByCarCode(modelTrigger.CarCode);
                    if (model != null)
                    {
                        // The found entry's GUID links the exit to it, and the in-field and
                        // auxiliary rows are deleted before the out record is saved.
                        InRecordGuid = model.GUID;
                        bllUserCrdtmIn.Delete(model.RecordID);
                        bllUserCrdtmInAxu.DeleteByCarCode(model.CarCode);
                    }

                }

                ACS_Parking.Commons.CarInOutRecords.Save_CarInOrOutRecordByCarCode(ChannelID, ParkingLotID, modelTrigger.CarCode, "", openWayTime, 1, modelTrigger.CarImage, 0, InRecordGuid, 0, "", "", "", "", ref OperatordId,"");
                bllTrigger.Delete(modelTrigger.Id);
                if (!string.IsNullOrEmpty(modelTrigger.CarImage))
                {
                    ACS_Parking.BLL.tc_opengaterecord bll = new ACS_Parking.BLL.tc_opengaterecord();
                    bll.EditOpenWayImagePathByChannelID(ChannelID, modelTrigger.CarImage);
                }
            }
            return OperatordId;
        }
        /// <summary>
        /// 票箱处理应收大于零的方法(线程)
        /// </summary>
        /// <param name="o"></param>
        public void Process_NeedChargeMethodThread(object o)
        {
            try
            {
                // Expects an object array of amount, station type and station number. Any other
                // argument makes the indexing throw, and the catch below logs it.
                object[] objects = o as object[];
                decimal ReceivableAmount = Convert.ToDecimal(objects[0]);
                char dType = Convert.ToChar(objects[1]);
                string StationNo = objects[2].ToString();
                Process_NeedChargeMethod(ReceivableAmount, dType, StationNo);
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("票箱处理应收大于零的方法(线程)异常，" + ex.ToString());
            }
        }
        /// <summary>
        /// 票箱处理应收大于零的方法
        /// </summary>
        /// <param name="ReceivableAmount"></param>
        public void Process_NeedChargeMethod(decimal ReceivableAmount, char dType, string StationNo)
        {
            // The amount is spoken as a prompt followed by its voice form, then shown as text.
            string ReceivableAmountStr = MoneyConvert.Get_ChargeVioce(ReceivableAmount);
            ticketBoxLed.Paly_Voice(dType, StationNo, 0, "Pay");
            ticketBoxLed.Paly_Voice(dType, StationNo, 1, ReceivableAmountStr);
            string ChargeMoney = ReceivableAmount.ToString();
            // Amounts of six characters or fewer are right-aligned to six, so 12.5 becomes "
            // 12.5". Longer text is shown unchanged.
            if (!(ChargeMoney.Length > 6))
            {
                ChargeMoney = ChargeMoney.PadLeft(6, ' ');
            }
            if (ConfigInfo.IsThreeVersionTicketBox)
            {
                ticketBoxLed.Set_ThreeVersionTicketBoxImage(dType, StationNo, 25);
                ticketBoxLed.Set_ThreeVersionTicketBoxLed(dType, StationNo, "0", ChargeMoney);
            }
            else
            {
                ticketBoxLed.Set_LedInfo(dType, StationNo, " 请付款 ", ChargeMoney + "元");
            }
        }
    }
}
