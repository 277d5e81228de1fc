using System;
using System.IO;
using System.Text;
using MaintenanceSoft.BatchProcess;
using MaintenanceSoft.N8000;
using Xunit;

namespace MaintenanceSoft.Tests
{
    public class BatchJobTests
    {
        [Fact]
        public void FirmwareVersionArrives()
        {
            using (UnitFixture.StandIn("127.0.3.1", "N-8000 V1.20.03"))
            {
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.3.1");
                unit.GetFirmwareVersion();

                recorder.WaitFor("SetResult True");
                Assert.Equal("N-8000 V1.20.03", unit.FirmwareVersion);
                Assert.Equal("N-8000 V1.20.03", recorder.Texts["Version"]);
            }
        }

        [Fact]
        public void TimeAdjustSetsTheUnitsClock()
        {
            using (UnitStandIn.Unit standIn = UnitFixture.StandIn("127.0.3.2", "N-8000 V1.00.00"))
            {
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.3.2");
                standIn.AddEvent(1003, "1:1", "NONE", "NONE", 0);
                unit.TimeAdjust();
                unit.FileDownload(false, true, false);

                recorder.WaitFor("SetResult True", 2);
                Assert.Equal(new[] { "SetResult True", "NotifyStreamLog", "SetResult True" }, recorder.Made);
                Assert.Contains("POST /cgi-bin/clock.cgi", recorder.Texts["StreamLog"]);
                Assert.InRange(standIn.Clock, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
            }
        }

        [Fact]
        public void DownloadHandsOnTheThreeTexts()
        {
            using (UnitStandIn.Unit standIn = UnitFixture.StandIn("127.0.3.3", "N-8000 V1.00.00"))
            {
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.3.3");
                standIn.AddEvent(1003, "1:1", "1:2", "NONE", 0);
                standIn.AddEvent(4000, "127.0.0.9", "NONE", "NONE", 0);
                unit.FileDownload(true, true, true);

                recorder.WaitFor("SetResult True");
                string[] log = recorder.Texts["OperationLog"].Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal(2, log.Length);
                Assert.StartsWith("NO=1003 ", log[0]);
                Assert.Contains("LINE1=127.0.0.9", log[1]);
                Assert.Contains("GET /cgi-bin/oplog.cgi", recorder.Texts["StreamLog"]);
                Assert.Contains("IPADDRESS=127.0.3.3\r\nVERSION=N-8000 V1.00.00", recorder.Texts["Settings"]);
            }
        }

        [Fact]
        public void UploadOfAHigherVersionUpdatesTheUnit()
        {
            using (UnitStandIn.Unit standIn = UnitFixture.StandIn("127.0.3.4", "N-8000 V1.09.00"))
            {
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.3.4");
                Assert.True(unit.SetFirmwarePath(FirmwareFile("N-8000 V1.10.00")));
                unit.FirmwareUpload(true);

                recorder.WaitFor("SetResult True");
                Assert.Equal("N-8000 V1.10.00", standIn.Version);
                Assert.Equal("N-8000 V1.10.00", unit.FirmwareVersion);
                Assert.Equal(1, recorder.Count("RequireStartFirmwareUpload"));
            }
        }

        [Fact]
        public void DowngradeIsRefusedOnlyWithTheCheck()
        {
            using (UnitStandIn.Unit standIn = UnitFixture.StandIn("127.0.3.5", "N-8000 V1.10.00"))
            {
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.3.5");
                unit.SetFirmwarePath(FirmwareFile("N-8000 V1.9.99"));
                unit.FirmwareUpload(true);

                recorder.WaitFor("SetResult False");
                Assert.Equal(0, recorder.Count("RequireStartFirmwareUpload"));
                Assert.Equal("N-8000 V1.10.00", standIn.Version);

                unit.FirmwareUpload(false);
                recorder.WaitFor("SetResult True");
                Assert.Equal("N-8000 V1.9.99", standIn.Version);
            }
        }

        [Fact]
        public void RejectedFileFailsAfterTheRetries()
        {
            using (UnitStandIn.Unit standIn = UnitFixture.StandIn("127.0.3.6", "N-8000 V1.00.00"))
            {
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.3.6");
                string path = Path.GetTempFileName();
                File.WriteAllText(path, "N-8000EX");
                unit.SetFirmwarePath(path);
                unit.FirmwareUpload(false);

                recorder.WaitFor("SetResult False");
                unit.FileDownload(false, true, false);
                recorder.WaitFor("NotifyStreamLog");
                string streamLog = recorder.Texts["StreamLog"];
                int uploads = (streamLog.Length - streamLog.Replace("POST /cgi-bin/firmup.cgi", "").Length) / "POST /cgi-bin/firmup.cgi".Length;
                Assert.Equal(3, uploads);
                Assert.Equal("N-8000 V1.00.00", standIn.Version);
            }
        }

        [Fact]
        public void WrongPasswordOrNoUnitFails()
        {
            using (UnitFixture.StandIn("127.0.3.7", "N-8000 V1.00.00"))
            {
                N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.3.7");
                unit.SetSystemNameAndPassword(UnitFixture.SystemName, "4321");
                unit.GetFirmwareVersion();
                recorder.WaitFor("SetResult False");
                Assert.Equal(string.Empty, unit.FirmwareVersion);
            }

            N8000Equipment absent = UnitFixture.Registered(out Recorder absentRecorder, "127.0.3.8");
            absent.TimeAdjust();
            absentRecorder.WaitFor("SetResult False");
        }

        /// <summary>
        /// A firmware file whose header holds the model, the date and the version in three
        /// 16-byte blocks.
        /// </summary>
        private static string FirmwareFile(string version)
        {
            byte[] file = new byte[1024];
            Encoding.ASCII.GetBytes("N-8000EX").CopyTo(file, 0);
            Encoding.ASCII.GetBytes("12/14/2026 10:00").CopyTo(file, 16);
            Encoding.ASCII.GetBytes(version).CopyTo(file, 32);
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, file);
            return path;
        }
    }
}
