/*
 * Drives one exchange unit over three independent channels: a TCP remote-control session, CGI web
 * requests, and ping. Public calls only enqueue work, and each queued job blocks on tcpFinished or
 * cgiFinished until the controllers' callbacks set them, so asynchronous replies become sequential
 * steps. Protocol reports arrive off the UI thread and are buffered under a lock in the arrived
 * lists until PropertyUpdate moves them into the bound collections. A condition check needs a
 * successful Login first, and FirmwareUpload() reads the path stored by SetFirmwarePath.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using MaintenanceSoft.BatchProcess;
using MaintenanceSoft.BatchProcess.NetworkCheck;
using MaintenanceSoft.ConditionCheck;
using MaintenanceSoft.NetworkCom;
using MaintenanceSoft.SystemInfo;

namespace MaintenanceSoft.N8000
{
    /// <summary>
    /// One unit of the exchange. Remote-control requests go in order through N8000Protocol over
    /// a TCPControl (port 5001, its default), and batch jobs go in order over a CgiControl to the
    /// unit's web CGI; each runs on a thread of its own, never on the caller's. Results come back
    /// through the provided interfaces with this object as sender.
    /// </summary>
    public class N8000Equipment : IEquipmentInfoRequired, IBatchProcessRequired, ICgiConnectionFailedRequired,
        INetworkStatusRequired, IConditionCheckRequired, IMultilingual, INotifyPropertyChanged,
        IN8000ProtocolRequired, ITcpControlRequired, ICgiControlRequired, IPingControlRequired
    {
        /// <summary>
        /// Requests ProcessingRequest accepts; each is turned into one or more N8000Protocol
        /// requests inside its queued job.
        /// </summary>
        public enum ReceptibleRequest
        {
            Login,
            Logout,
            ConditionCheck,
            NetworkCheck
        }

        public enum DisplayMode
        {
            Line,
            Number,
            Name
        }

        /// <summary>
        /// None until a ping check ends or after ClearResult; SetPingResult is the only place that
        /// sets Success or Failure.
        /// </summary>
        public enum PingResult
        {
            None,
            Success,
            Failure
        }

        #region Properties

        public string EquipmentName { get; set; }
        public short EquipmentNumber { get; set; }
        public string EquipmentType { get; private set; }
        public string IPAddress { get; set; }
        public string SubnetMask { get; set; }
        /// <summary>
        /// This object's own view of the session. Connecting is set by ProcessLogin, Connected only
        /// after a successful login reply, and Idle on disconnect or exception. Logout consults
        /// tcpControl.GetState() instead, so the two can differ.
        /// </summary>
        public TCPControl.TCPCtrlState StateTCP { get; private set; }
        public PingResult PingCheckResult { get; private set; }

        private string pingReply = string.Empty;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged; the same holds
        /// for FirmwareVersion and IsChecked.
        /// </summary>
        public string PingReply
        {
            get { return pingReply; }
            private set { pingReply = value; OnPropertyChanged("PingReply"); }
        }

        private string firmwareVersion = string.Empty;
        /// <summary>
        /// Holds the trimmed body of the last successful version.cgi request and is set from the
        /// CGI job thread.
        /// </summary>
        public string FirmwareVersion
        {
            get { return firmwareVersion; }
            private set { firmwareVersion = value; OnPropertyChanged("FirmwareVersion"); }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        /// <summary>
        /// The file AutoLogSave writes this unit's operation log to; empty until it starts one.
        /// </summary>
        public string OperationLogFilePath { get; set; }

        /// <summary>
        /// Bound to the views' lists, so they change only in PropertyUpdate, on the UI thread.
        /// </summary>
        public ObservableCollection<RLogReportBindingSource> RLogReportBindingSources { get; private set; }
        /// <summary>
        /// Holds one entry per station, replaced or removed as new call-in reports for that station
        /// arrive.
        /// </summary>
        public ObservableCollection<RCallinReportBindingSource> RCallinReportBindingSources { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Relative paths handed to CgiControl, which also gets the unit's address from CgiRequest
        /// before each request.
        /// </summary>
        private const string versionCgi = "cgi-bin/version.cgi";
        private const string clockCgi = "cgi-bin/clock.cgi";
        private const string operationLogCgi = "cgi-bin/oplog.cgi";
        private const string streamLogCgi = "cgi-bin/strmlog.cgi";
        private const string settingsCgi = "cgi-bin/setting.cgi";
        private const string firmwareUploadCgi = "cgi-bin/firmup.cgi";
        private const string firmwareUploadStatusCgi = "cgi-bin/firmup_status.cgi";

        /// <summary>
        /// The constructor registers this object with each of these, so their results come back
        /// through the Required-interface methods below.
        /// </summary>
        private N8000Protocol protocol;
        private TCPControl tcpControl;
        private CgiControl cgiControl;
        private PingControl pingControl;

        private Settings settings;
        private SystemFileReader systemInfo;
        /// <summary>
        /// The system name goes to the protocol and, with the password, is sent as credentials on
        /// every CGI request.
        /// </summary>
        private string systemName = string.Empty;
        private string password = string.Empty;
        /// <summary>
        /// Stored by SetFirmwarePath and read by both FirmwareUpload overloads and
        /// ReadFirmwareFileVersion.
        /// </summary>
        private string firmwarePath = string.Empty;
        private DisplayMode Mode { get; set; }
        /// <summary>
        /// Report kinds wanted. They are requested when a condition check starts and toggled live
        /// by SetDisplayCondition.
        /// </summary>
        private bool isLine, isLink, isContact;
        /// <summary>
        /// True from ProcessConditionCheck until TcpDisconnected or TcpException. While it is true,
        /// SetDisplayCondition sends changes at once.
        /// </summary>
        private bool isChecking;
        /// <summary>
        /// Counts the attempts made in the current ping check and is reset by StartPingCheck.
        /// </summary>
        private int pingCount;

        /// <summary>
        /// Any of these may be null. Where a method copies one into a local before the null check,
        /// the check and the call see the same reference even if it is replaced meanwhile.
        /// </summary>
        private IEquipmentInfoProvided itsEquipmentInfoProvided;
        private IConditionCheckProvided itsConditionCheckProvided;
        private IBatchProcessProvided itsBatchProcessProvided;
        private ICgiConnectionFailedProvided itsCgiConnectionFailedProvided;
        private INetworkStatusProvided itsNetworkStatusProvided;

        /// <summary>
        /// Remote-control requests and CGI jobs each run in order, one at a time.
        /// </summary>
        private Queue<Action> requestQueue = new Queue<Action>();
        /// <summary>
        /// The two queues are separate, so a CGI job and a remote-control request can run at the
        /// same time. Each queue has at most one worker thread.
        /// </summary>
        private Queue<Action> cgiJobQueue = new Queue<Action>();
        /// <summary>
        /// Set when the login is answered or the connection ends.
        /// </summary>
        private ManualResetEvent tcpFinished = new ManualResetEvent(false);
        /// <summary>
        /// Set when CgiControl answers the request that waits, with the body in cgiReceived.
        /// </summary>
        private AutoResetEvent cgiFinished = new AutoResetEvent(false);
        /// <summary>
        /// Written by a CgiControl callback and read by the job waiting in CgiRequest; null means
        /// the request failed. Only jobs on cgiJobQueue call CgiRequest, so one request waits at a
        /// time.
        /// </summary>
        private string cgiReceived;

        /// <summary>
        /// Reports that arrived off the UI thread and wait for PropertyUpdate.
        /// </summary>
        private List<RLogReportBindingSource> arrivedLogReports = new List<RLogReportBindingSource>();
        /// <summary>
        /// The bool is true when the station's report lists callers. False tells PropertyUpdate to
        /// remove the station's entry.
        /// </summary>
        private List<KeyValuePair<RCallinReportBindingSource, bool>> arrivedCallinReports = new List<KeyValuePair<RCallinReportBindingSource, bool>>();
        /// <summary>
        /// Set by ProcessConditionCheck and consumed by PropertyUpdate, so the bound collections
        /// are emptied on the UI thread. This flag and both arrived lists are guarded by the lock
        /// on arrivedLogReports.
        /// </summary>
        private bool clearReports;

        #endregion

        public N8000Equipment()
        {
            EquipmentName = string.Empty;
            EquipmentType = string.Empty;
            IPAddress = string.Empty;
            SubnetMask = string.Empty;
            StateTCP = TCPControl.TCPCtrlState.Idle;
            PingCheckResult = PingResult.None;
            OperationLogFilePath = string.Empty;
            RLogReportBindingSources = new ObservableCollection<RLogReportBindingSource>();
            RCallinReportBindingSources = new ObservableCollection<RCallinReportBindingSource>();
            // Gives settings a value until SetSettings replaces it.
            settings = new Settings();

            protocol = new N8000Protocol();
            protocol.SetRequiredInterface(this);
            tcpControl = new TCPControl();
            tcpControl.SetRequiredInterface(this);
            cgiControl = new CgiControl();
            cgiControl.SetRequiredInterface(this);
            pingControl = new PingControl();
            pingControl.SetRequiredInterface(this);
        }

        /// <summary>
        /// The unit's number and name, as the lists show it.
        /// </summary>
        public override string ToString()
        {
            // For example, number 3 and name "Lobby" give "[3] Lobby".
            return "[" + EquipmentNumber + "] " + EquipmentName;
        }

        #region Settings

        public void SetEquipmentType(string type)
        {
            EquipmentType = type;
        }

        public string GetEquipmentType()
        {
            return EquipmentType;
        }

        /// <summary>
        /// Only the system name reaches the protocol; the password is used solely by CgiRequest.
        /// </summary>
        public void SetSystemNameAndPassword(string systemName, string password)
        {
            this.systemName = systemName;
            this.password = password;
            protocol.SetSystemName(systemName);
        }

        public void SetSystemInfo(SystemFileReader system)
        {
            systemInfo = system;
        }

        public void SetSettings(Settings settings)
        {
            this.settings = settings;
        }

        public void InitLanguage(LanguageConfig lngConfig)
        {
            // A null config leaves the protocol's language as it was.
            if (lngConfig != null)
            {
                protocol.SetLanguage(lngConfig);
            }
        }

        /// <summary>
        /// The panels apply the mode themselves; the unit only keeps it.
        /// </summary>
        public void SetDisplayMode(DisplayMode mode)
        {
            Mode = mode;
        }

        /// <summary>
        /// While a condition check runs, a report kind that is switched on is requested and one
        /// that is switched off is ended.
        /// </summary>
        public void SetDisplayCondition(bool isLine, bool isLink, bool isContact)
        {
            // Outside a check the flags are only stored, and ProcessConditionCheck sends them when
            // the next check starts.
            if (isChecking)
            {
                // For example, isLine going from false to true sends LineReq, true to false sends
                // LineEnd, and an unchanged flag sends nothing.
                SendChange(this.isLine, isLine, N8000Protocol.ReceptibleRequest.LineReq, N8000Protocol.ReceptibleRequest.LineEnd);
                SendChange(this.isLink, isLink, N8000Protocol.ReceptibleRequest.LinkReq, N8000Protocol.ReceptibleRequest.LinkEnd);
                SendChange(this.isContact, isContact, N8000Protocol.ReceptibleRequest.ContactReq, N8000Protocol.ReceptibleRequest.ContactEnd);
            }
            this.isLine = isLine;
            this.isLink = isLink;
            this.isContact = isContact;
        }

        private void SendChange(bool before, bool now, N8000Protocol.ReceptibleRequest request, N8000Protocol.ReceptibleRequest end)
        {
            if (before != now)
            {
                // Sent directly on the caller's thread, not through requestQueue.
                Send(now ? request : end);
            }
        }

        public void SetProvidedInterface(IEquipmentInfoProvided equipmentInfoProvided)
        {
            itsEquipmentInfoProvided = equipmentInfoProvided;
        }

        public void SetProvidedInterface(IConditionCheckProvided conditionCheckProvided)
        {
            itsConditionCheckProvided = conditionCheckProvided;
        }

        public void SetProvidedInterface(IBatchProcessProvided batchProcessProvided)
        {
            itsBatchProcessProvided = batchProcessProvided;
        }

        public void SetProvidedInterface(ICgiConnectionFailedProvided cgiConnectionFailedProvided)
        {
            itsCgiConnectionFailedProvided = cgiConnectionFailedProvided;
        }

        public void SetProvidedInterface(INetworkStatusProvided networkStatusProvided)
        {
            itsNetworkStatusProvided = networkStatusProvided;
        }

        public void SetCheck(bool onoff)
        {
            IsChecked = onoff;
        }

        public bool GetCheck()
        {
            return IsChecked;
        }

        public bool CheckMyIPAddress(string ipAddress)
        {
            // Compares the strings exactly without parsing either address, and a null argument
            // never matches.
            return ipAddress != null && ipAddress == IPAddress;
        }

        #endregion

        #region Remote control

        /// <summary>
        /// Queues the request behind those still running, so a Login is answered before the
        /// ConditionCheck that follows it is sent.
        /// </summary>
        public void ProcessingRequest(ReceptibleRequest request)
        {
            // The delegate captures request, so the value passed here is the one handled when the
            // job eventually runs.
            RunInOrder(requestQueue, delegate
            {
                switch (request)
                {
                    case ReceptibleRequest.Login:
                        ProcessLogin();
                        break;
                    case ReceptibleRequest.Logout:
                        // The unit closes the connection on R_MNG_END; one that has not closed
                        // it within a second is disconnected. Nothing is done when Idle.
                        if (tcpControl.GetState() != TCPControl.TCPCtrlState.Idle)
                        {
                            // Reset first, so a Set left over from an earlier login or disconnect
                            // does not end the wait at once.
                            tcpFinished.Reset();
                            Send(N8000Protocol.ReceptibleRequest.Logout);
                            // Returns when TcpDisconnected or TcpException sets the event, or
                            // after the timeout. Disconnect is called either way.
                            tcpFinished.WaitOne(1000);
                            tcpControl.Disconnect();
                        }
                        break;
                    case ReceptibleRequest.ConditionCheck:
                        ProcessConditionCheck();
                        break;
                    case ReceptibleRequest.NetworkCheck:
                        // Does not wait; the answer comes later through NotifyNetReport, and the
                        // job ends at once.
                        Send(N8000Protocol.ReceptibleRequest.NetReq);
                        break;
                }
            });
        }

        public void Login()
        {
            ProcessingRequest(ReceptibleRequest.Login);
        }

        public void Logout()
        {
            ProcessingRequest(ReceptibleRequest.Logout);
        }

        /// <summary>
        /// Connects and sends R_MNG_REQ, then waits until the unit answers, the connection fails
        /// or it closes.
        /// </summary>
        private void ProcessLogin()
        {
            // A second Login while Connecting or Connected returns without connecting again.
            if (StateTCP != TCPControl.TCPCtrlState.Idle)
            {
                return;
            }
            // Set before connecting, so a Login queued meanwhile sees a non-Idle state.
            StateTCP = TCPControl.TCPCtrlState.Connecting;
            tcpFinished.Reset();
            tcpControl.SetIPAddress(IPAddress);
            tcpControl.Connect();
            // Waits without a timeout, holding the queue's worker thread until NotifyLoginResult
            // succeeds or the connection ends. A failed login disconnects, and TcpDisconnected
            // then releases this wait. Later requests stay queued behind it.
            tcpFinished.WaitOne();
        }

        private void ProcessConditionCheck()
        {
            // Without a successful login nothing is sent and isChecking stays unchanged.
            if (StateTCP != TCPControl.TCPCtrlState.Connected)
            {
                return;
            }
            // The unit sends its stored log again, so the lists start over.
            lock (arrivedLogReports)
            {
                clearReports = true;
                arrivedLogReports.Clear();
                arrivedCallinReports.Clear();
            }
            // AutoLogSave then resumes from its latest file instead of saving the log again.
            OperationLogFilePath = string.Empty;
            isChecking = true;
            Send(N8000Protocol.ReceptibleRequest.LogReq);
            // Call-in reports are requested only in response mode 1; otherwise none arrive.
            if (systemInfo != null && systemInfo.ResponseMode == 1)
            {
                Send(N8000Protocol.ReceptibleRequest.CallinReq);
            }
            // Passing false as the earlier state requests each kind that is switched on now, and
            // sends nothing for a kind that is off.
            SendChange(false, isLine, N8000Protocol.ReceptibleRequest.LineReq, N8000Protocol.ReceptibleRequest.LineEnd);
            SendChange(false, isLink, N8000Protocol.ReceptibleRequest.LinkReq, N8000Protocol.ReceptibleRequest.LinkEnd);
            SendChange(false, isContact, N8000Protocol.ReceptibleRequest.ContactReq, N8000Protocol.ReceptibleRequest.ContactEnd);
        }

        private void Send(N8000Protocol.ReceptibleRequest request)
        {
            // Does not check StateTCP, so callers decide whether the session is up.
            tcpControl.SendMessage(protocol.GetMessage(request));
        }

        /// <summary>
        /// Moves the reports that arrived since the last call into the bound collections. Called
        /// on the UI thread after IConditionCheckProvided.PropertyUpdate.
        /// </summary>
        public void PropertyUpdate()
        {
            // The lock is held while the collections change, so arrival callbacks on other threads
            // wait until the update is done.
            lock (arrivedLogReports)
            {
                // Clearing comes first, so reports that arrived after a new check started are
                // added to the emptied lists.
                if (clearReports)
                {
                    RLogReportBindingSources.Clear();
                    RCallinReportBindingSources.Clear();
                    clearReports = false;
                }
                foreach (RLogReportBindingSource report in arrivedLogReports)
                {
                    RLogReportBindingSources.Add(report);
                }
                arrivedLogReports.Clear();

                // The entry of a station is replaced by its latest report, or removed when that
                // report has no callers.
                foreach (KeyValuePair<RCallinReportBindingSource, bool> report in arrivedCallinReports)
                {
                    // Defaults to Count, so a station not yet listed is appended at the end.
                    int index = RCallinReportBindingSources.Count;
                    for (int i = 0; i < RCallinReportBindingSources.Count; i++)
                    {
                        // Matches by StationLine. For example, with [A, B, C] and a report for B
                        // that has callers, B is removed at index 1 and the new entry inserted
                        // there. Without callers, B is only removed. A new station D with callers
                        // goes to index 3, and one without callers changes nothing.
                        if (RCallinReportBindingSources[i].StationLine == report.Key.StationLine)
                        {
                            index = i;
                            RCallinReportBindingSources.RemoveAt(i);
                            break;
                        }
                    }
                    if (report.Value)
                    {
                        RCallinReportBindingSources.Insert(index, report.Key);
                    }
                }
                arrivedCallinReports.Clear();
            }
        }

        private void NotifyArrival()
        {
            // Asks the view to call PropertyUpdate on its own thread.
            IConditionCheckProvided provided = itsConditionCheckProvided;
            if (provided != null)
            {
                provided.PropertyUpdate(this);
            }
        }

        #endregion

        #region IN8000ProtocolRequired

        /// <summary>
        /// Called by the protocol while it analyzes data passed in through TcpReceive.
        /// </summary>
        public void NotifyLoginResult(N8000Protocol.LoginState state)
        {
            IConditionCheckProvided provided = itsConditionCheckProvided;
            if (state == N8000Protocol.LoginState.Success)
            {
                // Set before notifying and before releasing ProcessLogin, so a queued
                // ConditionCheck finds the state Connected.
                StateTCP = TCPControl.TCPCtrlState.Connected;
                if (provided != null)
                {
                    provided.NotifyLoginResult(this);
                }
                // Releases the login job waiting in ProcessLogin.
                tcpFinished.Set();
            }
            else
            {
                if (provided != null)
                {
                    provided.NotifyLoginError(this);
                }
                // TcpDisconnected ends the login.
                tcpControl.Disconnect();
            }
        }

        public void NotifyLogReport(N8000Protocol.RLogReport report)
        {
            IConditionCheckProvided provided = itsConditionCheckProvided;
            if (provided != null)
            {
                provided.NotifyLogReport(this, report);
            }
            lock (arrivedLogReports)
            {
                // The event description is looked up by report number when the report arrives, not
                // when it is shown.
                arrivedLogReports.Add(new RLogReportBindingSource(report, systemInfo, protocol.GetEventInfo(report.No)));
            }
            // Called after the lock is released, so the view's handler never runs while the lock
            // is held.
            NotifyArrival();
        }

        /// <summary>
        /// The protocol clears the station and the reports after this call, so the station is
        /// copied and the binding source, which reads the reports, is built here.
        /// </summary>
        public void NotifyCallinReport(N8000Protocol.LineNumber stnNumber, ObservableCollection<N8000Protocol.RCallinReport> reports)
        {
            N8000Protocol.LineNumber station = new N8000Protocol.LineNumber();
            station.SetValue(0 <= stnNumber.Paging ? "P" + stnNumber.Paging : 0 < stnNumber.Equipment ? stnNumber.Equipment + ":" + stnNumber.Line : stnNumber.IPAddress);
            lock (arrivedLogReports)
            {
                // reports.Count is read here, before the protocol clears the list.
                arrivedCallinReports.Add(new KeyValuePair<RCallinReportBindingSource, bool>(
                    new RCallinReportBindingSource(station, reports, systemInfo), reports.Count > 0));
            }
            NotifyArrival();
        }

        public void NotifyNetReport(ObservableCollection<bool[]> reports)
        {
            INetworkStatusProvided provided = itsNetworkStatusProvided;
            if (provided != null)
            {
                // The collection is copied, but the bool arrays inside are the same objects.
                provided.NotifyNetResult(new ObservableCollection<bool[]>(reports));
            }
        }

        // No view shows these reports.
        public void NotifyLinkReport(N8000Protocol.RLinkReport report) { }
        public void NotifyLineReport(N8000Protocol.RLineReport report) { }
        public void NotifyContactReport(N8000Protocol.RContactReport report) { }
        public void NotifyCallinResult(N8000Protocol.CallinState state) { }
        public void N8000ProtocolException(Exception e) { }

        #endregion

        #region ITcpControlRequired

        public void TcpConnected()
        {
            // The login answer comes back through NotifyLoginResult.
            Send(N8000Protocol.ReceptibleRequest.Login);
        }

        public void TcpDisconnected()
        {
            // Resetting to Idle lets a later Login connect again, and clearing isChecking stops
            // SetDisplayCondition from sending.
            StateTCP = TCPControl.TCPCtrlState.Idle;
            isChecking = false;
            IConditionCheckProvided provided = itsConditionCheckProvided;
            if (provided != null)
            {
                provided.TCPDisconnected(this);
            }
            INetworkStatusProvided networkStatus = itsNetworkStatusProvided;
            if (networkStatus != null)
            {
                networkStatus.TCPDisconnected(this);
            }
            // Also ends the wait in ProcessLogin or in a Logout job.
            tcpFinished.Set();
        }

        public void TcpReceive(byte[] recvMessage)
        {
            // The protocol's results come back through the IN8000ProtocolRequired methods above.
            protocol.AnalyzeMessage(recvMessage);
        }

        public void TcpException(Exception e)
        {
            // Resets the same state as TcpDisconnected. The network-status side receives the
            // exception itself, while the condition-check side receives only this object.
            StateTCP = TCPControl.TCPCtrlState.Idle;
            isChecking = false;
            IConditionCheckProvided provided = itsConditionCheckProvided;
            if (provided != null)
            {
                provided.TCPException(this);
            }
            INetworkStatusProvided networkStatus = itsNetworkStatusProvided;
            if (networkStatus != null)
            {
                networkStatus.TCPException(e);
            }
            tcpFinished.Set();
        }

        #endregion

        #region Ping

        /// <summary>
        /// Pings the unit up to PingRequestSettings.Count times; any reply succeeds.
        /// </summary>
        public void StartPingCheck()
        {
            // Starts a new count; the first attempt is made right away.
            pingCount = 0;
            SendPing();
        }

        private void SendPing()
        {
            // Counted before starting, so pingCount equals the number of attempts made.
            pingCount++;
            pingControl.Start(IPAddress, settings.Config.PingRequestSettings.Timeout);
        }

        public void PingCompleted(PingCompletedEventArgs e)
        {
            // For example, with Count 3, failed attempts 1 and 2 each trigger another ping, and a
            // third failure reports Failure. A Count of 0 or 1 allows a single attempt.
            if (e.Error == null && e.Reply != null && e.Reply.Status == IPStatus.Success)
            {
                SetPingResult(PingResult.Success, e.Reply.Status.ToString());
            }
            else if (pingCount < settings.Config.PingRequestSettings.Count)
            {
                SendPing();
            }
            else
            {
                // The reply text is the last reply's status, otherwise the error message,
                // otherwise empty.
                SetPingResult(PingResult.Failure, e.Reply != null ? e.Reply.Status.ToString() : e.Error != null ? e.Error.Message : string.Empty);
            }
        }

        public void PingException(Exception e)
        {
            SetPingResult(PingResult.Failure, e.Message);
        }

        /// <summary>
        /// Both the equipment-info view and the batch process are told of the result.
        /// </summary>
        private void SetPingResult(PingResult result, string reply)
        {
            PingCheckResult = result;
            PingReply = reply;
            IEquipmentInfoProvided equipmentInfo = itsEquipmentInfoProvided;
            if (equipmentInfo != null)
            {
                equipmentInfo.NotifyPingResult(this);
            }
            IBatchProcessProvided batchProcess = itsBatchProcessProvided;
            if (batchProcess != null)
            {
                batchProcess.NotifyPingResult(this);
            }
        }

        public void ClearResult(ClearParameter param)
        {
            // ClearParameter.FirmwareVersion clears only the version and ClearParameter.Ping only
            // the ping result; any other value clears both.
            if (param != ClearParameter.FirmwareVersion)
            {
                PingCheckResult = PingResult.None;
                PingReply = string.Empty;
            }
            if (param != ClearParameter.Ping)
            {
                FirmwareVersion = string.Empty;
            }
        }

        #endregion

        #region Batch jobs over the web CGI

        public void GetFirmwareVersion()
        {
            RunInOrder(cgiJobQueue, delegate
            {
                // ReadFirmwareVersion reports the version itself, and SetResult reports only
                // whether the request succeeded.
                SetResult(ReadFirmwareVersion() != null);
            });
        }

        /// <summary>
        /// Sets the unit's clock to this computer's date and time.
        /// </summary>
        public void TimeAdjust()
        {
            RunInOrder(cgiJobQueue, delegate
            {
                DateTime now = DateTime.Now;
                // The invariant culture keeps '/' and ':' as separators whatever this computer's
                // culture is.
                string clock = "date=" + now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture)
                    + "&time=" + now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                // Success means an OK answer with a body, which CgiReceive delivers.
                SetResult(CgiRequest(clockCgi, Encoding.ASCII.GetBytes(clock), CgiControl.ContentType.FormUrlEncoded, string.Empty) != null);
            });
        }

        /// <summary>
        /// Hands each text asked for to IBatchProcessProvided; the result is a success only when
        /// every part came.
        /// </summary>
        public void FileDownload(bool operationLog, bool streamLog, bool settings)
        {
            RunInOrder(cgiJobQueue, delegate
            {
                // Uses & rather than &&, so every requested download runs even after one fails.
                // For example, a failed operation log with a good stream log still delivers the
                // stream log, while the job reports false.
                SetResult(Download(operationLog, operationLogCgi, text => itsBatchProcessProvided.NotifyOperationLog(this, text))
                    & Download(streamLog, streamLogCgi, text => itsBatchProcessProvided.NotifyStreamLog(this, text))
                    & Download(settings, settingsCgi, text => itsBatchProcessProvided.NotifySettings(this, text)));
            });
        }

        private bool Download(bool asked, string path, Action<string> notify)
        {
            if (!asked)
            {
                // A part not asked for counts as success, so a request for nothing reports true.
                return true;
            }
            string text = CgiRequest(path);
            // Without a batch provider the text is fetched and dropped, yet still counts as
            // success.
            if (text != null && itsBatchProcessProvided != null)
            {
                notify(text);
            }
            return text != null;
        }

        public bool SetFirmwarePath(string path)
        {
            firmwarePath = path;
            // The path is stored even when the file does not exist; the return value only reports
            // existence.
            return File.Exists(path);
        }

        /// <summary>
        /// Reads the unit's version and, unless a downgrade is refused, asks the view to start
        /// the upload, which it does by calling FirmwareUpload() on the UI thread.
        /// </summary>
        public void FirmwareUpload(bool downgradeCheck)
        {
            RunInOrder(cgiJobQueue, delegate
            {
                string version = ReadFirmwareVersion();
                // With downgradeCheck, a file version lower than the unit's is refused. For
                // example, file "V1.20.03" against unit "V1.21.00" compares 20 with 21, gives -1,
                // and reports false, while equal versions pass. An unreadable file gives an empty
                // version with no numbers, which compares lower than any unit version that has
                // numbers.
                if (version == null || (downgradeCheck && CompareVersion(ReadFirmwareFileVersion(), version) < 0))
                {
                    SetResult(false);
                }
                else if (itsBatchProcessProvided != null)
                {
                    // This job only asks the view to start; the upload runs as a separate job
                    // queued by FirmwareUpload().
                    itsBatchProcessProvided.RequireStartFirmwareUpload(this);
                }
            });
        }

        /// <summary>
        /// Posts the firmware file and follows the unit's progress until it is done; an error
        /// or a failed request starts the upload again, up to FirmwareUploadRetryResetCount
        /// times.
        /// </summary>
        public void FirmwareUpload()
        {
            RunInOrder(cgiJobQueue, delegate
            {
                byte[] firmware;
                try
                {
                    // The whole file is read into memory before any request is made.
                    firmware = File.ReadAllBytes(firmwarePath);
                }
                catch (Exception)
                {
                    SetResult(false);
                    return;
                }
                // The boundary is built from the current tick count in hex.
                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                // Encoding.ASCII replaces non-ASCII characters in the file name with '?'.
                byte[] head = Encoding.ASCII.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"firmware\"; filename=\""
                    + Path.GetFileName(firmwarePath) + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                byte[] tail = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                // The body consists of the part header, the file bytes and the closing boundary,
                // in that order.
                byte[] body = new byte[head.Length + firmware.Length + tail.Length];
                head.CopyTo(body, 0);
                firmware.CopyTo(body, head.Length);
                tail.CopyTo(body, head.Length + firmware.Length);

                // retry counts attempts after the first, so a FirmwareUploadRetryResetCount of 2
                // allows up to three posts.
                for (int retry = 0; ; retry++)
                {
                    NotifyCgiStateChanged();
                    // A successful post is treated as BUSY so that polling starts, while a failed
                    // post gives null and skips the polling.
                    string status = CgiRequest(firmwareUploadCgi, body, CgiControl.ContentType.MultipartFormData, boundary) != null ? "BUSY" : null;
                    while (status == "BUSY")
                    {
                        Thread.Sleep(settings.Config.FirmwareUploadCheckProgressInterval);
                        // A failed status request gives null and ends the polling.
                        status = CgiRequest(firmwareUploadStatusCgi)?.Trim();
                    }
                    // Only an exact DONE counts as finished; any other status, including null,
                    // leads to a retry or a failure.
                    if (status == "DONE")
                    {
                        // Re-reads the version so FirmwareVersion shows the new firmware; whether
                        // that read succeeds is ignored.
                        ReadFirmwareVersion();
                        NotifyCgiStateChanged();
                        SetResult(true);
                        return;
                    }
                    if (retry >= settings.Config.FirmwareUploadRetryResetCount)
                    {
                        NotifyCgiStateChanged();
                        SetResult(false);
                        return;
                    }
                    // Waits before posting the file again.
                    Thread.Sleep(settings.Config.FirmwareUploadResetCgiTimeout);
                }
            });
        }

        /// <summary>
        /// GETs version.cgi; the version read is kept in FirmwareVersion and handed to
        /// IBatchProcessProvided. Null when the request failed.
        /// </summary>
        private string ReadFirmwareVersion()
        {
            string version = CgiRequest(versionCgi);
            if (version != null)
            {
                FirmwareVersion = version.Trim();
                if (itsBatchProcessProvided != null)
                {
                    itsBatchProcessProvided.NotifyFirmwareVersion(this, FirmwareVersion);
                }
            }
            return version;
        }

        /// <summary>
        /// The version block of the firmware file: its third 16-byte block, ASCII up to the first
        /// NUL, as FirmwareSelectPanel reads it. Empty when the file has no such block.
        /// </summary>
        private string ReadFirmwareFileVersion()
        {
            // 48 bytes covers the first three 16-byte blocks.
            byte[] header = new byte[48];
            try
            {
                using (FileStream stream = new FileStream(firmwarePath, FileMode.Open, FileAccess.Read))
                {
                    // A read returning fewer than 48 bytes is treated as a file without a version
                    // block.
                    if (stream.Read(header, 0, header.Length) < header.Length)
                    {
                        return string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
            // Takes bytes 32 to 47 and cuts them at the first NUL; with no NUL, all 16 characters
            // are kept.
            return Encoding.ASCII.GetString(header, 32, 16).Split('\0')[0];
        }

        /// <summary>
        /// Compares two versions such as "N-8000 V1.20.03" number group by number group, after
        /// the last 'V' where there is one.
        /// </summary>
        private static int CompareVersion(string version1, string version2)
        {
            // Without a 'V', LastIndexOf returns -1 and Substring(0) keeps the whole string. Only
            // digit groups are compared, so "1.20.03" yields 1, 20 and 3.
            MatchCollection numbers1 = Regex.Matches(version1.Substring(version1.LastIndexOf('V') + 1), @"\d+");
            MatchCollection numbers2 = Regex.Matches(version2.Substring(version2.LastIndexOf('V') + 1), @"\d+");
            for (int i = 0; i < numbers1.Count && i < numbers2.Count; i++)
            {
                int compare = long.Parse(numbers1[i].Value).CompareTo(long.Parse(numbers2[i].Value));
                if (compare != 0)
                {
                    return compare;
                }
            }
            // When all shared groups are equal, the version with more groups is greater, so "1.2"
            // is lower than "1.2.1".
            return numbers1.Count.CompareTo(numbers2.Count);
        }

        /// <summary>
        /// One request to the unit with the system name and password as credentials; waits for
        /// CgiControl's answer. Returns the body, or null for another status than OK or an error.
        /// </summary>
        private string CgiRequest(string path)
        {
            return CgiRequest(path, null, CgiControl.ContentType.Undefined, null);
        }

        private string CgiRequest(string path, byte[] data, CgiControl.ContentType contentType, string boundary)
        {
            // Address and proxy are set on every request, so a changed IPAddress or UseProxy
            // applies to the next one.
            cgiControl.SetIPAddress(IPAddress);
            cgiControl.SetProxyEnable(settings.Config.UseProxy);
            if (data == null)
            {
                cgiControl.Get(path, systemName, password, settings.Config.CgiConnectionTimeout);
            }
            else
            {
                cgiControl.Post(path, data, contentType, boundary, systemName, password, settings.Config.CgiConnectionTimeout);
            }
            // Waits without a timeout of its own, relying on CgiControl, which was given
            // CgiConnectionTimeout, to call one of the three callbacks. The AutoResetEvent resets
            // as this wait returns, so the next request waits afresh.
            cgiFinished.WaitOne();
            return cgiReceived;
        }

        private void SetResult(bool result)
        {
            ICgiConnectionFailedProvided provided = itsCgiConnectionFailedProvided;
            if (provided != null)
            {
                provided.SetResult(this, result);
            }
        }

        private void NotifyCgiStateChanged()
        {
            if (itsBatchProcessProvided != null)
            {
                itsBatchProcessProvided.NotifyCgiStateChanged(this);
            }
        }

        #endregion

        #region ICgiControlRequired

        public void CgiReceiveStatus(HttpStatusCode code, string description)
        {
            // An OK status is followed by CgiReceive with the body.
            if (code != HttpStatusCode.OK)
            {
                cgiReceived = null;
                cgiFinished.Set();
            }
        }

        public void CgiReceive(HttpStatusCode code, string description, string recvMessage)
        {
            // The status code is not checked here; CgiReceiveStatus has already handled any non-OK
            // status.
            cgiReceived = recvMessage;
            cgiFinished.Set();
        }

        public void CgiException(Exception e)
        {
            // An exception ends the wait with null, which callers treat as a failed request.
            cgiReceived = null;
            cgiFinished.Set();
        }

        #endregion

        /// <summary>
        /// Runs the job after those queued before it, on a thread of its own.
        /// </summary>
        private static void RunInOrder(Queue<Action> queue, Action job)
        {
            // If another job is already queued, a worker is running and will take this one, so no
            // thread is started.
            lock (queue)
            {
                queue.Enqueue(job);
                if (queue.Count > 1)
                {
                    return;
                }
            }
            // Only the caller that made the queue length 1 starts a thread.
            Thread thread = new Thread(delegate ()
            {
                for (Action next = job; next != null; )
                {
                    try
                    {
                        // An exception from a job ends that job without a result of its own.
                        next();
                    }
                    catch (Exception)
                    {
                        // Do nothing; the next job still runs.
                    }
                    lock (queue)
                    {
                        // A job stays in the queue while it runs, so the Count check above sees
                        // it. Dequeue and Peek share one lock, so a job enqueued meanwhile is
                        // either picked up here or starts its own worker, never both.
                        queue.Dequeue();
                        next = queue.Count > 0 ? queue.Peek() : null;
                    }
                }
            });
            // As a background thread, a blocked worker does not keep the process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
