/*
 * Shows a list of equipment with a network check result for each row, and lets the user run a
 * check from one selected unit. Each N8000Equipment is wrapped in a NetworkStatusBindingSource,
 * and that collection becomes the window's data context. Start marks every other row as Checking
 * and asks the selected equipment to log in and run a network check. Results come back through
 * NotifyNetResult as bool arrays and are stored in each row. The change notifications and the
 * re-enabling of Start are then queued on the dispatcher captured at construction, and a TCP
 * exception resets every row the same way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MaintenanceSoft.N8000;
using MaintenanceSoft.BatchProcess;
using System.Windows.Threading;
using System.ComponentModel;

namespace MaintenanceSoft.BatchProcess.NetworkCheck
{
    /// <summary>
    /// Dialog_NetworkStatus.xaml の相互作用ロジック
    /// </summary>
    public partial class Dialog_NetworkStatus : Window, INetworkStatusProvided, IMultilingual
    {
        /// <summary>
        /// Dispatcher of the thread that built the window; SetReports and TCPException queue UI
        /// updates on it with BeginInvoke, so the control changes run on that thread whichever
        /// thread calls them.
        /// </summary>
        private Dispatcher currentDispatcher;

        private ObservableCollection<N8000Equipment> equipments;

        /// <summary>
        /// One row per equipment, in the constructor collection's order; as the DataContext it
        /// supplies Result, BgColor and the equipment fields to the bindings.
        /// </summary>
        public ObservableCollection<NetworkStatusBindingSource> networkStatusBindingSources;

        public Dialog_NetworkStatus(ObservableCollection<N8000Equipment> equipments)
        {
            InitializeComponent();
            currentDispatcher = Dispatcher.CurrentDispatcher; 
            this.equipments = equipments;
            // Rows are built once here, so equipment added to the collection later gets no row.
            networkStatusBindingSources = new ObservableCollection<NetworkStatusBindingSource>();
            foreach (N8000Equipment equipment in equipments)
            {
                networkStatusBindingSources.Add(new NetworkStatusBindingSource(equipment));
            }
            DataContext = networkStatusBindingSources;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == this.btnStart)
            {
                // Start does nothing unless a row is selected.
                NetworkStatusBindingSource selectedItem = (NetworkStatusBindingSource)lstEquipments.SelectedItem;
                if (selectedItem != null)
                {
                    foreach (NetworkStatusBindingSource networkStatusBindingSource in networkStatusBindingSources)
                    {
                        // Start stays disabled until PropertyUpdate runs after results or a TCP
                        // exception.
                        btnStart.IsEnabled = false;
                        if (networkStatusBindingSource != selectedItem)
                        {
                            networkStatusBindingSource.CheckStart(selectedItem);
                        }
                    }
                    // The selected row is started last, after every other row is already Checking;
                    // CheckStart on it resets it to '-' and sends Login then NetworkCheck to its
                    // equipment.
                    selectedItem.CheckStart(selectedItem);
                }
            }
            else if (sender == this.btnEnd)
            {
                // Setting DialogResult closes the window and makes ShowDialog return true.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Results are written into every row first, and the PropertyChanged events are left to
        /// PropertyUpdate on the dispatcher thread.
        /// </summary>
        private void SetReports(ObservableCollection<bool[]> reports)
        {
            foreach (NetworkStatusBindingSource networkStatusBindingSource in networkStatusBindingSources)
            {
                networkStatusBindingSource.SetResult(reports);
            }
            currentDispatcher.BeginInvoke(new PropertyUpdateRequest(PropertyUpdate));
        }

        private delegate void PropertyUpdateRequest();
        /// <summary>
        /// Runs on the captured dispatcher: raises Result and BgColor changes for each row and
        /// re-enables Start, ending the check begun in Button_Click.
        /// </summary>
        private void PropertyUpdate()
        {
            foreach (NetworkStatusBindingSource networkStatusBindingSource in networkStatusBindingSources)
            {
                networkStatusBindingSource.PropertyUpdate();
            }
            btnStart.IsEnabled = true;
        }

        /// <summary>
        /// Callback with the check reports; each bool array is read at index equipment number minus
        /// one.
        /// </summary>
        public void NotifyNetResult(ObservableCollection<bool[]> reports)
        {
            SetReports(reports);
        }


        /// <summary>
        /// Row model wrapping one N8000Equipment. Its Result is '-', 'Checking', 'OK' or 'NG', and
        /// the UI refreshes only when PropertyUpdate is called, not when Result is set.
        /// </summary>
        public class NetworkStatusBindingSource : INotifyPropertyChanged
        {
            /// <summary>
            /// Each of the four equipment properties returns an empty string when no equipment is
            /// set.
            /// </summary>
            public string EquipmentNumber
            {
                get
                {
                    if (Equipment != null)
                    {
                        return Equipment.EquipmentNumber.ToString();
                    }
                    return(string.Empty);
                }
            }
            public string EquipmentName
            {
                get
                {
                    if (Equipment != null)
                    {
                        return Equipment.EquipmentName;
                    }
                    return (string.Empty);
                }
            }
            public string EquipmentType
            {
                get
                {
                    if (Equipment != null)
                    {
                        return Equipment.EquipmentType;
                    }
                    return (string.Empty);
                }
            }
            public string IPAddress
            {
                get
                {
                    if (Equipment != null)
                    {
                        return Equipment.IPAddress;
                    }
                    return (string.Empty);
                }
            }
            public string Result
            {
                get;
                private set;
            }
            public SolidColorBrush BgColor
            {
               // A new brush is made on each read: translucent green (alpha 64) while Checking,
               // translucent red for NG, and fully transparent for '-' and OK.
               get
               {
                    if (Result == strChecking)
                    {
                        return new SolidColorBrush(Color.FromArgb(64, 0x00, 0xff, 0x00));
                    }
                    else if (Result == strResultNG)
                    {
                        return new SolidColorBrush(Color.FromArgb(64, 0xff, 0x00, 0x00));
                    }
                    return new SolidColorBrush(Color.FromArgb(0x00, 0x00, 0x00, 0x00));
                }
            }
            private N8000Equipment Equipment
            {
                get;
                set;
            }

            /// <summary>
            /// Result is compared with these strings by value, so BgColor and SetResult depend on
            /// them staying distinct.
            /// </summary>
            private string strChecking = "Checking";
            private string strResultOK = "OK";
            private string strResultNG = "NG";
            private string strDefaultResult = "-";
            public NetworkStatusBindingSource(N8000Equipment equipment)
            {
                Equipment = equipment;
                Result = strDefaultResult;
            }
            public void ClearResult()
            {
                Result = strDefaultResult;
                PropertyUpdate();
            }
            /// <summary>
            /// The argument is the row the user selected. Only that row contacts its equipment, and
            /// every other row waits in Checking for the reports.
            /// </summary>
            public void CheckStart(NetworkStatusBindingSource networkStatusBindingSource)
            {
                ClearResult();
                if (networkStatusBindingSource == this)
                {
                    this.Equipment.ProcessingRequest(N8000Equipment.ReceptibleRequest.Login);
                    this.Equipment.ProcessingRequest(N8000Equipment.ReceptibleRequest.NetworkCheck);
                }
                else
                {
                    Result = strChecking;
                }
                PropertyUpdate(); 
            }
            /// <summary>
            /// A row in Checking gets OK when any report's entry for its equipment is true,
            /// otherwise NG. A report too short to hold the equipment number is skipped, so no
            /// reports, or only short ones, give NG. Example: equipment 3 with reports [F,F,T] and
            /// [T,T] reads only index 2 of the first, which is true, so OK. Rows not in Checking,
            /// including the selected one, go back to '-'.
            /// </summary>
            public void SetResult(ObservableCollection<bool[]> reports)
            {
                if (Equipment != null)
                {
                    if (Result == strChecking)
                    {
                        ObservableCollection<bool> reportsByEquipmentNumber = new ObservableCollection<bool>();
                        foreach (bool[] report in reports)
                        {
                            if (Equipment.EquipmentNumber <= report.Length)
                            {
                                reportsByEquipmentNumber.Add(report[Equipment.EquipmentNumber - 1]);
                            }
                        }
                        if (reportsByEquipmentNumber.Contains(true))
                        {
                            Result = strResultOK;
                        }
                        else
                        {
                            Result = strResultNG;
                        }
                    }
                    else
                    {
                        Result = strDefaultResult;
                    }
                }
            }
            public void PropertyUpdate()
            {
                OnPropertyChanged("Result");
                OnPropertyChanged("BgColor");
            }
            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        #region IFの実装
        /// <summary>
        /// On a TCP error every row goes back to '-', with each ClearResult raising its own change
        /// events, and the queued PropertyUpdate re-enables Start.
        /// </summary>
        public void TCPException(Exception e)
        {
            foreach (NetworkStatusBindingSource networkStatusBindingSource in networkStatusBindingSources)
            {
                networkStatusBindingSource.ClearResult();
            }
            currentDispatcher.BeginInvoke(new PropertyUpdateRequest(PropertyUpdate));
        }
        
        public void TCPDisconnected(N8000Equipment equipment)
        {
        }
        #endregion

        #region 多言語対応
        /// <summary>
        /// Copies each translated text whose key matches a control below; keys with no case are
        /// ignored, and a null config leaves the default texts. Title and the text block take a
        /// cast string, while the other targets take the stored value as it is.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {

                    switch (key)
                    {
                        case 17:
                            btnEnd.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 101:
                            hdrIPAddress.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 201:
                            hdrEquipmentType.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 202:
                            hdrEquipmentNumber.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 203:
                            hdrEquipmentName.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 31200:
                            this.Title = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 31201:
                            tbSelectEquipment.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 31202:
                            hdrResult.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 31203:
                            btnStart.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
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
