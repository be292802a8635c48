/*
 * Registers entry and exit boxes on the stations of a two-level lot and checks how card swipes are
 * handled: the inner lot's own rows and free-place checks, lanes that need a plate read together
 * with a card or accept either, and the long-range reader's registration, blocking-time and repeat
 * checks. Each test seeds passes, in-lot rows or plate reads, starts the service and swipes, then
 * waits either for OPEN plus a new pass or for a refusal message with no OPEN. One test holds
 * MySQL table locks to force the order of two concurrent swipes.
 */
using System;
using System.Threading;
using ACS_Parking.Commons;
using MySqlConnector;
using Xunit;

namespace TicketBox.Tests
{
    /// <summary>
    /// Inner lots, plate-and-card lanes and long-range cards.
    /// </summary>
    public class LaneTests : IDisposable
    {
        /// <summary>
        /// Created per test before the constructor body runs, so the inserts below land on emptied
        /// tables.
        /// </summary>
        private readonly Harness h = new Harness();

        public LaneTests()
        {
            // Lot 2 is inside lot 1. Lanes (in, out): 1, 2 main; 3, 4 inner; 5, 6 plate and card
            // (TriggerMode 3); 7, 8 plate or card (2). Rule 1 is free for 10 hours.
            Harness.Sql("insert into tc_parkinglotinfo (RecordId, ParentId, TotalCw, PrepCw) values (1, 0, 100, 100), (2, 1, 10, 10);"
                + "insert into tc_chargerule (ChargeRuleID, FreeMinutes, UnitPrice) values (1, 600, 5), (2, 0, 5);"
                + "insert into tc_channel (ChannelID, InOrOut, TriggerMode, ChargeRuleID, ParkingLotID) values"
                + " (1,0,0,1,1), (2,1,0,1,1), (3,0,0,1,2), (4,1,0,1,2), (5,0,3,1,1), (6,1,3,1,1), (7,0,2,1,1), (8,1,2,1,1);"
                + "insert into pb_station (StationNo, ChannelID, ParkingLotID) values"
                + " ('M1',1,1), ('M2',2,1), ('I1',3,2), ('I2',4,2), ('P1',5,1), ('P2',6,1), ('Q1',7,1), ('Q2',8,1)");
            // A1 has two plates, CarCode and CarCode1; A2 has one. Both use rule 1 and
            // CardAwayType 1.
            User("A1", "粤A12345", 1, 1);
            Harness.Sql("update tc_userinfo set CarCode1 = '粤B22222' where Serial = 'A1'");
            User("A2", "粤C33333", 1, 1);
        }

        public void Dispose()
        {
            h.Dispose();
        }

        /// <summary>
        /// Every user is property 0; awayType goes to CardAwayType, which only A3 has at 0.
        /// </summary>
        private static void User(string serial, string plate, int rule, int awayType)
        {
            Harness.Sql("insert into tc_userinfo (Serial, CarCode, UserPropertiy, ChargeRuleID, CardAwayType) values ('"
                + serial + "', '" + plate + "', 0, " + rule + ", " + awayType + ")");
        }

        /// <summary>
        /// secondsAgo is measured with the database's now(), not the test machine's clock.
        /// </summary>
        private static void Read(string station, int inOrOut, string plate, int state, int channel, int secondsAgo)
        {
            Harness.Sql("insert into tc_cartriggerrecords (StationNo, InOrOut, CarCode, TriggerState, ChannelID, TriggerDate) values ('"
                + station + "', " + inOrOut + ", '" + plate + "', " + state + ", " + channel + ", now() - interval " + secondsAgo + " second)");
        }

        /// <summary>
        /// Leaves ChannelID to the column default; NewPass counts only passes whose ChannelID is
        /// set and nonzero, so these seeded rows are not counted.
        /// </summary>
        private static void Pass(string serial, int inOrOut, int secondsAgo)
        {
            Harness.Sql("insert into tc_usercrdtm (Serial, Crdtm, InOrOut) values ('" + serial + "', now() - interval " + secondsAgo + " second, " + inOrOut + ")");
        }

        /// <summary>
        /// Puts the car in lot 1 under rule 1; without it an exit lane reports the car as not in
        /// the lot.
        /// </summary>
        private static void InLot(string serial, string plate, int secondsAgo)
        {
            Harness.Sql("insert into tc_usercrdtm_in (Serial, CarCode, Crdtm, ChargeRuleID, ParkingLotID) values ('"
                + serial + "', '" + plate + "', now() - interval " + secondsAgo + " second, 1, 1)");
        }

