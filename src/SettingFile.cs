/*
 * Persists the application settings as XML: SettingFileIO reads or writes one Settings object
 * through XmlSerializer, and the other classes form the tree the serializer maps, with names fixed
 * by their Xml attributes. Each class's parameterless constructor fills in defaults and creates
 * its child objects. Because the serializer builds objects through those constructors, values
 * absent from a loaded file keep the defaults. Reading returns null and writing returns false on
 * any exception, so callers learn only success or failure, never the cause.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;
using System.Globalization;

namespace MaintenanceSoft
{
    class SettingFileIO
    {
        /// <summary>
        /// 設定ファイルのパスを指定し、設定ファイル情報を読み込む。
        /// </summary>
        /// <param name="filePath">設定ファイルのパス</param>
        /// <returns></returns>
        public Settings ReadSettingFile(string filePath)
        {
            try
            {
                Settings settings = null;

                // A missing file is not an error here: settings stays null and is returned, the
                // same result as a file that fails to parse.
                if (File.Exists(filePath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                    // Opened for reading only, so a read-only file still loads, and closed even
                    // when Deserialize throws.
                    FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    try
                    {
                        settings = (Settings)serializer.Deserialize(stream);
                    }
                    finally
                    {
                        stream.Close();
                    }
                }

                return settings;
            }
            catch (Exception)
            {
                // Covers I/O errors and malformed XML alike. For instance, an Id outside the short
                // range makes Deserialize throw, and the whole read yields null rather than a
                // partial object.
                return null;
            }
        }

        public bool WriteSettingFile(string filePath, Settings settings)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Settings));
                // FileMode.Create truncates an existing file, so a failure partway through can
                // leave a partial settings file; the stream is closed all the same.
                FileStream stream = new FileStream(filePath, FileMode.Create);
                try
                {
                    // String properties that are null, such as unassigned download folders, are
                    // left out of the written XML.
                    serializer.Serialize(stream, settings);
                }
                finally
                {
                    stream.Close();
                }

                // True only after Serialize returned and the stream closed without throwing.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// XML 形式にシリアル化 クラス
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// ソフトウエア名の文字列
        /// </summary>
        [XmlAttribute("SoftwareName")]
        public string Type { get; set; }

        /// <summary>
        /// バージョン番号
        /// </summary>
        [XmlAttribute("Version")]
        public string Version { get; set; }

        /// <summary>
        /// 日付
        /// </summary>
        [XmlAttribute("Date")]
        public string Date { get; set; }

        /// <summary>
        /// 言語モード
        /// </summary>
        [XmlAttribute("Culture")]
        public string Culture { get; set; }

        /// <summary>
        /// コンフィグ
        /// </summary>
        [XmlElement("Configuration")]
        public Configuration Config { get; set; }

        /// <summary>
        /// 最後に閲覧した履歴
        /// </summary>
        [XmlElement("LastState")]
        public LastState LastState { get; set; }

        /// <summary>
        /// Defaults for a new file. Date is today's local date as zero-padded year/month/day, so
        /// month 4, day 7 gives yyyy/04/07. Culture is the current culture's two-letter ISO code.
        /// Version is not set and stays null until assigned, in which case the attribute is omitted
        /// on write.
        /// </summary>
        public Settings()
        {
            DateTime now = DateTime.Now;
            this.Type = "N-8000 MaintenanceSoft";
            this.Date = now.Year.ToString("0000") + "/" + now.Month.ToString("00") + "/" + now.Day.ToString("00");
            this.Culture = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            this.Config = new Configuration();
            this.LastState = new LastState();
        }
    }

    /// <summary>
    /// Groups the per-feature configuration objects with global connection and firmware-upload
    /// numbers. The XmlElement names define the file format, so they must stay as written even
    /// where they differ from the property name, as with FirmwareUploadRetryResetCount stored under
    /// FirmwareUploadMaxRetryConnection.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Pingリクエストのコンフィグ
        /// </summary>
        [XmlElement("PingRequest")]
        public PingRequestConfiguration PingRequestSettings { get; set; }

        /// <summary>
        /// Pingチェックのコンフィグ
        /// </summary>
        [XmlElement("PingCheck")]
        public PingCheckConfiguration PingCheckSettings { get; set; }

        /// <summary>
        /// 時刻合わせのコンフィグ
        /// </summary>
        [XmlElement("TimeAdjust")]
        public TimeAdjustConfiguration TimeAdjustSettings { get; set; }

        /// <summary>
        /// ファイルダウンロードのコンフィグ
        /// </summary>
        [XmlElement("FileDownload")]
        public FileDownloadConfiguration FileDownloadSettings { get; set; }

        /// <summary>
        /// リモートコントロールのコンフィグ
        /// </summary>
        [XmlElement("RemoteControl")]
        public RemoteControlConfiguration RemoteControlSettings { get; set; }

        /// <summary>
        /// ファームウェアアップロードのコンフィグ
        /// </summary>
        [XmlElement("FirmwareUploadControl")]
        public FirmwareUploadConfiguration FirmwareUploadSettings { get; set; }

        /// <summary>
        /// システムファイルを最後に開いたパス
        /// </summary>
        [XmlElement("LastOpenSystemFilePath")]
        public string LastOpenSystemFilePath { get; set; }

        /// <summary>
        /// プロキシを使用フラグ
        /// </summary>
        [XmlElement("UseProxy")]
        public bool UseProxy { get; set; }

        /// <summary>
        /// 一括最大TCP接続数
        /// </summary>
        [XmlElement("LimitTCPConnection")]
        public int LimitTCPConnection { get; set; }

        /// <summary>
        /// N-8000（CGI）との接続タイムアウト
        /// </summary>
        [XmlElement("CgiConnectionTimeout")]
        public int CgiConnectionTimeout { get; set; }

        /// <summary>
        /// ファームウェアのアップロード用のプログラムを呼び出す定期間隔
        /// </summary>
        [XmlElement("FirmwareUploadConnectionInterval")]
        public int FirmwareUploadConnectionInterval { get; set; }

        /// <summary>
        /// ファームウェアのアップロード中の進捗状況の確認定期間隔
        /// </summary>
        [XmlElement("FirmwareUploadCheckProgressInterval")]
        public int FirmwareUploadCheckProgressInterval { get; set; }

        /// <summary>
        /// ファームウェアのアップロードが異常となったときにリトライする回数
        /// </summary>
        [XmlElement("FirmwareUploadMaxRetryConnection")]
        public int FirmwareUploadRetryResetCount { get; set; }

        /// <summary>
        /// ファームウェアのアップロードが異常となったときにリトライするまでの待機時間
        /// </summary>
        [XmlElement("FirmwareUploadResetCgiTimeout")]
        public int FirmwareUploadResetCgiTimeout { get; set; }

        /// <summary>
        /// Creates every child configuration, so none is null when a file lacks its element, and
        /// sets the numeric defaults. No range is enforced here or on load, so a file may carry
        /// zero or negative values.
        /// </summary>
        public Configuration()
        {
            this.PingRequestSettings = new PingRequestConfiguration();
            this.PingCheckSettings = new PingCheckConfiguration();
            this.TimeAdjustSettings = new TimeAdjustConfiguration();
            this.FileDownloadSettings = new FileDownloadConfiguration();
            this.RemoteControlSettings = new RemoteControlConfiguration();
            this.FirmwareUploadSettings = new FirmwareUploadConfiguration();
            this.UseProxy = true;
            this.LimitTCPConnection = 8;
            this.CgiConnectionTimeout = 5000;
            this.FirmwareUploadConnectionInterval = 2000;
            this.FirmwareUploadCheckProgressInterval = 10000;
            this.FirmwareUploadRetryResetCount = 6;
            this.FirmwareUploadResetCgiTimeout = 1000;
        }
    }

    public class PingRequestConfiguration
    {
        /// <summary>
        /// Pingリクエスト回数
        /// </summary>
        [XmlAttribute("Count")]
        public int Count { get; set; }

        /// <summary>
        /// Pingタイムアウト時間
        /// </summary>
        [XmlAttribute("Timeout")]
        public int Timeout { get; set; }

        /// <summary>
        /// Defaults to two requests with a Timeout of 5000.
        /// </summary>
        public PingRequestConfiguration()
        {
            this.Count = 2;
            this.Timeout = 5000;
        }
    }

    public class PingCheckConfiguration
    {
        /// <summary>
        /// Pingチェック機能を使用するかどうか
        /// </summary>
        [XmlAttribute("IsEnable")]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Pingチェックを行う周期（ms）
        /// </summary>
        [XmlAttribute("Interval")]
        public int Interval { get; set; }

        /// <summary>
        /// The periodic ping check is off by default, with an Interval of 5000 milliseconds.
        /// </summary>
        public PingCheckConfiguration()
        {
            this.IsEnabled = false;
            this.Interval = 5000;
        }
    }

    /// <summary>
    /// Time of day for the time adjustment. Hour and Minute are plain integers with no range check;
    /// the defaults are 0 and 0, with the feature disabled.
    /// </summary>
    public class TimeAdjustConfiguration
	{
		/// <summary>
		/// Stored under the IsEnable attribute name, the same name PingCheckConfiguration uses.
		/// </summary>
		[XmlAttribute("IsEnable")]
		public bool IsEnabled { get; set; }

		[XmlAttribute("Hour")]
		public int Hour { get; set; }

		[XmlAttribute("Minute")]
		public int Minute { get; set; }

		public TimeAdjustConfiguration()
		{
			this.IsEnabled = false;
			this.Hour = 0;
			this.Minute = 0;
		}
	}

    /// <summary>
    /// Holds three download folders. The constructor sets none of them, so each is null until
    /// assigned and is omitted from the XML until then.
    /// </summary>
    public class FileDownloadConfiguration
    {
		/// <summary>
		/// 動作ログのダウンロードフォルダ
		/// </summary>
		[XmlElement("OperationLogStoredDirectory")]
		public string OperationLogDownloadDirectory { get; set; }

		/// <summary>
		/// メモリダンプのダウンロードフォルダ
		/// </summary>
		[XmlElement("StreamLogStoredDirectory")]
		public string StreamLogDownloadDirectory { get; set; }

		/// <summary>
		/// 設定ファイルのダウンロードフォルダ
		/// </summary>
		[XmlElement("SettingsStoredDirectory")]
		public string SettingsFileDownloadDirectory { get; set; }

		public FileDownloadConfiguration()
		{

		}
	}

	public class RemoteControlConfiguration
	{
		/// <summary>
		/// 実行動作ログ最大自動保存件数
		/// </summary>
		[XmlAttribute("AutoSaveOperationLogLimitLine")]
		public int MaxNumberOfAutoSaveOperationLog { get; set; }

		/// <summary>
		/// The automatic operation-log save defaults to a limit of 1000.
		/// </summary>
		public RemoteControlConfiguration()
		{
			this.MaxNumberOfAutoSaveOperationLog = 1000;
		}
	}

	public class FirmwareUploadConfiguration
	{
		/// <summary>
		/// ダウングレードチェックを行わない
		/// </summary>
		[XmlAttribute("SkipDowngradeCheck")]
		public bool SkipDowngradeCheck { get; set; }

		public FirmwareUploadConfiguration()
		{
			// Downgrade checking stays on unless the file says otherwise.
			this.SkipDowngradeCheck = false;
		}
	}

	/// <summary>
	/// Because State carries XmlElement rather than XmlArray, each entry is written as a repeated
	/// State element directly inside LastState, with no wrapper element. The constructor supplies
	/// an empty collection, so a file with no entries still loads with a non-null list.
	/// </summary>
	public class LastState
	{
		[XmlElement("State")]
		public ObservableCollection<State> State { get; set; }

		public LastState()
		{
			this.State = new ObservableCollection<State>();
		}
	}

	/// <summary>
	/// One remembered view per system name, listing the equipment codes selected in it as repeated
	/// SelectedEquipmentNumber elements.
	/// </summary>
	public class State
	{
		/// <summary>
		/// システム名
		/// </summary>
		[XmlElement("SystemName")]
		public string SystemName { get; set; }

		/// <summary>
		/// 最後に閲覧した設備コード
		/// </summary>
		[XmlElement("SelectedEquipmentNumber")]
		public ObservableCollection<EquipmentNumber> SelectedEquipmentNumber { get; set; }

		public State()
		{
			this.SelectedEquipmentNumber = new ObservableCollection<EquipmentNumber>();
		}
	}

	/// <summary>
	/// Id is a short attribute, so a value must lie between -32768 and 32767 for the file to load.
	/// </summary>
	public class EquipmentNumber
	{
		/// <summary>
		/// 設備コードのID
		/// </summary>
		[XmlAttribute("Id")]
		public short Id { get; set; }
	}
}
