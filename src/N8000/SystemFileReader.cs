using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;

namespace MaintenanceSoft.N8000
{
    /// <summary>
    /// Reads a system file (.pi8): UTF-8 lines, ';' starts a comment, [SYSTEM] holds NAME,
    /// PASSWORD, PAGNODIGITS and RESPONSEMODE, and each [EQUIPMENT] starts one unit with NUMBER,
    /// NAME, TYPE, IPADDRESS, SUBNETMASK and any number of STATION=line,number,name,type lines.
    /// Lines that fit none of these are skipped, and a missing file leaves everything empty.
    /// </summary>
    public class SystemFileReader
    {
        public class Equipment
        {
            public short EquipmentNumber { get; set; }
            public string EquipmentNumberString { get; set; }
            public string EquipmentName { get; set; }
            public string EquipmentType { get; set; }
            public string IPAddress { get; set; }
            public string SubnetMask { get; set; }
            public ObservableCollection<Station> Stations { get; set; }

            public Equipment()
            {
                Stations = new ObservableCollection<Station>();
            }
        }

        public class Station
        {
            public int LineNumber { get; set; }
            public string StationNumberString { get; set; }
            public string StationName { get; set; }
            public string StationType { get; set; }
        }

        public string SystemName { get; private set; }
        public string Password { get; private set; }
        /// <summary>
        /// Digits of a paging number, e.g. 3 shows paging 7 as "P007".
        /// </summary>
        public int PagNoDigits { get; private set; }
        /// <summary>
        /// 1 means call-in.
        /// </summary>
        public int ResponseMode { get; private set; }
        /// <summary>
        /// Indexed by unit number minus one, as long as the highest number; null where no unit has
        /// that number.
        /// </summary>
        public Equipment[] Equipments { get; private set; }
        public ObservableCollection<Equipment> EquipmentsExceptNull { get; set; }

        public SystemFileReader(string filePath)
        {
            SystemName = string.Empty;
            Password = string.Empty;
            Equipments = new Equipment[0];
            EquipmentsExceptNull = new ObservableCollection<Equipment>();

            if (!File.Exists(filePath))
            {
                return;
            }

            string section = string.Empty;
            Equipment equipment = null;
            foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
            {
                if (line.StartsWith(";"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.IndexOf("]") > 1)
                {
                    section = line.Substring(1, line.IndexOf("]") - 1).ToUpper();
                    if (section == "EQUIPMENT")
                    {
                        equipment = new Equipment();
                    }
                    continue;
                }
                int equalIndex = line.IndexOf("=");
                if (equalIndex < 1)
                {
                    continue;
                }
                string name = line.Substring(0, equalIndex).Trim().ToUpper();
                string value = line.Substring(equalIndex + 1).Trim();
                int number;

                if (section == "SYSTEM")
                {
                    switch (name)
                    {
                        case "NAME": SystemName = value; break;
                        case "PASSWORD": Password = value; break;
                        case "PAGNODIGITS": if (int.TryParse(value, out number)) { PagNoDigits = number; } break;
                        case "RESPONSEMODE": if (int.TryParse(value, out number)) { ResponseMode = number; } break;
                    }
                }
                else if (section == "EQUIPMENT")
                {
                    switch (name)
                    {
                        case "NUMBER": SetEquipmentNumber(equipment, value); break;
                        case "NAME": equipment.EquipmentName = value; break;
                        case "TYPE": equipment.EquipmentType = value; break;
                        case "IPADDRESS": equipment.IPAddress = value; break;
                        case "SUBNETMASK": equipment.SubnetMask = value; break;
                        case "STATION":
                            string[] fields = value.Split(',');
                            if (fields.Length == 4 && int.TryParse(fields[0].Trim(), out number))
                            {
                                Station station = new Station();
                                station.LineNumber = number;
                                station.StationNumberString = fields[1].Trim();
                                station.StationName = fields[2].Trim();
                                station.StationType = fields[3].Trim();
                                equipment.Stations.Add(station);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Places the unit at its number, growing the array up to the highest number. A number
        /// that is not positive leaves the unit out.
        /// </summary>
        private void SetEquipmentNumber(Equipment equipment, string value)
        {
            short number;
            if (short.TryParse(value, out number) && 0 < number)
            {
                equipment.EquipmentNumber = number;
                equipment.EquipmentNumberString = value;
                if (Equipments.Length < number)
                {
                    Equipment[] equipments = Equipments;
                    Array.Resize(ref equipments, number);
                    Equipments = equipments;
                }
                Equipments[number - 1] = equipment;
            }
        }
    }
}
