/*
 * Drives the exit lane with barcodes. The constructor seeds the lot, the charge rule, both lanes
 * and both stations. Each test then adds cars, paid slips and camera reads through the static
 * helpers and only after that starts the service by way of ExitBox. The test talks to the service
 * as ticket box 002 over the comma-separated line protocol. It checks the lines the box receives
 * and the rows left in the in-lot, pass, pending-exit and business tables.
 */
using System;
using System.Threading;
using ACS_Parking.Commons;
using Xunit;

namespace TicketBox.Tests
{
    /// <summary>
    /// Leaving with a box ticket or a charge slip read by the exit box's reader T.
    /// </summary>
    public class BarcodeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own Harness, which
        /// Dispose releases.
        /// </summary>
        private readonly Harness h = new Harness();

        public BarcodeTests()
        {
            // Rule 1 gives 15 free minutes, then 5 per 60-minute unit. Lane 1 is the entry and
            // lane 2 the exit. Station 002 sits on lane 2, and it is the station ExitBox
            // registers.
            Harness.Sql("insert into tc_parkinglotinfo (RecordId, ParkingLotName, TotalCw, PrepCw) values (1, 'lot', 100, 50)");
            Harness.Sql("insert into tc_chargerule (ChargeRuleID, RuleName, FreeMinutes, UnitMinutes, UnitPrice, HolidayUnitPrice) values (1, 'temp', 15, 60, 5, 5)");
            Harness.Sql("insert into tc_channel (ChannelID, ChannelName, InOrOut, ChargeRuleID, ParkingLotID) values (1, 'in', 0, 1, 1), (2, 'out', 1, 1, 1)");
            Harness.Sql("insert into pb_station (StationNo, ChannelID, ParkingLotID) values ('001', 1, 1), ('002', 2, 1)");
        }

        public void Dispose()
        {
            h.Dispose();
        }

        /// <summary>A car in the lot, entered <paramref name="minutes"/> minutes ago.</summary>
        private static void InLot(string serial, string plate, int minutes)
        {
            // The entry is on lane 1 with rule 1, and the GUID is the serial prefixed with g.
            Harness.Sql(string.Format("insert into tc_usercrdtm_in (Serial, CarCode, Crdtm, ChargeRuleID, GUID, ChannelID, ParkingLotID) values ('{0}', '{1}', now() - interval {2} minute, 1, 'g{0}', 1, 1)", serial, plate, minutes));
        }

        /// <summary>A slip paid at a pay station for the stay of the car with this serial.</summary>
        private static void Slip(string barcode, string serial, decimal amount)
        {
            // Serial, plate and entry time are copied from the car's in-lot row by insert-select.
            // A slip for a serial that is not in the lot therefore inserts no row.
            Harness.Sql(string.Format("insert into tc_chargerecordinfo (Barcode, Serial, CarCode, InTime, ChargeTime, Amount) select '{0}', Serial, CarCode, Crdtm, now(), {2} from tc_usercrdtm_in where Serial='{1}'", barcode, serial, amount));
        }

        /// <summary>A camera read at the exit lane, <paramref name="secondsAgo"/> seconds old.</summary>
        private static void Read(string plate, int secondsAgo = 0)
        {
            // Writes an exit read on station 002 and lane 2 with TriggerState 1, back-dated by
            // secondsAgo.
            Harness.Sql(string.Format("insert into tc_cartriggerrecords (StationNo, InOrOut, CarCode, TriggerState, ChannelID, TriggerDate) values ('002', 1, '{0}', 1, 2, now() - interval {1} second)", plate, secondsAgo));
        }

        private Box ExitBox(int checkRepeat = 1)
        {
            // The harness is started only here, after each test has written its data. REG must
            // come before MODE, because the service answers any MODE from an unregistered box with
            // an error, and REG also clears the mode.
            h.Start();
            Box box = new Box();
            Assert.Equal("OK", box.Send("REG,E,002"));
            Assert.Equal("OK", box.Send("MODE,1," + checkRepeat + ",O"));
            return box;
        }

