/*
 * Tests ping and ClearResult on a unit built by UnitFixture with a Recorder on every provided
 * interface. Ping results arrive on another thread, so each check first waits on the recorder or
 * polls a property.
 */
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
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.2.1");
            unit.StartPingCheck();

            // Waiting for the BatchProcess notice is enough, since it is expected after the
            // EquipmentInfo one.
            recorder.WaitFor("BatchProcess.NotifyPingResult");
            Assert.Equal(new[] { "EquipmentInfo.NotifyPingResult", "BatchProcess.NotifyPingResult" }, recorder.Made);
            Assert.Equal(N8000Equipment.PingResult.Success, unit.PingCheckResult);
            Assert.Equal("Success", unit.PingReply);
        }

        [Fact]
        public void PingOfAMalformedAddressFails()
        {
            // The last octet is over 255, so the ping fails, yet a reply text is still expected.
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.0.300");
            unit.StartPingCheck();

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
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.2.2");
                unit.StartPingCheck();
                unit.GetFirmwareVersion();
                recorder.WaitFor("NotifyFirmwareVersion");
                // Both results must be in before ClearResult, or a late one could refill what was
                // cleared.
                recorder.WaitFor("BatchProcess.NotifyPingResult");

                unit.ClearResult(ClearParameter.Ping);
                Assert.Equal(N8000Equipment.PingResult.None, unit.PingCheckResult);
                Assert.Equal(string.Empty, unit.PingReply);
                Assert.Equal("N-8000 V1.00.00", unit.FirmwareVersion);

                unit.StartPingCheck();
                // Polled rather than awaited, because the recorder already holds the first ping's
                // notices and WaitFor would return at once.
                UnitFixture.WaitUntil(() => unit.PingReply == "Success");
                unit.ClearResult(ClearParameter.FirmwareVersion);
                Assert.Equal(string.Empty, unit.FirmwareVersion);
                Assert.Equal(N8000Equipment.PingResult.Success, unit.PingCheckResult);

                unit.GetFirmwareVersion();
                UnitFixture.WaitUntil(() => unit.FirmwareVersion != string.Empty);
                // All clears the ping reply and the firmware version together.
                unit.ClearResult(ClearParameter.All);
                Assert.Equal(string.Empty, unit.FirmwareVersion);
                Assert.Equal(string.Empty, unit.PingReply);
            }
        }
    }
}
