using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MaintenanceSoft.ConditionCheck;
using MaintenanceSoft.N8000;
using MaintenanceSoft.NetworkCom;
using Xunit;

namespace MaintenanceSoft.Tests
{
    public class RemoteControlTests
    {
        [Fact]
        public void ConditionCheckShowsAndSavesTheOperationLog()
        {
            SystemFileReader system = UnitFixture.System("127.0.1.1");
            Settings settings = UnitFixture.Settings();
            // A new folder that ends in a separator, since the path check joins it straight to the
            // file name.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            settings.Config.FileDownloadSettings.OperationLogDownloadDirectory = folder;
            N8000Equipment unit = UnitFixture.Unit(system, 1, settings);
            // With an AutoLogSave, the recorder saves each log report as it records it.
            Recorder recorder = new Recorder { AutoLogSave = new AutoLogSave() };
            recorder.AutoLogSave.SetSettings(settings);
            recorder.AutoLogSave.SetSystemInfo(system);
            // Only the condition-check interface is registered, so Made lists only its calls.
            unit.SetProvidedInterface((IConditionCheckProvided)recorder);

            using (UnitStandIn.Unit standIn = UnitFixture.StandIn("127.0.1.1", "N-8000 V1.00.00"))
            {
                standIn.AddEvent(1003, "1:1", "1:2", "NONE", 0);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.ConditionCheck);
                recorder.WaitFor("NotifyLogReport");
                standIn.AddEvent(4000, "127.0.0.9", "NONE", "NONE", 0);
                // The recorder answers each PropertyUpdate by calling the unit's PropertyUpdate;
                // waiting for the second means both events have been through it.
                recorder.WaitFor("PropertyUpdate", 2);

                Assert.Equal(TCPControl.TCPCtrlState.Connected, unit.StateTCP);
                Assert.Equal(new[] { "NotifyLoginResult", "NotifyLogReport", "PropertyUpdate", "NotifyLogReport", "PropertyUpdate" }, recorder.Made);
                Assert.Equal(2, unit.RLogReportBindingSources.Count);
                RLogReportBindingSource first = unit.RLogReportBindingSources[0];
                Assert.Equal("Exchange", first.Category);
                Assert.Equal("Conversation start", first.Contents);
                Assert.Equal("1:1", first.Line1_Line);
                Assert.Equal("101", first.Line1_Number);
                Assert.Equal("Office", first.Line2_Name);
                Assert.Equal("Remote", unit.RLogReportBindingSources[1].Category);

                string[] saved = File.ReadAllLines(unit.OperationLogFilePath);
                Assert.StartsWith(folder + "auto_[1]Unit 1_", unit.OperationLogFilePath);
                // Two events give three lines: one extra line, then one line per event.
                Assert.Equal(3, saved.Length);
                // Fields are tab-separated, and LINE3=NONE is saved as -.
                Assert.EndsWith("\tExchange\tConversation start\t1:1\t1:2\t-", saved[1]);
                Assert.Contains("\tRemote\t", saved[2]);

                // Two events of one second; after Disconnect and Connect the unit sends its
                // stored log again, and the saved files still hold each event once.
                UnitFixture.WaitUntil(() => standIn.Clock.Millisecond < 500);
                // With the clock in the first half of a second, this event and the next share one
                // timestamp.
                standIn.AddEvent(1003, "1:3", "NONE", "NONE", 0);
                standIn.AddEvent(1003, "1:4", "NONE", "NONE", 0);
                // Four reports: the two earlier events and these two.
                recorder.WaitFor("NotifyLogReport", 4);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Logout);
                // The disconnect must be seen before logging in again.
                recorder.WaitFor("TCPDisconnected");
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.ConditionCheck);
                // Eight: the first four, then all four sent again after reconnecting.
                recorder.WaitFor("NotifyLogReport", 8);
                standIn.AddEvent(1003, "1:5", "NONE", "NONE", 0);
                recorder.WaitFor("NotifyLogReport", 9);

