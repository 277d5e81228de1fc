/*
 * Turns one N8000 log report into display strings for a bound list: a date text, a zero-padded
 * event number, and a name, number and line form for each of three lines. Name and number come
 * from looking up the equipment and line in the SystemFileReader, while the line form and paging
 * text need only the report. Category and contents come from the given event code. Every string is
 * computed once, in the constructor.
 */
using System;

namespace MaintenanceSoft.N8000
{
    public class RLogReportBindingSource
    {
		public string Date { get; set; }
		public int EventNumber { get; set; }

		public string EventNumberString
		{
			get
			{
				// Negative numbers show as blank; other numbers are padded to four digits, so 42
				// shows as 0042.
				if (this.EventNumber < 0)
				{
					return string.Empty;
				}
				return this.EventNumber.ToString("0000");
			}
		}

		public string Line1_Name { get; set; }
		public string Line1_Number { get; set; }
		public string Line1_Line { get; set; }
		public string Line2_Name { get; set; }
		public string Line2_Number { get; set; }
		public string Line2_Line { get; set; }
		public string Line3_Name { get; set; }
		public string Line3_Number { get; set; }
		public string Line3_Line { get; set; }

		public string Category { get; set; }
		public string Contents { get; set; }

		private bool IsError { get; set; }

		/// <summary>システムファイル情報</summary>
		private SystemFileReader SystemInfo { get; set; }
		/// <summary>
		/// Zero-padding format for paging numbers, one 0 per digit in SystemInfo.PagNoDigits. With
		/// no system info it stays empty, and ToString with an empty format prints the plain
		/// number.
		/// </summary>
		private string pagNoDigitsFormat;

		public RLogReportBindingSource(N8000Protocol.RLogReport report, SystemFileReader system, N8000Protocol.EventCode code)
		{
			this.pagNoDigitsFormat = string.Empty;
			this.Category = string.Empty;
			this.Contents = string.Empty;

			this.SystemInfo = system;

			if (this.SystemInfo != null)
			{
				// For example, PagNoDigits 3 gives 000, so paging 7 shows as P007.
				for (int i = 0; i < this.SystemInfo.PagNoDigits; ++i)
				{
					this.pagNoDigitsFormat += "0";
				}
			}

			this.Date = this.GetTime(report.Date);
			this.EventNumber = report.No;

			this.Line1_Line = this.GetLineString(report.Line1);
			this.Line2_Line = this.GetLineString(report.Line2);
			this.Line3_Line = this.GetLineString(report.Line3);
			this.Line1_Name = this.GetNameString(report.Line1);
			this.Line2_Name = this.GetNameString(report.Line2);
			this.Line3_Name = this.GetNameString(report.Line3);
			this.Line1_Number = this.GetNumberString(report.Line1);
			this.Line2_Number = this.GetNumberString(report.Line2);
			this.Line3_Number = this.GetNumberString(report.Line3);

			// With no event code, Category and Contents stay empty strings rather than null.
			if (code != null)
			{
				this.Category = code.Category;
				this.Contents = code.Contents;
			}

			// Only the last three digits decide. 1502 gives 502, which is 500 or more, so it
			// counts as an error; a negative number gives a negative remainder and counts as not
			// an error.
			int eventCode = (this.EventNumber % 1000);
			if (eventCode < 500)
			{
                this.IsError = false;
			}
			else
			{
                this.IsError = true;
			}
		}

