using MaintenanceSoft.BatchProcess;
using MaintenanceSoft.N8000;
using MaintenanceSoft.SystemInfo;
using Xunit;

namespace MaintenanceSoft.Tests
{
    public class PingTests
    {
        [Fact]
        public void PingOfALoopbackUnitSucceeds()
        {
            N8000Equipment unit = PingedUnit("127.0.2.1", out Recorder recorder);

            recorder.WaitFor("BatchProcess.NotifyPingResult");
            Assert.Equal(new[] { "EquipmentInfo.NotifyPingResult", "BatchProcess.NotifyPingResult" }, recorder.Made);
            Assert.Equal(N8000Equipment.PingResult.Success, unit.PingCheckResult);
            Assert.Equal("Success", unit.PingReply);
        }

        [Fact]
        public void PingOfAMalformedAddressFails()
        {
            N8000Equipment unit = PingedUnit("127.0.0.300", out Recorder recorder);

            recorder.WaitFor("BatchProcess.NotifyPingResult");
            Assert.Equal(new[] { "EquipmentInfo.NotifyPingResult", "BatchProcess.NotifyPingResult" }, recorder.Made);
            Assert.Equal(N8000Equipment.PingResult.Failure, unit.PingCheckResult);
            Assert.NotEqual(string.Empty, unit.PingReply);
        }

        [Fact]
        public void ClearResultClearsWhatItNames()
        {
            using (UnitFixture.StandIn("127.0.2.2", "N-8000 V1.00.00"))
            {
                N8000Equipment unit = PingedUnit("127.0.2.2", out Recorder recorder);
                unit.GetFirmwareVersion();
                recorder.WaitFor("NotifyFirmwareVersion");
                recorder.WaitFor("BatchProcess.NotifyPingResult");

                unit.ClearResult(ClearParameter.Ping);
                Assert.Equal(N8000Equipment.PingResult.None, unit.PingCheckResult);
                Assert.Equal(string.Empty, unit.PingReply);
                Assert.Equal("N-8000 V1.00.00", unit.FirmwareVersion);

                unit.StartPingCheck();
                RemoteControlTests.WaitUntil(() => unit.PingReply == "Success");
                unit.ClearResult(ClearParameter.FirmwareVersion);
                Assert.Equal(string.Empty, unit.FirmwareVersion);
                Assert.Equal(N8000Equipment.PingResult.Success, unit.PingCheckResult);

                unit.GetFirmwareVersion();
                RemoteControlTests.WaitUntil(() => unit.FirmwareVersion != string.Empty);
                unit.ClearResult(ClearParameter.All);
                Assert.Equal(string.Empty, unit.FirmwareVersion);
                Assert.Equal(string.Empty, unit.PingReply);
            }
        }

        /// <summary>
        /// A unit registered as EquipmentInfoPanel and BatchProcessView register it, with a ping
        /// started.
        /// </summary>
        private static N8000Equipment PingedUnit(string address, out Recorder recorder)
        {
            N8000Equipment unit = UnitFixture.Unit(UnitFixture.System(address), 1, UnitFixture.Settings());
            recorder = new Recorder();
            unit.SetProvidedInterface((IEquipmentInfoProvided)recorder);
            unit.SetProvidedInterface((IBatchProcessProvided)recorder);
            unit.StartPingCheck();
            return unit;
        }
    }
}
