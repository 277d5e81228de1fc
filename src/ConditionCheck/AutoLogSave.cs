/*
 * Appends equipment operation log entries to auto-saved text files in the configured download
 * directory, and decides for each entry whether to extend the current file or open a new one.
 * AddOperationLog drives the work. It formats the entry using event text from its own
 * N8000Protocol instance and the paging digit width set by SetSystemInfo. It then branches on
 * equipment.OperationLogFilePath, which it both reads and updates. An empty path means the last
 * matching file on disk is checked, the "generable" marker means a new file is opened, and a real
 * path is appended to until its entry count reaches the configured maximum. SetSettings must be
 * called first, or entries are dropped.
 */
using System;
using System.Windows.Controls;
using System.IO;
using System.ComponentModel;
using System.Globalization; // DateTime.ParseExact()メソッドで使用

using MaintenanceSoft.N8000; // IN8000ProtocolProvided

namespace MaintenanceSoft.ConditionCheck
{
	public class AutoLogSave : ConditionCheck.IAutoLogSave
	{

		private Settings settings;
		private N8000.IN8000ProtocolProvided itsN8000ProtocolProvided;

		/// <summary>
		/// Written as the first line of every new file. GetLatestStoredOperationLog skips that
		/// first line, and GetStoredOperationLogSize starts counting at -1, so the header is never
		/// treated as an entry.
		/// </summary>
		private string strOperationLogHeader = @"/* operation log */";
		/// <summary>
		/// Zero-padding format for paging numbers in line fields. It stays "00" until SetSystemInfo
		/// replaces it.
		/// </summary>
		private string strPagNoDigitsFormat;

		/// <summary>
		/// Marker stored in OperationLogFilePath meaning the next entry must open a new file. It is
		/// set when the last stored entry equals the incoming one.
		/// </summary>
		private string strGenerable = "generable";

		public AutoLogSave()
		{
			this.settings = null;
			// This instance is used only for event lookups, and SetLanguage forwards to it.
			this.itsN8000ProtocolProvided = new MaintenanceSoft.N8000.N8000Protocol();

			this.strPagNoDigitsFormat = "00";
		}


		/// <summary>
		/// Returns the last path in Directory.GetFiles order that starts with folderPath plus
		/// searchKey and ends in the extension, or an empty string when nothing matches. The order
		/// is that of the listing, not of file dates. folderPath is joined to the key directly, so
		/// it needs a trailing separator.
		/// </summary>
		private string GetLatestFileName(string folderPath, string searchKey, string extension)
		{
			string latestFileName = string.Empty;

			string[] files = System.IO.Directory.GetFiles(folderPath);

			foreach(string filePath in files)
			{
				if(filePath.StartsWith(folderPath + searchKey) && filePath.EndsWith("." + extension))
				{
					latestFileName = filePath;
				}
			}

			return latestFileName;
		}