        private static string Barcode(string barcode)
        {
            // Builds an 18-field RECORD line as the service parses it. Field 2 (card type) and
            // field 11 (reader type) are both T, the barcode is field 4, field 7 holds 1, and the
            // event time comes last.
            return "RECORD,1,T,0," + barcode + ",,0,1,0,0,0,T,1,0,0,0,0," + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static void AssertRefused(Box box, string led)
        {
            // The 500 ms drain gives a late OPEN time to arrive before the check.
            Assert.NotNull(box.WaitFor(led));
            box.Drain(500);
            Assert.DoesNotContain("OPEN", box.Seen);
        }

        [Fact]
        public void BoxTicketWithNothingDueOpensAndSettlesTheStay()
        {
            // Five minutes is inside the 15 free minutes, so nothing is due and the barrier opens.
            InLot("D0001", "粤B11111", 5);
            using (Box box = ExitBox())
            {
                // A RECORD line is answered with the record callback's return value, so "0" here
                // is that value and not the open decision.
                Assert.Equal("0", box.Send(Barcode("D0001")));
                Assert.NotNull(box.WaitFor("OPEN"));
                Assert.True(Harness.Until(() => Harness.Value("select count(*) from tc_business") == "1"));
            }
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm_in"));
            // The stay moves out of the in-lot table into the pass table as an exit on lane 2,
            // with one settled business row of 0.00.
            Assert.Equal("D0001|粤B11111|1|2", Harness.Value("select concat_ws('|', Serial, CarCode, InOrOut, ChannelID) from tc_usercrdtm"));
            Assert.Equal("D0001|0.00|0", Harness.Value("select concat_ws('|', Serial, Amount, IsPreBusiness) from tc_business"));
        }

        [Fact]
        public void BoxTicketWithMoneyDueShowsItAndStoresOnePendingExit()
        {
            // The expected 15.00 for a 125-minute stay equals three 60-minute units at price 5.
            InLot("D0002", "粤B22222", 125);
            using (Box box = ExitBox())
            {
                Assert.Equal("0", box.Send(Barcode("D0002")));
                Assert.NotNull(box.WaitFor("LED, 请付款 ,15.00元"));
                box.Seen.RemoveAll(l => l.StartsWith("LED"));
                // The barcode is sent a second time after the earlier LED lines are removed. The
                // last assertions show the repeat still leaves only one pending-exit row and never
                // opens the barrier.
                Assert.Equal("0", box.Send(Barcode("D0002")));
                box.WaitFor("LED, 请付款 ,15.00元");
                box.Drain(1500);
                Assert.DoesNotContain("OPEN", box.Seen);
            }
            Assert.Equal("1", Harness.Value("select count(*) from tc_usercrdtm_in"));
            Assert.Equal("1", Harness.Value("select count(*) from tc_usercrdtm_out"));
            Assert.Equal("D0002|15.00|002", Harness.Value("select concat_ws('|', Serial, Amount, StationNo) from tc_usercrdtm_out"));
        }

        [Theory]
        [InlineData("P0003", "粤B33338")]
        [InlineData("S0003", "粤A12345")]
        public void PaidSlipOpensForMisreadPlateOrStationSSlip(string barcode, string newestRead)
        {
            // The P slip case uses a newest read one character away from the car's plate. The S
            // slip case uses an unrelated plate, yet both cases open the barrier.
            InLot("D0003", "粤B33333", 130);
            Slip(barcode, "D0003", 15);
            Read(newestRead);
            using (Box box = ExitBox())
            {
                Assert.Equal("0", box.Send(Barcode(barcode)));
                Assert.NotNull(box.WaitFor("OPEN"));
                Assert.True(Harness.Until(() => Harness.Value("select count(*) from tc_business") == "2"));
            }
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm_in"));
            Assert.Equal("D0003|粤B33333|1", Harness.Value("select concat_ws('|', Serial, CarCode, InOrOut) from tc_usercrdtm"));
            // Two business rows are expected: the slip's prepaid 15.00 with IsPreBusiness 1, and
            // the exit's own 0.00 with IsPreBusiness 0.
            Assert.Equal("15.00", Harness.Value("select Amount from tc_business where IsPreBusiness=1 and Serial='D0003' and CarCode='粤B33333'"));
            Assert.Equal("0.00", Harness.Value("select Amount from tc_business where IsPreBusiness=0 and Serial='D0003'"));
        }

        [Theory]
        [InlineData("P0004", "粤A12345", "LED,车牌不匹配,")]
        [InlineData("P0004", null, "LED,未找到,待放行车")]
        [InlineData("P0004", "粤B22222", "LED,无效条码,")]
        [InlineData("P9999", "粤B44448", "LED,未找到,收费记录")]
        public void SlipIsRefusedWithoutMatchingRead(string barcode, string newestRead, string led)
        {
            // Car D0002 is in the lot with plate 粤B22222, so a newest read of that plate names a
            // different car than the slip.
            InLot("D0004", "粤B44444", 70);
            InLot("D0002", "粤B22222", 10);
            Slip("P0004", "D0004", 10);
            if (newestRead != null)
            {
                // An older read of the near-matching plate sits 60 seconds back. The first case is
                // refused all the same, so only the newest read of the lane is compared.
                Read("粤B44448", 60);
                Read(newestRead);
            }
            using (Box box = ExitBox())
            {
                Assert.Equal("0", box.Send(Barcode(barcode)));
                AssertRefused(box, led);
            }
            // Both cars stay in the lot and no pass is recorded in any case.
            Assert.Equal("2", Harness.Value("select count(*) from tc_usercrdtm_in"));
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm"));
        }

        [Fact]
        public void BoxTicketOfCarNotInLotIsRefusedWithCheckRepeat()
        {
            // No car is in the lot, so the box ticket is refused with checkRepeat set to 1.
            using (Box box = ExitBox(1))
            {
                Assert.Equal("0", box.Send(Barcode("D0009")));
                AssertRefused(box, "LED, 未入场 ,");
            }
            Assert.Equal("0", Harness.Value("select count(*) from tc_usercrdtm"));
        }

        [Theory]
        [InlineData("D20261213080000001", true, "D")]
        [InlineData("P0003", false, "P")]
        [InlineData("S0003", false, "S")]
        public void BoxPrintBarCodeIsTheOnePrintedByATicketBox(string barcode, bool printedByBox, string stationType)
        {
            string type = "";
            // The type is set to the leading letter even when the method returns false for P and S
            // codes.
            Assert.Equal(printedByBox, ParseBarCodeClass.Is_BoxPrintBarCode(barcode, ref type));
            Assert.Equal(stationType, type);
        }
    }
}