                IEnumerable<string> savedLines = Directory.GetFiles(folder).OrderBy(file => file, StringComparer.Ordinal)
                    .SelectMany(File.ReadAllLines).Where(line => !line.StartsWith("/*"));
                Assert.Equal(new[] { "1:1", "127.0.0.9", "1:3", "1:4", "1:5" }, savedLines.Select(line => line.Split('\t')[3]));
            }
        }

        [Fact]
        public void CallinListKeepsOneEntryPerStationWithCallers()
        {
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.1.2");

            using (UnitStandIn.Unit standIn = UnitFixture.StandIn("127.0.1.2", "N-8000 V1.00.00"))
            {
                // Station 1:1 with one caller, 1:2.
                standIn.SetCallins("1:1", "1:2 0");
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.ConditionCheck);
                UnitFixture.WaitUntil(() => unit.RCallinReportBindingSources.Count == 1);

                standIn.SetCallins("1:2", "P007 0");
                // 1:1 is reported again, now with an added caller P005.
                standIn.SetCallins("1:1", "1:2 0", "P005 20");
                recorder.WaitFor("PropertyUpdate", 3);
                // One entry per station in line order, although 1:1 was reported twice.
                Assert.Equal(new[] { "1:1", "1:2" }, unit.RCallinReportBindingSources.Select(station => station.StationLine));
                RCallinReportBindingSource lobby = unit.RCallinReportBindingSources[0];
                Assert.Equal("Lobby", lobby.StationName);
                Assert.Equal("P005", lobby.EmergencyCallingStationsLine);
                // Caller 1:2 shows as station number 102, led by a comma and a space.
                Assert.Equal(", 102", lobby.CallingStationsNumber);
                Assert.Equal(1, lobby.StationLineNumber.Equipment);
                Assert.Equal("P007", unit.RCallinReportBindingSources[1].CallingStationsLine);

                // A report with no callers takes station 1:1 off the list.
                standIn.SetCallins("1:1");
                recorder.WaitFor("PropertyUpdate", 4);
                Assert.Equal(new[] { "1:2" }, unit.RCallinReportBindingSources.Select(station => station.StationLine));
            }
        }

        [Fact]
        public void DisplayConditionRequestsAndEndsReportsDuringACheck()
        {
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.1.9");

            using (UnitFixture.StandIn("127.0.1.9", "N-8000 V1.00.00"))
            {
                // The expected commands show what each condition sends: with the first, callin and
                // line requests follow the log request; switching to the second sends R_LINE_END
                // and R_LINK_REQ.
                unit.SetDisplayCondition(true, false, false);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.ConditionCheck);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.NetworkCheck);
                recorder.WaitFor("NotifyNetResult");
                unit.SetDisplayCondition(false, true, false);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.NetworkCheck);
                recorder.WaitFor("NotifyNetResult", 2);
                // The downloaded stream log is where the sent commands are read from.
                unit.FileDownload(false, true, false);
                recorder.WaitFor("NotifyStreamLog");

                // Each line loses its first 20 characters, a fixed-width lead, and only R_
                // commands are kept.
                string[] commands = recorder.Texts["StreamLog"].Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(line => line.Substring(20)).Where(line => line.StartsWith("R_")).ToArray();
                Assert.Equal(new[] { "R_MNG_REQ Plant A", "R_LOG_REQ", "R_CALLIN_REQ", "R_LINE_REQ", "R_NET_REQ", "R_LINE_END", "R_LINK_REQ", "R_NET_REQ" }, commands);
            }
        }

        [Fact]
        public void WrongSystemNameIsALoginError()
        {
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.1.3");
            unit.SetSystemNameAndPassword("Plant B", UnitFixture.Password);

            using (UnitFixture.StandIn("127.0.1.3", "N-8000 V1.00.00"))
            {
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                recorder.WaitFor("Network.TCPDisconnected");
                // A refused login gives the login error, then the disconnect on both the
                // condition-check and network interfaces.
                Assert.Equal(new[] { "NotifyLoginError", "TCPDisconnected", "Network.TCPDisconnected" }, recorder.Made);
                Assert.Equal(TCPControl.TCPCtrlState.Idle, unit.StateTCP);
            }
        }

        [Fact]
        public void NetworkCheckMarksThePeersThatAnswered()
        {
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.1.4", "127.0.1.5", "127.0.1.6");

            using (UnitFixture.StandIn("127.0.1.4", "N-8000 V1.00.00",
                new KeyValuePair<int, string>(2, "127.0.1.5"), new KeyValuePair<int, string>(3, "127.0.1.6")))
            using (UnitFixture.StandIn("127.0.1.5", "N-8000 V1.00.00"))
            {
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.NetworkCheck);
                recorder.WaitFor("NotifyNetResult");

                bool[] report = Assert.Single(recorder.NetResult);
                // Only index 1, peer 2, is marked; peer 3 never answers.
                Assert.Equal(new[] { 1 }, Enumerable.Range(0, report.Length).Where(i => report[i]));
            }
        }

        [Fact]
        public void LogoutDisconnectsAndTheUnitCanLogInAgain()
        {
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.1.7");

            using (UnitFixture.StandIn("127.0.1.7", "N-8000 V1.00.00"))
            {
                // A logout before any login adds nothing to Made, as the list below shows.
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Logout);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Logout);
                recorder.WaitFor("TCPDisconnected");
                Assert.Equal(TCPControl.TCPCtrlState.Idle, unit.StateTCP);

                unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                recorder.WaitFor("NotifyLoginResult", 2);
                Assert.Equal(new[] { "NotifyLoginResult", "TCPDisconnected", "Network.TCPDisconnected", "NotifyLoginResult" }, recorder.Made);
                Assert.Equal(TCPControl.TCPCtrlState.Connected, unit.StateTCP);
            }
        }

        [Fact]
        public void UnitWithoutAnAnswerGivesTCPException()
        {
            // Nothing listens at this address, so the connection fails.
            N8000Equipment unit = UnitFixture.Registered(out Recorder recorder, "127.0.1.8");

            unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
            unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.ConditionCheck);

            recorder.WaitFor("Network.TCPException");
            // The failure is reported once on each interface, and the ConditionCheck request adds
            // nothing.
            Assert.Equal(new[] { "TCPException", "Network.TCPException" }, recorder.Made);
            Assert.Equal(TCPControl.TCPCtrlState.Idle, unit.StateTCP);

            // A unit that resets the connection once it has the login request.
            TcpListener listener = new TcpListener(IPAddress.Parse("127.0.1.8"), UnitStandIn.Unit.RemoteControlPort);
            // Started before Login so the connection attempt is accepted.
            listener.Start();
            unit.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
            using (Socket socket = listener.AcceptSocket())
            {
                socket.Receive(new byte[1460]);
                // Linger on with a zero timeout makes closing the socket reset the connection
                // instead of closing it normally.
                socket.LingerState = new LingerOption(true, 0);
            }
            listener.Stop();

            recorder.WaitFor("Network.TCPException", 2);
            // A reset after the login request is reported like the refused connection: one more
            // pair.
            Assert.Equal(new[] { "TCPException", "Network.TCPException", "TCPException", "Network.TCPException" }, recorder.Made);
            Assert.Equal(TCPControl.TCPCtrlState.Idle, unit.StateTCP);
        }
    }
}
