/*
 * Shows the details of the equipment or station picked in a tree view and lets the user open the
 * equipment's web page after a reachability check. Tree selection arrives through
 * DynamicTreeViewSelectedItemChanged, which swaps the bound equipment and station objects and
 * calls PropertyUpdate to rebind. The browse button finds the registered IEquipmentInfoRequired
 * item whose IP matches, records the address as pending and asks that item to ping. The item
 * reports back through NotifyPingResult, which clears the pending entry and then either shows a
 * timeout message or starts a browser on a separate thread. Items must be registered with AddItem,
 * which also hands them this panel as their callback.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MaintenanceSoft.NetworkCom;
using MaintenanceSoft.N8000;

namespace MaintenanceSoft.SystemInfo
{
	/// <summary>
	/// EquipmentInfoPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class EquipmentInfoPanel : UserControl, INotifyPropertyChanged, IDynamicTreeViewRequired, IEquipmentInfoProvided, IMultilingual
    {
        /// <summary>
        /// Replaced on each equipment or station selection; PropertyUpdate must run after any
        /// change for the group box to show it.
        /// </summary>
        public SystemFileReader.Equipment equipment;
        public SystemFileReader.Station station;
        /// <summary>
        /// Registered items that can ping an address; AddItem gives each of them this panel through
        /// SetProvidedInterface.
        /// </summary>
        private ObservableCollection<IEquipmentInfoRequired> itsEquipmentInfoRequired;
        /// <summary>
        /// Addresses whose ping is in progress, from the browse click until the result arrives.
        /// This blocks a second ping of the same address and makes results nobody asked for be
        /// ignored.
        /// </summary>
        private ObservableCollection<string> pingSentIPAddressList;
        /// <summary>
        /// English defaults, replaced by language entries 50050 and 50051 when present.
        /// </summary>
        private string titlePingTimeout = "Request timed out.";
        private string msgPingTimeout = "Please check network connection.";
        /// <summary>
        /// Hidden for a top-level equipment item, Visible for a station sub-item.
        /// </summary>
        public Visibility StationInfoVisibility { get; private set; }

        public EquipmentInfoPanel()
        {
            InitializeComponent();

            itsEquipmentInfoRequired = null;
            InitialSettings();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A null equipment, for example from a tree item carrying none, makes the click do
            // nothing.
            if (sender == this.btnBrowse && this.equipment != null)
            {
                foreach (IEquipmentInfoRequired item in itsEquipmentInfoRequired)
                {
                    // Only the first item claiming the address is used; if its ping is already
                    // pending, the click is dropped rather than passed to another item.
                    if (item.CheckMyIPAddress(this.equipment.IPAddress))
                    {
                        if (pingSentIPAddressList.Contains(this.equipment.IPAddress) == false)
                        {
                            pingSentIPAddressList.Add(this.equipment.IPAddress);
                            item.StartPingCheck();
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// パネルのプロパティ更新
        /// </summary>
        public void PropertyUpdate()
        {
            // Resetting the DataContexts rebinds both areas to the current objects, since these
            // plain fields raise no notifications themselves.
            this.grpEquipmentInfo.DataContext = this.equipment;
            this.gridStationInfo.DataContext = this.station;
            OnPropertyChanged("BrowseButtonIsEnabled");
            OnPropertyChanged("StationInfoVisibility");
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void InitialSettings()
        {
            // Empty placeholders give the bindings non-null sources before any tree selection.
            if (equipment == null)
            {
                equipment = new SystemFileReader.Equipment();
            }

            if (station == null)
            {
                station = new SystemFileReader.Station();
            }

            pingSentIPAddressList = new ObservableCollection<string>();
            
            itsEquipmentInfoRequired = new ObservableCollection<IEquipmentInfoRequired>();

            // Station details start hidden until a station sub-item is selected.
            this.StationInfoVisibility = Visibility.Hidden;
            this.DataContext = this;
            PropertyUpdate();
        }

        public void AddItem(IEquipmentInfoRequired item)
        {
            // The callback is registered first, so the item can report ping results to this panel
            // as soon as it is in the list.
            item.SetProvidedInterface(this);
            this.itsEquipmentInfoRequired.Add(item);
        }

        private void OpenBrowser(string ipAddress)
        {
            // The browser runs on its own thread, so the UI thread returns at once without waiting
            // for it.
            BrowserControl browser = new BrowserControl(ipAddress);
            Thread thread = new Thread(new ThreadStart(browser.Start));
            thread.Start();
        }

        #region IDynamicTreeViewRequired のメソッド

        public void DynamicTreeViewSelectedItemChanged(object sender)
        {
            object objSelectItem = ((TreeView)sender).SelectedItem;
            // A cleared selection, as when the tree is filled anew, leaves the panel as it is.
            if (objSelectItem == null)
            {
                return;
            }
            // GetType() equality matches only these exact types; any other selection still calls
            // PropertyUpdate with the previous objects.
            if (objSelectItem.GetType() == typeof(TreeViewItemData))
            {
                this.equipment = ((TreeViewItemData)objSelectItem).Equipment;
                // The station field keeps its last value but is hidden.
                this.StationInfoVisibility = Visibility.Hidden;
            }
            else if (objSelectItem.GetType() == typeof(TreeViewSubItemData))
            {
                this.equipment = ((TreeViewSubItemData)objSelectItem).Equipment;
                this.station = ((TreeViewSubItemData)objSelectItem).Station;
                this.StationInfoVisibility = Visibility.Visible;
            }
            PropertyUpdate();
        }

        #endregion

        #region IEquipmentInfoProvided のメソッド

        public void NotifyPingResult(object sender)
        {
            // The sender is cast to N8000Equipment, so callers must pass that type.
            N8000Equipment pingTarget = (N8000Equipment)sender;
            // Results for addresses that are not pending, such as a second report for a single
            // click, are ignored.
            if (pingSentIPAddressList.Contains(pingTarget.IPAddress))
            {
                pingSentIPAddressList.Remove(pingTarget.IPAddress);
                // Any result other than Success is reported as a timeout, with the address
                // followed by " : " and the title as the message box caption.
                if (pingTarget.PingCheckResult != N8000Equipment.PingResult.Success)
                {
                    MessageBox.Show(this.msgPingTimeout, pingTarget.IPAddress + " : " + this.titlePingTimeout);
                    return;
                }
                OpenBrowser(pingTarget.IPAddress);
                return;
            }
        }
        #endregion

        #region INotifyPropertyChanged のメンバ
        
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IMultilingual のメンバ
        /// <summary>
        /// Sets group headers, button text, label texts and the two ping message strings from their
        /// keys; a null config or an absent key keeps the current text.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 10001:
                            this.grpEquipmentInfo.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 10002:
                            this.grpStationInfo.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 10011:
                            this.btnBrowse.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 101:
                            // Cast to string because Text takes a string, while the Header and
                            // Content set above take any object.
                            this.tbIPAddress.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 102:
                            this.tbSubnetMask.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 201:
                            this.tbEquipmentType.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
							// Key 201 fills both the equipment type and the station type labels
							// with the same text.
							this.tbStationType.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 202:
                            this.tbEquipmentNumber.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 203:
                            this.tbEquipmentName.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 204:
                            this.tbStationNumber.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 205:
                            this.tbStationName.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 50050:
                            this.titlePingTimeout = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 50051:
                            this.msgPingTimeout = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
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
