/*
 * Lets the user pick a system file, either from systems stored under the shared application-data
 * folder or by browsing to a .pi8 file. OK is enabled only when the typed password matches that
 * system's password. On construction the dialog scans the folder, fills the bound list, and
 * preselects the last opened path from the settings. Every change to the selection, file or
 * password re-runs the password check. On OK, FilePath holds the chosen file and the dialog closes
 * with a true result.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Forms = System.Windows.Forms;
using MaintenanceSoft.N8000;

namespace MaintenanceSoft
{
    public partial class Dialog_SystemSelection : Window, INotifyPropertyChanged, IMultilingual
    {
        /// <summary>
        /// Path of the chosen file, bound to the view and read by the caller after OK; it stays
        /// empty until a file is browsed, restored or selected.
        /// </summary>
        public string FilePath { get; set; }
        public ObservableCollection<SystemListBindingSource> SystemListBindingSources { get; set; }
        /// <summary>
        /// Item currently chosen in the system combo box; UpdateOKButton refreshes it and
        /// SystemSelectionCompletely reads it.
        /// </summary>
        private SystemListBindingSource selectedItem;
        private Settings settings;

        public Dialog_SystemSelection(Settings setting)
        {
            InitializeComponent();

            selectedItem = null;
            FilePath = String.Empty;
            SystemListBindingSources = new ObservableCollection<SystemListBindingSource>();
            settings = setting;
            // This must run after the collection is created, because InitSettings fills it and
            // binds the window to it.
            InitSettings();
        }

        #region EventHandler

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnBrowse)
            {
                Forms.OpenFileDialog ofd = new Forms.OpenFileDialog();

                ofd.Filter = "PI8 files (*.pi8) |*.pi8";

                Forms.DialogResult result = ofd.ShowDialog();
                if (result == Forms.DialogResult.OK)
                {
                    // A new file needs its own password, so the password typed for the previous
                    // one is cleared.
                    pwdPassword.Password = String.Empty;
                    FilePath = ofd.FileName;
                    OnPropertyChanged("FilePath");
                }
            }
            else if (sender == btnOK)
            {
                SystemSelectionCompletely();
                // Returning here skips UpdateOKButton because the dialog is already closing.
                return;
            }
            // Also runs when the file dialog was cancelled, so the check reflects the unchanged
            // state.
            UpdateOKButton();
        }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (sender == comboSystemName)
            {
                selectedItem = (SystemListBindingSource)(comboSystemName.SelectedItem);
                // Switching systems clears the password so that one system's password is not
                // carried over to another.
                pwdPassword.Password = String.Empty;
                UpdateOKButton();
            }
        }

        void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (sender == pwdPassword)
            {
                UpdateOKButton();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Chooses the starting mode. If any stored system was found, the system list is used;
        /// otherwise file mode is used and the list option is disabled.
        /// </summary>
        private void InitSettings()
        {
            // Read external data
            ReadExternalData();

            // Bind
            this.DataContext = this;

            // Check
            if (SystemListBindingSources.Count > 0)
            {
                btnSystemSelect.IsChecked = true;
                if (settings.Config.LastOpenSystemFilePath != null)
                {
                    // This local variable shadows the selectedItem field, which this loop leaves
                    // unchanged.
                    SystemListBindingSource selectedItem = null;
                    foreach (SystemListBindingSource item in SystemListBindingSources)
                    {
                        // Paths are matched by exact string comparison; when no stored system
                        // matches, nothing is preselected.
                        if (item.FilePath == settings.Config.LastOpenSystemFilePath)
                        {
                            selectedItem = item;
                            break;
                        }
                    }
                    if (selectedItem != null)
                    {
                        comboSystemName.SelectedItem = selectedItem;
                    }
                }
            }
            else
            {
                btnFileSelect.IsChecked = true;
                btnSystemSelect.IsEnabled = false;
                if (settings.Config.LastOpenSystemFilePath != null)
                {
                    // The last path is restored as it is; whether the file exists is checked later
                    // in UpdateOKButton.
                    FilePath = settings.Config.LastOpenSystemFilePath;
                    OnPropertyChanged("FilePath");
                }
            }
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// 保存されているシステムファイルデータの読み込み
        /// システムファイルのパスはProgramData\MELDARIA\N-8000\ 以下のフォルダ内
        /// </summary>
        private void ReadExternalData()
        {
            // 初期化
            SystemListBindingSources.Clear();

            // パスを確認
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                              @"MELDARIA\N-8000\");

            // With no data folder the list stays empty, so InitSettings falls back to file mode.
            if (!Directory.Exists(appDataPath)) { return; }

            // フォルダを列挙 (システムフォルダ)
            int index; string folder, filePath;
            SystemFileReader reader;
            foreach (string systemFolder in Directory.GetDirectories(appDataPath))
            {
                // システム名を取得
                index = systemFolder.LastIndexOf(@"\");
                // The last path segment is the system's folder name. For example, a folder
                // ...\N-8000\SiteA gives folder SiteA and the file ...\SiteA\SiteA.pi8.
                if (index != -1)
                {
                    folder = systemFolder.Substring(index + 1);
                }
                else
                {
                    folder = systemFolder;
                }

                // システムファイルを確認
                filePath = systemFolder + "\\" + folder + ".pi8";
                // Folders without a matching .pi8 file are skipped, so they do not appear in the
                // list.
                if (!File.Exists(filePath)) { continue; }

                // システムファイルを読込
                reader = new SystemFileReader(filePath);

                // 急ごしらえのデータを追加
                SystemListBindingSources.Add(new SystemListBindingSource(reader.SystemName, reader.Password, filePath));
            }
        }

        /// <summary>
        /// OKボタンの更新
        /// </summary>
        private void UpdateOKButton()
        {
            // OK starts disabled, so any path that does not confirm the password leaves it off.
            btnOK.IsEnabled = false;
            SystemFileReader reader;
            // A null IsChecked is treated as system mode.
            if (btnSystemSelect.IsChecked ?? true)
            {
                // システム名選択
                selectedItem = (SystemListBindingSource)(comboSystemName.SelectedItem);
                // Strings are compared with ordinal equality, so an empty typed password passes
                // when the stored password is also empty.
                if (selectedItem != null && selectedItem.Password == pwdPassword.Password)
                {
                    // パスワード OK
                    btnOK.IsEnabled = true;
                }
            }
            else
            {
                // ファイル選択
                if (FilePath.Length > 0 && File.Exists(FilePath))
                {
                    // In file mode the file is read again on every check, such as on each
                    // keystroke in the password box.
                    reader = new SystemFileReader(FilePath);
                    if (reader.Password == pwdPassword.Password)
                    {
                        // パスワード OK
                        btnOK.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// システム選択決定時処理
        /// </summary>
        private void SystemSelectionCompletely()
        {
            // In file mode FilePath already holds the browsed or restored path, so only system
            // mode copies the path from the selected item.
            if (btnSystemSelect.IsChecked ?? true)
            {
                FilePath = selectedItem.FilePath;
            }
            this.DialogResult = true;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// One row of the system combo box: the name that is shown, the stored password used by the
        /// check, and the path that is returned on OK.
        /// </summary>
        public class SystemListBindingSource
        {
            public string SystemName { get; set; }
            public string Password { get; set; }
            public string FilePath { get; set; }
            public SystemListBindingSource(string systemName, string password, string filePath)
            {
                SystemName = systemName;
                Password = password;
                FilePath = filePath;
            }
        }

        /// <summary>
        /// 渡された言語データに基づきコントロールを更新します。
        /// </summary>
        /// <param name="lngConfig">更新に必要な言語データ</param>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig == null) { return; }

            // 更新
            foreach (int key in lngConfig.LngData.LngList.GetKeyList())
            {
                // Only these keys relabel controls. Button contents take the raw object, while
                // text and title values are cast to string.
                switch (key)
                {
                    case 11: btnOK.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 18: btnBrowse.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 301: tbSystemName.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 302: tbPassword.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 4000: Title = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 4001: btnSystemSelect.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 4002: btnFileSelect.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                }
            }
        }

        #endregion
    }
}