		/// <summary>
		/// Counts lines minus one for the header, so a header followed by three entries gives 3. A
		/// missing, unreadable or empty file gives -1, and AddOperationLog then opens a new file.
		/// </summary>
		private int GetStoredOperationLogSize(string filePath)
		{
			try
			{
				int size = -1;

				StreamReader sr = new StreamReader(filePath);

				while(sr.ReadLine() != null)
				{
					size ++;
				}

				sr.Close();

				return size;
			}
			catch(Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// Returns the last line after the header, or an empty string when the file holds only the
		/// header or cannot be read. The ready flag lets the first line pass without being kept.
		/// </summary>
		private string GetLatestStoredOperationLog(string filePath)
		{
			try
			{
				bool ready = false;
				string line;
				string log = string.Empty;

				StreamReader sr = new StreamReader(filePath);

				while((line = sr.ReadLine()) != null)
				{
					if(ready == true)
					{
						log = line;
					}
					else
					{
						ready = true;
					}
				}

				sr.Close();

				return log;
			}
			catch(Exception)
			{
				return string.Empty;
			}
		}

		private string GetOperationLogFileHeader()
		{
			return this.strOperationLogHeader;
		}

		/// <summary>
		/// Builds one tab-separated entry: the en-US timestamp, the event category and contents,
		/// then the three line fields. This same string is compared against the last stored entry
		/// to detect duplicates.
		/// </summary>
		private string GetOperationLogString(N8000Protocol.RLogReport logReport)
		{
			string log = string.Empty;

			// 日付取得
			// string.Format()では、英語圏ではない場合(例えば、フランス語)、日付の形式が異なってしまう。
			// "MMM/dd/yyyy HH:mm:ss"

			log = log + logReport.Date.ToString("MMM/dd/yyyy HH:mm:ss\t", CultureInfo.CreateSpecificCulture("en-US"));

			// Category and contents are looked up in the event table by the report number.
			log = log + itsN8000ProtocolProvided.GetEventInfo(logReport.No).Category + "\t";
			log = log + itsN8000ProtocolProvided.GetEventInfo(logReport.No).Contents + "\t";
			log = log + GetLineString(logReport.Line1) + "\t";
			log = log + GetLineString(logReport.Line2) + "\t";
			log = log + GetLineString(logReport.Line3);

			return log;
		}

		/// <summary>
		/// Opens the file in append mode. The header is written only when the file did not exist
		/// before this call. Any I/O failure is swallowed, so the caller is not told the entry went
		/// unwritten.
		/// </summary>
		private void WriteNewOperationLog(string filePath, string log)
		{

			try
			{
				string header = string.Empty;
				if(!File.Exists(filePath))
				{
					header = GetOperationLogFileHeader();
				}

				StreamWriter sw = new StreamWriter(filePath, true);

				if(header != string.Empty)
				{
					sw.WriteLine(header);
				}
				sw.WriteLine(log);

				sw.Close();
			}
			catch(Exception)
			{
			}
		}

		private object GetOperationLogTimeStamp(string operationLog)
		{
			DateTime time;

			// The en-US "MMM/dd/yyyy HH:mm:ss" form is exactly 20 characters, so the first 20
			// characters are the timestamp. Longer than 20 holds for a stored entry because a tab
			// follows. The result is a boxed DateTime, or null when the text does not parse.
			if(operationLog != null && operationLog.Length > 20 && DateTime.TryParseExact(operationLog.Substring(0, 20), "MMM/dd/yyyy HH:mm:ss", CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out time))
			{
				return time;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// LineNumber構造体から行数表記文字列を取得する
		/// </summary>
		/// <param name="lineNumber">LineNumber構造体</param>
		/// <returns>行数表記文字列</returns>
		private string GetLineString(N8000Protocol.LineNumber lineNumber)
		{
			if(0 <= lineNumber.Paging)
			{
				return "P" + lineNumber.Paging.ToString(this.strPagNoDigitsFormat);
			}
			else if(0 < lineNumber.Equipment)
			{
				if(lineNumber.Line < 0)
				{
					return lineNumber.Equipment.ToString() + ":*";
				}
				else
				{
					return lineNumber.Equipment.ToString() + ":" + lineNumber.Line.ToString();
				}
			}
			else if(lineNumber.IPAddress != string.Empty)
			{
				return lineNumber.IPAddress;
			}
			else
			{
				// 不正な行数
				return "-";
			}
		}


		#region AutoLogSaveProvided
		public void SetSettings(Settings settings)
		{
			this.settings = settings;
		}
		public void SetLanguage(LanguageConfig lngConfig)
		{
			itsN8000ProtocolProvided.SetLanguage(lngConfig);
		}
		public void SetSystemInfo(N8000.SystemFileReader system)
		{
			// Builds a run of zeros as long as PagNoDigits, so 3 gives "000". Zero or fewer digits
			// leaves an empty format, which prints the plain number.
			this.strPagNoDigitsFormat = string.Empty;
			for(int i = 0; i < system.PagNoDigits; i++)
			{
				this.strPagNoDigitsFormat += "0";
			}
		}
		public void AddOperationLog(N8000.N8000Equipment equipment, N8000.N8000Protocol.RLogReport logReport)
		{
			// 1. ファイル存在確認(ない場合はファイル新規生成)
			// 1. ファイルから過去のログを取得
			// 1. 設定ファイルからログ記憶上限(現状はretry失敗回数上限)を取得
			// 1. ログの日時と過去のログの最終時刻との比較
			// 1. ログの追記

			if(settings == null)
			{
				// Without settings nothing is written, and OperationLogFilePath is left untouched.
				return;
			}

			// 設定済みのオペレータ名操作ログ保存先ディレクトリを取得
			string dirPath = settings.Config.FileDownloadSettings.OperationLogDownloadDirectory;

			/// 設定されていたら
			if(dirPath != null)
			{
				/// 書き込み先ファイルパスを決める
				string filePath = equipment.OperationLogFilePath;
				// Formatted once up front, because the same text serves both the duplicate
				// comparison and the write.
				string newLog = GetOperationLogString(logReport);
				DateTime nowDateTime = DateTime.Now;
				// The save time. New file names join it with the entry's own time:
				// auto_[number]name_yyyyMMdd_HHmmss_fromyyyyMMdd_HHmmss.log.
				string inspectionDatetime = nowDateTime.ToString("yyyyMMdd") + "_" + nowDateTime.ToString("HHmmss");

				// フォルダがなければ作成
				if(!Directory.Exists(dirPath))
				{
					Directory.CreateDirectory(dirPath);
				}

				/// filePathが空であれば
				if(filePath == string.Empty)
				{
					string searchKey="";
					string latestStoredLogFilePath = "";
					string latestStoredOperationLog = "";

					// 指定ディレクトリから、設定済み語尾と一致するファイル名更新日の最新のファイルを取得
					searchKey = @"auto_[" + equipment.EquipmentNumber + @"]" + equipment.EquipmentName;
					// The key matches any earlier auto-saved file of this equipment, whatever its
					// timestamps.
					latestStoredLogFilePath = GetLatestFileName(dirPath, searchKey, "log");
					latestStoredOperationLog = string.Empty;

					if(latestStoredLogFilePath != string.Empty)
					{
						latestStoredOperationLog = GetLatestStoredOperationLog(latestStoredLogFilePath);
					}

					if(latestStoredOperationLog != string.Empty)
					{
						// An identical last entry writes nothing. It sets the marker, so the next
						// entry of this equipment goes to a new file.
						if(latestStoredOperationLog == newLog)
						{
							equipment.OperationLogFilePath = strGenerable;
							return;
						}

						// A stored entry whose timestamp does not parse also falls through without
						// writing anything.
						object oldDate = GetOperationLogTimeStamp(latestStoredOperationLog);
						if(oldDate != null)
						{
							DateTime olderDateTime = (DateTime)oldDate;

							// Entries no newer than the last saved one fall through and write
							// nothing, and the path stays empty for the next call.
							if(DateTime.Compare(logReport.Date, olderDateTime) > 0)
							{
								filePath = dirPath + @"auto_[" + equipment.EquipmentNumber + @"]" + equipment.EquipmentName + @"_" + inspectionDatetime + @"_from" + logReport.Date.ToString("yyyyMMdd") + @"_" + logReport.Date.ToString("HHmmss") + @".log";

								// settingFileListの更新
								equipment.OperationLogFilePath = filePath;

								WriteNewOperationLog(filePath, newLog);
								return ;
							}
						}
					}
					else
					{
						// ディレクトリ内に一件もファイルが存在しなかったとき
						// 新ファイル作成

						filePath = dirPath + @"auto_[" + equipment.EquipmentNumber + @"]" + equipment.EquipmentName + @"_" + inspectionDatetime + @"_from" + logReport.Date.ToString("yyyyMMdd") + @"_" + logReport.Date.ToString("HHmmss") + @".log";

						// settingFileListの更新
						equipment.OperationLogFilePath = filePath;

						// Also reached when a matching file exists but holds only the header or
						// cannot be read, because the stored entry is then empty.
						WriteNewOperationLog(filePath, newLog);
						return ;
					}
				}
				else
				{
					// filePathが空ではなく
					if(filePath == this.strGenerable)
					{
						// The marker always leads to a new file, whatever is on disk.
						filePath = dirPath + @"auto_[" + equipment.EquipmentNumber + @"]" + equipment.EquipmentName + @"_" + inspectionDatetime + @"_from" + logReport.Date.ToString("yyyyMMdd") + @"_" + logReport.Date.ToString("HHmmss") + @".log";

						// settingFileListの更新
						equipment.OperationLogFilePath = filePath;

						WriteNewOperationLog(filePath, newLog);
						return ;
					}
					/// ログファイルが存在していたら
					/// ログ記憶上限は、retry失敗回数上限とする
					/// 保存されていた操作ログ件数 < ログ記憶上限回数
					int logSize = GetStoredOperationLogSize(filePath);

					// logSize counts entries without the header. With a maximum of 100, a file
					// holding 99 entries takes one more, and a file holding 100 makes the entry go
					// to a new file. A result of -1, from a missing, empty or unreadable file,
					// also leads to a new file.
					if(-1 < logSize && logSize < settings.Config.RemoteControlSettings.MaxNumberOfAutoSaveOperationLog)
					{
						WriteNewOperationLog(filePath, newLog);
						return ;
					}
					else
					{
						// The new path replaces the stored one, so later entries of this equipment
						// append here.
						filePath = dirPath + @"auto_[" + equipment.EquipmentNumber + @"]" + equipment.EquipmentName + @"_" + inspectionDatetime + @"_from" + logReport.Date.ToString("yyyyMMdd") + @"_" + logReport.Date.ToString("HHmmss") + @".log";

						// settingFileListの更新
						equipment.OperationLogFilePath = filePath;

						WriteNewOperationLog(filePath, newLog);
						return ;
					}
				}
			}
		}
		#endregion

	}
}
