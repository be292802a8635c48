/*
 * Checks single data-layer rules by calling the BLL classes directly on the test database, without
 * the box service. Each test inserts only the columns its rule reads, with times back-dated from
 * now. It then asserts on the return values, or on the table contents left behind.
 */
using System;
using System.Collections.Generic;
using ACS_Parking.BLL;
using Xunit;

namespace TicketBox.Tests
{
    /// <summary>
    /// The rules of the data layer, through the BLL classes on the test database.
    /// </summary>
    public class DataLayerTests : IDisposable
    {
        private readonly Harness h = new Harness();

        public void Dispose()
        {
            h.Dispose();
        }

        /// <summary>Now minus the seconds, to the whole second (as the DATETIME columns keep it).</summary>
        private static DateTime Ago(int seconds)
        {
            // Milliseconds are dropped so that a value written to a DATETIME column and read back
            // compares equal to the DateTime itself. The two-stays test relies on this exact
            // match.
            DateTime now = DateTime.Now;
            return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).AddSeconds(-seconds);
        }

        private static string T(int secondsAgo)
        {
            return Ago(secondsAgo).ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static ACS_Parking.Model.tc_channelcontrol Window(int channel, int rule, int from, int to)
        {
            // The window covers whole hours from `from` to `to` on the given lane, and lets the
            // listed rule through.
            return new ACS_Parking.Model.tc_channelcontrol { ChannelID = channel, ChargeRuleID = rule, StartTime = TimeSpan.FromHours(from), EndTime = TimeSpan.FromHours(to) };
        }

        [Theory]
        [InlineData(2, 9, "10:00", true)]   // no control row for the lane
        [InlineData(1, 5, "10:00", true)]   // in the window, listed rule
        [InlineData(1, 6, "10:00", true)]   // in the window, rule of another covering row
        [InlineData(1, 9, "10:00", false)]  // in the window, unlisted rule
        [InlineData(1, 9, "14:00", true)]   // outside every window
        public void ChannelControl_LetsOnlyListedRulesThroughInsideAWindow(int channel, int rule, string time, bool pass)
        {
            // Lane 1 has two overlapping windows, 8–12 with rule 5 and 9–11 with rule 6. Lane 3's
            // all-day row does not affect lane 2, which passes with rule 9.
            List<ACS_Parking.Model.tc_channelcontrol> all = new List<ACS_Parking.Model.tc_channelcontrol>
            {
                Window(1, 5, 8, 12), Window(1, 6, 9, 11), Window(3, 9, 0, 23)
            };
            Assert.Equal(pass, new tc_channelcontrol().Judge_ChannleCutUserIsGate(channel, rule, "2024-05-06 " + time + ":00", false, all));
        }

        [Fact]
        public void RepeatedPass_CountsOnlyPassesOfThatDirectionInTheWindow()
        {
            // S1 entered 50 s ago and S2 entered 70 s ago, both as entries (0). With a 60 s
            // window, only S1 in direction 0 counts.
            Harness.Sql("insert into tc_usercrdtm (Serial, Crdtm, InOrOut) values ('S1', '" + T(50) + "', 0), ('S2', '" + T(70) + "', 0)");
            tc_usercrdtm bll = new tc_usercrdtm();
            Assert.True(bll.TimeInOneMintuesBySerial("S1", 60, "0"));
            Assert.False(bll.TimeInOneMintuesBySerial("S1", 60, "1"));
            Assert.False(bll.TimeInOneMintuesBySerial("S2", 60, "0"));
        }

        [Fact]
        public void RepeatedExitRead_CountsOnlyExitReadsOfThePlateInTheWindow()
        {
            // A1 is an exit read 50 s ago and B1 one 70 s ago. C1 is an entry read, and the empty
            // plate has a recent exit read. Only A1 counts.
            Harness.Sql("insert into tc_cartriggerrecords (CarCode, InOrOut, TriggerDate) values ('A1', 1, '" + T(50) + "'), ('B1', 1, '" + T(70) + "'), ('C1', 0, '" + T(50) + "'), ('', 1, '" + T(50) + "')");
            tc_cartriggerrecords bll = new tc_cartriggerrecords();
            Assert.True(bll.OutTimeInOneMintuesByCarCode("A1", 60));
            Assert.False(bll.OutTimeInOneMintuesByCarCode("B1", 60));
            Assert.False(bll.OutTimeInOneMintuesByCarCode("C1", 60));
            Assert.False(bll.OutTimeInOneMintuesByCarCode("", 60));
        }

        [Fact]
        public void RepeatedPayment_CountsOnlyPaymentsInTheWindow()
        {
            // Both payments have the same entry time and differ only in ChargeTime, so the 60 s
            // window is measured on ChargeTime.
            Harness.Sql("insert into tc_chargerecordinfo (Serial, InTime, ChargeTime) values ('P1', '" + T(3600) + "', '" + T(50) + "'), ('P2', '" + T(3600) + "', '" + T(70) + "')");
            tc_chargerecordinfo bll = new tc_chargerecordinfo();
            Assert.True(bll.IsExistOneMintuesBySerial("P1", 60));
            Assert.False(bll.IsExistOneMintuesBySerial("P2", 60));
        }

        [Fact]
        public void ChannelAndUserLookups_ReadTheirColumns()
        {
            Harness.Sql("insert into tc_channel (ChannelID, InOrOut, TriggerMode, TempTriggerMode) values (3, 1, 2, 5)");
            Harness.Sql("insert into tc_userinfo (Serial, CardAwayType) values ('U1', 2)");
            tc_channel channel = new tc_channel();
            // The second argument picks the column: "0" reads TriggerMode (2), and "1" reads
            // TempTriggerMode (5).
            Assert.Equal(2, channel.Get_TriggerMode("3", "0"));
            Assert.Equal(5, channel.Get_TriggerMode("3", "1"));
            Assert.Equal("1", channel.Get_InorOutByChannelID(3));
            Assert.Equal(2, new tc_userinfo().Get_CardType("U1"));
            // An unknown serial gives -1.
            Assert.Equal(-1, new tc_userinfo().Get_CardType("NONE"));
        }

        [Fact]
        public void TriggerRecords_NewestOfTheLaneAndCleanupOfItsOldReads()
        {
            Harness.Sql("insert into tc_cartriggerrecords (CarCode, ChannelID, TriggerDate) values " +
                "('NEW', 1, '" + T(30) + "'), ('OLD', 1, '" + T(360) + "'), ('MID', 1, '" + T(240) + "'), " +
                "('OTHER', 2, '" + T(10) + "'), ('OTHEROLD', 2, '" + T(360) + "')");
            tc_cartriggerrecords bll = new tc_cartriggerrecords();
            // On lane 1, NEW at 30 s is the newest read. OTHER on lane 2 is newer still but is not
            // chosen.
            Assert.Equal("NEW", bll.GetModelByChannelID(1, 0).CarCode);
            bll.DeleteByChannelIDAndTime("1");
            // Only OLD (360 s, lane 1) is gone. MID at 240 s stays, and so does OTHEROLD at 360 s
            // on lane 2, so the cleanup touches only the given lane and a cutoff between 240 and
            // 360 seconds.
            Assert.Equal("MID,NEW,OTHER,OTHEROLD", Harness.Value("select group_concat(CarCode order by CarCode) from tc_cartriggerrecords"));
        }

        [Fact]
        public void CarInLot_ByPlateAndEntryTime_TellsTwoStaysApart()
        {
            DateTime first = Ago(7200), second = Ago(3600);
            Harness.Sql("insert into tc_usercrdtm_in (CarCode, Crdtm, GUID) values ('P9', '" + first.ToString("yyyy-MM-dd HH:mm:ss") + "', 'first'), ('P9', '" + second.ToString("yyyy-MM-dd HH:mm:ss") + "', 'second')");
            tc_usercrdtm_in bll = new tc_usercrdtm_in();
            // The plate is the same for both stays, so only the exact entry time picks the row.
            Assert.Equal("first", bll.GetModelByCarCode("P9", first).GUID);
            Assert.Equal("second", bll.GetModelByCarCode("P9", second).GUID);
        }
    }
}
