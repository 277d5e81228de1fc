/*
 * Shows a list of units with check boxes and runs batch jobs on them: a round-robin ping, manual
 * and scheduled clock adjustment, a firmware version query, log and settings download, and queued
 * firmware upload. Child panels get this control through their Set... calls and call back into its
 * Start... methods. Units report back through the Notify... methods, and the downloaded text is
 * written to files. Three DispatcherTimers share TimerCallback, which tells them apart by sender.
 * Before a manual job starts, the checked units are registered with one shared
 * CgiConnectionFailedManager and its EnableCheck is set, so it can show one dialog after every
 * registered unit has reported.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using MaintenanceSoft.BatchProcess.NetworkCheck;
using MaintenanceSoft.BatchProcess.TimeAdjust;
using MaintenanceSoft.BatchProcess.FirmwareCheck;
using MaintenanceSoft.BatchProcess.FileDownload;

using MaintenanceSoft.N8000;
using MaintenanceSoft.NetworkCom;

namespace MaintenanceSoft.BatchProcess
{
    /// <summary>
    /// BatchProcessView.xaml の相互作用ロジック
    /// </summary>
    public partial class BatchProcessView : UserControl, 
        IPingCheck, ITimeAdjust, IFirmwareVersionCheck, 
        IFileDownload, 
        IFirmwareSelect, IFirmwareUpload, 
        IBatchProcessProvided, IMultilingual
    {
        #region member variable
        /// <summary>
        /// Each tick pings one unit and restarts the timer, so units are pinged one after another
        /// rather than all at once.
        /// </summary>
        private DispatcherTimer pingTimer = null;
        /// <summary>
        /// Runs from construction onward and checks the clock every 100 ms for the scheduled
        /// adjustment time.
        /// </summary>
        private DispatcherTimer timeAdjustTimer = null;
        /// <summary>
        /// Paces firmware uploads: each tick starts the upload of one queued unit.
        /// </summary>
        private DispatcherTimer firmwareUploadTimer = null;
        /// <summary>
        /// Dispatcher of the thread that built the control, used to post unit callbacks back to
        /// that thread.
        /// </summary>
        private Dispatcher currentDispatcher = null;

        private TimeSpan timeAdjustTimerDefaultTimeSpan;
        private TimeSpan timeAdjustTimerTimeSpanAtEventTime;
        private int timeAdjustTimerDefaultInterval = 100;
        /// <summary>
        /// 120000 ms is two minutes. That is long enough for the matched minute to pass before the
        /// next check, so a scheduled adjustment runs once rather than on every 100 ms tick within
        /// that minute.
        /// </summary>
        private int timeAdjustTimerIntervalAtEventTime = 120000;
        /// <summary>
        /// Milliseconds between upload starts, unless SetSettings supplies a positive value.
        /// </summary>
        private int defaultFirmwareUploadConnectionInterval = 2000;

        /// <summary>
        /// All units shown in the list; their order here is also the ping order.
        /// </summary>
        private ObservableCollection<IBatchProcessRequired> itsBatchProcessRequired = null;
        /// <summary>
        /// Units waiting for upload; one is taken from the front on each timer tick.
        /// </summary>
        private ObservableCollection<IBatchProcessRequired> firmwareUploadWaitingCollection = null;


        /// <summary>
        /// An empty directory turns off writing of that kind of file. Paths are joined by plain
        /// concatenation, so each directory must end with a separator.
        /// </summary>
        private string OperationLogDownloadDirectory { get; set; }
        private string StreamLogDownloadDirectory { get; set; }
        private string SettingsDownloadDirectory { get; set; }
        /// <summary>
        /// Passed to each unit's upload; it is true unless the settings ask to skip the downgrade
        /// check.
        /// </summary>
        private bool FirmwareDowngradeProtection { get; set; }


        private bool AutoTimeAdjustIsEnabled { get; set; }
        private int TimeAdjustHour { get; set; }
        private int TimeAdjustMinute { get; set; }

        /// <summary>
        /// Index in itsBatchProcessRequired of the next unit to ping; it wraps back to 0 once it
        /// reaches Count.
        /// </summary>
        private int indexNextPingSender = 0;

        /// <summary>
        /// Title and text of the logout confirmation shown before an upload; InitLanguage can
        /// replace both.
        /// </summary>
        private string titleQuitMonitor = "Quit unit monitoring";
        private string msgQuitMonitor = "Unit monitor will be quitted, is it OK?";

        /// <summary>
        /// Shared by every unit through AddItem; it gathers connection failures for one batch at a
        /// time.
        /// </summary>
        private CgiConnectionFailedManager mngCgiConnectionFailed;
        #endregion
        #region constructor
        public BatchProcessView()
        {
            InitializeComponent();

            // Captured here on the constructing thread so that callbacks arriving on other threads
            // can post work back to it.
            currentDispatcher = Dispatcher.CurrentDispatcher;


            // set interface provided to child panel.
            panelPingCheck.SetPingCheck(this);
            panelFileDownload.SetFileDownload(this);
            panelTimeAdjust.SetTimeAdjust(this);
            panelFirmwareVersionCheck.SetFirmwareVersionCheck(this);
            panelFirmwareUpload.SetFirmwareUpload(this);
            panelFirmwareUpload.SetFirmwareSelect(this);

            OperationLogDownloadDirectory = string.Empty;
            StreamLogDownloadDirectory = string.Empty;
            SettingsDownloadDirectory = string.Empty;
            FirmwareDowngradeProtection = true;

            AutoTimeAdjustIsEnabled = false;
            TimeAdjustHour = 0;
            TimeAdjustMinute = 0;

            itsBatchProcessRequired = new ObservableCollection<IBatchProcessRequired>();
            // The list view is bound to this collection, so adding or clearing units updates the
            // view directly.
            lstEquipments.ItemsSource = itsBatchProcessRequired;

            firmwareUploadWaitingCollection = new ObservableCollection<IBatchProcessRequired>();

            mngCgiConnectionFailed = new CgiConnectionFailedManager();
            // The manager posts its failure dialog through this dispatcher and shows no dialog
            // while it is null.
            mngCgiConnectionFailed.parentDispatcher = currentDispatcher;

            // timer initial.
            pingTimer = new System.Windows.Threading.DispatcherTimer();
            // All three timers share TimerCallback, which branches on the sender.
            pingTimer.Tick += new EventHandler(TimerCallback);
            pingTimer.Interval = new TimeSpan(0, 0, 0, 1);

            timeAdjustTimerDefaultTimeSpan = new TimeSpan(0, 0, 0, 0, timeAdjustTimerDefaultInterval);
            timeAdjustTimerTimeSpanAtEventTime = new TimeSpan(0, 0, 0, 0, timeAdjustTimerIntervalAtEventTime);
            firmwareUploadTimer = new System.Windows.Threading.DispatcherTimer();
            firmwareUploadTimer.Tick += new EventHandler(TimerCallback);
            firmwareUploadTimer.Interval = new TimeSpan(0, 0, 0, 0, defaultFirmwareUploadConnectionInterval);

            timeAdjustTimer = new System.Windows.Threading.DispatcherTimer();
            timeAdjustTimer.Tick += new EventHandler(TimerCallback);
            timeAdjustTimer.Interval = timeAdjustTimerDefaultTimeSpan;
            // Only the clock-adjust timer starts here. Pinging starts through StartPingCheck or
            // SetSettings, and uploads start through FirmwareUpload.
            timeAdjustTimer.Start();
            indexNextPingSender = 0;

            // Lets XAML bindings resolve against this control's own members.
            this.DataContext = this;
        }


        #endregion
        #region event handler
        /// <summary>
        /// Handles both select buttons: every unit's check is set the same way, then the panels are
        /// refreshed once. Any other sender is ignored.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool check;

            if (sender == btnSelectAll)
            {
                check = true;
            }
            else if (sender == btnUnselectAll)
            {
                check = false;
            }
            else
            {
                return;
            }

            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                item.SetCheck(check);
            }

            CheckSelection();
        }

        /// <summary>
        /// Any check box change recomputes the selection so that the panel buttons follow it.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckSelection();
        }

        private void TimerCallback(object sender, EventArgs e)
        {
            if (sender == pingTimer)
            {
                // Stopped before sending because SendPing restarts it. If the list has become
                // empty, the timer stays stopped and pinging ends until StartPingCheck is called
                // again.
                pingTimer.Stop();

                SendPing();
            }
            else if (sender == timeAdjustTimer)
            {
                // Reset to 100 ms on every tick, so the two-minute interval set below lasts for
                // only one tick.
                timeAdjustTimer.Interval = timeAdjustTimerDefaultTimeSpan;

                if (AutoTimeAdjustIsEnabled == true)
                {
                    DateTime currentDateTime = DateTime.Now;

                    if (currentDateTime.Hour == TimeAdjustHour)
                    {
                        // Example: with 03:15 configured, a tick at 03:15:00.1 adjusts every unit
                        // and sets a two-minute wait. The next tick, near 03:17, no longer
                        // matches, and the interval returns to 100 ms.
                        if (DateTime.Now.Minute == TimeAdjustMinute)
                        {
                            // After 1 minute or more, specified time range is left.
                            timeAdjustTimer.Interval = timeAdjustTimerTimeSpanAtEventTime;
                            AutoTimeAdjust();
                        }
                    }
                }

            }
            else if (sender == firmwareUploadTimer)
            {
                if (firmwareUploadWaitingCollection.Count > 0)
                {
                    // Takes the front of the queue first, so units upload in list order; each unit
                    // is removed after its upload call.
                    IBatchProcessRequired equipment = firmwareUploadWaitingCollection.ElementAt(0);
                    equipment.FirmwareUpload(FirmwareDowngradeProtection);
                    firmwareUploadWaitingCollection.Remove(equipment);
                }
                else
                {
                    // A tick that finds the queue empty ends the run: the timer stops and the
                    // start button is enabled again, one interval after the last upload started.
                    firmwareUploadTimer.Stop();
                    panelFirmwareUpload.SetStartButtonPermission(true);
                }
            }
        }
        #endregion

        #region public method
        /// <summary>
        /// Each item must also be an ICgiConnectionFailedRequired and an N8000Equipment. Otherwise
        /// a cast below throws InvalidCastException after SetProvidedInterface(this) has already
        /// run, and the item is not listed.
        /// </summary>
        public void AddItem(IBatchProcessRequired item)
        {
            item.SetProvidedInterface(this);

            ICgiConnectionFailedRequired iface = (ICgiConnectionFailedRequired)item;
            iface.SetProvidedInterface(mngCgiConnectionFailed);

            itsBatchProcessRequired.Add(item);
            // Also shown in the network status panel, which ClearItem empties together with the
            // list.
            panelNetworkStatus.AddItem((N8000Equipment)item);
        }

        /// <summary>
        /// indexNextPingSender is not reset here; SendPing wraps it back to 0 when it reaches the
        /// new Count.
        /// </summary>
        public void ClearItem()
        {
            itsBatchProcessRequired.Clear();
            panelNetworkStatus.ClearItem();
        }

        /// <summary>
        /// The ping timer is stopped first so its interval is replaced while idle, and it is
        /// restarted only when pinging is enabled.
        /// </summary>
        public void SetSettings(Settings settings)
        {
            // update contents of ping timer
            StopPingCheck();
            // The value is read as milliseconds and used as given, unlike the upload interval
            // below, which is taken only when positive.
            pingTimer.Interval = new TimeSpan(0, 0, 0, 0, settings.Config.PingCheckSettings.Interval);
            if (settings.Config.PingCheckSettings.IsEnabled == true)
            {
                // Restarting clears every ping result and begins again with the first unit.
                StartPingCheck();
            }


            //  update the contents of user variables (Operation log file)
            if (settings.Config.FileDownloadSettings.OperationLogDownloadDirectory != null)
            {
                OperationLogDownloadDirectory = settings.Config.FileDownloadSettings.OperationLogDownloadDirectory;
            }
            else
            {
                // A null directory becomes empty, which makes WriteOperationLogFile skip writing;
                // the two directories below are handled the same way.
                OperationLogDownloadDirectory = string.Empty;
            }

            if (settings.Config.FileDownloadSettings.StreamLogDownloadDirectory != null)
            {
                StreamLogDownloadDirectory = settings.Config.FileDownloadSettings.StreamLogDownloadDirectory;

            }
            else
            {
                StreamLogDownloadDirectory = string.Empty;
            }

            // Only the flag is stored; the time-adjust timer keeps running and reads it on every
            // tick.
            AutoTimeAdjustIsEnabled = settings.Config.TimeAdjustSettings.IsEnabled;

            if (settings.Config.FileDownloadSettings.SettingsFileDownloadDirectory != null)
            {
                SettingsDownloadDirectory = settings.Config.FileDownloadSettings.SettingsFileDownloadDirectory;
            }
            else
            {
                SettingsDownloadDirectory = string.Empty;
            }

            // An out-of-range hour or minute leaves the previous value in place; for example, an
            // Hour of 24 keeps the old hour.
            if (0 <= settings.Config.TimeAdjustSettings.Hour && settings.Config.TimeAdjustSettings.Hour < 24)
            {
                TimeAdjustHour = settings.Config.TimeAdjustSettings.Hour;
            }

            if (0 <= settings.Config.TimeAdjustSettings.Minute && settings.Config.TimeAdjustSettings.Minute < 60)
            {
                TimeAdjustMinute = settings.Config.TimeAdjustSettings.Minute;
            }

            // In Settings file, skipDowngradeCheck = false means  FirmwareDowngradeProtection = true
            if (settings.Config.FirmwareUploadSettings.SkipDowngradeCheck == true)
            {
                FirmwareDowngradeProtection = false;
            }
            else
            {
                FirmwareDowngradeProtection = true;
            }

            // Zero or a negative value keeps the current interval, which starts at 2000 ms.
            if( 0 < settings.Config.FirmwareUploadConnectionInterval )
            {
                firmwareUploadTimer.Interval = new TimeSpan(0, 0, 0, 0, settings.Config.FirmwareUploadConnectionInterval);
            }

            panelPingCheck.SetSettings(settings);
            panelFileDownload.SetSettings(settings);
        }

        /// <summary>
        /// Becomes the owner window of the failure dialog.
        /// </summary>
        public void SetOwner(Window owner)
        {
            mngCgiConnectionFailed.SetOwner(owner);
        }
        #endregion

        #region private method
        /// <summary>
        /// Rebuilds the list of checked units on every call and hands it to each panel so the
        /// panels can update their buttons; the firmware panel receives it through SetFirmwarePath.
        /// </summary>
        private void CheckSelection()
        {
            ObservableCollection<IBatchProcessRequired> checkedItemsCollection = new ObservableCollection<IBatchProcessRequired>();
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    checkedItemsCollection.Add(item);
                }
            }

            // panel の 表示状態 を更新する
            panelFileDownload.ButtonConditionUpdate(checkedItemsCollection);
            panelTimeAdjust.ButtonConditionUpdate(checkedItemsCollection);
            panelFirmwareVersionCheck.ButtonConditionUpdate(checkedItemsCollection);
            panelFirmwareUpload.SetFirmwarePath(checkedItemsCollection);
        }

        /// <summary>
        /// Starts a ping round from the first unit. The timer is stopped first so that no tick from
        /// an earlier round sends a second ping.
        /// </summary>
        private void PingCheck()
        {
            pingTimer.Stop();
            indexNextPingSender = 0;
            SendPing();
        }

        private void StopPingCheck()
        {
            pingTimer.Stop();
        }

        /// <summary>
        /// The timer starts before the ping, and each call pings exactly one unit. Example: with
        /// three units the order is 0, 1, 2, 0, … as the index wraps at Count.
        /// </summary>
        private void SendPing()
        {
            if (itsBatchProcessRequired.Count > 0)
            {
                pingTimer.Start();

                if (itsBatchProcessRequired.Count <= indexNextPingSender)
                {
                    indexNextPingSender = 0;
                }
                itsBatchProcessRequired.ElementAt(indexNextPingSender).StartPingCheck();
                indexNextPingSender++;
            }
        }

        /// <summary>
        /// Clears only the ping results, on every unit whether checked or not.
        /// </summary>
        private void ClearPingResult()
        {
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                item.ClearResult(ClearParameter.Ping);
            }
        }

        /// <summary>
        /// All checked units are registered and EnableCheck is set before any download starts. A
        /// result that arrived while EnableCheck was false, or before the other units were
        /// registered, would end the batch early.
        /// </summary>
        private void FileDownload(bool operationLog, bool streamLog, bool settings)
        {
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    mngCgiConnectionFailed.AddEquipment((N8000Equipment)item);
                }
            }
            mngCgiConnectionFailed.EnableCheck = true;


            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    item.FileDownload(operationLog, streamLog, settings);
                }
            }

        }

        /// <summary>
        /// The file name is [number]name_yyyyMMdd_HHmmss.log; for example, unit 3 named A gives
        /// [3]A_&lt;date&gt;_&lt;time&gt;.log. A second download from the same unit within the same
        /// second overwrites the first.
        /// </summary>
        private void WriteOperationLogFile(N8000Equipment equipment, string log)
        {
            if (OperationLogDownloadDirectory != string.Empty)
            {
                string path;
                DateTime currentDateTime = DateTime.Now;
                string fileName;

                fileName = "[" + equipment.EquipmentNumber.ToString() + "]" + equipment.EquipmentName;
                fileName += "_" + currentDateTime.ToString("yyyyMMdd");
                fileName += "_" + currentDateTime.ToString("HHmmss");

                path = OperationLogDownloadDirectory + fileName + ".log";
                WriteFile(path, log);
            }
        }

        /// <summary>
        /// Uses the same naming as the operation log, but with the .slog extension.
        /// </summary>
        private void WriteStreamLogFile(N8000Equipment equipment, string log)
        {
            if (StreamLogDownloadDirectory != string.Empty)
            {
                string path;
                DateTime currentDateTime = DateTime.Now;
                string fileName;

                fileName = "[" + equipment.EquipmentNumber.ToString() + "]" + equipment.EquipmentName;
                fileName += "_" + currentDateTime.ToString("yyyyMMdd");
                fileName += "_" + currentDateTime.ToString("HHmmss");

                path = StreamLogDownloadDirectory + fileName + ".slog";
                WriteFile(path, log);
            }
        }

        /// <summary>
        /// The file is named after the unit's IP address with each dot turned into a hyphen, so
        /// a.b.c.d gives a-b-c-d.cfg. Each new download from that unit replaces its earlier file.
        /// </summary>
        private void WriteSettingsFile(N8000Equipment equipment, string settings)
        {
            if (SettingsDownloadDirectory != string.Empty)
            {
                string path;
                string fileName;
                string ipAddress = string.Empty;

                for (int i = 0; i < equipment.IPAddress.Length; i++)
                {
                    if (equipment.IPAddress.Substring(i, 1) == ".")
                    {
                        ipAddress += "-";
                    }
                    else
                    {
                        ipAddress += equipment.IPAddress.Substring(i, 1);
                    }
                }

                fileName = ipAddress;

                path = SettingsDownloadDirectory + fileName + ".cfg";
                WriteFile(path, settings);
            }
        }

        /// <summary>
        /// Creates the file, or overwrites an existing one, using StreamWriter's default encoding.
        /// </summary>
        private void WriteFile(string filePath, string contents)
        {
            try
            {
                // A write failure, such as a bad directory or a locked file, is shown, and the
                // file is closed even when the write fails.
                StreamWriter sw = new StreamWriter(filePath);
                try
                {
                    sw.Write(contents);
                }
                finally
                {
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, filePath, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Manual adjustment applies to checked units only, which are registered with the failure
        /// manager first, as in FileDownload.
        /// </summary>
        private void TimeAdjust()
        {
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    mngCgiConnectionFailed.AddEquipment((N8000Equipment)item);
                }
            }
            mngCgiConnectionFailed.EnableCheck = true;


            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    item.TimeAdjust();
                }
            }

            mngCgiConnectionFailed.EnableCheck = true;
        }

        /// <summary>
        /// Scheduled adjustment covers every unit, checked or not, and registers none of them with
        /// the failure manager.
        /// </summary>
        private void AutoTimeAdjust()
        {
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                item.TimeAdjust();
            }

        }

        /// <summary>
        /// Asks the checked units for their firmware version after registering them with the
        /// failure manager and arming its check.
        /// </summary>
        private void FirmwareVersionCheck()
        {
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    mngCgiConnectionFailed.AddEquipment((N8000Equipment)item);
                }
            }
            mngCgiConnectionFailed.EnableCheck = true;


            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    item.GetFirmwareVersion();
                }
            }
        }

        /// <summary>
        /// Every unit is cast to N8000Equipment in these loops. If any checked unit's TCP state is
        /// not Idle, the user must confirm: No cancels the whole upload, and Yes sends a logout
        /// request to every checked unit.
        /// </summary>
        private void FirmwareUpload()
        {
            bool isLoggedIn = false;

            foreach (N8000Equipment item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true && item.StateTCP != TCPControl.TCPCtrlState.Idle)
                {
                    isLoggedIn = true;
                    break;
                }
            }

            if (isLoggedIn == true)
            {
                if (MessageBox.Show(msgQuitMonitor, titleQuitMonitor,
                    MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    //　ログイン中があったら、Logout Receptiveに通知する。
                    foreach (N8000Equipment item in itsBatchProcessRequired)
                    {
                        if (item.GetCheck() == true)
                        {
                            item.ProcessingRequest(N8000Equipment.ReceptibleRequest.Logout);
                        }
                    }
                    // Blocks the UI thread for one second after the logout requests, before the
                    // units are registered and queued.
                    Thread.Sleep(1000);

                }
                else
                {
                    return;
                }
            }


            // Add check selected item to CgiConnectionFailedManager.
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    mngCgiConnectionFailed.AddEquipment((N8000Equipment)item);
                }
            }
            mngCgiConnectionFailed.EnableCheck = true;


            // Units are queued in list order. The timer then starts one upload per interval, and
            // the start button stays disabled until the queue is empty.
            foreach (IBatchProcessRequired item in itsBatchProcessRequired)
            {
                if (item.GetCheck() == true)
                {
                    firmwareUploadWaitingCollection.Add(item);
                }
            }


            // With no checked unit, nothing is queued and the timer is not started.
            if (firmwareUploadWaitingCollection.Count > 0)
            {
                panelFirmwareUpload.SetStartButtonPermission(false);
                firmwareUploadTimer.Start();
            }
        }
        #endregion

        #region dispatcher
        /// <summary>
        /// Lets RequireStartFirmwareUpload post PermitFirmwareUpload to the dispatcher.
        /// </summary>
        delegate void FirmwareUploadPermission(IBatchProcessRequired equipment);

        /// <summary>
        /// Runs on the control's dispatcher and calls the unit's parameterless FirmwareUpload, not
        /// the overload that the upload timer uses.
        /// </summary>
        private void PermitFirmwareUpload(IBatchProcessRequired equipment)
        {
            equipment.FirmwareUpload();
        }
        #endregion

        #region Interface method [IPingCheck]
        public void StartPingCheck()
        {
            ClearPingResult();
            PingCheck();
        }
        #endregion Interface method [IPingCheck]
        #region Interface method [ITimeAdjust]
        public void StartTimeAdjust()
        {
            TimeAdjust();
        }
        #endregion Interface method [ITimeAdjust]
        #region Interface method [IFirmwareVersionCheck]
        public void StartFirmwareVersionCheck()
        {
            FirmwareVersionCheck();
        }
        #endregion Interface method [IFirmwareVersionCheck]
        #region Interface method [IFileDownload]
        public void StartFileDownload(bool operationLog, bool streamLog, bool settings)
        {
            FileDownload(operationLog, streamLog, settings);
        }
        #endregion Interface method [IFileDownload]
        #region Interface method [IFirmwareSelect]
        /// <summary>
        /// A new firmware file selection refreshes the checked-unit list given to the panels.
        /// </summary>
        public void FirmwareFileSelectionChanged()
        {
            CheckSelection();
        }
        #endregion Interface method [IFirmwareSelect]
        #region Interface method [IFirmwareUpload]
        public void StartFirmwareUpload()
        {
            FirmwareUpload();
        }
        #endregion Interface method [IFirmwareUpload]

        #region interface IBatchProcessProvided
        public void NotifyPingResult( object sender )
        {

        }
        public void NotifyFirmwareVersion( object sender, string version )
        {
        }
        /// <summary>
        /// The sender must be an N8000Equipment and the log a string, or these casts throw; the two
        /// methods below follow the same rule.
        /// </summary>
        public void NotifyOperationLog( object sender, object operationLog )
        {
            WriteOperationLogFile((N8000Equipment)sender, (string)operationLog );
        }
        public void NotifyStreamLog( object sender, object streamLog )
        {
            WriteStreamLogFile((N8000Equipment)sender, (string)streamLog);
        }
        public void NotifySettings( object sender, object settings )
        {
            WriteSettingsFile((N8000Equipment)sender, (string)settings);
        }
        public void NotifyCgiStateChanged( object sender )
        {
        }
        /// <summary>
        /// May be called from another thread; BeginInvoke queues the upload on the control's
        /// dispatcher and returns at once.
        /// </summary>
        public void RequireStartFirmwareUpload( object sender )
        {
            // check and start Firmware upload by dispatcher
            currentDispatcher.BeginInvoke(new FirmwareUploadPermission(PermitFirmwareUpload), sender);
        }
        #endregion interface IBatchProcessProvided

        #region Interface method [IMultilingual]
        /// <summary>
        /// Each key handled below sets one header or button text, or the confirmation title and
        /// message. Other keys are ignored, and a null config changes nothing. The same config is
        /// then passed to the failure manager and to each child panel.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if(lngConfig != null)
            {
                // Check language configuration file's content, and initialize item
                foreach(int key in lngConfig.LngData.LngList.GetKeyList() )
                {
                    switch( key )
                    {
                        case 101:
                            // The text for a key is looked up through the key's index in LngList.
                            hdrIPAddress.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 102:
                            hdrSubnetMask.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 201:
                            hdrType.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 202:
                            hdrEquipmentNumber.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 203:
                            hdrEquipmentName.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 30001:
                            btnSelectAll.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 30002:
                            btnUnselectAll.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 30101:
                            hdrFirmwareVersion.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 30102:
                            hdrPingReply.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 31000:
                            grpNetworkCondition.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 32000:
                            grpDataDownload.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 35000:
                            expFirmwareUpload.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 50080:
                            // Stored as strings because FirmwareUpload passes them to
                            // MessageBox.Show.
                            titleQuitMonitor = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 50081:
                            msgQuitMonitor = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        default:
                            break;
                    }
                }

                mngCgiConnectionFailed.InitLanguage( lngConfig );

                panelPingCheck.InitLanguage(lngConfig);
                panelNetworkStatus.InitLanguage(lngConfig);

                panelFileDownload.InitLanguage(lngConfig);
                panelTimeAdjust.InitLanguage(lngConfig);
                panelFirmwareVersionCheck.InitLanguage(lngConfig);
                panelFirmwareUpload.InitLanguage(lngConfig);
            }
        }
        #endregion Interface method [IMultilingual]
    }
}
