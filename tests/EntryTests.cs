/*
 * Runs card entry at the main lot end to end. The constructor seeds lot, station 001, entry lane
 * 1, two rules and long-term user A1. Each test may change that data, then starts the harness and
 * registers a box as station 001 in entry mode. It sends CARD or RECORD lines, waits for the box
 * commands it expects, and checks the in-lot and pass rows, free spaces and log text. The later
 * tests call the gate, cache and parking-count classes directly, without starting the service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ACS_Parking.Commons;
using Xunit;
using M = ACS_Parking.Model;

namespace TicketBox.Tests
{
    /// <summary>
    /// Entry by card at the main lot, through the box lines as the program wires them.
    /// </summary>
    public class EntryTests : IDisposable
    {
        private readonly Harness h = new Harness();
        /// <summary>
        /// Computed once for the whole class. It is sent as the event time and expected back as the
        /// stored Crdtm, which shows the entry time comes from the box's event and not from the
        /// clock at save time.
        /// </summary>
        private static readonly string Now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public EntryTests()
        {
            // Main lot 1 with 5 of 10 free; entry lane 1 with rule 2; A1 a long-term card with rule 1.
            Harness.Sql("insert into tc_parkinglotinfo (RecordId, ParentId, TotalCw, PrepCw) values (1, 0, 10, 5);"
                + "insert into pb_station (StationNo, ChannelID, ParkingLotID) values ('001', 1, 1);"
                + "insert into tc_channel (ChannelID, InOrOut, ChargeRuleID, ParkingLotID) values (1, 0, 2, 1);"
                + "insert into tc_chargerule (ChargeRuleID, UnitPrice) values (1, 0), (2, 5)");
            User("A1", "粤B12345", 100);
        }

        public void Dispose()
        {
            h.Dispose();
        }

        private static void User(string serial, string plate, int days)
        {
            // The user gets rule 1 and an end date the given number of days ahead.
            Harness.Sql("insert into tc_userinfo (Serial, CarCode, ChargeRuleID, EndDate) values ('" + serial + "', '" + plate + "', 1, date_add(now(), interval " + days + " day))");
        }

        private static Box Box(string type, string station, string mode)
        {
            // The mode argument supplies the online and repeat-check flags, for example "1,1" or
            // "0,1". The device mode is always I.
            Box box = new Box();
            Assert.Equal("OK", box.Send("REG," + type + "," + station));
            Assert.Equal("OK", box.Send("MODE," + mode + ",I"));
            return box;
        }

        [Theory]
        [InlineData("B")]
        [InlineData("D")]
        public void LongTermCardOpensAtEntryLaneAndRecordsTheEntry(string type)
        {
            // A fresh camera read of A1's plate on lane 1. The test later expects it to be gone
            // once the entry is saved.
            Harness.Sql("insert into tc_cartriggerrecords (CarCode, CarImage, TriggerState, ChannelID, TriggerDate) values ('粤B12345', 'a.jpg', 1, 1, now())");
            h.Start();
            // The log length is taken before the box connects, and it is passed to Logged with the
            // expected line.
            long at = Harness.LengthOf(Harness.LogPath);
            string text = Harness.LogOf(() =>
            {
                using (Box box = Box(type, "001", "1,1"))
                {
                    Assert.Equal("0", box.Send("CARD,C,A1," + Now));
                    foreach (string line in new[] { "OPEN", "VOICE,0,OK", "LED,刷卡成功," })
                        Assert.NotNull(box.WaitFor(line));
                    Assert.True(Harness.Until("select count(*) from tc_usercrdtm", "1"));
                    Harness.Logged(at, "发送客户端进出事件：serial=A1");
                }
            });
            string row = "concat_ws('|', Serial, CarCode, date_format(Crdtm, '%Y-%m-%d %H:%i:%s'), ChargeRuleID, ChannelID, ParkingLotID)";
            // The in-lot row carries the user's rule 1 rather than lane 1's rule 2, and lot 1
            // comes from the lane.
            Assert.Equal("A1|粤B12345|" + Now + "|1|1|1", Harness.Value("select " + row + " from tc_usercrdtm_in"));
            Assert.Equal("A1|粤B12345|" + Now + "|1|1|1|0", Harness.Value("select concat_ws('|', " + row + ", InOrOut) from tc_usercrdtm"));
            // One entry takes free spaces from 5 to 4 and leaves no trigger records.
            Assert.Equal("4|0", Harness.Value("select concat(PrepCw, '|', (select count(*) from tc_cartriggerrecords)) from tc_parkinglotinfo"));
            Assert.Contains("车场1余位屏显示：余位 4（入场）", text);
            Assert.Contains("发送客户端进出事件：serial=A1,inOrOut=0,channelId=1", text);
        }

        [Fact]
        public void PlateIsSpokenAndFewDaysLeftAreReminded()
        {
            // Sets a static flag; the test then expects the plate to be announced by VOICE,1
            // without its first character and shown on the LED.
            ModelInfo.IsPlayCarCodeVoice = true;
            // A user with 5 days left gets the remaining-days reminder after the welcome voice.
            User("A2", "粤B22222", 5);
            h.Start();
            using (Box box = Box("B", "001", "1,1"))
            {
                box.Send("CARD,C,A2," + Now);
                foreach (string line in new[] { "OPEN", "VOICE,1,B22222", "LED,车牌号码,粤B22222", "VOICE,0,OTcard", "LED, 有效期 ,剩余 5天" })
                    Assert.NotNull(box.WaitFor(line));
            }
        }

        [Theory]
        [InlineData("update tc_parkinglotinfo set PrepCw=0", "A1", "LED,车位已满,")]
        [InlineData("insert into tc_blacklist (CarCode) values ('粤B12345')", "A1", "LED,黑名单车,不允许进")]
        [InlineData("update tc_userinfo set EndDate=date_sub(now(), interval 1 day)", "A1", "LED,用户过期,不允许进")]
        [InlineData("insert into tc_channelcontrol (ChannelID, ChargeRuleID) values (1, 9)", "A1", "LED,请从其他,通道出入")]
        [InlineData("insert into tc_usercrdtm_in (Serial, CarCode, Crdtm) values ('A1', '粤B12345', now())", "A1", "LED,重复停车,")]
        [InlineData("delete from tc_blacklist", "NOUSER", "LED, 非法卡 ,")]
        [InlineData("insert into tc_userinfo (Serial, UserPropertiy) values ('T1', 1)", "T1", "LED, 临时卡 ,")]
        [InlineData("update tc_channel set TriggerMode=1", "A1", null)]
        public void RefusedEntryShowsItsMessageAndSavesNothing(string setup, string serial, string led)
        {
            // The cases cover a full lot, a blacklisted plate, an expired user, a lane control row
            // without the user's rule, and a car already in the lot. They also cover an unknown
            // serial (the delete leaves the data as seeded), a temporary user and a lane whose
            // TriggerMode is 1.
            Harness.Sql(setup);
            h.Start();
            // Counted after setup, because the repeat-parking case inserts an in-lot row of its
            // own.
            string inLot = Harness.Value("select count(*) from tc_usercrdtm_in");
            using (Box box = Box("B", "001", "1,1"))
            {
                Assert.Equal("0", box.Send("CARD,C," + serial + "," + Now));
                if (led != null)
                    box.WaitFor(led);
                List<string> seen = box.Drain(1500);
                Assert.DoesNotContain("OPEN", seen);
                if (led == null)
                    Assert.Equal(new[] { "OK", "OK", "0" }, seen);
                else
                    Assert.Contains(led, seen);
            }
            Assert.Equal(inLot, Harness.Value("select count(*) from tc_usercrdtm_in"));
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm"));
        }

        [Theory]
        [InlineData(5, "OPEN")]
        [InlineData(0, "LED,车位已满,")]
        public void UserWithSpacesTakenIsChargedWithTheChannelRule(int free, string answer)
        {
            // The user's rule 1 is fixed; the user's one space is taken, so lane 1's rule 2 counts.
            Harness.Sql("update tc_chargerule set IsFixed=1 where ChargeRuleID=1; update tc_parkinglotinfo set PrepCw=" + free
                + "; update tc_userinfo set CarCode1='粤B12346'; insert into tc_usercrdtm_in (Serial, CarCode, Crdtm) values ('X', '粤B12346', now())");
            h.Start();
            using (Box box = Box("B", "001", "1,1"))
            {
                box.Send("CARD,C,A1," + Now);
                Assert.NotNull(box.WaitFor(answer));
                if (free == 0)
                {
                    // Rule 2 is not fixed, so with no free space the lane's rule refuses the car.
                    Assert.DoesNotContain("OPEN", box.Drain(1000));
                    return;
                }
            }
            Assert.True(Harness.Until("select count(*) from tc_usercrdtm", "1"));
            // The stored rule is lane 1's rule 2, not the user's rule 1.
            Assert.Equal("2", Harness.Value("select ChargeRuleID from tc_usercrdtm_in where Serial='A1'"));
        }

        [Theory]
        [InlineData("1,1", "RECORD,1,l,2,T9,,0,0,0,0,0,C,0,0,0,0,0,", "T9", "PXT9")]
        [InlineData("0,1", "CARD,C,A1,", "A1", "粤B12345")]
        public void BoxIssuedTemporaryCardOrOfflineBoxSavesWithoutOpening(string mode, string line, string serial, string plate)
        {
            h.Start();
            using (Box box = Box("B", "001", mode))
            {
                Assert.Equal("0", box.Send(line + Now));
                Assert.True(Harness.Until("select count(*) from tc_usercrdtm", "1"));
                Assert.DoesNotContain("OPEN", box.Drain(500));
            }
            Assert.Equal(serial + "|" + plate, Harness.Value("select concat_ws('|', Serial, CarCode) from tc_usercrdtm_in"));
            Assert.Equal(serial + "|0", Harness.Value("select concat_ws('|', Serial, InOrOut) from tc_usercrdtm"));
            // Even without an open, the entry is saved and takes one space, leaving 4.
            Assert.Equal("4", Harness.Value("select PrepCw from tc_parkinglotinfo"));
        }

        [Fact]
        public void CardAtStationNotLoadedIsDroppedWithLogLine()
        {
            // The start must come before the insert, so that station 009 exists in the table but
            // not among the stations the service read. REG still succeeds.
            h.Start();
            // Registered against the table, but not among the stations read at start.
            Harness.Sql("insert into pb_station (StationNo, ChannelID, ParkingLotID) values ('009', 1, 1)");
            long at = Harness.LengthOf(Harness.LogPath);
            string text = Harness.LogOf(() =>
            {
                using (Box box = Box("B", "009", "1,1"))
                {
                    Assert.Equal("0", box.Send("CARD,C,A1," + Now));
                    Harness.Logged(at, "未找到票箱记录，StationNo：009");
                    Assert.DoesNotContain("OPEN", box.Drain(1500));
                }
            });
            Assert.Contains("未找到票箱记录，StationNo：009", text);
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm_in"));
        }

        [Theory]
        [InlineData(0, 5, 4)]
        [InlineData(0, 0, 0)]
        [InlineData(1, 9, 10)]
        [InlineData(1, 10, 10)]
        public void ParkingNumberStaysBetweenZeroAndTotal(int inOrOut, int free, int expected)
        {
            Harness.Sql("update tc_parkinglotinfo set PrepCw=" + free);
            // The cache is reloaded after the update, so that it and the table start from the same
            // PrepCw.
            TableDataCache.Load();
            int count = -1;
            // An entry (0) lowers the free count and an exit (1) raises it, clamped to 0 and to
            // the total of 10. For example, 9 becomes 10 on exit, while 10 stays 10. The result
            // goes to both the table and the cache.
            CarInOutRecords.Edit_ParkingNumber(inOrOut, 1, 1, ref count);
            Assert.Equal(expected, count);
            Assert.Equal(expected.ToString(), Harness.Value("select PrepCw from tc_parkinglotinfo"));
            Assert.Equal(expected, TableDataCache.AllParkinglotinfoList[0].PrepCw);
        }

        [Theory]
        [InlineData(1, 0, false)] // fixed rule: never full
        [InlineData(2, 0, true)]
        [InlineData(2, 1, false)]
        public void ParkingFullOnlyForUnfixedRuleWithNoFreeSpace(int rule, int free, bool full)
        {
            var rules = new List<M.tc_chargerule> { new M.tc_chargerule { ChargeRuleID = 1, IsFixed = true } };
            // Only rule 1 is listed as fixed. Rule 2 is absent from the list, and it counts as
            // full at 0 free and not full at 1.
            Assert.Equal(full, new ValidationGateClass().Judge_ParkingFull(rule, rules, new M.tc_parkinglotinfo { PrepCw = free }, true));
        }

        [Fact]
        public void GateChecksReadTheLotAndTheInLotRows()
        {
            ValidationGateClass gate = new ValidationGateClass();
            // Lot 2 is a child of lot 1, and the second plate of A1's user is already in the lot.
            Harness.Sql("insert into tc_parkinglotinfo (RecordId, ParentId) values (2, 1); insert into tc_usercrdtm_in (Serial, CarCode, Crdtm) values ('X', '粤B12346', now())");
            TableDataCache.Load();
            M.tc_parkinglotinfo lot = null;
            // For lot 1 the call returns false and hands back lot 1 itself through the ref
            // parameter. Child lot 2 returns true.
            Assert.False(gate.IsAuxiliaryChannelInOrOut(1, TableDataCache.AllParkinglotinfoList, ref lot));
            Assert.Equal(1, lot.RecordId);
            Assert.True(gate.IsAuxiliaryChannelInOrOut(2, TableDataCache.AllParkinglotinfoList, ref lot));

            var user = new M.tc_userinfo { CarCode = "粤B12345", CarCode1 = "粤B12346", ParkingSpaceNum = 1 };
            var list = new List<M.tc_usercrdtm_in>();
            // One space with the other plate already parked returns true, and the list holds that
            // in-lot row. With two spaces it returns false.
            Assert.True(gate.LongUerInTempUserCharge("粤B12345", user, ref list));
            Assert.Equal("粤B12346", list[0].CarCode);
            user.ParkingSpaceNum = 2;
            Assert.False(gate.LongUerInTempUserCharge("粤B12345", user, ref list));

            // True for the plate that has an in-lot row, false for A1's plate, which has none.
            Assert.True(gate.ValidationInField(new M.tc_cartriggerrecords { CarCode = "粤B12346" }));
            Assert.False(gate.ValidationInField(new M.tc_cartriggerrecords { CarCode = "粤B12345" }));
        }

        [Theory]
        [InlineData("粤B12345", "粤b 12345", true)]
        [InlineData("粤B12345", "粤B12845", true)]  // one character misread
        [InlineData("粤B12345", "粤B12885", false)]
        [InlineData("粤B12345", "粤B1234", false)]
        [InlineData("", "", false)]
        public void CompareCarCodeAllowsOneMisreadCharacter(string a, string b, bool same)
        {
            // Case and spaces are ignored, and one differing character still matches. Two
            // differing characters, a different length, or two empty plates do not match.
            Assert.Equal(same, new ValidationGateClass().CompareCarCode(a, b));
        }
    }
}
