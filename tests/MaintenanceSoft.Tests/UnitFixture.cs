using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using MaintenanceSoft.BatchProcess;
using MaintenanceSoft.BatchProcess.NetworkCheck;
using MaintenanceSoft.ConditionCheck;
using MaintenanceSoft.N8000;
using MaintenanceSoft.SystemInfo;
using Xunit;

namespace MaintenanceSoft.Tests
{
    /// <summary>
    /// Helpers that set units up as Window1 and the views do, and a receiver that records what
    /// a unit reports.
    /// </summary>
    public static class UnitFixture
    {
        public const string SystemName = "Plant A";
        public const string Password = "1234";

        /// <summary>
        /// CgiControl and HttpListener block pool threads while they wait; with the tests run
        /// in parallel, Mono's pool would grow too slowly for their timeouts.
        /// </summary>
        static UnitFixture()
        {
            ThreadPool.SetMinThreads(64, 64);
        }

        /// <summary>
        /// Writes a system file with one unit per address, numbered from 1, and reads it.
        /// </summary>
        public static SystemFileReader System(params string[] addresses)
        {
            string path = Path.GetTempFileName();
            string text = "[SYSTEM]\nNAME=" + SystemName + "\nPASSWORD=" + Password + "\nPAGNODIGITS=3\nRESPONSEMODE=1\n";
            for (int i = 0; i < addresses.Length; i++)
            {
                text += "[EQUIPMENT]\nNUMBER=" + (i + 1) + "\nNAME=Unit " + (i + 1) + "\nTYPE=N-8000EX\nIPADDRESS=" + addresses[i]
                    + "\nSUBNETMASK=255.0.0.0\nSTATION=1,101,Lobby,N-8000RS\nSTATION=2,102,Office,N-8000RS\n";
            }
            File.WriteAllText(path, text);
            return new SystemFileReader(path);
        }

        public static Settings Settings()
        {
            Settings settings = new Settings();
            settings.Config.UseProxy = false;
            settings.Config.PingRequestSettings.Timeout = 1000;
            settings.Config.FirmwareUploadCheckProgressInterval = 100;
            settings.Config.FirmwareUploadResetCgiTimeout = 100;
            settings.Config.FirmwareUploadRetryResetCount = 2;
            return settings;
        }

        /// <summary>
        /// The unit with the given number, set up as Window1.InitSystemSettings and InitSettings
        /// do.
        /// </summary>
        public static N8000Equipment Unit(SystemFileReader system, int number, Settings settings)
        {
            SystemFileReader.Equipment equipment = system.Equipments[number - 1];
            N8000Equipment unit = new N8000Equipment();
            unit.SetEquipmentType(equipment.EquipmentType);
            unit.EquipmentName = equipment.EquipmentName;
            unit.EquipmentNumber = equipment.EquipmentNumber;
            unit.IPAddress = equipment.IPAddress;
            unit.SubnetMask = equipment.SubnetMask;
            unit.SetSystemNameAndPassword(system.SystemName, system.Password);
            unit.SetSystemInfo(system);
            unit.InitLanguage(new LanguageConfig());
            system.EquipmentsExceptNull.Add(equipment);
            unit.SetSettings(settings);
            return unit;
        }

        /// <summary>
        /// Unit 1 of a system with these addresses, with a recorder registered for every
        /// interface that the views provide.
        /// </summary>
        public static N8000Equipment Registered(out Recorder recorder, params string[] addresses)
        {
            N8000Equipment unit = Unit(System(addresses), 1, Settings());
            recorder = new Recorder();
            unit.SetProvidedInterface((IConditionCheckProvided)recorder);
            unit.SetProvidedInterface((INetworkStatusProvided)recorder);
            unit.SetProvidedInterface((IEquipmentInfoProvided)recorder);
            unit.SetProvidedInterface((IBatchProcessProvided)recorder);
            unit.SetProvidedInterface((ICgiConnectionFailedProvided)recorder);
            return unit;
        }

        public static UnitStandIn.Unit StandIn(string address, string version, params KeyValuePair<int, string>[] peers)
        {
            UnitStandIn.Unit unit = new UnitStandIn.Unit(address, SystemName, Password, version, peers.ToDictionary(peer => peer.Key, peer => peer.Value));
            unit.UpdateMilliseconds = 300;
            unit.Start();
            return unit;
        }

