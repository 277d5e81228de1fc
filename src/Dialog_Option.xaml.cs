/*
 * Options window that loads a Settings object into editable properties and writes the edited
 * values back into it. SetSettings copies the stored ping check, time adjust, download folder,
 * auto-save limit and firmware downgrade values into properties and preselects the matching combo
 * items. While the window is open, the combo, text box and button handlers update those
 * properties, enable or disable OK, and open folder pickers. GetSettings writes the properties
 * into the same Settings instance and returns it, so SetSettings must run first. InitLanguage
 * replaces captions and folder-picker prompts with text from a LanguageConfig.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MaintenanceSoft
{
    /// <summary>
    /// Interaction logic for Dialog_Option.xaml
    /// </summary>
    public partial class Dialog_Option : Window, INotifyPropertyChanged, IMultilingual
    {
        /// <summary>
        /// Raised only from OnPropertyChanged, which only the three directory setters call; every
        /// other property is a plain auto-property and raises nothing when it changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds the Settings passed to SetSettings. GetSettings writes into this same object and
        /// returns it, and it is null until SetSettings runs.
        /// </summary>
        public Settings Config { get; set; }

        public bool PingCheckIsEnabled { get; set; }
        /// <summary>
        /// In milliseconds. The combo shows seconds and the handlers multiply by 1000, so item "5"
        /// gives 5000.
        /// </summary>
        public int PingCheckInterval { get; set; }

        public bool TimeAdjustIsEnabled { get; set; }
        /// <summary>
        /// Hour is kept in 0 to 23 and minute in 0 to 59, the ranges the combo handler accepts and
        /// InitTime lists.
        /// </summary>
        public int TimeAdjustHour { get; set; }
        public int TimeAdjustMinute { get; set; }

        /// <summary>
        /// An empty string means no folder is set. SetSettings maps a null stored path to empty,
        /// and GetSettings maps empty back to null.
        /// </summary>
        public string OperationLogDownloadDirectory { get; set; }
        public string StreamLogDownloadDirectory { get; set; }
        public string SettingsDownloadDirectory { get; set; }

        /// <summary>
        /// SetSettings sets this to 1000 when the stored value is zero or negative.
        /// </summary>
        public int AutoSaveOperationLogLimitLine { get; set; }

        public bool SkipFirmwareDowngradeCheck { get; set; }

        public Dialog_Option()
        {
            InitializeComponent();
            // Runs after InitializeComponent has created the combo boxes, so SetSettings later has
            // items to match against.
            InitTime();
        }

        /// <summary>
        /// Folder-picker prompts passed to GetFilePath; InitLanguage may overwrite these defaults.
        /// </summary>
        private string msgOperationLogStoredDirectorySelection = "Operation log save as";
        private string msgStreamLogStoredDirectorySelection = "Stream log save as";
        private string msgSettingsStoredDirectorySelection = "Settings save as";

        /// <summary>
        /// Inclusive bounds for the auto-save limit typed into tbLogSizeInput; a value outside them
        /// disables OK.
        /// </summary>
        private int autoSaveOperationLogMinSize = 10;
        private int autoSaveOperationLogMaxSize = 65535;

        /// <summary>
        /// Shared click handler that tells the buttons apart by sender. Setting DialogResult on a
        /// window opened with ShowDialog closes it and returns that value to the caller.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnOK) {
                this.DialogResult = true;
            }
            else if (sender == btnCancel) {
                this.DialogResult = false;
            }
            else if (sender == btnBrowseLogFiles) {
                string DefaultPath = null;
                
                // Start the picker at the current folder, or at the user's documents folder when
                // none is set.
                if (OperationLogDownloadDirectory != string.Empty) {
                    DefaultPath = OperationLogDownloadDirectory;
                }
                else {
                    DefaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                // The one chosen folder becomes both the operation log and the stream log
                // directory. A cancelled picker returns null, and the setters then clear both to
                // empty.
                string path = GetFilePath(msgOperationLogStoredDirectorySelection, DefaultPath);
                SetOperationLogStoredDirectory(path);
                SetStreamLogStoredDirectory(path);
            }
            else if (sender == btnBrowseSettingFiles) {
                string DefaultPath = null;
                
                if (SettingsDownloadDirectory != string.Empty) {
                    DefaultPath = SettingsDownloadDirectory;
                }
                else {
                    DefaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                // A cancelled picker returns null here as well, which clears the settings folder
                // to empty.
                string path = GetFilePath(msgSettingsStoredDirectorySelection, DefaultPath);
                SetSettingsStoredDirectory(path);
            }
        }

        /// <summary>
        /// Parses the selected item's text and stores the number only if it is in range. Text that
        /// does not parse, or an out-of-range number, leaves the property unchanged.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (sender == comboPingInterval || sender == comboTimeAdjustHour || sender == comboTimeAdjustMinute) {
                string str = string.Empty;
                int num = 0;

                // Relies on the items being ComboBoxItem with string content, which is how
                // InitTime builds the time lists; other content would make these casts throw.
                System.Windows.Controls.ComboBoxItem cbi = (System.Windows.Controls.ComboBoxItem)((System.Windows.Controls.ComboBox)sender).SelectedItem;

                str = (string)cbi.Content;

                if (Int32.TryParse(str, out num)) {
                    if (sender == comboPingInterval) {
                        // Zero or negative seconds are ignored, so the interval stays positive.
                        if (0 < num) {
                            PingCheckInterval = num * 1000;
                        }
                    }
                    else if (sender == comboTimeAdjustHour) {
                        if (0 <= num && num < 24) {
                            TimeAdjustHour = num;
                        }
                    }
                    else if (sender == comboTimeAdjustMinute) {
                        if (0 <= num && num < 60) {
                            TimeAdjustMinute = num;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only validates the text and does not store it. For example, "5" and "70000" disable OK,
        /// "1000" enables it, and empty or non-numeric text disables it.
        /// </summary>
        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (sender == tbLogSizeInput) {
                string line = ((System.Windows.Controls.TextBox)sender).Text;
                int num = 0;

                if (line.Length > 0 && Int32.TryParse(line, out num) && autoSaveOperationLogMinSize <= num && num <= autoSaveOperationLogMaxSize) {
                    btnOK.IsEnabled = true;
                }
                else {
                    btnOK.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Copies each stored value into the dialog's properties. Missing directories default to
        /// empty and a non-positive limit defaults to 1000. It then selects the combo item whose
        /// number matches each value.
        /// </summary>
        public void SetSettings(Settings settings)
        {
            Config = settings;

            OperationLogDownloadDirectory = string.Empty;
            StreamLogDownloadDirectory = string.Empty;
            SettingsDownloadDirectory = string.Empty;
            AutoSaveOperationLogLimitLine = 1000;

            PingCheckIsEnabled = Config.Config.PingCheckSettings.IsEnabled;
            PingCheckInterval = Config.Config.PingCheckSettings.Interval;

            TimeAdjustIsEnabled = Config.Config.TimeAdjustSettings.IsEnabled;
            TimeAdjustHour = Config.Config.TimeAdjustSettings.Hour;
            TimeAdjustMinute = Config.Config.TimeAdjustSettings.Minute;

            if (Config.Config.FileDownloadSettings.OperationLogDownloadDirectory != null) {
                OperationLogDownloadDirectory = Config.Config.FileDownloadSettings.OperationLogDownloadDirectory;
            }

            if (Config.Config.FileDownloadSettings.StreamLogDownloadDirectory != null) {
                StreamLogDownloadDirectory = Config.Config.FileDownloadSettings.StreamLogDownloadDirectory;
            }

            if (Config.Config.FileDownloadSettings.SettingsFileDownloadDirectory != null) {
                SettingsDownloadDirectory = Config.Config.FileDownloadSettings.SettingsFileDownloadDirectory;
            }

            if (Config.Config.RemoteControlSettings.MaxNumberOfAutoSaveOperationLog > 0) {
                AutoSaveOperationLogLimitLine = Config.Config.RemoteControlSettings.MaxNumberOfAutoSaveOperationLog;
            }

            SkipFirmwareDowngradeCheck = Config.Config.FirmwareUploadSettings.SkipDowngradeCheck;

            // The combo stays disabled unless a matching item is found. A stored interval that is
            // not a whole number of seconds, such as 7500 ms, can never equal num * 1000, so the
            // combo is left disabled and unselected.
            comboPingInterval.IsEnabled = false;

            string str = string.Empty;
            int num = 0;

            foreach (System.Windows.Controls.ComboBoxItem cbi in comboPingInterval.Items)
            {
                str = (string)cbi.Content;

                if (Int32.TryParse(str, out num))
                {
                    // The comparison is in milliseconds, so item "10" matches an interval of
                    // 10000.
                    if (num * 1000 == PingCheckInterval) {
                        comboPingInterval.SelectedItem = cbi;
                        comboPingInterval.IsEnabled = true;
                        break;
                    }
                }
            }

            // Same match-or-disable pattern. InitTime lists every valid hour and minute, so only
            // out-of-range stored values leave these combos disabled.
            comboTimeAdjustHour.IsEnabled = false;

            foreach (System.Windows.Controls.ComboBoxItem cbi in comboTimeAdjustHour.Items) {
                str = (string)cbi.Content;

                if (Int32.TryParse(str, out num)) {
                    if (num == TimeAdjustHour) {
                        comboTimeAdjustHour.SelectedItem = cbi;
                        comboTimeAdjustHour.IsEnabled = true;
                        break;
                    }
                }
            }

            comboTimeAdjustMinute.IsEnabled = false;

            foreach (System.Windows.Controls.ComboBoxItem cbi in comboTimeAdjustMinute.Items) {
                str = (string)cbi.Content;

                if (Int32.TryParse(str, out num)) {
                    if (num == TimeAdjustMinute) {
                        comboTimeAdjustMinute.SelectedItem = cbi;
                        comboTimeAdjustMinute.IsEnabled = true;
                        break;
                    }
                }
            }

            // Assigned after all properties are filled. The properties raise no change
            // notification, so bindings against this window read the values when the DataContext
            // is set.
            this.DataContext = this;
        }

        /// <summary>
        /// Writes the edited properties back into the Settings given to SetSettings and returns
        /// that same instance. Calling this before SetSettings fails because Config is still null.
        /// </summary>
        public Settings GetSettings()
        {
            Config.Config.PingCheckSettings.IsEnabled = PingCheckIsEnabled;
            Config.Config.PingCheckSettings.Interval = PingCheckInterval;

            Config.Config.TimeAdjustSettings.IsEnabled = TimeAdjustIsEnabled;
            Config.Config.TimeAdjustSettings.Hour = TimeAdjustHour;
            Config.Config.TimeAdjustSettings.Minute = TimeAdjustMinute;

            // Empty is written back as null, the reverse of the mapping in SetSettings.
            if (OperationLogDownloadDirectory != string.Empty) {
                Config.Config.FileDownloadSettings.OperationLogDownloadDirectory = OperationLogDownloadDirectory;
            }
            else {
                Config.Config.FileDownloadSettings.OperationLogDownloadDirectory = null;
            }
            if (StreamLogDownloadDirectory != string.Empty) {
                Config.Config.FileDownloadSettings.StreamLogDownloadDirectory = StreamLogDownloadDirectory;
            }
            else {
                Config.Config.FileDownloadSettings.StreamLogDownloadDirectory = null;
            }
            if (SettingsDownloadDirectory != string.Empty) {
                Config.Config.FileDownloadSettings.SettingsFileDownloadDirectory = SettingsDownloadDirectory;
            }
            else {
                Config.Config.FileDownloadSettings.SettingsFileDownloadDirectory = null;
            }

            // Written as is, including the 1000 default when the stored value was not positive.
            Config.Config.RemoteControlSettings.MaxNumberOfAutoSaveOperationLog = AutoSaveOperationLogLimitLine;
            
            Config.Config.FirmwareUploadSettings.SkipDowngradeCheck = SkipFirmwareDowngradeCheck;

            return Config;
        }

        /// <summary>
        /// Raises nothing when no handler is attached, because PropertyChanged is null then.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Rebuilds both lists with string items "0" to "23" and "0" to "59". Each item's text
        /// equals its index and parses back to the same number in the handlers and in SetSettings.
        /// </summary>
        private void InitTime()
        {
            comboTimeAdjustHour.Items.Clear();
            comboTimeAdjustMinute.Items.Clear();

            for (int i = 0; i < 24; i++) {
                System.Windows.Controls.ComboBoxItem cbi = new System.Windows.Controls.ComboBoxItem();
                cbi.Content = i.ToString();
                comboTimeAdjustHour.Items.Add(cbi);
            }

            for (int i = 0; i < 60; i++) {
                System.Windows.Controls.ComboBoxItem cbi = new System.Windows.Controls.ComboBoxItem();
                cbi.Content = i.ToString();
                comboTimeAdjustMinute.Items.Add(cbi);
            }

            // Start both lists at 0 so each has a selection before SetSettings picks the stored
            // time.
            comboTimeAdjustHour.SelectedIndex = 0;
            comboTimeAdjustMinute.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows a WinForms folder picker, starting at defaultPath when one is given. It returns
        /// the chosen folder with a trailing backslash appended, and returns null for any result
        /// other than OK.
        /// </summary>
        private string GetFilePath(string description, string defaultPath)
        {
            // The using block disposes the picker on both the OK path and the fall-through path.
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog()) {
                folderBrowserDialog.Description = description;

                if (defaultPath != null) {
                    folderBrowserDialog.SelectedPath = defaultPath;
                }

                System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK) {
                    return folderBrowserDialog.SelectedPath + @"\";
                }
            }
            
            return null;
        }

        /// <summary>
        /// Null from a cancelled picker becomes empty, which keeps the empty-means-unset rule. The
        /// change is then announced so that bound controls refresh.
        /// </summary>
        private void SetOperationLogStoredDirectory(string path)
        {
            if (path == null) {
                OperationLogDownloadDirectory = string.Empty;
            }
            else {
                OperationLogDownloadDirectory = path;
            }

            OnPropertyChanged("OperationLogDownloadDirectory");
        }

        /// <summary>
        /// Same null-to-empty rule and notification, applied to the stream log folder.
        /// </summary>
        private void SetStreamLogStoredDirectory(string path)
        {
            if (path == null) {
                StreamLogDownloadDirectory = string.Empty;
            }
            else {
                StreamLogDownloadDirectory = path;
            }

            OnPropertyChanged("StreamLogDownloadDirectory");
        }

        /// <summary>
        /// Same null-to-empty rule and notification, applied to the settings folder.
        /// </summary>
        private void SetSettingsStoredDirectory(string path)
        {
            if (path == null) {
                SettingsDownloadDirectory = string.Empty;
            }
            else {
                SettingsDownloadDirectory = path;
            }

            OnPropertyChanged("SettingsDownloadDirectory");
        }

        #region IMultilingual members

        /// <summary>
        /// Walks every key in the language list and handles the ids it knows. For each, it looks
        /// the text up by the key's position and assigns it to a caption or prompt. Unknown ids are
        /// skipped, and a null config leaves every default in place.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null) {
                foreach (int id in lngConfig.LngData.LngList.GetKeyList()) {
                    switch (id) {
                        case 11:    // OK
                            // Content and Header take the value as object. Title, Text and the
                            // prompt fields cast it to string, and that cast throws if the stored
                            // value is not a string.
                            btnOK.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 12:    // Cancel
                            btnCancel.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 18:    // Select Folder
                            // One id supplies the label for both browse buttons.
                            btnBrowseLogFiles.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            btnBrowseSettingFiles.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;

                        case 2000:  // Title
                            this.Title = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;

                        case 2100:  // Ping Check
                            grpPingCheck.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2101:  // Enable
                            chkPing.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2102:  // Check interval
                            tbInterval.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2103:  // sec.
                            tbSec.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;

                        case 2200:  // Time adjust
                            grpTimeAdjust.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2201:
                            chkTimeAdjust.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2202:  // Time
                            tbTime.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;

                        case 2300:  // File download settings
                            grpDirectorySettings.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2301:  // Default log files storage directory
                            tbLogFiles.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2302:  // Default setting files storage directory
                            tbSettingFiles.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 50021: // Message: Select folder to store log files as
                            // Replaces the prompt that GetFilePath shows when browsing for the log
                            // folder.
                            msgOperationLogStoredDirectorySelection = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 50031: // Message: Select folder to store log files as  
                            msgStreamLogStoredDirectorySelection = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 50041: // Message: select folder to store settings files as
                            // Replaces the prompt that GetFilePath shows when browsing for the
                            // settings folder.
                            msgSettingsStoredDirectorySelection = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;

                        case 2400:  // Log save settings
                            grpAutoLogSaveSettings.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2401:  // Auto save log size limit
                            // Sets only the label text; the limit bounds used by
                            // TextBox_TextChanged stay the same.
                            tbLogSize.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;

                        case 2500:  // Firmware update control
                            grpFirmwareUploadSettings.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        case 2501:  // Firmware downgrade check
                            chkDowngradeProtection.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(id));
                            break;
                        
                        default:
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
