/*
 * Shows a two-level tree of equipment and their stations. SetItems turns an equipment array into
 * TreeViewItemData rows ordered by equipment number, each with TreeViewSubItemData children built
 * from its stations. It then binds the control to the TreeData holder and raises a change
 * notification so the view reloads. Selection changes are forwarded to the interface registered
 * with SetRequiredInterface, if one has been set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MaintenanceSoft.N8000;

namespace MaintenanceSoft.SystemInfo
{
    public partial class DynamicTreeView : UserControl, IDynamicTreeViewProvided
    {
        public TreeData items;
        /// <summary>
        /// Optional listener for selection changes; while it is null, selection changes are not
        /// forwarded anywhere.
        /// </summary>
        private IDynamicTreeViewRequired itsDynamicTreeViewRequired;

        public DynamicTreeView()
        {
            InitializeComponent();
            itsDynamicTreeViewRequired = null;
            items = new TreeData();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (itsDynamicTreeViewRequired != null)
            {
                // Passes the event sender, not the newly selected item, so the receiver reads the
                // selection from the sender.
                itsDynamicTreeViewRequired.DynamicTreeViewSelectedItemChanged(sender);
            }
        }

        public void SetItems(SystemFileReader.Equipment[] equipments)
        {
            // A new list replaces the old one, so repeated calls do not accumulate items.
            items.TreeItemList = new List<TreeViewItemData>();

            // システム空撃ち対策
            int length = equipments.Length;
            TreeViewItemData data;
            // Numbers 1 to length are scanned in order, each against the whole array, so items
            // come out sorted by EquipmentNumber. Null entries and numbers of 0 or above the array
            // length are left out, and duplicate numbers all appear. For example, numbers {3, 1}
            // with a length of 2 yield only equipment 1.
            for (int i = 0; i < length; i++)
            {
                foreach (SystemFileReader.Equipment equipment in equipments)
                {
                    if (equipment != null && equipment.EquipmentNumber == i + 1)
                    {
                        data = new TreeViewItemData(equipment);
                        items.TreeItemList.Add(data);
                    }
                }
            }

            this.DataContext = items;
            // The list was replaced rather than changed in place, so the binding reloads only
            // after this notification.
            items.PropertyUpdate();
        }

        public void SetRequiredInterface(IDynamicTreeViewRequired dynamicTreeViewRequired)
        {
            itsDynamicTreeViewRequired = dynamicTreeViewRequired;
        }
    }

    public class TreeData : INotifyPropertyChanged
    {
        public List<TreeViewItemData> TreeItemList { get; set; }
        public TreeData()
        {
            TreeItemList = new List<TreeViewItemData>();
        }

        public void PropertyUpdate()
        {
            OnPropertyChanged("TreeItemList");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class TreeViewItemData
    {
        public string EquipmentName { get; private set; }
        public string EquipmentNumber { get; private set; }
        public string EquipmentType { get; private set; }
        public List<TreeViewSubItemData> Children { get; private set; }
        public SystemFileReader.Equipment Equipment { get; private set; }

        /// <summary>
        /// These wrap the number for display; for example, a number string of 05 becomes "[ 05 ]".
        /// </summary>
        private string equipmentNumberHeader = "[ ", equipmentNumberFooter = " ]";
        private string typeHeader = "( ", typeFooter = " )";

        public TreeViewItemData(SystemFileReader.Equipment equipment)
        {
            Children = new List<TreeViewSubItemData>();

            EquipmentName = equipment.EquipmentName;
            EquipmentNumber = equipmentNumberHeader + equipment.EquipmentNumberString + equipmentNumberFooter;
            EquipmentType = typeHeader + equipment.EquipmentType + typeFooter;

            Equipment = equipment;

            SetStations();
        }

        private void SetStations()
        {
            TreeViewSubItemData data;
            foreach (SystemFileReader.Station station in Equipment.Stations)
            {
                // Null entries and stations of type N-8000CO are not added as children.
                if (station != null && station.StationType != "N-8000CO")
                {
                    data = new TreeViewSubItemData(Equipment, station);
                    Children.Add(data);
                }
            }
        }
    }

    public class TreeViewSubItemData
    {
        public string LineNumber { get; set; }
        public string StationType { get; set; }
        public string StationName { get; set; }
        public string StationNumber { get; set; }
        public Visibility StationInfoVisibility
        {
            get
            {
                // The StationType property above is never empty because of its brackets, so the
                // raw station type is tested instead; a null or empty value hides the details.
                if (Station.StationType != null && Station.StationType.Length > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        
        public SystemFileReader.Equipment Equipment { get; private set; }
        public SystemFileReader.Station Station { get; private set; }

        private string lineHeader = "[ Line ", lineFooter = " ]";
        private string typeHeader = "( ", typeFooter = " )";

        public TreeViewSubItemData(SystemFileReader.Equipment equipment, SystemFileReader.Station station)
        {
            LineNumber = lineHeader + station.LineNumber.ToString() + lineFooter;
            StationType = typeHeader + station.StationType + typeFooter;
            StationName = station.StationName;
            StationNumber = station.StationNumberString;
            Equipment = equipment;
            Station = station;
        }
    }
}
