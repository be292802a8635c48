/*
 * Drives exit box 002 over TCP against a freshly emptied database. Each box test seeds users,
 * in-lot rows, pending exits or prepaid payments, starts the service, registers a box, sends a
 * CARD or RECORD line and then polls tables until the effect shows. The last test calls the fee
 * calculation directly instead of going through a box. Harness resets tables and settings per
 * test, and the constructor adds the lot, the lane and the two rules the tests rely on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ACS_Parking.Commons;
using PakingVideo_ParkingCharge;
using Xunit;

namespace TicketBox.Tests
{
    /// <summary>
    /// Exit by card or record at exit box 002, the fee, the pending payment and the
    /// system card; then the fee rules on the database.
    /// </summary>
    public class ExitTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, and this initializer runs before the constructor
        /// body, so the tables are truncated before the lot and rules are inserted.
        /// </summary>
        private readonly Harness h = new Harness();
        /// <summary>
        /// Taken once when the class is first used and shared by every test, so it is the swipe
        /// time sent in CARD lines, not a fresh timestamp per test.
        /// </summary>
        private static readonly string Now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        public ExitTests()
        {
            // Lot 1 with 5 of 10 free; exit lane 1; rule 1: 30 free minutes, then 2.5 per started hour; rule 2 free.
            Harness.Sql("insert into tc_parkinglotinfo (RecordId, ParentId, TotalCw, PrepCw) values (1, 0, 10, 5);"
                + "insert into pb_station (StationNo, ChannelID, ParkingLotID) values ('002', 1, 1);"
                + "insert into tc_channel (ChannelID, InOrOut, ChargeRuleID, ParkingLotID) values (1, 1, 1, 1);"
                + "insert into tc_chargerule (ChargeRuleID, FreeMinutes, UnitMinutes, UnitPrice, HolidayUnitPrice) values (1, 30, 60, 2.5, 4), (2, 0, 60, 0, 0)");
        }

        /// <summary>
        /// Stops the service so the next test can start a new one.
        /// </summary>
        public void Dispose()
        {
            h.Dispose();
        }

        /// <summary>
        /// Same text format as Now, counted back from the current time; with rule 1, Ago(150) means
        /// three started hours, 3 × 2.5 = 7.50.
        /// </summary>
        private static string Ago(int minutes)
        {
            return DateTime.Now.AddMinutes(-minutes).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// The plate is the serial behind a fixed prefix character, so each card has its own plate.
        /// </summary>
        private static void User(string serial, int property, int rule)
        {
            Harness.Sql("insert into tc_userinfo (Serial, CarCode, UserPropertiy, ChargeRuleID) values ('" + serial + "', '粤" + serial + "', " + property + ", " + rule + ")");
        }

        /// <summary>
        /// Puts the car in lot 1 through channel 9, which has no tc_channel row here.
        /// </summary>
        private static void In(string serial, string crdtm, int rule)
        {
            Harness.Sql("insert into tc_usercrdtm_in (Serial, CarCode, Crdtm, ChargeRuleID, ChannelID, ParkingLotID) values ('" + serial + "', '粤" + serial + "', '" + crdtm + "', " + rule + ", 9, 1)");
        }

        /// <summary>
        /// Registers as exit (E) at station 002, which maps to lane 1 and lot 1; online is the
        /// second MODE field.
        /// </summary>
        private static Box Exit(string online)
        {
            Box box = new Box();
            Assert.Equal("OK", box.Send("REG,E,002"));
            Assert.Equal("OK", box.Send("MODE," + online + ",1,O"));
            return box;
        }

        /// <summary>
        /// Drains first, so OPEN lines arriving within the drain window after the last answer are
        /// counted too.
        /// </summary>
        private static int Opens(Box box)
        {
            return box.Drain().FindAll(l => l == "OPEN").Count;
        }

        /// <summary>
        /// Returns the two row counts as "a|b", e.g. "0|0" once a stay is fully settled.
        /// </summary>
        private static string Counts(string a, string b)
        {
            return Harness.Value("select concat((select count(*) from " + a + "), '|', (select count(*) from " + b + "))");
        }

        [Fact]
        public void LongTermCardLeavesWhenNothingIsDueAndWaitsWithOnePendingExitWhenItOwes()
        {
            // A1 uses rule 2, which is free; A2 uses rule 1 and at 150 minutes is past the 30 free
            // minutes with three hours started: 7.50.
            User("A1", 0, 2);
            User("A2", 0, 1);
            In("A1", Ago(120), 2);
            In("A2", Ago(150), 1);
            h.Start();
            using (Box box = Exit("1"))
            {
                Assert.Equal("0", box.Send("CARD,C,A1," + Now));
                Assert.NotNull(box.WaitFor("OPEN"));
                // A1 leaves without charge: a zero business row whose StopTime text reflects its
                // two hours, an exit pass, and lot 1 going from 5 to 6 free places.
                Assert.True(Harness.Until("select count(*) from tc_business where Serial='A1' and Amount=0 and StopTime='0天2小时0分'", "1"));
                Assert.Equal("1", Harness.Value("select InOrOut from tc_usercrdtm where Serial='A1'"));
                Assert.Equal("6", Harness.Value("select PrepCw from tc_parkinglotinfo"));

                for (int i = 0; i < 2; i++)
                {
                    // Clears late lines and removes LED lines from Seen, because WaitFor scans
                    // Seen first and would otherwise match the first swipe's LED line again.
                    box.Drain(300);
                    box.Seen.RemoveAll(l => l.StartsWith("LED"));
                    Assert.Equal("0", box.Send("CARD,C,A2," + Now));
                    Assert.NotNull(box.WaitFor("LED, 请付款 ,7.50元"));
                }
                // The only OPEN is A1's; after two swipes A2 still has exactly one pending exit
                // row of 7.50 and keeps its in-lot row.
                Assert.Equal(1, Opens(box));
                Assert.Equal("A2|A2:7.50", Harness.Value("select concat((select group_concat(Serial) from tc_usercrdtm_in), '|', (select group_concat(Serial, ':', Amount) from tc_usercrdtm_out))"));
            }
        }

        private static void SystemCards()
        {
            // Only S1 has both a station row for 002 and a system-card row (UserID 7); S2 lacks
            // the system-card row, S3 the station row, and M1 is property 3.
            User("S1", 2, 0);
            User("S2", 2, 0);
            User("S3", 2, 0);
            User("M1", 3, 0);
            Harness.Sql("insert into tc_userinfo_station (Serial, StationNo) values ('S1', '002'), ('S2', '002'), ('M1', '002');"
                + "insert into tc_systemcard (Serial, UserID) values ('S1', 7), ('S3', 7)");
            // P1 and P2 are in the lot with pending exits of 10 and 12.5; P2's, ten minutes old,
            // is newer than P1's, twenty minutes old.
            In("P1", Ago(200), 1);
            In("P2", Ago(150), 1);
            Harness.Sql("insert into tc_usercrdtm_out (Serial, CarCode, InTime, ChargeRuleID, StationNo, Amount, OutEventTime) values"
                + " ('P1', '粤P1', now(), 1, '002', 10, '" + Ago(20) + "'), ('P2', '粤P2', now(), 1, '002', 12.5, '" + Ago(10) + "')");
        }

        [Fact]
        public void SystemCardOpensAndSettlesTheNewestPendingExit()
        {
            SystemCards();
            h.Start();
            using (Box box = Exit("1"))
            {
                Assert.Equal("0", box.Send("CARD,C,S1," + Now));
                Assert.NotNull(box.WaitFor("OPEN"));
                // S1 settles P2 only: the business row takes P2's 12.5 and S1's UserID 7 as
                // operator, P2 gets an exit pass and leaves both tables, while P1 stays in both.
                Assert.True(Harness.Until("select count(*) from tc_business where Serial='P2' and Amount=12.5 and OperatorId=7", "1"));
                Assert.Equal("1", Harness.Value("select InOrOut from tc_usercrdtm where Serial='P2'"));
                Assert.Equal("P1|P1", Harness.Value("select concat((select group_concat(Serial) from tc_usercrdtm_out), '|', (select group_concat(Serial) from tc_usercrdtm_in))"));
            }
        }

        [Theory]
        [InlineData("S2", "1", "LED, 系统卡 ,缺管理员")]
        [InlineData("S3", "1", "LED, 系统卡 ,无白名单")]
        [InlineData("S1", "0", null)]
        [InlineData("M1", "1", "LED, 管理卡 ,")]
        public void OtherSystemCardSwipesAndManagementCardDoNotOpen(string serial, string online, string shown)
        {
            SystemCards();
            h.Start();
            using (Box box = Exit(online))
            {
                Assert.Equal("0", box.Send("CARD,C," + serial + "," + Now));
                // Offline S1 has no expected text and gets no display line; the others wait for
                // theirs before draining.
                if (shown != null)
                    box.WaitFor(shown);
                List<string> seen = box.Drain();
                // After the OK answers to REG and MODE and the "0" answer, only the expected line
                // may appear, VOICE lines aside; no OPEN, and both pending exits stay unsettled.
                Assert.Equal(shown == null ? new List<string> { "OK", "OK", "0" } : new List<string> { "OK", "OK", "0", shown },
                    seen.FindAll(l => !l.StartsWith("VOICE")));
                Assert.Equal("2|0", Counts("tc_usercrdtm_out", "tc_business"));
            }
        }

        [Theory]
        [InlineData("元", 0, "1", "X", null)]
        [InlineData("元", 350, "1", "X", "350.00")]
        [InlineData("角", 350, "0", "C", "35.00")]
        [InlineData("分", 350, "0", "C", "3.50")]
        public void ExitChargedByTheBoxSettlesAtZeroOrStoresThePendingExit(string unit, int consume, string online, string reader, string pending)
        {
            // X: a temporary card at a reader that is not C, T or l; C offline: a long-term card.
            if (reader == "C")
                User("B1", 0, 1);
            // B1 is in the lot for 150 minutes under rule 1; with reader C it also has a long-term
            // user row, with reader X none.
            In("B1", Ago(150), 1);
            // Set after the Harness reset; the consume value 350 is read in this unit and stored
            // as 350.00, 35.00 or 3.50.
            ConfigInfo.ChargesUnit = unit;
            h.Start();
            using (Box box = Exit(online))
            {
                // The seventh field carries consume. With 0 the exit settles at once at zero; with
                // a nonzero amount it is stored as a pending exit and the in-lot row stays.
                Assert.Equal("0", box.Send("RECORD,1," + reader + ",1,B1,," + consume + ",1,1,0,0," + reader + ",1,0,0,0,0," + Now));
                if (pending == null)
                {
                    Assert.True(Harness.Until("select count(*) from tc_business where Serial='B1' and Amount=0", "1"));
                    Assert.Equal("1", Harness.Value("select InOrOut from tc_usercrdtm where Serial='B1'"));
                    Assert.Equal("0|0", Counts("tc_usercrdtm_in", "tc_usercrdtm_out"));
                    Assert.True(Harness.Until("select PrepCw from tc_parkinglotinfo", "6"));
                }
                else
                {
                    Assert.True(Harness.Until("select Amount from tc_usercrdtm_out where Serial='B1'", pending));
                    Assert.Equal("1|0", Counts("tc_usercrdtm_in", "tc_business"));
                }
                // Neither outcome sends OPEN to the box.
                Assert.Equal(0, Opens(box));
            }
        }

        [Theory]
        [InlineData(150, "2", "VOICE,0,Pay|VOICE,1,7元5角|LED, 请付款 ,   7.5元", "1|0")]
        [InlineData(10, "0", "", "0|1")] // swallowed: the exit is recorded
        public void TemporaryCardToSwallowIsKeptWhileMoneyIsDue(int minutesIn, string answer, string shown, string inAndPasses)
        {
            // 150 minutes owes 7.50 under rule 1; 10 minutes is inside the 30 free minutes and
            // owes nothing.
            In("L1", Ago(minutesIn), 1);
            h.Start();
            using (Box box = Exit("1"))
            {
                // The answer and the worker's lines may cross.
                box.Send("RECORD,1,l,1,L1,,0,1,1,0,0,l,1,0,0,0,0," + Now);
                // Skips the two OK answers to REG and MODE; the rest is the RECORD answer plus any
                // worker lines, in whatever order they came.
                List<string> seen = box.Drain().GetRange(2, box.Seen.Count - 2);
                // Removing the answer leaves the voice and LED lines in order, or nothing when the
                // car goes free.
                Assert.True(seen.Remove(answer));
                Assert.Equal(shown, string.Join("|", seen));
                // Owing keeps the in-lot row and writes no pass ("1|0"); free moves the stay from
                // tc_usercrdtm_in to a pass ("0|1").
                Assert.True(Harness.Until(() => Counts("tc_usercrdtm_in", "tc_usercrdtm") == inAndPasses));
            }
        }

        [Fact]
        public void PrepaidStayOpensAndBooksThePrepaidAmount()
        {
            // One entry time shared by the in-lot row and both payments, 5 and 2.5, which add up
            // to the 7.50 a 150-minute stay costs under rule 1.
            string entry = Ago(150);
            User("A3", 0, 1);
            In("A3", entry, 1);
            Harness.Sql("insert into tc_chargerecordinfo (Barcode, Serial, CarCode, InTime, ChargeTime, Amount) values"
                + " ('P1', 'A3', '粤A3', '" + entry + "', now(), 5), ('P2', 'A3', '粤A3', '" + entry + "', now(), 2.5)");
            h.Start();
            using (Box box = Exit("1"))
            {
                Assert.Equal("0", box.Send("CARD,C,A3," + Now));
                Assert.NotNull(box.WaitFor("OPEN"));
                // Two business rows: a regular one at 0.00 and a prepaid one (IsPreBusiness 1)
                // carrying the 7.50 already paid.
                Assert.True(Harness.Until("select group_concat(concat(IsPreBusiness, ':', Amount) order by IsPreBusiness) from tc_business", "0:0.00,1:7.50"));
                Assert.Equal("0|0", Counts("tc_usercrdtm_in", "tc_usercrdtm_out"));
            }
        }

        [Theory]
        [InlineData("2024-05-06 10:30", 0, "0|0")]  // within the free minutes
        [InlineData("2024-05-06 10:31", 0, "5|5")]  // past them: the first unit started
        [InlineData("2024-05-06 12:00", 0, "10|10")]  // two whole units
        [InlineData("2024-05-06 12:01", 0, "15|15")]  // a third one started
        [InlineData("2024-05-06 12:01", 6, "15|9")]  // prepaid for this stay deducted
        [InlineData("2024-05-06 12:01", 20, "15|0")]  // never below zero
        [InlineData("2024-05-05 01:01", 0, "21|21")]  // in 23:00 the day before: 0:00, 1:00 on the holiday
        public void FeeCountsStartedUnitsAfterFreeMinutesWithHolidayPricesLessPrepaid(string outTime, int paid, string allAndDue)
        {
            // When the exit falls on the holiday row's day, entry is 23:00 the evening before;
            // otherwise 10:00 on the exit's day, giving stays of 30, 31, 120 and 121 minutes.
            DateTime inTime = DateTime.Parse(outTime).Date == new DateTime(2024, 5, 5) ? new DateTime(2024, 5, 4, 23, 0, 0) : new DateTime(2024, 5, 6, 10, 0, 0);
            // Rule 3: 30 free minutes, then 5 per started hour, 8 on the holiday. The second
            // payment row has another entry time, and cz shows it is not deducted.
            Harness.Sql("insert into tc_chargerule (ChargeRuleID, FreeMinutes, UnitMinutes, UnitPrice, HolidayUnitPrice) values (3, 30, 60, 5, 8);"
                + "insert into tc_holiday (HolidayDate) values ('2024-05-05');"
                + "insert into tc_chargerecordinfo (CarCode, InTime, ChargeTime, Amount) values ('粤X', '" + inTime.ToString("yyyy-MM-dd HH:mm:ss") + "', now(), " + paid + "),"
                + " ('粤X', '2024-01-01 08:00:00', now(), 100)");
            TableDataCache.Load();
            ACS_Parking.Model.tc_usercrdtm_in car = new ACS_Parking.Model.tc_usercrdtm_in { CarCode = "粤X", Crdtm = inTime, ChargeRuleID = 3 };
            decimal free = 0, discount = 0, consume = 0, all = 0, yp = 0, cy = 0, cz = 0;
            int freeMinutes = 0;
            string info = "";
            List<DateTime> times = null;
            // all is the full fee and the return value what is left after prepaid; 121 minutes is
            // three started hours, 15, less 6 paid gives 9, and less 20 gives 0, not -5.
            decimal due = new HolidaysMoney().GetReceivableAmount(car, DateTime.Parse(outTime), ref free, ref discount, ref consume, ref all,
                ref freeMinutes, ref info, ref times, ref yp, ref cy, ref cz, 0d);
            // "0.##" drops trailing zeros, so 15.00 compares as "15" and zero as "0".
            Assert.Equal(allAndDue, all.ToString("0.##") + "|" + due.ToString("0.##"));
            Assert.Equal(30, freeMinutes);
            Assert.Equal((decimal)paid, cz);
        }
    }
}