        /// <summary>A registered online box (B entry, E exit).</summary>
        private static Box Lane(string type, string station, int checkRepeat = 1)
        {
            Box box = new Box();
            Assert.Equal("OK", box.Send("REG," + type + "," + station));
            // checkRepeat is the third MODE field; only the blocking-time tests send 0.
            Assert.Equal("OK", box.Send("MODE,1," + checkRepeat + "," + (type == "B" ? "I" : "O")));
            return box;
        }

        private static void Card(Box box, string reader, string serial)
        {
            // Expects the immediate answer "0"; the decision comes later as OPEN or a display
            // line.
            Assert.Equal("0", box.Send("CARD," + reader + "," + serial + "," + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        }

        /// <summary>Waits for OPEN and the pass, then lets the worker finish.</summary>
        private static void Opened(Box box, string passCount)
        {
            Assert.NotNull(box.WaitFor("OPEN"));
            Assert.True(Harness.Until(passCount, "1"));
            // The pass row can show up before the worker is done; the pause gives its remaining
            // writes time before the next check.
            Thread.Sleep(300);
        }

        private static string NewPass(string serial, int dir)
        {
            // Counts only passes with a nonzero ChannelID, leaving out rows seeded by Pass.
            return "select count(*) from tc_usercrdtm where Serial = '" + serial + "' and InOrOut = " + dir + " and ChannelID <> 0";
        }

        /// <summary>Waits for the message; no OPEN.</summary>
        private static void Refused(Box box, string message)
        {
            Assert.NotNull(box.WaitFor(message));
            // The short drain catches an OPEN that might follow the message before Seen is
            // checked.
            box.Drain(300);
            Assert.DoesNotContain("OPEN", box.Seen);
        }

        [Fact]
        public void InnerLotEntryAndExitOpenAndKeepTheInnerRow()
        {
            h.Start();
            using (Box main = Lane("B", "M1"))
            using (Box inner = Lane("B", "I1"))
            using (Box innerOut = Lane("E", "I2"))
            {
                // A1 enters lot 1 by the main lane, then lot 2 by inner lane I1, and leaves lot 2
                // by I2.
                Card(main, "C", "A1");
                Opened(main, NewPass("A1", 0));

                Card(inner, "C", "A1");
                Opened(inner, "select count(*) from tc_usercrdtm where ChannelID = 3 and InOrOut = 0 and CarCode = '粤A12345'");
                // The inner row joins channel 3, lot 2, serial, plate and direction 0; both it and
                // the pass use A1's first plate, not CarCode1.
                Assert.True(Harness.Until("select concat(ChannelID, ParkingLotID, Serial, CarCode, InOrOut) from tc_auxiliarychannelinoutrecord", "32A1粤A123450"));

                Card(innerOut, "C", "A1");
                Opened(innerOut, "select count(*) from tc_usercrdtm where ChannelID = 4 and InOrOut = 1 and CarCode = '粤A12345'");
                // Leaving the inner lot deletes its row but keeps A1's in-lot row for lot 1.
                Assert.True(Harness.Until("select count(*) from tc_auxiliarychannelinoutrecord", "0"));
                Assert.Equal("1", Harness.Value("select count(*) from tc_usercrdtm_in"));
            }
        }

        [Fact]
        public void LeavingTheMainLotRemovesTheInnerRowOfThePlate()
        {
            // A1 is in lot 1 and also has an inner row for lot 2.
            InLot("A1", "粤A12345", 3600);
            Harness.Sql("insert into tc_auxiliarychannelinoutrecord (ChannelID, ParkingLotID, Serial, CarCode, Crdtm) values (3, 2, 'A1', '粤A12345', now())");
            h.Start();
            using (Box box = Lane("E", "M2"))
            {
                Card(box, "C", "A1");
                Opened(box, NewPass("A1", 1));
                // Leaving lot 1 by M2 clears both A1's in-lot row and its inner row.
                Assert.Equal("0", Harness.Value("select count(*) from tc_auxiliarychannelinoutrecord"));
                Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm_in"));
            }
        }

        [Theory]
        [InlineData(0, 0, 0, "A1", "LED,车位已满,")] // full
        [InlineData(10, 3, 2, "A1", "LED,请从其他,通道出入")] // only rule 2
        [InlineData(10, 1, 2, "A0", "LED,请从其他,通道出入")] // rule 0, any control
        public void InnerLotEntryIsRefused(int free, int controlChannel, int controlRule, string serial, string message)
        {
            // Cases: lot 2 with no free place; a control row on inner channel 3 for rule 2 while
            // A1 has rule 1; and a control row only on main channel 1, which still refuses A0,
            // rule 0, at channel 3.
            User("A0", "粤A00000", 0, 1);
            Harness.Sql("update tc_parkinglotinfo set PrepCw = " + free + " where RecordId = 2");
            if (controlChannel != 0)
                Harness.Sql("insert into tc_channelcontrol (ChannelID, ChargeRuleID) values (" + controlChannel + ", " + controlRule + ")");
            h.Start();
            using (Box box = Lane("B", "I1"))
            {
                Card(box, "C", serial);
                Refused(box, message);
                // A refused entry writes neither an inner row nor a pass.
                Assert.Equal("0", Harness.Value("select count(*) from tc_auxiliarychannelinoutrecord"));
                Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm"));
            }
        }

        /// <summary>A write lock on the table, held until disposed: a worker that reads it waits.</summary>
        private static MySqlConnection Hold(string table)
        {
            // Pooling=false means closing ends the session, and with it the lock; the base string
            // already ends with a semicolon.
            MySqlConnection c = new MySqlConnection(ACS_Parking.BLL.DbHelperMySQL.ConnectionString + "Pooling=false;");
            c.Open();
            // A WRITE lock makes other sessions' reads of the table wait until this session ends.
            new MySqlCommand("lock tables " + table + " write", c).ExecuteNonQuery();
            return c;
        }

        [Fact]
        public void InnerEntryIntoAFullLotDuringAMainExitKeepsItsOwnLotAndTheExitsCar()
        {
            // The inner entry's worker waits on the inner rows, the exit's on the payments, so the
            // exit's upload and lookup fall between the inner entry's start and its checks.
            Harness.Sql("update tc_parkinglotinfo set PrepCw = 0 where RecordId = 2");
            // Lot 2 is full; A1 and A2 are both in lot 1 for an hour.
            InLot("A1", "粤A12345", 3600);
            InLot("A2", "粤C33333", 3600);
            h.Start();
            // Offset taken after start, so Logged only searches text written during this test's
            // swipes.
            long at = Harness.LengthOf(Harness.LogPath);
            using (Box inner = Lane("B", "I1"))
            using (Box exit = Lane("E", "M2"))
            using (MySqlConnection payments = Hold("tc_chargerecordinfo"))
            {
                // With both locks held, the inner swipe logs its upload step and then blocks on
                // the inner rows; the exit swipe then gets as far as finding A1 in the lot and
                // blocks on the payments.
                using (Hold("tc_auxiliarychannelinoutrecord"))
                {
                    Card(inner, "C", "A2");
                    Assert.True(Harness.Logged(at, "处理上传卡号完成"));
                    Card(exit, "C", "A1");
                    Assert.True(Harness.Logged(at, "卡号：A1,在场内"));
                }
                // Releasing the inner lock lets the inner worker go on; it still refuses A2 for
                // lot 2 being full, though A1's exit from lot 1 is under way.
                Refused(inner, "LED,车位已满,");
                // Only now can the exit worker read the payments and open for A1.
                payments.Close();
                Opened(exit, "select count(*) from tc_usercrdtm where InOrOut = 1 and CarCode = '粤A12345'");
                // A1's in-lot row is gone and A2's remains, since its inner entry was refused.
                Assert.Equal("A2", Harness.Value("select group_concat(Serial) from tc_usercrdtm_in"));
            }
        }

        [Fact]
        public void PlateAndCardLaneOpensOnTheOwnersReadAndRecordsItsPlate()
        {
            // A state-1 read of A1's second plate at P1 on channel 5, made just now.
            Read("P1", 0, "粤B22222", 1, 5, 0);
            h.Start();
            using (Box box = Lane("B", "P1"))
            {
                Card(box, "C", "A1");
                Opened(box, NewPass("A1", 0));
                // The pass records the plate that was read, not the user's first plate.
                Assert.Equal("粤B22222", Harness.Value("select CarCode from tc_usercrdtm where Serial = 'A1'"));
            }
        }

        [Theory]
        [InlineData("", 1, "LED,车牌和卡模式  ,未找到车牌识别记录")]
        [InlineData("粤C33333", 1, "LED,车牌和卡模式  ,未找到车牌识别记录")]
        [InlineData("浙Z99999", 1, "LED,车牌和卡模式  ,未找到车牌识别记录")] // no user, no department
        [InlineData("粤A12345", 0, "LED,  车牌  ,识别失败")]
        public void PlateAndCardLaneRefusesWithoutTheOwnersGoodRead(string plate, int state, string message)
        {
            // No read, a read of A2's plate, a plate with no user, or A1's plate with state 0:
            // each is refused and writes no pass.
            if (plate != "")
                Read("P1", 0, plate, state, 5, 0);
            h.Start();
            using (Box box = Lane("B", "P1"))
            {
                Card(box, "C", "A1");
                Refused(box, message);
                Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm"));
                // After a not-found refusal a state-1 read of A1's first plate for P1 is present;
                // in the failed-read case there is none.
                string saved = "select count(*) from tc_cartriggerrecords where StationNo = 'P1' and ChannelID = 5 and InOrOut = 0 and CarCode = '粤A12345' and TriggerState = 1";
                Assert.True(Harness.Until(saved, state == 1 ? "1" : "0"));
            }
        }

        // Own plates: the lane keeps plates in hand for RepeatRecordTime.
        [Theory]
        [InlineData("B", "Q1", "L1", "粤L20001", "pass", 20, false)]
        [InlineData("B", "Q1", "L2", "粤L20002", "pass", 120, true)]
        [InlineData("E", "Q2", "L3", "粤L20003", "pass", 20, false)]
        [InlineData("E", "Q2", "L4", "粤L20004", "read", 20, false)]
        [InlineData("E", "Q2", "L5", "粤L20005", "read", 120, true)]
        public void PlateOrCardLaneIgnoresACardAlreadyHandled(string type, string station, string serial, string plate, string what, int secondsAgo, bool opens)
        {
            User(serial, plate, 1, 1);
            int dir = type == "B" ? 0 : 1;
            // An exit needs the car in the lot, so the cases differ only in the age of the earlier
            // pass or read.
            if (dir == 1)
                InLot(serial, plate, 3600);
            // RepeatRecordTime is 60 s: a pass or Q2 read 20 s old makes the swipe count as
            // already handled, one 120 s old does not.
            if (what == "pass")
                Pass(serial, dir, secondsAgo);
            else
                Read(station, 1, plate, 1, 8, secondsAgo);
            h.Start();
            using (Box box = Lane(type, station))
            {
                Card(box, "C", serial);
                if (opens)
                    Opened(box, NewPass(serial, dir));
                else
                    Refused(box, "LED,车牌或卡模式  ,车牌识别已先处理");
            }
        }

        [Theory]
        [InlineData("R9", "LED, 未注册,")]
        [InlineData("A3", "LED,近距离卡,")]
        public void LongRangeReaderRefusesUnregisteredAndShortRangeCards(string serial, string message)
        {
            // Harness leaves Process_RemoteCard off; reader R needs it on. R9 has no user row, and
            // A3 is registered with CardAwayType 0.
            ModelInfo.Process_RemoteCard = true;
            User("A3", "粤D44444", 1, 0);
            h.Start();
            using (Box box = Lane("B", "M1"))
            {
                Card(box, "R", serial);
                Refused(box, message);
            }
        }

        [Theory]
        [InlineData("B", "M1", 1, 10, false)] // entry 10 s after the last exit
        [InlineData("B", "M1", 1, 100, true)]
        [InlineData("E", "M2", 0, 10, false)] // exit 10 s after the last entry
        [InlineData("E", "M2", 0, 100, true)]
        public void LongRangeCardIsBlockedWithinBlockingTime(string type, string station, int lastDir, int secondsAgo, bool opens)
        {
            // BlockingTime is 30 s: a pass in the other direction 10 s ago refuses, one 100 s ago
            // opens.
            ModelInfo.Process_RemoteCard = true;
            Pass("A1", lastDir, secondsAgo);
            // For an exit, the car entered at the time of that last pass.
            if (type == "E")
                InLot("A1", "粤A12345", secondsAgo);
            h.Start();
            using (Box box = Lane(type, station, 0))
            {
                Card(box, "R", "A1");
                if (opens)
                    Opened(box, NewPass("A1", type == "B" ? 0 : 1));
                else
                    Refused(box, "LED,重复进出,");
            }
        }

        [Theory]
        [InlineData("B", "P1", 5, 0, "LED,重复停车,", "3")] // already in the lot
        [InlineData("E", "P2", 6, 1, "LED,未入场,", "4")]   // not in the lot
        public void LongRangeRepeatIsRefusedAndMarksTheRead(string type, string station, int channel, int dir, string message, string state)
        {
            ModelInfo.Process_RemoteCard = true;
            // Entry at P1 with A1 already in the lot, or exit at P2 with it not in the lot; in
            // both a fresh read of A1's plate is present at that station.
            if (dir == 0)
                InLot("A1", "粤A12345", 3600);
            Read(station, dir, "粤A12345", 1, channel, 0);
            h.Start();
            using (Box box = Lane(type, station))
            {
                Card(box, "R", "A1");
                Refused(box, message);
                // The refusal also sets that read's TriggerState to 3 on entry and 4 on exit.
                Assert.True(Harness.Until("select TriggerState from tc_cartriggerrecords where StationNo = '" + station + "'", state));
            }
        }
    }
}
