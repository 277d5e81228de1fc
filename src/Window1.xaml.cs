/*
 * Runs the main window. It loads a language table, reads a per-user settings XML file and asks the
 * user for a system file, then builds one N8000Equipment for each non-null equipment entry and
 * hands it to the system info, condition check and batch process views. The settings object comes
 * from the file at startup and is pushed to every equipment and view by InitSettings. The option
 * dialog can replace it, and OnClosed writes it back. Before another system file is loaded, and
 * when the window closes, connected units are sent Logout and the code pauses briefly.
 * InitLanguage runs before any dialog is shown, because each dialog receives lngConfig.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using MaintenanceSoft.N8000;
using MaintenanceSoft.ConditionCheck;
using MaintenanceSoft.BatchProcess;
using MaintenanceSoft.SystemInfo;
using MaintenanceSoft.NetworkCom;

namespace MaintenanceSoft
{
    /// <summary>
    /// Window1.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Filled from the settings file in the constructor, replaced by the option dialog's
        /// result, and saved in OnClosed. Any replacement must be followed by InitSettings so that
        /// equipment and views stop holding the old instance.
        /// </summary>
        private Settings settings;

        /// <summary>
        /// Assigned by InitLanguage even when the language file fails to load; in that case the
        /// English defaults below stay in effect.
        /// </summary>
        private LanguageConfig lngConfig;

        /// <summary>
        /// Holds every equipment built from the current system file, in file order, so settings,
        /// logout and connection checks can reach all of them. The views receive a copy sorted by
        /// EquipmentNumber instead.
        /// </summary>
        private ObservableCollection<N8000Equipment> Equipments { get; set; }



        /// <summary>
        /// File name only; it is joined to the per-user ApplicationData folder both when reading at
        /// startup and when writing in OnClosed.
        /// </summary>
        private string settingFileName = "settings.xml";
        /// <summary>
        /// English defaults for the warning shown before another system file replaces connected
        /// units; InitLanguage overwrites them when the table holds matching keys.
        /// </summary>
        private string titleQuitMonitor = "Quit unit monitoring";
        private string msgQuitMonitor = "Unit monitor will be quitted, is it OK?";

        public Window1()
        {
            // The generated controls must exist before InitLanguage sets their headers and before
            // the views are used.
            InitializeComponent();

            // Created before anything can call Shutdown, because OnClosed enumerates this
            // collection even when no system file was ever loaded.
            this.Equipments = new ObservableCollection<N8000Equipment>();

            InitLanguage();

            // アプリケーション設定ファイルのパスを決定します。
            // （通常は ユーザーフォルダ\AppData\Roaming\MELDARIA Applications\N-8000\MaintenanceSoft ）
            string tmpSettingFilePath = string.Empty;
            // Must name the same folder and file that OnClosed writes, or saved settings would not
            // be found on the next start.
            tmpSettingFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + @"\TOA Applications\N-8000\MaintenanceSoft\" + settingFileName;

            // アプリケーション設定ファイルを読み込みます。
            settings = new SettingFileIO().ReadSettingFile(tmpSettingFilePath);
            // When the reader returns null, default Settings are used, so settings is never null
            // past this point.
            if (settings == null)
            {
                settings = new Settings();
            }

            // システムファイル選択ダイアログを表示します。
            Dialog_SystemSelection tmpSystemSelection = new Dialog_SystemSelection(this.settings);
            tmpSystemSelection.InitLanguage(this.lngConfig);
            // ShowDialog returns bool?, so only an explicit false counts as a cancel; a null
            // result also goes on to load the file.
            if (tmpSystemSelection.ShowDialog() != false)
            {
                // システムファイルをもとに、システム情報を画面に表示します。
                this.InitSystemSettings(tmpSystemSelection.FilePath);

                // アプリケーションバージョンを設定に反映し、最後に開いたシステムファイルのパスを保存します。
                settings.Version =
                    FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                // Kept in settings, which OnClosed writes back to the settings file.
                settings.Config.LastOpenSystemFilePath = tmpSystemSelection.FilePath;

                // アプリケーション設定ファイルをもとに、ビューを初期化します。
                InitSettings();

                // The views are given this window as owner only here, once, after their settings
                // have been set.
                this.batchProcessView.SetOwner(this);
                this.conditionCheckView.SetOwner(this);
            }
            else
            {
                // システムファイルの指定がキャンセルされたため、
                // アプリケーションを終了します。
                Shutdown();
            }
        }



        #region メニュー

        /// <summary>
        /// Shared Click handler that picks the action by comparing sender with each menu item.
        /// menuTools and menuLogAnalysis get localized headers but have no branch here, so clicking
        /// them does nothing in this handler.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender == this.menuExit) // アプリケーションを終了する
            {
                Shutdown();
            }
            else if (sender == this.menuOpen) // システム情報を画面に表示する
            {
                // Returns false when units are connected and the user refuses to log them out; the
                // current system then stays loaded and no dialog is shown.
                if (CheckRemoteControlConnection())
                {
                    // システムファイル選択ダイアログを表示します。
                    Dialog_SystemSelection tmpSystemSelection = new Dialog_SystemSelection(settings);
                    tmpSystemSelection.Owner = this;
                    tmpSystemSelection.InitLanguage(this.lngConfig);
                    // Same sequence as in the constructor, except that InitSystemSettings first
                    // clears the equipment built from the previous file.
                    if (tmpSystemSelection.ShowDialog() != false)
                    {
                        // システムファイルをもとに、システム情報を画面に表示します。
                        this.InitSystemSettings(tmpSystemSelection.FilePath);

                        // アプリケーションバージョンを設定に反映し、最後に開いたシステムファイルのパスを保存します。
                        settings.Version =
                            FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
                        settings.Config.LastOpenSystemFilePath = tmpSystemSelection.FilePath;

                        // アプリケーション設定ファイルをもとに、ビューを初期化します。
                        this.InitSettings();
                    }
                }
            }
            else if (sender == this.menuAbout) // アプリケーションのバージョン情報を表示する
            {
                Dialog_About d_About = new Dialog_About();
                d_About.Owner = this;
                d_About.InitLanguage(this.lngConfig);
                d_About.ShowDialog();
            }
            else if (sender == this.menuOption) // アプリケーション設定ダイアログを表示する
            {
                Dialog_Option tmpOption = new Dialog_Option();
                tmpOption.Owner = this;

                // The dialog receives the current settings; on OK its result replaces
                // this.settings and InitSettings pushes it out, while on cancel nothing changes.
                tmpOption.SetSettings(this.settings);

                if (this.lngConfig != null)
                {
                    tmpOption.InitLanguage(this.lngConfig);
                }

                if (tmpOption.ShowDialog() != false)
                {
                    this.settings = tmpOption.GetSettings();
                    this.InitSettings();
                }
            }
        }

        #endregion


        #region 終了時の処理

        /// <summary>
        /// Order matters: connected units get Logout, there is a pause, the settings folder is
        /// created if needed, the settings are written, and only then does base.OnClosed run.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // 起動中のコントローラーをすべて終了させます。
            bool tmpIsTCPConnected = false;
            foreach (N8000Equipment tmpEquipment in this.Equipments)
            {
                // Only units whose TCP state is not Idle are sent Logout here, unlike
                // CheckRemoteControlConnection, which sends it to all of them.
                if (tmpEquipment.StateTCP != TCPControl.TCPCtrlState.Idle)
                {
                    tmpEquipment.ProcessingRequest(N8000Equipment.ReceptibleRequest.Logout);
                    tmpIsTCPConnected = true;
                }
            }

            if (tmpIsTCPConnected)
            {
                // One 2000 ms pause on the UI thread, whatever the number of connected units,
                // gives the Logout requests time to go out before the process ends; it is skipped
                // when every unit is Idle.
                System.Threading.Thread.Sleep(2000);
            }


            // アプリケーションの設定を保存します。
            // （通常は ユーザーフォルダ\AppData\Roaming\MELDARIA Applications\N-8000\MaintenanceSoft ）
            string tmpSettingFilePath = string.Empty;
            tmpSettingFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + @"\TOA Applications\N-8000\MaintenanceSoft";
            // The folder may not exist on first use, since the startup read does not create it.
            if (!Directory.Exists(tmpSettingFilePath))
            {
                Directory.CreateDirectory(tmpSettingFilePath);
            }
            tmpSettingFilePath = tmpSettingFilePath + @"\" + this.settingFileName;
            new SettingFileIO().WriteSettingFile(tmpSettingFilePath, this.settings);

            base.OnClosed(e);
        }

        #endregion

        #region システム情報の表示設定

        /// <summary>
        /// Clears the equipment list and the batch view, reads the system file, finds or creates
        /// the State for its SystemName, fills the tree with the raw equipment list, and then
        /// builds one N8000Equipment per non-null entry. Each view receives these sorted by
        /// EquipmentNumber.
        /// </summary>
        private void InitSystemSettings(string filePath)
        {
            this.Equipments.Clear();
            this.batchProcessView.ClearItem();

            SystemFileReader tmpSystem = new SystemFileReader(filePath);


            State tmpState = null;
            // The first State whose SystemName matches is reused, so condition check state saved
            // in the settings file carries over to the next time the same system is opened.
            foreach (State ts in this.settings.LastState.State)
            {
                if (ts.SystemName == tmpSystem.SystemName)
                {
                    tmpState = ts;
                    break;
                }
            }
            if (tmpState == null)
            {
                tmpState = new State();
                tmpState.SystemName = tmpSystem.SystemName;
                // Added to the settings so it is saved on close, even if the user changes nothing.
                this.settings.LastState.State.Add(tmpState);
            }
            this.conditionCheckView.SetStateSettings(tmpState);



            // ノードツリーにシステム情報を設定する
            this.systemInfoView.treeSystemInfo.SetItems(tmpSystem.Equipments);

            this.conditionCheckView.SetSystemInfo(tmpSystem);


            // N8000機器をリストに読み込む
            {
                ObservableCollection<N8000Equipment> tmpN8000Equipments = new ObservableCollection<N8000Equipment>();
                foreach (SystemFileReader.Equipment tmpEquipment in tmpSystem.Equipments)
                {
                    // Null entries are skipped here, although the tree above already received the
                    // unfiltered list.
                    if (tmpEquipment != null)
                    {
                        N8000Equipment tmpN8000Equipment = new N8000Equipment();
                        tmpN8000Equipment.SetEquipmentType(tmpEquipment.EquipmentType);
                        tmpN8000Equipment.EquipmentName = tmpEquipment.EquipmentName;
                        tmpN8000Equipment.EquipmentNumber = tmpEquipment.EquipmentNumber;
                        tmpN8000Equipment.IPAddress = tmpEquipment.IPAddress;
                        tmpN8000Equipment.SubnetMask = tmpEquipment.SubnetMask;

                        tmpN8000Equipment.SetSystemNameAndPassword(tmpSystem.SystemName, tmpSystem.Password);

                        tmpN8000Equipment.SetSystemInfo(tmpSystem);

                        tmpN8000Equipment.InitLanguage(this.lngConfig);

                        this.Equipments.Add(tmpN8000Equipment);
                        tmpN8000Equipments.Add(tmpN8000Equipment);

                        // Collects the non-null entries, and the next step replaces that list with
                        // a sorted copy. Example: entries numbered 3, 1, 2 leave Equipments as 3,
                        // 1, 2, while the views and EquipmentsExceptNull get 1, 2, 3.
                        tmpSystem.EquipmentsExceptNull.Add(tmpEquipment);
                    }
                }

                // OrderBy is a stable sort, so entries with equal EquipmentNumber keep their file
                // order.
                tmpSystem.EquipmentsExceptNull = new ObservableCollection<SystemFileReader.Equipment>(tmpSystem.EquipmentsExceptNull.OrderBy(equipment => equipment.EquipmentNumber));
                tmpN8000Equipments = new ObservableCollection<N8000Equipment>(tmpN8000Equipments.OrderBy(equipment => equipment.EquipmentNumber));

                // Each equipment object is shared by all three views, so a change made through one
                // view is visible in the others.
                foreach (N8000Equipment tmpN8000Equipment in tmpN8000Equipments)
                {
                    this.systemInfoView.AddItem(tmpN8000Equipment);
                    this.conditionCheckView.AddItem(tmpN8000Equipment);
                    this.batchProcessView.AddItem(tmpN8000Equipment);
                }
            }
        }

        #endregion


        #region アプリケーション設定の初期設定

        //アプリケーション設定ファイルをもとに
        //全ビューを設定します。
        void InitSettings()
        {
            // Equipment receive the settings before the views do. Because this loop walks
            // Equipments, it must run after InitSystemSettings so that newly built units are
            // included.
            foreach (N8000Equipment tmpEquipment in this.Equipments)
            {
                tmpEquipment.SetSettings(this.settings);
            }

            this.conditionCheckView.SetSettings(this.settings);

            this.batchProcessView.SetSettings(this.settings);
        }

        #endregion



        #region 言語設定

        void InitLanguage()
        {
            // 言語設定ファイルの読み込みと、表示内容の設定
            this.lngConfig = new LanguageConfig();
            // When loading fails, nothing is localized, not even the three views below; the window
            // keeps its default headers and the English message fields.
            if (this.lngConfig.InitLanguage())
            {
                //lngにあるデータのconstと一致するものを設定する
                //keyとして言語のconst,valueに設定する値を入れること
                foreach (int key in this.lngConfig.LngData.LngList.GetKeyList())
                {
                    // Each key from the table is matched against the enum constants, and keys with
                    // no case are ignored. The value is found with IndexOfKey followed by
                    // GetByIndex. Title and the message fields are cast to string, while menu and
                    // tab headers take the object as is.
                    switch (key)
                    {
                        case (int)ProgramFilesX86.Common.Lng.ConditionCheck.titleConditionCheck:
                            this.Title = (string)this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        //Menu
                        case (int)ProgramFilesX86.Common.Lng.Common.menuFile:
                            this.menuFile.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.Common.menuOpen:
                            this.menuOpen.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.Common.menuExit:
                            this.menuExit.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case (int)ProgramFilesX86.Common.Lng.Common.menuTools:
                            this.menuTools.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.Common.menuLogAnalysis:
                            this.menuLogAnalysis.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.Common.menuOption:
                            this.menuOption.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case (int)ProgramFilesX86.Common.Lng.Common.menuHelp:
                            this.menuHelp.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.Common.menuAbout:
                            this.menuAbout.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        //tab
                        case (int)ProgramFilesX86.Common.Lng.Tab.systemInfoTab:
                            this.tabSystem.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.Tab.conditionCheckTab:
                            this.tabRealtime.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.Tab.batchProcessTab:
                            this.tabBatch.Header = this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        //MsgBox
                        case (int)ProgramFilesX86.Common.Lng.N8000Equipment.titleQuitMonitor:
                            // These two strings are used later by CheckRemoteControlConnection's
                            // warning box.
                            this.titleQuitMonitor = (string)this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case (int)ProgramFilesX86.Common.Lng.N8000Equipment.msgQuitMonitor:
                            this.msgQuitMonitor = (string)this.lngConfig.LngData.LngList.GetByIndex(this.lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                    }
                }

                //各コンポーネントの初期化
                this.systemInfoView.InitLanguage(this.lngConfig);
                // The views are localized only after the window's own strings are set, and only
                // when the table loaded.
                this.conditionCheckView.InitLanguage(this.lngConfig);
                this.batchProcessView.InitLanguage(this.lngConfig);
            }
        }

        #endregion



#region exit button

        /// <summary>
        /// Any exception from Application.Current.Shutdown is shown to the user as a message box
        /// instead of propagating. The caller then carries on after this returns, including from
        /// the constructor.
        /// </summary>
        private void Shutdown()
        {
            try
            {
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        #endregion

        #region リモートコントロールの接続の確認

        /// <summary>
        /// Returns true when no unit is connected or when the user agrees to log them out. After
        /// Yes, Logout is sent to every unit, not only the connected ones, and a 1000 ms pause
        /// follows before the caller loads a new system.
        /// </summary>
        private bool CheckRemoteControlConnection()
        {
            // リモートコントロールに接続している機器の有無を確認
            bool tmpIsTCPConnected = false;
            foreach (N8000Equipment tmpEquipment in this.Equipments)
            {
                if (tmpEquipment.StateTCP != TCPControl.TCPCtrlState.Idle)
                {
                    tmpIsTCPConnected = true;
                    break;
                }
            }

            // 接続している場合、警告を表示
            if (tmpIsTCPConnected)
            {
                // Shows a Yes/No warning using the localized title and message; any answer other
                // than Yes returns false and leaves the connections open.
                if (System.Windows.MessageBox.Show(this.msgQuitMonitor, this.titleQuitMonitor, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    foreach (N8000Equipment tmpEquipment in this.Equipments)
                    {
                        tmpEquipment.ProcessingRequest(N8000Equipment.ReceptibleRequest.Logout);
                    }
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

#endregion
    }
}
