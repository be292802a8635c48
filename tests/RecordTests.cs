/*
 * Drives a running ticket-box service through Box socket clients and checks what each box message
 * leaves in the database and the log. The constructor seeds one lot with PrepCw at 50 of 100, an
 * entry channel 1 at station 001 and an exit channel 2 at station 002. Each test adds its own
 * rows, starts the service, opens a registered box with Open, sends records or cards and then
 * asserts on the rows.
 */
using System;
using System.IO;
using System.Threading;
using ACS_Parking.Commons;
using Xunit;

namespace TicketBox.Tests
{
    /// <summary>
    /// Alarms, the manual box, system cards, remote cards, free-space reports, history.
    /// </summary>
    public class RecordTests : IDisposable
    {
        private readonly Harness h = new Harness();
        /// <summary>
        /// Log offset at construction; Log reads from here, so assertions see only this test's
        /// entries.
        /// </summary>
        private readonly long logStart;

        public RecordTests()
        {
            logStart = Harness.LengthOf(Harness.LogPath);
            // PrepCw starts at 50 so that entry and exit tests can expect 49 and 51.
            Harness.Sql("insert into tc_parkinglotinfo (RecordId, ParkingLotName, TotalCw, PrepCw) values (1, 'lot', 100, 50)");
            // InOrOut 0 makes channel 1 the entry and 1 makes channel 2 the exit.
            Harness.Sql("insert into tc_channel (ChannelID, ChannelName, InOrOut, ParkingLotID) values (1, 'in', 0, 1), (2, 'out', 1, 1)");
            Harness.Sql("insert into pb_station (StationNo, ChannelID, ParkingLotID) values ('001', 1, 1), ('002', 2, 1)");
        }

        public void Dispose()
        {
            h.Dispose();
        }

        private string Log()
        {
            return Harness.ReadFrom(Harness.LogPath, logStart);
        }

        /// <summary>
        /// Adds a pending plate read on the channel, which a manual raise consumes as the passing
        /// car; every test uses the same plate.
        /// </summary>
        private static void Read(int channel, string image)
        {
            Harness.Sql("insert into tc_cartriggerrecords (CarCode, CarImage, ChannelID, TriggerDate) values ('粤A12345', '" + image + "', " + channel + ", now())");
        }

        private Box Open(string type, string station)
        {
            Box box = new Box();
            Assert.Equal("OK", box.Send("REG," + type + "," + station));
            Assert.Equal("OK", box.Send("MODE,1,1," + (type == "B" ? "I" : "O")));
            return box;
        }

        /// <summary>
        /// Split on commas, field 1 is record type 3, field 7 the direction ("0" in, "1" out),
        /// field 13 the input function and field 17 the event time, which becomes the gate record's
        /// OperatorDate.
        /// </summary>
        private static string Manual(int inputFunc, string isIn, string time = "2026-12-13 09:10:00")
        {
            return "RECORD,3,C,0,,,0," + isIn + ",0,0,0,C,0," + inputFunc + ",0,0,0," + time;
        }

        /// <summary>
        /// Alarm field 10 holds the type: 5 has a dictionary entry and becomes a pb_systemalarm row
        /// with its description, while 9 has none and is only logged. The count is checked again
        /// after the box closes, so a second row would show.
        /// </summary>
        [Fact]
        public void AlarmWithKnownTypeIsSavedUnknownOnlyLogged()
        {
            Harness.Sql("insert into pb_dictype (TypeName, DicValue, DicName) values ('通道警报类型', '5', '道闸被撞')");
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("0", box.Send("RECORD,2,C,0,A1,,0,0,0,0,5,C,0,0,0,0,0,2026-12-13 09:00:00"));
                Assert.Equal("0", box.Send("RECORD,2,C,0,A1,,0,0,0,0,9,C,0,0,0,0,0,2026-12-13 09:00:01"));
                Assert.True(Harness.Until(() => Log().Contains("没有找到对应报警描述,通道id;1, 报警类型:9") && Harness.Value("select count(*) from pb_systemalarm") == "1"));
            }
            Assert.Equal("1", Harness.Value("select count(*) from pb_systemalarm"));
            Assert.Equal("1|001|5|道闸被撞", Harness.Value("select concat_ws('|', ChannelID, StationNo, WarnType, Description) from pb_systemalarm"));
        }

