/*
 * Builds the display strings for one station and for the stations in its call-in reports, using
 * the system file to look up names and numbers. The constructor first resolves the station itself.
 * It then orders the reports by their No through SortReports and appends each caller's line, name
 * and number to either the emergency group or the normal group. Each text is a comma-separated
 * list, and the normal list gets a leading separator when both groups are present, so the two read
 * as one list side by side. Without a system file every string stays empty.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

namespace MaintenanceSoft.N8000
{
    #region RCallinReportBindingSource Class
    public class RCallinReportBindingSource
    {
        public string StationLine { get; private set; }
        public string StationNumber { get; private set; }
        public string StationName { get; private set; }
        public string EmergencyCallingStationsLine { get; private set; }
        public string EmergencyCallingStationsNumber { get; private set; }
        public string EmergencyCallingStationsName { get; private set; }
        public string CallingStationsLine { get; private set; }
        public string CallingStationsNumber { get; private set; }
        public string CallingStationsName { get; private set; }

        public N8000Protocol.LineNumber StationLineNumber { get; private set; }

        private SystemFileReader SystemInfo { get; set; }

        /// <summary>
        /// A run of '0' characters, one per PagNoDigits, used as a custom numeric format to
        /// zero-pad paging numbers: with 3 digits, paging 5 prints as 'P005'. It stays empty when
        /// no system file is given.
        /// </summary>
        private string pagNoDigitsFormat;

        /// <summary>
        /// Highest report No that SortReports looks for; Nos 0 through this value inclusive are
        /// kept.
        /// </summary>
        private int maxCallQueueSize = 192;

        public RCallinReportBindingSource(N8000Protocol.LineNumber stationLineNumber, ObservableCollection<N8000Protocol.RCallinReport> reports, SystemFileReader system)
        {
            pagNoDigitsFormat = string.Empty;
            StationLine = string.Empty;
            StationName = string.Empty;
            StationNumber = string.Empty;
            EmergencyCallingStationsLine = string.Empty;
            EmergencyCallingStationsName = string.Empty;
            EmergencyCallingStationsNumber = string.Empty;
            CallingStationsLine = string.Empty;
            CallingStationsName = string.Empty;
            CallingStationsNumber = string.Empty;
            this.StationLineNumber = stationLineNumber;
            this.SystemInfo = system;
            if (this.SystemInfo != null)
            {
                for (int i = 0; i < this.SystemInfo.PagNoDigits; i++)
                {
                    pagNoDigitsFormat += "0";
                }
                StationLine = GetLineString(stationLineNumber);
                StationName = GetNameString(stationLineNumber);
                StationNumber = GetNumberString(stationLineNumber);

                // Reports are handled in ascending No, so each joined list comes out in that
                // order.
                ObservableCollection<N8000Protocol.RCallinReport> outputReports = SortReports(reports);
                foreach (N8000Protocol.RCallinReport report in outputReports)
                {
                    // Each part gets a trailing ', ' here, and the last one is cut off below.
                    if (report.State == N8000Protocol.RCallinReport.PriorityState.EmergencyCall)
                    {
                        this.EmergencyCallingStationsLine += GetLineString(report.StnNo) + ", ";
                        this.EmergencyCallingStationsName += GetNameString(report.StnNo) + ", ";
                        this.EmergencyCallingStationsNumber += GetNumberString(report.StnNo) + ", ";
                    }
                    else
                    {
                        this.CallingStationsLine += GetLineString(report.StnNo) + ", ";
                        this.CallingStationsName += GetNameString(report.StnNo) + ", ";
                        this.CallingStationsNumber += GetNumberString(report.StnNo) + ", ";
                    }
                }
                if (CallingStationsLine.EndsWith(", "))
                {
                    CallingStationsLine = CallingStationsLine.Substring(0, CallingStationsLine.Length - 2);
                }
                if (CallingStationsName.EndsWith(", "))
                {
                    CallingStationsName = CallingStationsName.Substring(0, CallingStationsName.Length - 2);
                }
                if (CallingStationsNumber.EndsWith(", "))
                {
                    CallingStationsNumber = CallingStationsNumber.Substring(0, CallingStationsNumber.Length - 2);
                }
                if (EmergencyCallingStationsLine.EndsWith(", "))
                {
                    EmergencyCallingStationsLine = EmergencyCallingStationsLine.Substring(0, EmergencyCallingStationsLine.Length - 2);
                }
                if (EmergencyCallingStationsName.EndsWith(", "))
                {
                    EmergencyCallingStationsName = EmergencyCallingStationsName.Substring(0, EmergencyCallingStationsName.Length - 2);
                }
                if (EmergencyCallingStationsNumber.EndsWith(", "))
                {
                    EmergencyCallingStationsNumber = EmergencyCallingStationsNumber.Substring(0, EmergencyCallingStationsNumber.Length - 2);
                }
                // When both groups have entries, the normal list starts with ', ' so that
                // emergency and normal text placed together read as one list. Example: emergency
                // caller 1:2 and normal callers 1:3 and 1:4 give '1:2' and ', 1:3, 1:4'.
                if ((EmergencyCallingStationsLine.Length > 0) && (CallingStationsLine.Length > 0))
                {
                    CallingStationsLine = ", " + CallingStationsLine;
                }
                if ((EmergencyCallingStationsName.Length > 0) && (CallingStationsName.Length > 0))
                {
                    CallingStationsName = ", " + CallingStationsName;
                }
                if ((EmergencyCallingStationsNumber.Length > 0) && (CallingStationsNumber.Length > 0))
                {
                    CallingStationsNumber = ", " + CallingStationsNumber;
                }
            }
        }

        /// <summary>
        /// Paging is checked before any other field. An equipment address needs both equipment and
        /// line above zero and is looked up as a station name in the system file, returning empty
        /// when no station matches. Anything else falls back to the IP address or empty.
        /// </summary>
        private string GetNameString(N8000Protocol.LineNumber lineNumber)
        {
            if (0 <= lineNumber.Paging)
            {
                return("P"+lineNumber.Paging.ToString(pagNoDigitsFormat));
            }
            if (0 < lineNumber.Equipment && 0 < lineNumber.Line)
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
            else
            {
                if (lineNumber.IPAddress != string.Empty)
                {
                    return (lineNumber.IPAddress);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same resolution order as GetNameString, but returns the station's number string.
        /// </summary>
        private string GetNumberString(N8000Protocol.LineNumber lineNumber)
        {
            if (0 <= lineNumber.Paging)
            {
                return ("P" + lineNumber.Paging.ToString(pagNoDigitsFormat));
            }
            if (0 < lineNumber.Equipment && 0 < lineNumber.Line)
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
            else
            {
                if (lineNumber.IPAddress != string.Empty)
                {
                    return (lineNumber.IPAddress);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        
        private string GetLineString(N8000Protocol.LineNumber lineNumber)
        {
            if (0 <= lineNumber.Paging)
            {
                return ("P"+lineNumber.Paging.ToString(pagNoDigitsFormat));
            }
            if (0 < lineNumber.Equipment)
            {
                if (lineNumber.Line < 0)
                {
                    return (lineNumber.Equipment.ToString() + ":*");
                }
                else
                {
                    return (lineNumber.Equipment.ToString() + ":"+lineNumber.Line.ToString());
                }
            }
            if (lineNumber.IPAddress != string.Empty)
            {
                return lineNumber.IPAddress;
            }
            return string.Empty;
        }

        /// <summary>
        /// Selection by No from 0 to maxCallQueueSize. Only the first report for each No is kept, and
        /// reports with a No outside that range are dropped. The loop ends early once every report
        /// has been placed.
        /// </summary>
        private ObservableCollection<N8000Protocol.RCallinReport> SortReports(ObservableCollection<N8000Protocol.RCallinReport> reports)
        {
            ObservableCollection<N8000Protocol.RCallinReport> outputReports = new ObservableCollection<N8000Protocol.RCallinReport>();
            // Example: Nos 5, 2, 5 give [2, first 5]; the count never reaches 3, so the loop runs
            // through every No up to maxCallQueueSize.
            for (int i = 0; (outputReports.Count != reports.Count) && (i <= this.maxCallQueueSize); i++)
            {
                foreach (N8000Protocol.RCallinReport report in reports)
                {
                    if (report.No == i)
                    {
                        outputReports.Add(report);
                        break;
                    }
                }
            }
            return outputReports;
        }
    }
    #endregion
}
