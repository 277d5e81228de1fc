/*
 * Lets the user pick a firmware bin file for one equipment type, checks its header, and publishes
 * the file's date, version and path as bindable properties. The host calls SetFirmwareType to
 * choose the type and its shown name, and may call SetFirmwareSelect to register a callback. A
 * click on the browse button opens a file dialog. GetFirmwareInfo then reads the first three
 * 16-byte header blocks through ReadFirmwareFileHeader and compares the first block with a prefix
 * chosen by the current type; on a match it stores Date and Version. FilePath and the callback are
 * updated only after that check passes, and InitLanguage swaps in localized labels, type names and
 * dialog texts.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Collections.ObjectModel;

using Forms = System.Windows.Forms;
using System.Windows.Controls.Primitives;

namespace MaintenanceSoft.BatchProcess.FirmwareCheck
{
    /// <summary>
    /// Interaction logic for FirmwareSelectPanel.xaml
    /// </summary>
    public partial class FirmwareSelectPanel : System.Windows.Controls.UserControl ,INotifyPropertyChanged , IMultilingual
    {		
		#region -- Property --

        /// <summary>
        /// Filled from the second header block of the last accepted file. It stays empty until a
        /// file passes the check and is left unchanged when a later selection is rejected.
        /// </summary>
        public string Date { get; private set; }
        /// <summary>
        /// Filled from the third header block, under the same rule as Date.
        /// </summary>
        public string Version { get; private set; }
        /// <summary>
        /// Assigned only after GetFirmwareInfo accepts the file, so it never names a file whose
        /// header failed the check.
        /// </summary>
        public string FilePath { get; private set; }		
		
        /// <summary>
        /// 対象機種
        /// </summary>
        public enum EquipmentType
        {
            /// <summary>
            /// Both SetFirmwareType and GetFirmwareInfo send any value they do not list to this
            /// member's name and prefix through their default branches.
            /// </summary>
            N8000EX,
            N8010EX,
            N8000MI,
            N85xx,
            N8000Unit,
            N86xx,
            N8616MS,
            SX200IP,
        }

        /// <summary>
        /// 対象機種のフラグ
        /// </summary>
        private EquipmentType FirmwareType { get; set; }

        #endregion
        #region -- Member --

        /// <summary>
        /// Fallback display names, used until InitLanguage supplies localized ones.
        /// </summary>
        private const string defaultN8000EXName = "N-8000EX";
        private const string defaultN8010EXName = "N-8010EX";
        private const string defaultN8000MIName = "N-8000MI";
        private const string defaultN85xxName = "N-85xx";
        private const string defaultN8000UnitName = "N-8000Unit";
        private const string defaultN86xxName = "N-86xx";
        private const string defaultN8616MSName = "N-8616MS";
        private const string defaultSX200IPName = "SX-200IP";

        /// <summary>
        /// Display names written to tbType by SetFirmwareType. InitLanguage may overwrite them, so
        /// the shown name is localized only if the type is set after InitLanguage runs.
        /// </summary>
        private string n8000EX = defaultN8000EXName;
        private string n8010EX = defaultN8010EXName;
        private string n8000MI = defaultN8000MIName;
        private string n85xx = defaultN85xxName;
        private string n8000Unit = defaultN8000UnitName;
        private string n86xx = defaultN86xxName;
        private string n8616MS = defaultN8616MSName;
        private string sx200IP = defaultSX200IPName;

        /// <summary>
        /// English defaults for the error dialogs in GetFirmwareInfo. InitLanguage replaces them
        /// when the language table has matching keys.
        /// </summary>
        string titleInvalidFirmware = "Invalid firmware";
        string msgInvalidFirmware = "Selected firmware is invalid format!";

        string titleDifferentFirmware = "Different firmware";
        string msgDifferentFirmware = "Selected firmware is different!";

        // Firmware選択完了時のコールバック
        private IFirmwareSelect itsFirmwareSelect;

        #endregion

        #region -- Constructor --

        /// <summary>
		/// コンストラクタ(Main画面で使用)
		/// </summary>
        public FirmwareSelectPanel()
        {
            // Must run before SetFirmwareType below, which writes to tbType, an element created by
            // the XAML.
            InitializeComponent();
            this.itsFirmwareSelect = null;
            n8000EX = defaultN8000EXName;
            n8010EX = defaultN8010EXName;
            n8000MI = defaultN8000MIName;
            n85xx = defaultN85xxName;
            n8000Unit = defaultN8000UnitName;
            n86xx = defaultN86xxName;
            n8616MS = defaultN8616MSName;
            sx200IP = defaultSX200IPName;
            // Starts on the default type so that tbType and the header prefix check are defined
            // before the host makes any call.
            SetFirmwareType(EquipmentType.N8000EX);
            Date = string.Empty;
            Version = string.Empty;
            FilePath = string.Empty;
            // Makes the control its own binding source, so the PropertyChanged raised for Date,
            // Version and FilePath reaches bindings on it.
            this.DataContext = this;
        }

        #endregion

        #region -- Button Event --

        /// <summary>
        /// Shared click handler that dispatches on the sender's Name. Only btnBrowse is handled,
        /// and clicks from any other button do nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button btn = (System.Windows.Controls.Button)sender;
            switch (btn.Name)
            {
                case "btnBrowse":
                    this.GetFirmwareFilePath();
                    break;
            }
        }

        #endregion

        #region -- private method --

        /// <summary>
        /// 対象機種を設定
        /// </summary>
        /// <param name="type">対象機種</param>
        public void SetFirmwareType(EquipmentType type)
        {
            // Stored so that GetFirmwareInfo later picks the matching header prefix. Changing the
            // type does not clear Date, Version or FilePath left from an earlier file.
            FirmwareType = type;

            switch (type)
            {
                case EquipmentType.N8010EX:
                    tbType.Text = n8010EX;
                    break;
                case EquipmentType.N8000MI:
                    tbType.Text = n8000MI;
                    break;
                case EquipmentType.N85xx:
                    tbType.Text = n85xx;
                    break;
                case EquipmentType.N8000Unit:
                    tbType.Text = n8000Unit;
                    break;
                case EquipmentType.N86xx:
                    tbType.Text = n86xx;
                    break;
                case EquipmentType.N8616MS:
                    tbType.Text = n8616MS;
                    break;
                case EquipmentType.SX200IP:
                    tbType.Text = sx200IP;
                    break;
                case EquipmentType.N8000EX:
                default:
                    tbType.Text = n8000EX;
                    break;
            }

            // Re-sets the binding source after the type's display name has been written.
            this.DataContext = this;
        }

        /// <summary>
        /// Firmware選択完了時の通知先を設定(ダイアログで使用)
        /// </summary>
        /// <param name="firmwareSelect">通知先</param>
        public void SetFirmwareSelect(IFirmwareSelect firmwareSelect)
        {
            // Passing null turns the notification off, because GetFirmwareFilePath checks for null
            // before calling.
            this.itsFirmwareSelect = firmwareSelect;
        }

        /// <summary>
        /// Noticeプロパティ変更イベント
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        { 
            // The event is null when nothing has subscribed, and then nothing is raised.
            if (PropertyChanged != null) 
            { 
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); 
            } 
        }

        /// <summary>
        /// Firmwareファイル情報を取得
        /// </summary>
        private void GetFirmwareFilePath()
        {
            Forms.OpenFileDialog ofd = new Forms.OpenFileDialog();
            // Shows only files with the bin extension. A result other than OK leaves all state
            // untouched.
            ofd.Filter = "Bin files (*.bin) |*.bin";
            //[開く]ダイアログボックスを表示する
            System.Windows.Forms.DialogResult result = ofd.ShowDialog();

            //戻り値がOKならばファイルパスを取得する
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                System.Diagnostics.Debug.WriteLine("選択されたファイル：" + ofd.FileName);
                // The header check runs before FilePath is stored, so a rejected file leaves the
                // previous path, date and version in place.
                if (GetFirmwareInfo(ofd.FileName))
                {
                    FilePath = ofd.FileName;
                    this.OnPropertyChanged("FilePath");

                    //変更を通知する
                    if (itsFirmwareSelect != null)
                    { 
                        // Fires only after Date, Version and FilePath all hold the new file's
                        // values, so the callback can read them.
                        itsFirmwareSelect.FirmwareFileSelectionChanged();
                    }
                }
            }
        }

        private bool GetFirmwareInfo(string filePath)
        {
            // 最初の48byteからEquipmentを特定する。ASCIIに変換
            // N-8000(13文字)
            // --/--/---- --:--(16文字)
            // N-8000 Vx.xx.---(16文字)
            if (File.Exists(filePath))
            {
                ObservableCollection<string> header = this.ReadFirmwareFileHeader(filePath);

                // Fewer than three entries means the file was too short or could not be read. For
                // example, a 40-byte file gives two full blocks, then the third read returns 8
                // bytes and ends the loop, so Count is 2 and the invalid-format dialog appears.
                if (header.Count < 3)
                {
                    MessageBox.Show(msgInvalidFirmware, titleInvalidFirmware, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    string targetFirmware;
                    // For some types the expected header prefix differs from the display name.
                    // This switch and the one in SetFirmwareType must be kept in step when a type
                    // is added.
                    switch (FirmwareType)
                    {
                        case EquipmentType.N8010EX:
                            targetFirmware = "N-8010EX";
                            break;
                        case EquipmentType.N8000MI:
                            targetFirmware = "N-8000MI";
                            break;
                        case EquipmentType.N85xx:
                            targetFirmware = "N-8500MS";
                            break;
                        case EquipmentType.N8000Unit:
                            targetFirmware = "N-8000UNIT";
                            break;
                        case EquipmentType.N86xx:
                            targetFirmware = "N-8600";
                            break;
                        case EquipmentType.N8616MS:
                            targetFirmware = "N-8616MS";
                            break;
                        case EquipmentType.SX200IP:
                            targetFirmware = "SX200IP";
                            break;
                        case EquipmentType.N8000EX:
                        default:
                            targetFirmware = "N-8000EX";
                            break;
                    }

                    // Only the file's text is upper-cased, so case in the file is ignored but the
                    // prefix literals must stay upper-case. Any text after the prefix in the first
                    // block is ignored.
                    if (header.ElementAt(0).ToUpper().StartsWith(targetFirmware))
                    {
                        // Blocks two and three are taken as they stand after NUL trimming; they
                        // are not checked as a date or version format.
                        Date = header.ElementAt(1);
                        Version = header.ElementAt(2);

                        this.OnPropertyChanged("Date");
                        this.OnPropertyChanged("Version");
                        return true;
                    }
                    else
                    {
                        MessageBox.Show(msgDifferentFirmware, titleDifferentFirmware, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            // Reached for a missing file without any dialog, and also after either error dialog.
            return false;
        }

        /// <summary>
        /// Returns up to three strings, one for each full 16-byte block read from the start of the
        /// file, each cut at its first NUL.
        /// </summary>
        private ObservableCollection<string> ReadFirmwareFileHeader(string filePath)
        {
            ObservableCollection<string> result = new ObservableCollection<string>();

            // 先頭から16バイトずつ又は終端(\0が発生)まで3つ取得する
            int i = 0;
            // A file that cannot be opened or read, e.g. one locked by another process, yields the
            // blocks read so far, and the caller rejects it; the stream is closed either way.
            FileStream fs = null;
            try
            {
                // Opened read-only. An exception here or in Read is caught below, and the blocks
                // collected so far are returned.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                while (i < 3)
                {
                    byte[] buf = new byte[16];
                    int len = 0;
                    // Any count other than 16 ends the loop, so a partial final block is dropped
                    // rather than added.
                    len = fs.Read(buf, 0, buf.Length);

                    // 16バイト以下の場合は処理を抜ける(ヘッダーのみを想定しているので16バイト取れる前提)
                    if (len != 16)
                    {
                        break;
                    }

                    // ASCIIに変換し、"\0"までの文字列を取得し追加する
                    string data = Encoding.ASCII.GetString(buf);
                    // Encoding.ASCII turns bytes above 127 into '?'. The string is cut at the
                    // first NUL: a block with six characters and then ten NUL bytes yields a
                    // six-character string, and a block with no NUL keeps all 16 characters.
                    int nulIndex = data.IndexOf("\0");
                    if (nulIndex != -1)
                    {
                        data = data.Substring(0, nulIndex);
                    }
                    result.Add(data);

                    i++;
                }
            }
            catch (Exception)
            {
                // Fewer than three blocks: the caller shows the file as invalid.
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }

            return result;
        }

        #endregion

        #region -- INotifyPropertyChanged Members --

        /// <summary>
        /// Raised by OnPropertyChanged for Date, Version and FilePath.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion // INotifyPropertyChanged Members

        #region -- IMultilingualMembers  --

        /// <summary>
        /// Walks every key in the language table and copies the strings it recognizes. Labels and
        /// button text go straight to controls, while type names and dialog texts go to fields that
        /// SetFirmwareType and GetFirmwareInfo read later. A null config leaves everything as it
        /// is, and unknown keys are ignored.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                foreach (int lngKey in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (lngKey)
                    {
                        case MultilingualId.TID_Version:
                            // Fetches the value by finding the key's index and reading at that
                            // index. The cast expects the table to hold strings for these ids.
                            this.tbVersion.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_Date:
                            this.tbDate.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_BrowseFirmware:
                            // Assigned without a cast because Content takes any object.
                            this.btnBrowse.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;

                        // 50000は共通、OtherProductFirmwareは個別に持つ
                        case MultilingualId.TID_OtherProductFirmware_N_8000EX:
                            // Not pushed to tbType here; the new name appears at the next
                            // SetFirmwareType call.
                            this.n8000EX = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_OtherProductFirmware_N_8010EX:
                            this.n8010EX = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_OtherProductFirmware_N_8000MI:
                            this.n8000MI = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_OtherProductFirmware_N_85xx:
                            this.n85xx = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_OtherProductFirmware_N_8000Unit:
                            this.n8000Unit = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_OtherProductFirmware_N_86xx:
                            this.n86xx = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_OtherProductFirmware_N_8616MS:
                            this.n8616MS = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_OtherProductFirmware_SX_200IP:
                            this.sx200IP = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_InvalidFirmwareTitle:
                            // Dialog texts take effect at the next error dialog, because
                            // GetFirmwareInfo reads these fields only when it calls
                            // MessageBox.Show.
                            this.titleInvalidFirmware = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_InvalidFirmwareMsg:
                            this.msgInvalidFirmware = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_DifferentFirmwareTitle:
                            this.titleDifferentFirmware = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        case MultilingualId.TID_DifferentFirmwareMsg:
                            this.msgDifferentFirmware = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(lngKey));
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        #endregion // -- IMultilingualMembers  --

    }
}