		/// <summary>
		/// Builds Mon/dd/yyyy HH:mm:ss with an English month abbreviation regardless of culture.
		/// Month 3, day 2 starts the text with Mar/02/. DateTime.Month is always 1 to 12, so a
		/// prefix is always added.
		/// </summary>
		private string GetTime(DateTime time)
		{
			string retVal = string.Empty;

			switch (time.Month)
			{
				case 1:
					retVal += "Jan/";
					break;
				case 2:
					retVal += "Feb/";
					break;
				case 3:
					retVal += "Mar/";
					break;
				case 4:
					retVal += "Apr/";
					break;
				case 5:
					retVal += "May/";
					break;
				case 6:
					retVal += "Jun/";
					break;
				case 7:
					retVal += "Jul/";
					break;
				case 8:
					retVal += "Aug/";
					break;
				case 9:
					retVal += "Sep/";
					break;
				case 10:
					retVal += "Oct/";
					break;
				case 11:
					retVal += "Nov/";
					break;
				case 12:
					retVal += "Dec/";
					break;
			}

			retVal += time.Day.ToString("00") + "/" + time.Year.ToString("0000") + " ";
			retVal += time.Hour.ToString("00") + ":" + time.Minute.ToString("00") + ":" + time.Second.ToString("00");
			return retVal;
		}

        #region get*String<->SystemFileReader に依存する

        /// <summary>
        /// Chooses by precedence: a paging number of zero or more wins, then an equipment and line
        /// pair both above zero, then a non-empty IP address. In the pair case, no matching
        /// equipment or line, or a null SystemInfo, gives an empty string without trying the IP
        /// address.
        /// </summary>
        private string GetNameString(N8000Protocol.LineNumber lineNumber)
        {
            //6000件フルに取るとSystemFileReaderに依存した処理がやや重たい印象
            if (0 <= lineNumber.Paging)
            {
                return "P" + lineNumber.Paging.ToString(pagNoDigitsFormat);
            }
			else if ((0 < lineNumber.Equipment) && (0 < lineNumber.Line)) // 設備コード・回線番号となっているとき
			{
				if (this.SystemInfo != null)
				{
					foreach (SystemFileReader.Equipment equipment in this.SystemInfo.EquipmentsExceptNull)
					{
						if (equipment.EquipmentNumber == lineNumber.Equipment)
						{
							foreach (SystemFileReader.Station station in equipment.Stations)
							{
								if (station.LineNumber == lineNumber.Line)
								{
									return station.StationName;
								}
							}
						}
					}
				}

				return string.Empty;
			}
			else if (lineNumber.IPAddress != string.Empty)
            {
                return lineNumber.IPAddress;
            }

			return string.Empty;
		}

		/// <summary>
		/// Same precedence and lookup as GetNameString, but returns the station's number string
		/// instead of its name.
		/// </summary>
		private string GetNumberString(N8000Protocol.LineNumber lineNumber)
		{
			if (0 <= lineNumber.Paging)
			{
				return "P" + lineNumber.Paging.ToString(pagNoDigitsFormat);
			}
			else if ((0 < lineNumber.Equipment) && (0 < lineNumber.Line)) // 設備コード・回線番号となっているとき
			{
				if (this.SystemInfo != null)
				{
					foreach (SystemFileReader.Equipment equipment in this.SystemInfo.EquipmentsExceptNull)
					{
						if (equipment.EquipmentNumber == lineNumber.Equipment)
						{
							foreach (SystemFileReader.Station station in equipment.Stations)
							{
								if (station.LineNumber == lineNumber.Line)
								{
									return station.StationNumberString;
								}
							}
						}
					}
				}

				return string.Empty;
			}
			else if (lineNumber.IPAddress != string.Empty)
			{
				return lineNumber.IPAddress;   
			}

			return string.Empty;
		}

		/// <summary>
		/// Needs no system info. An equipment above zero shows as equipment:line, for example 12:3,
		/// or as 12:* when the line is negative; a line of zero is printed as 12:0.
		/// </summary>
		private string GetLineString(N8000Protocol.LineNumber lineNumber)
        {
            if (0 <= lineNumber.Paging)
            {
                return "P" + lineNumber.Paging.ToString(pagNoDigitsFormat);
            }
            else if (0 < lineNumber.Equipment)
            {
                if (lineNumber.Line < 0)
                {
                    return lineNumber.Equipment + ":*";
                }
                else
                {
                    return lineNumber.Equipment + ":" + lineNumber.Line;
                }
            }
            else if (lineNumber.IPAddress != string.Empty)
            {
				return lineNumber.IPAddress;
            }

            return string.Empty;
        }
        #endregion
    }
}
