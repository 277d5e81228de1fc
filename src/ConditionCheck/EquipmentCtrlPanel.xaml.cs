/*
 * Sorts N8000Equipment objects into three observable lists: not watched, watched but not
 * connected, and connected. Add, Remove, Connect and Disconnect clicks move equipment between the
 * lists or send it requests. Add and Remove also record the choice in the saved State, so AddItem
 * can later file idle equipment back into the watched list. Equipment callbacks such as
 * NotifyLoginResult, TCPDisconnected and TCPException are queued with BeginInvoke onto the
 * dispatcher captured in the constructor. There UpdateListItems re-files the equipment by TCP
 * state and hands the connected list to every registered IEquipmentCtrl. Connect is capped by
 * LimitConnection, counted through GetActiveConnectionSize.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MaintenanceSoft.N8000;
using static MaintenanceSoft.N8000.N8000Protocol;
using static MaintenanceSoft.NetworkCom.TCPControl;

namespace MaintenanceSoft.ConditionCheck
{
    /// <summary>
    /// EquipmentCtrlPanel.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class EquipmentCtrlPanel : UserControl, System.ComponentModel.INotifyPropertyChanged, ConditionCheck.IConditionCheckProvided, IMultilingual
    {
        /// <summary>
        /// Concrete delegate type used to cast the handler method groups passed to
        /// Dispatcher.BeginInvoke, which takes a Delegate and cannot accept a bare method group.
        /// </summary>
        private delegate void NotifyEventOccured(N8000Equipment equipment);

        /// <summary>
        /// Dispatcher of the thread that built the panel; every callback that touches lists or
        /// controls is queued here instead of running on the caller's thread.
        /// </summary>
        private System.Windows.Threading.Dispatcher currentDispatcher;
        /// <summary>
        /// Owner of the connection-failed dialogs; stays null until SetOwner is called.
        /// </summary>
        private Window owner;

        /// <summary>
        /// Controls that receive ConnectedEquipments after each UpdateListItems; SetEquipmentCtrl
        /// keeps duplicates out.
        /// </summary>
        private ObservableCollection<IEquipmentCtrl> itsEquipmentCtrl;

        /// <summary>
        /// Equipment not chosen for monitoring; the Add button moves selected items from here into
        /// DisconnectedEquipments.
        /// </summary>
        public ObservableCollection<N8000Equipment> NonWatchEquipments { get; set; }
        /// <summary>
        /// Watched equipment that is not connected, including items whose TCP state is Connecting;
        /// non-Idle items here count toward the connection limit.
        /// </summary>
        public ObservableCollection<N8000Equipment> DisconnectedEquipments { get; set; }
        /// <summary>
        /// Connected equipment; this same collection instance is passed to each registered
        /// IEquipmentCtrl.
        /// </summary>
        public ObservableCollection<N8000Equipment> ConnectedEquipments { get; set; }

        /// <summary>
        /// Visibility of the name column; an indeterminate checkbox (null) counts as checked, so
        /// only an explicit false collapses it. Clicking any view checkbox re-raises all three
        /// properties.
        /// </summary>
        public System.Windows.Visibility ViewOptionName
        {
            get
            {
                if (true == chkEquipmentName.IsChecked || null == chkEquipmentName.IsChecked)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public System.Windows.Visibility ViewOptionType
        {
            get
            {
                if (true == chkEquipmentType.IsChecked || null == chkEquipmentType.IsChecked)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        public System.Windows.Visibility ViewOptionIPAddress
        {
            get
            {
                if (true == chkIPAddress.IsChecked || null == chkIPAddress.IsChecked)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Maximum number of active connections before Connect stops issuing logins; starts at
        /// defaultLimitConnection and SetSettings changes it only to a positive value.
        /// </summary>
        public int LimitConnection { get; private set; }


        /// <summary>
        /// Receives operation log reports plus the settings, system info and language forwarded by
        /// this panel.
        /// </summary>
        private IAutoLogSave itsAutoLogSave;

        /// <summary>
        /// Saved selection; while null, Add and Remove do not persist anything and AddItem places
        /// every idle item in NonWatchEquipments.
        /// </summary>
        private State stateSettings;

        private LanguageConfig lngConfig;
        /// <summary>
        /// Cause text for login system-name errors; InitLanguage replaces it when the language data
        /// has the matching key.
        /// </summary>
        private string msgLoginSystemNameError = "(System name error)";

        /// <summary>
        /// Fallback limit used when the configured value is zero or negative.
        /// </summary>
        private int defaultLimitConnection = 8;

        public EquipmentCtrlPanel()
        {
            this.InitializeComponent();

            // Captured here, so the panel must be constructed on the UI thread for the queued
            // callbacks to reach its controls.
            this.currentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            this.owner = null;
            LimitConnection = defaultLimitConnection;
            NonWatchEquipments = new System.Collections.ObjectModel.ObservableCollection<N8000.N8000Equipment>();
            DisconnectedEquipments = new System.Collections.ObjectModel.ObservableCollection<N8000.N8000Equipment>();
            ConnectedEquipments = new System.Collections.ObjectModel.ObservableCollection<N8000.N8000Equipment>();

            itsEquipmentCtrl = new ObservableCollection<IEquipmentCtrl>();

            this.itsAutoLogSave = new AutoLogSave();
            this.stateSettings = null;

            // Binds the XAML to this instance, so the lists and ViewOption properties are resolved
            // from the panel itself.
            this.DataContext = this;
        }

        /// <summary>
        /// Single click handler for the buttons and checkboxes, chosen by comparing sender; an
        /// unknown sender returns before the three list change notifications at the end.
        /// </summary>
        private void Button_Click(Object sender, RoutedEventArgs e)
        {
            // Selected items are copied first because removing them from the bound source
            // collection changes SelectedItems, which cannot be enumerated while it changes.
            ObservableCollection<N8000Equipment> selectedEquipments = new ObservableCollection<N8000Equipment>();
            bool addFlag;

            if (sender == this.btnAdd)
            {
                // Disabled immediately; ListBox_SelectionChanged enables it again once a new item
                // is selected.
                btnAdd.IsEnabled = false;
                foreach (N8000Equipment equipment in this.lstNonWatch.SelectedItems)
                {
                    selectedEquipments.Add(equipment);
                }
                foreach (N8000Equipment equipment in selectedEquipments)
                {
                    this.NonWatchEquipments.Remove(equipment);
                    this.DisconnectedEquipments.Add(equipment);
                }

                // Each moved equipment's number is added to the saved selection only if no entry
                // already has that Id, so repeated adds create no duplicates.
                if (this.stateSettings != null)
                {
                    addFlag = false;
                    foreach (N8000Equipment equipment in selectedEquipments)
                    {
                        // Reset for every equipment so a match on a previous item cannot suppress
                        // the add for this one.
                        addFlag = false;
                        foreach (EquipmentNumber equipmentNumber in stateSettings.SelectedEquipmentNumber)
                        {
                            if (equipmentNumber.Id == equipment.EquipmentNumber)
                            {
                                addFlag = true;
                                break;
                            }
                        }
                        if (false == addFlag)
                        {
                            EquipmentNumber equipmentNumber = new EquipmentNumber();
                            equipmentNumber.Id = equipment.EquipmentNumber;
                            stateSettings.SelectedEquipmentNumber.Add(equipmentNumber);
                        }
                    }
                }
            }
            else if (sender == this.btnRemove)
            {
                btnRemove.IsEnabled = false;
                btnConnect.IsEnabled = false;

                foreach (N8000Equipment equipment in this.lstDisconnected.SelectedItems)
                {
                    selectedEquipments.Add(equipment);
                }

                foreach (N8000Equipment equipment in selectedEquipments)
                {
                    this.DisconnectedEquipments.Remove(equipment);
                    this.NonWatchEquipments.Add(equipment);
                }

                // Only the first entry with a matching Id is removed, and removal happens after
                // the inner loop ends so the collection is not changed while it is being
                // enumerated.
                if (this.stateSettings != null)
                {
                    foreach (N8000Equipment equipment in selectedEquipments)
                    {
                        EquipmentNumber deleteItem = null;
                        foreach (EquipmentNumber equipmentNumber in stateSettings.SelectedEquipmentNumber)
                        {
                            if (equipmentNumber.Id == equipment.EquipmentNumber)
                            {
                                deleteItem = equipmentNumber;
                                break;
                            }
                        }
                        if (null != deleteItem)
                        {
                            stateSettings.SelectedEquipmentNumber.Remove(deleteItem);
                        }
                    }
                }
            }
            else if (sender == this.btnConnect)
            {
                btnRemove.IsEnabled = false;
                btnConnect.IsEnabled = false;

                // Starts from the current active count. Example: with limit 8 and 6 active,
                // selecting 4 sends Login and ConditionCheck to the first two, and the loop breaks
                // on the third. The lists are not changed here; they change later in
                // UpdateListItems.
                int connectionSize = GetActiveConnectionSize();
                foreach (N8000Equipment equipment in lstDisconnected.SelectedItems)
                {
                    if (connectionSize >= LimitConnection)
                    {
                        break;
                    }
                    equipment.ProcessingRequest(MaintenanceSoft.N8000.N8000Equipment.ReceptibleRequest.Login);
                    equipment.ProcessingRequest(MaintenanceSoft.N8000.N8000Equipment.ReceptibleRequest.ConditionCheck);
                    connectionSize++;
                }
            }
            else if (sender == this.btnDisconnect)
            {
                // Only Logout is requested; ConnectedEquipments is updated later by
                // UpdateListItems, not here.
                btnDisconnect.IsEnabled = false;
                foreach (N8000Equipment equipment in lstConnected.SelectedItems)
                {
                    equipment.ProcessingRequest(MaintenanceSoft.N8000.N8000Equipment.ReceptibleRequest.Logout);
                }
            }
            else if (sender == this.chkEquipmentName)
            {
                // Any of the three view checkboxes refreshes all three column visibilities, since
                // only one changed but raising all is harmless.
                this.OnPropertyChanged("ViewOptionName");
                this.OnPropertyChanged("ViewOptionType");
                this.OnPropertyChanged("ViewOptionIPAddress");
            }
            else if (sender == this.chkEquipmentType)
            {
                this.OnPropertyChanged("ViewOptionName");
                this.OnPropertyChanged("ViewOptionType");
                this.OnPropertyChanged("ViewOptionIPAddress");
            }
            else if (sender == this.chkIPAddress)
            {
                this.OnPropertyChanged("ViewOptionName");
                this.OnPropertyChanged("ViewOptionType");
                this.OnPropertyChanged("ViewOptionIPAddress");
            }
            else if (sender == this.chkSelectedAll)
            {
                // While select-all is checked (or indeterminate), the list is disabled so the user
                // cannot alter the full selection by hand.
                if (true == this.chkSelectedAll.IsChecked || null == this.chkSelectedAll.IsChecked)
                {
                    this.lstDisconnected.IsEnabled = false;
                    this.lstDisconnected.SelectAll();
                }
                else
                {
                    this.lstDisconnected.UnselectAll();
                    this.lstDisconnected.IsEnabled = true;
                }
            }
            else if (sender == this.chkMonitoredAll)
            {
                if (true == this.chkMonitoredAll.IsChecked || null == this.chkMonitoredAll.IsChecked)
                {
                    this.lstConnected.IsEnabled = false;
                    this.lstConnected.SelectAll();
                }
                else
                {
                    this.lstConnected.UnselectAll();
                    this.lstConnected.IsEnabled = true;
                }
            }
            else
            {
                return;
            }
            // These notifications run for every recognised sender, including the checkboxes that
            // do not change any list.
            OnPropertyChanged("NonWatchEquipments");
            OnPropertyChanged("DisconnectedEquipments");
            OnPropertyChanged("ConnectedEquipments");
        }

        /// <summary>
        /// Recomputes which buttons are enabled from the selection of the list that raised the
        /// event.
        /// </summary>
        private void ListBox_SelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            if (sender == this.lstNonWatch)
            {
                // SelectedIndex is -1 when nothing is selected, so any value of zero or more means
                // at least one item.
                if( 0 <= lstNonWatch.SelectedIndex)
                {
                    btnAdd.IsEnabled = true;
                }
                else
                {
                    btnAdd.IsEnabled = false;
                }
            }
            else if (sender == this.lstDisconnected)
            {
                if (0 <= lstDisconnected.SelectedIndex)
                {
                    // Both buttons start disabled. The loop stops at the first Idle item, which
                    // enables Remove, and also enables Connect if a slot is free. If every
                    // selected item is Connecting, both stay disabled.
                    btnRemove.IsEnabled = false;
                    btnConnect.IsEnabled = false;

                    int connectionSize = GetActiveConnectionSize();

                    foreach (N8000Equipment equipment in this.lstDisconnected.SelectedItems)
                    {
                        if (TCPCtrlState.Idle == equipment.StateTCP)
                        {
                            btnRemove.IsEnabled = true;

                            if (connectionSize >= LimitConnection)
                            {
                                break;
                            }
                            else
                            {
                                btnConnect.IsEnabled = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    btnRemove.IsEnabled = false;
                    btnConnect.IsEnabled = false;
                    // Clears the select-all check when the selection becomes empty.
                    chkSelectedAll.IsChecked = false;
                }
            }
            else if (sender == this.lstConnected)
            {
                if (0 <= lstConnected.SelectedIndex)
                {
                    btnDisconnect.IsEnabled = true;
                }
                else
                {
                    btnDisconnect.IsEnabled = false;
                    chkMonitoredAll.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Registers a control for connected-list updates; a control already present is ignored.
        /// </summary>
        public void SetEquipmentCtrl(IEquipmentCtrl equipmentCtrl)
        {
            if (false == this.itsEquipmentCtrl.Contains(equipmentCtrl))
            {
                this.itsEquipmentCtrl.Add(equipmentCtrl);
            }
        }

        /// <summary>
        /// Makes this panel the item's callback receiver, then files it by current TCP state.
        /// Connecting goes to the disconnected list and counts as active. Idle and any other
        /// unlisted state go to the disconnected list only when its number is in the saved
        /// selection, and otherwise to NonWatchEquipments.
        /// </summary>
        public void AddItem(N8000Equipment item)
        {
            item.SetProvidedInterface( this);

            switch (item.StateTCP)
            {
                case TCPCtrlState.Connecting:
                    this.DisconnectedEquipments.Add(item);
                    break;
                case TCPCtrlState.Connected:
                    this.ConnectedEquipments.Add(item);
                    break;
                case TCPCtrlState.Idle:
                default:
                    bool isSelected = false;
                    if (this.stateSettings != null)
                    {
                        foreach (EquipmentNumber equipmentNumber in stateSettings.SelectedEquipmentNumber)
                        {
                            if (equipmentNumber.Id == item.EquipmentNumber)
                            {
                                isSelected = true;
                                break;
                            }
                        }
                    }
                    if (isSelected)
                    {
                        this.DisconnectedEquipments.Add(item);
                    }
                    else
                    {
                        this.NonWatchEquipments.Add(item);
                    }
                    break;
            }
        }

        /// <summary>
        /// Empties the three lists only; the saved selection and the registered controls are
        /// untouched.
        /// </summary>
        public void ClearItem()
        {
            DisconnectedEquipments.Clear();
            ConnectedEquipments.Clear();
            NonWatchEquipments.Clear();
        }

        /// <summary>
        /// Settings go to the log saver; a zero or negative LimitTCPConnection leaves the current
        /// limit in place.
        /// </summary>
        public void SetSettings(Settings settings)
        {
            this.itsAutoLogSave.SetSettings(settings);

            if (0 < settings.Config.LimitTCPConnection)
            {
                LimitConnection = settings.Config.LimitTCPConnection;
            }
        }

        /// <summary>
        /// Must be set before AddItem for saved selections to affect where idle equipment is
        /// placed.
        /// </summary>
        public void SetStateSettings(State state)
        {
            this.stateSettings = state;
        }

        public void SetSystemInfo(SystemFileReader reader)
        {
            this.itsAutoLogSave.SetSystemInfo(reader);
        }

        public void SetOwner(System.Windows.Window owner)
        {
            this.owner = owner;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The sender is cast on the caller's thread before queuing, so a sender that is not an
        /// N8000Equipment throws there; the list update itself runs later on the panel's
        /// dispatcher.
        /// </summary>
        public void NotifyLoginResult(Object sender)
        {
            this.currentDispatcher.BeginInvoke(
                    (NotifyEventOccured)UpdateListItems, (N8000Equipment)sender);
        }

        /// <summary>
        /// Queues the system-name error dialog for this equipment on the panel's dispatcher.
        /// </summary>
        public void NotifyLoginError(Object sender)
        {
            this.currentDispatcher.BeginInvoke(
                    (NotifyEventOccured)ShowSystemNameErrorMessage, (N8000Equipment)sender);
        }

        /// <summary>
        /// Unlike the other callbacks, this runs directly on the calling thread rather than through
        /// the dispatcher.
        /// </summary>
        public void NotifyLogReport(Object sender, RLogReport logReport)
        {
            if (null != this.itsAutoLogSave)
            {
                this.itsAutoLogSave.AddOperationLog((N8000Equipment)sender, logReport);
            }
        }

        /// <summary>
        /// Re-files the equipment by its current state on the UI thread; a non-Connected state
        /// keeps it watched in DisconnectedEquipments.
        /// </summary>
        public void TCPDisconnected(Object sender)
        {
            this.currentDispatcher.BeginInvoke(
                    (NotifyEventOccured)UpdateListItems, (N8000Equipment)sender);
        }

        /// <summary>
        /// Queues the generic connection-failed dialog for this equipment on the panel's
        /// dispatcher.
        /// </summary>
        public void TCPException(Object sender)
        {
            this.currentDispatcher.BeginInvoke(
                    (NotifyEventOccured)ShowErrorMessage, (N8000Equipment)sender);
        }

        /// <summary>
        /// Counts all connected items plus non-Idle items in the disconnected list. Example: 3
        /// connected, and a disconnected list holding 2 Idle and 1 Connecting, gives 4. NonWatch
        /// items are never counted.
        /// </summary>
        private int GetActiveConnectionSize()
        {
            int numOfConnected = ConnectedEquipments.Count;

            foreach (N8000Equipment equipment in this.DisconnectedEquipments)
            {
                if (TCPCtrlState.Idle != equipment.StateTCP)
                {
                    numOfConnected++;
                }
            }
            return numOfConnected;
        }

        /// <summary>
        /// Connected equipment is kept only in ConnectedEquipments, and any other state keeps it
        /// only in DisconnectedEquipments. A dropped connection therefore stays watched instead of
        /// returning to NonWatch. The Contains checks make repeated calls for the same equipment
        /// harmless.
        /// </summary>
        private void UpdateListItems(N8000Equipment equipment)
        {
            switch (equipment.StateTCP)
            {
                case TCPCtrlState.Connected:
                    if (false == this.ConnectedEquipments.Contains(equipment))
                    {
                        this.ConnectedEquipments.Add(equipment);
                    }
                    if (true == this.DisconnectedEquipments.Contains(equipment))
                    {
                        this.DisconnectedEquipments.Remove(equipment);
                    }
                    if (true == this.NonWatchEquipments.Contains(equipment))
                    {
                        this.NonWatchEquipments.Remove(equipment);
                    }
                    break;
                default:
                    if (true == this.ConnectedEquipments.Contains(equipment))
                    {
                        this.ConnectedEquipments.Remove(equipment);
                    }
                    if (false == this.DisconnectedEquipments.Contains(equipment))
                    {
                        this.DisconnectedEquipments.Add(equipment);
                    }
                    if (true == this.NonWatchEquipments.Contains(equipment))
                    {
                        this.NonWatchEquipments.Remove(equipment);
                    }
                    break;
            }

            // Every registered control gets the same collection instance after each change, not a
            // copy made here.
            foreach (IEquipmentCtrl equipmentCtrl in this.itsEquipmentCtrl)
            {
                equipmentCtrl.SetConnectedEquipments(this.ConnectedEquipments);
            }

            // Disables Disconnect once no connected item is still selected, for example after the
            // selected one moved out.
            if (null == lstConnected.SelectedItem)
            {
                btnDisconnect.IsEnabled = false;
            }
            OnPropertyChanged("NonWatchEquipments");
            OnPropertyChanged("DisconnectedEquipments");
            OnPropertyChanged("ConnectedEquipments");
        }

        /// <summary>
        /// Deselects the failed equipment first, so SelectionChanged recomputes the Connect and
        /// Remove buttons. It then shows a modal dialog with the equipment's number, name, type and
        /// IP address.
        /// </summary>
        private void ShowErrorMessage(N8000Equipment equipment)
        {
            Dialog_ConnectionFailed dialogBox = new Dialog_ConnectionFailed();

            if (true == this.lstDisconnected.SelectedItems.Contains(equipment))
            {
                this.lstDisconnected.SelectedItems.Remove(equipment);
            }
            dialogBox.InitLanguage(this.lngConfig);
            dialogBox.SetInformation(equipment.EquipmentNumber.ToString(),
                equipment.EquipmentName,
                equipment.EquipmentType,
                equipment.IPAddress);
            dialogBox.Owner = this.owner;
            dialogBox.ShowDialog();
        }
        /// <summary>
        /// Same as ShowErrorMessage, but also sets the cause text to msgLoginSystemNameError, which
        /// is localized if InitLanguage found its key.
        /// </summary>
        private void ShowSystemNameErrorMessage(N8000Equipment equipment)
        {
            Dialog_ConnectionFailed dialogBox = new Dialog_ConnectionFailed();

            if (true == this.lstDisconnected.SelectedItems.Contains(equipment))
            {
                this.lstDisconnected.SelectedItems.Remove(equipment);
            }
            dialogBox.InitLanguage(this.lngConfig);
            dialogBox.SetInformation(equipment.EquipmentNumber.ToString(),
                equipment.EquipmentName,
                equipment.EquipmentType,
                equipment.IPAddress);
            dialogBox.Owner = this.owner;
            dialogBox.SetCause(msgLoginSystemNameError);
            dialogBox.ShowDialog();
        }

        /// <summary>
        /// Queues the equipment's own PropertyUpdate on the panel's dispatcher, so the refresh runs
        /// on the UI thread.
        /// </summary>
        public void PropertyUpdate(Object sender)
        {
            this.currentDispatcher.BeginInvoke(
                    (NotifyEventOccured)EquipmentPropertyUpdate, (N8000Equipment)sender);
        }

        private void EquipmentPropertyUpdate(N8000Equipment equipment)
        {
            equipment.PropertyUpdate();
        }

        /// <summary>
        /// Stores lngConfig even when null, so later dialogs receive null. For each key in the
        /// language list, the matching control gets its text; unknown keys are ignored, and
        /// controls without a key keep their XAML text.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            this.lngConfig = lngConfig;

            if (null != lngConfig)
            {
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        // Each value is fetched by first finding the key's index and then reading
                        // the entry at that index.
                        case LanguageMultiStrings.FORM1_CHECK_EQUIPMENT_IP:
                            chkIPAddress.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_CHECK_EQUIPMENT_TYPE:
                            chkEquipmentType.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_CHECK_EQUIPMENT_NAME:
                            chkEquipmentName.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.DQA01_DQIB_FORM1:
                            expEquipmentList.Header = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_GROUPBOX_VIEWOPTION:
                            grpViewOption.Header = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_GROUPBOX_NOTTARGET:
                            grpNotTarget.Header = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_GROUPBOX_DISCONNECTED:
                            grpDisconnected.Header = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_GROUPBOX_CONNECTED:
                            grpConnected.Header = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_BUTTON_CONNECT:
                            btnConnect.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_BUTTON_DISCONNECT:
                            btnDisconnect.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_BUTTON_ADD:
                            btnAdd.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.FORM1_BUTTON_REMOVE:
                            btnRemove.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        // One string labels both select-all checkboxes.
                        case LanguageMultiStrings.FORM1_INNER_DISCONNECTED_ALLSELECT:
                            chkSelectedAll.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            chkMonitoredAll.Content = lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case LanguageMultiStrings.M50072_INNER_MESSAGE:
                            // Cast to string because the value is used as the dialog cause; an
                            // entry of another type would throw InvalidCastException here.
                            msgLoginSystemNameError = (string)lngConfig.LngData.LngList.GetByIndex(
                                        lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                    }
                }
                // The log saver's language is updated only when a configuration was supplied.
                this.itsAutoLogSave.SetLanguage(lngConfig);
            }
        }
    }
}