        /// <summary>
        /// Function 19 at the entry consumes the channel 1 read, writing an entry row, a pass row
        /// with InOrOut 0 and a type 1 gate record with the read's image, and PrepCw goes from 50
        /// to 49.
        /// </summary>
        [Fact]
        public void ManualRaiseAtEntryEntersTheReadCar()
        {
            Read(1, "img/in1.jpg");
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("0", box.Send(Manual(19, "0")));
                Assert.True(Harness.Until(() => Harness.Value("select PrepCw from tc_parkinglotinfo") == "49"));
            }
            Assert.Equal("1|1|2026-12-13 09:10:00|img/in1.jpg", Harness.Value("select concat_ws('|', ChannelID, GateType, OperatorDate, ImagePath) from tc_opengaterecord"));
            Assert.Equal("粤A12345|img/in1.jpg", Harness.Value("select concat_ws('|', CarCode, CarImage) from tc_usercrdtm_in"));
            Assert.Equal("粤A12345|0|1", Harness.Value("select concat_ws('|', CarCode, InOrOut, ChannelID) from tc_usercrdtm"));
            Assert.Equal("0", Harness.Value("select count(*) from tc_cartriggerrecords"));
        }

        /// <summary>
        /// At the exit it deletes the entry row, and the pass row keeps the entry's GUID g1 with
        /// the exit read's image; PrepCw goes from 50 to 51.
        /// </summary>
        [Fact]
        public void ManualRaiseAtExitTakesTheCarOut()
        {
            Harness.Sql("insert into tc_usercrdtm_in (CarCode, Crdtm, GUID, ChannelID, ParkingLotID) values ('粤A12345', '2026-12-13 08:00:00', 'g1', 1, 1)");
            Read(2, "img/out1.jpg");
            h.Start();
            using (Box box = Open("E", "002"))
            {
                Assert.Equal("0", box.Send(Manual(19, "1")));
                Assert.True(Harness.Until(() => Harness.Value("select PrepCw from tc_parkinglotinfo") == "51"));
            }
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm_in"));
            Assert.Equal("粤A12345|1|g1|img/out1.jpg", Harness.Value("select concat_ws('|', CarCode, InOrOut, GUID, CarImage) from tc_usercrdtm"));
            Assert.Equal("1|img/out1.jpg", Harness.Value("select concat_ws('|', GateType, ImagePath) from tc_opengaterecord"));
        }

        /// <summary>
        /// Cases: upload to the mobile platform, upload to the server as JSON without auto-property
        /// backing field names, and a plate in tc_userinfo that is not sent to the mobile platform.
        /// notSent is log text from another path.
        /// </summary>
        [Theory]
        [InlineData(false, false, "上传手机平台进出记录：key=0,id=1,carCode=粤A12345", "上传服务器")]
        [InlineData(true, false, "上传服务器进出记录：{\"imgName\":\"img\\/in1.jpg\",\"inTime\":", "k__BackingField")]
        [InlineData(false, true, "粤A12345长期用户不上传记录和图片到手机云平台", "上传手机平台进出")]
        public void ManualRaiseUploadsThePass(bool byServer, bool longUser, string sent, string notSent)
        {
            ConfigInfo.IsUpLoadMobilceService = true;
            ConfigInfo.IsTickBoxServiceUseableByServer = byServer;
            if (longUser)
                Harness.Sql("insert into tc_userinfo (Serial, CarCode) values ('L1', '粤A12345')");
            Read(1, "img/in1.jpg");
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("0", box.Send(Manual(19, "0")));
                Assert.True(Harness.Until(() => Log().Contains(sent)), Log());
                // Not asserted; this only waits for the completion marker and, unless longUser is
                // set, the image upload, so the checks below see the full log.
                Harness.Until(() => Log().Contains("《处理上传记录完成》") && (longUser || Log().Contains("进出图片")));
            }
            string log = Log();
            Assert.DoesNotContain(notSent, log);
            if (byServer)
                Assert.Contains("上传服务器进出图片：{\"imgName\":\"img\\/in1.jpg\"", log);
            else if (!longUser)
                Assert.Contains("上传手机平台进出图片：key=0,image=img/in1.jpg,id=1", log);
        }

        /// <summary>
        /// Only 19 makes a pass. 20, 21 and 22 each write one gate record of type 2, 3 or 4, and 23
        /// and 18 write none. In every case the read stays and PrepCw stays at 50.
        /// </summary>
        [Theory]
        [InlineData(20, 2)]
        [InlineData(21, 3)]
        [InlineData(22, 4)]
        [InlineData(23, 0)]
        [InlineData(18, 0)]
        public void ManualInputFunctionsMapToGateTypes(int inputFunc, int gateType)
        {
            Read(1, "img/in1.jpg");
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("0", box.Send(Manual(inputFunc, "0")));
                Assert.True(Harness.Until(() => Log().Contains("《处理上传记录完成》")));
            }
            Assert.Equal(gateType == 0 ? "" : gateType.ToString(), Harness.Value("select group_concat(GateType) from tc_opengaterecord"));
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm"));
            Assert.Equal("1", Harness.Value("select count(*) from tc_cartriggerrecords"));
            Assert.Equal("50", Harness.Value("select PrepCw from tc_parkinglotinfo"));
        }

        /// <summary>
        /// SYS1 belongs to user 7, and T9 has an entry row and a pending exit of 5 at 09:00. The
        /// card record at the exit (field 7 is 1) opens the barrier and removes both rows. The pass
        /// row is dated 09:00 from the pending exit, not 10:22, and the business row gets 5.00,
        /// operator 7 and one hour from 08:00 to 09:00.
        /// </summary>
        [Fact]
        public void SystemCardRecordAtExitSettlesNewestPendingExit()
        {
            Harness.Sql("insert into tc_systemcard (Serial, UserID) values ('SYS1', 7)");
            Harness.Sql("insert into tc_usercrdtm_in (Serial, CarCode, Crdtm, GUID, ChannelID, ParkingLotID) values ('T9', '粤B22222', '2026-12-13 08:00:00', 'g9', 1, 1)");
            Harness.Sql("insert into tc_usercrdtm_out (Serial, CarCode, InTime, StationNo, Amount, OutEventTime) values ('T9', '粤B22222', '2026-12-13 08:00:00', '002', 5, '2026-12-13 09:00:00')");
            h.Start();
            using (Box box = Open("E", "002"))
            {
                Assert.Equal("0", box.Send("RECORD,1,S,0,SYS1,,0,1,0,0,0,C,0,0,0,0,0,2026-12-13 10:22:00"));
                Assert.NotNull(box.WaitFor("OPEN"));
                Assert.NotNull(box.WaitFor("LED,  祝您  ,一路顺风"));
            }
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm_in"));
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm_out"));
            Assert.Equal("T9|粤B22222|1|2026-12-13 09:00:00", Harness.Value("select concat_ws('|', Serial, CarCode, InOrOut, Crdtm) from tc_usercrdtm"));
            Assert.Equal("5.00|7|0天1小时0分", Harness.Value("select concat_ws('|', Amount, OperatorId, StopTime) from tc_business"));
            Assert.True(Harness.Until(() => Harness.Value("select PrepCw from tc_parkinglotinfo") == "51"));
        }

        /// <summary>
        /// SYSX has no tc_systemcard row, so the LED shows a message, no OPEN comes within 1.5
        /// seconds and PrepCw stays at 50.
        /// </summary>
        [Fact]
        public void SystemCardRecordWithoutAdministratorKeepsBarrierShut()
        {
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("0", box.Send("RECORD,1,S,0,SYSX,,0,0,0,0,0,C,0,0,0,0,0,2026-12-13 10:21:00"));
                Assert.NotNull(box.WaitFor("LED, 系统卡 ,缺管理员"));
                Assert.DoesNotContain("OPEN", box.Drain(1500));
            }
            Assert.Equal("50", Harness.Value("select PrepCw from tc_parkinglotinfo"));
        }

        /// <summary>
        /// The box arms its own station 001. The first R card is stored with its time and station
        /// and reported to the server. A repeat of the same serial only gets an already-exists
        /// message.
        /// </summary>
        [Fact]
        public void RemoteCardIsIssuedOnceAtTheArmedBox()
        {
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("OK", box.Send("REMOTECARD,001"));
                Assert.Equal("0", box.Send("CARD,R,RC1,2026-12-13 11:00:00"));
                Assert.Equal("LED,远程发卡,  成功  ", box.Next(5000));
                Assert.Equal("0", box.Send("CARD,R,RC1,2026-12-13 11:00:05"));
                Assert.Equal("LED,卡号已经,  存在  ", box.Next(5000));
            }
            Assert.Equal("RC1|2026-12-13 11:00:00|001", Harness.Value("select group_concat(concat_ws('|', Serial, IssueTime, StationNo)) from tc_remotecard"));
            Assert.Contains("通知服务器：远程发卡完成", Log());
        }

        /// <summary>
        /// The card is armed for 001 but read at 002, so it is handled as an ordinary unregistered
        /// card and no tc_remotecard row is written.
        /// </summary>
        [Fact]
        public void RemoteCardAtAnotherBoxIsAnOrdinaryPass()
        {
            h.Start();
            using (Box box = Open("E", "002"))
            {
                Assert.Equal("OK", box.Send("REMOTECARD,001"));
                Assert.Equal("0", box.Send("CARD,R,RC2,2026-12-13 11:01:00"));
                Assert.NotNull(box.WaitFor("LED, 未注册,"));
            }
            Assert.Equal("0", Harness.Value("select count(*) from tc_remotecard"));
        }

        /// <summary>
        /// A card entry by A0001 takes one of 50 free spaces, so 49 is reported to the mobile
        /// platform or, with byServer set, to the server.
        /// </summary>
        [Theory]
        [InlineData(false, "发送手机平台余位数：emptyNum=49")]
        [InlineData(true, "发送服务器余位数：emptyNum=49")]
        public void FreeCountChangeIsReported(bool byServer, string sent)
        {
            ConfigInfo.IsUpLoadMobilceService = true;
            ConfigInfo.IsTickBoxServiceUseableByServer = byServer;
            Harness.Sql("insert into tc_userinfo (Serial, CarCode, UserPropertiy) values ('A0001', '粤E55555', 0)");
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("0", box.Send("CARD,C,A0001,2026-12-13 08:00:00"));
                Assert.NotNull(box.WaitFor("OPEN"));
                Assert.True(Harness.Until(() => Log().Contains(sent)));
            }
        }

        /// <summary>
        /// A history batch holding a manual raise gets only 0 as a reply: nothing else reaches the
        /// box within a second, and the plate read, PrepCw and both record tables stay as seeded.
        /// </summary>
        [Fact]
        public void HistoryAnswersZeroAndChangesNothing()
        {
            Read(1, "img/in1.jpg");
            h.Start();
            using (Box box = Open("B", "001"))
            {
                Assert.Equal("0", box.Send("HISTORY,[{\"RecordType\":3,\"InputFunc\":19,\"Serial\":\"H1\",\"EventDt\":\"2026-12-13 07:00:00\"}]"));
                Assert.Empty(box.Drain(1000).FindAll(l => l != "OK" && l != "0"));
            }
            Assert.Equal("0|0|1|50", Harness.Value("select concat_ws('|', (select count(*) from tc_usercrdtm), (select count(*) from tc_opengaterecord), "
                + "(select count(*) from tc_cartriggerrecords), (select PrepCw from tc_parkinglotinfo))"));
        }
    }
}