        /// <summary>
        /// Waits up to 15 seconds for the condition, and fails if it does not hold.
        /// </summary>
        public static void WaitUntil(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }
    }

    /// <summary>
    /// Records each call a unit makes on the interfaces the views provide, in order. Like
    /// EquipmentCtrlPanel it hands log reports to an AutoLogSave and answers PropertyUpdate by
    /// calling the unit's PropertyUpdate.
    /// </summary>
    public class Recorder : IConditionCheckProvided, INetworkStatusProvided, IEquipmentInfoProvided,
        IBatchProcessProvided, ICgiConnectionFailedProvided
    {
        private List<string> Calls = new List<string>();
        public Dictionary<string, string> Texts = new Dictionary<string, string>();
        public ObservableCollection<bool[]> NetResult;
        public AutoLogSave AutoLogSave;

        private void Add(string call)
        {
            lock (Calls)
            {
                Calls.Add(call);
                Monitor.PulseAll(Calls);
            }
        }

        /// <summary>
        /// Waits until the call has been recorded, and fails with the calls made if it is not.
        /// </summary>
        public void WaitFor(string call, int times = 1)
        {
            DateTime end = DateTime.Now.AddSeconds(15);
            lock (Calls)
            {
                while (Count(call) < times && DateTime.Now < end)
                {
                    Monitor.Wait(Calls, 100);
                }
                Assert.True(Count(call) >= times, call + " not among " + string.Join(", ", Calls));
            }
        }

        /// <summary>
        /// The calls so far.
        /// </summary>
        public string[] Made
        {
            get { lock (Calls) { return Calls.ToArray(); } }
        }

        public int Count(string call)
        {
            lock (Calls) { return Calls.Count(recorded => recorded == call); }
        }

        public void NotifyLoginResult(object sender) { Add("NotifyLoginResult"); }
        public void NotifyLoginError(object sender) { Add("NotifyLoginError"); }
        public void NotifyLogReport(object sender, N8000Protocol.RLogReport logReport)
        {
            if (AutoLogSave != null)
            {
                AutoLogSave.AddOperationLog((N8000Equipment)sender, logReport);
            }
            Add("NotifyLogReport");
        }
        public void TCPDisconnected(object sender) { Add("TCPDisconnected"); }
        public void TCPException(object sender) { Add("TCPException"); }
        public void PropertyUpdate(object sender)
        {
            ((N8000Equipment)sender).PropertyUpdate();
            Add("PropertyUpdate");
        }

        public void NotifyNetResult(ObservableCollection<bool[]> reports)
        {
            NetResult = reports;
            Add("NotifyNetResult");
        }
        public void TCPDisconnected(N8000Equipment equipment) { Add("Network.TCPDisconnected"); }
        public void TCPException(Exception e) { Add("Network.TCPException"); }

        void IEquipmentInfoProvided.NotifyPingResult(object sender) { Add("EquipmentInfo.NotifyPingResult"); }
        void IBatchProcessProvided.NotifyPingResult(object sender) { Add("BatchProcess.NotifyPingResult"); }
        public void NotifyCgiStateChanged(object sender) { Add("NotifyCgiStateChanged"); }
        public void NotifyFirmwareVersion(object sender, string version) { Texts["Version"] = version; Add("NotifyFirmwareVersion"); }
        public void NotifyOperationLog(object sender, object operationLog) { Texts["OperationLog"] = (string)operationLog; Add("NotifyOperationLog"); }
        public void NotifyStreamLog(object sender, object streamLog) { Texts["StreamLog"] = (string)streamLog; Add("NotifyStreamLog"); }
        public void NotifySettings(object sender, object settings) { Texts["Settings"] = (string)settings; Add("NotifySettings"); }
        /// <summary>
        /// As BatchProcessView does, though not on a UI thread: starts the upload.
        /// </summary>
        public void RequireStartFirmwareUpload(object sender)
        {
            Add("RequireStartFirmwareUpload");
            ((N8000Equipment)sender).FirmwareUpload();
        }

        public void SetResult(N8000Equipment equipment, bool result) { Add("SetResult " + result); }
    }
}
