/*
 * Checks service start-up, the refusal of a bad system key, Program.Main stopping when input ends,
 * and the logging of box registration. The started state is held in the static ModelInfo.GService,
 * so a second ServiceManage sees that the first one has already started.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ACS_Parking.Commons;
using Rennemex.Parking.TicketBox;
using Xunit;

namespace TicketBox.Tests
{
    /// <summary>
    /// Starting, stopping and registering boxes.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        private readonly Harness h = new Harness();

        public void Dispose()
        {
            h.Dispose();
        }

        /// <summary>
        /// A second StartService on a new instance only logs a refusal, and the service stays
        /// started and listening.
        /// </summary>
        [Fact]
        public void StartListensWithTwelveCharacterKeyAndOnlyOnce()
        {
            string log = Harness.LogOf(() => h.Start());
            Assert.Contains("启动ACS通信服务成功", log);
            Assert.True(h.Listening());

            log = Harness.LogOf(() => new ServiceManage().StartService());
            Assert.Contains("已经开启，不能重复启动", log);
            Assert.True(ModelInfo.GService);
            Assert.True(h.Listening());
        }

        /// <summary>
        /// An empty key and an 11-character key are each refused with their own log text, leaving
        /// GService false and nothing listening.
        /// </summary>
        [Theory]
        [InlineData("", "没有设置系统密钥")]
        [InlineData("12345678901", "密钥长度不正确")]
        public void StartRefusesMissingOrWrongLengthKey(string key, string message)
        {
            ModelInfo.str_SystemPassword = key;
            string log = Harness.LogOf(() => h.Start());
            Assert.Contains(message, log);
            Assert.False(ModelInfo.GService);
            Assert.False(h.Listening());
        }

        /// <summary>
        /// Main runs on its own thread while Console.In blocks. Setting the event releases an empty
        /// line, after which Main must return within 10 seconds and stop the service.
        /// </summary>
        [Fact]
        public void MainStopsWhenInputEnds()
        {
            ManualResetEventSlim line = new ManualResetEventSlim();
            Console.SetIn(new BlockingReader(line));
            Thread main = new Thread(Program.Main);
            main.Start();
            SpinWait.SpinUntil(() => ModelInfo.GService, 10000);
            Assert.True(h.Listening());
            line.Set();
            Assert.True(main.Join(10000));
            Assert.False(ModelInfo.GService);
            Assert.False(h.Listening());
        }

        /// <summary>
        /// Station 001 exists and gets OK, while 999 gets REFUSED; connect.log beside the
        /// executable records the connection, both outcomes and the disconnect.
        /// </summary>
        [Fact]
        public void RegisterAnswersByStationAndWritesLinkLog()
        {
            Harness.Sql("insert into pb_station (StationNo, ChannelID, ParkingLotID) values ('001', 1, 1)");
            h.Start();
            string linkLog = Path.Combine(Application.StartupPath, "connect.log");
            long before = Harness.LengthOf(linkLog);
            using (Box box = new Box())
            {
                Assert.Equal("OK", box.Send("REG,D,001"));
            }
            using (Box box = new Box())
            {
                Assert.Equal("REFUSED", box.Send("REG,D,999"));
            }
            // Not asserted; this waits for the disconnect entry before the text is read.
            Harness.Until(() => Harness.ReadFrom(linkLog, before).Contains("连接断开"));
            string text = Harness.ReadFrom(linkLog, before);
            Assert.Contains("连接建立", text);
            Assert.Contains("设备：001注册成功", text);
            Assert.Contains("D999认证失败", text);
            Assert.Contains("连接断开", text);
        }

        /// <summary>Standard input whose ReadLine waits until a line is "entered".</summary>
        private class BlockingReader : TextReader
        {
            private readonly ManualResetEventSlim entered;

            public BlockingReader(ManualResetEventSlim entered)
            {
                this.entered = entered;
            }

            /// <summary>
            /// Blocks until the event is set, then returns an empty string on this call and every
            /// later one.
            /// </summary>
            public override string ReadLine()
            {
                entered.Wait();
                return "";
            }
        }
    }
}
