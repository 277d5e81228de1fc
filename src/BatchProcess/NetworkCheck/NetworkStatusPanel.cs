/*
 * Holds a list of N8000 equipment and opens a modal network-status dialog over it when the start
 * button is clicked. Each item is linked to the dialog only while the dialog is shown. Label and
 * button text come from the language table.
 */
using System.Windows;
using System.Windows.Controls;
using MaintenanceSoft.N8000;
using System.Collections.ObjectModel;

namespace MaintenanceSoft.BatchProcess.NetworkCheck
{
    /// <summary>
    /// NetworkStatusPanel.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class NetworkStatusPanel : UserControl, IMultilingual
    {
        LanguageConfig lngConfig;
        /// <summary>
        /// The same collection is passed to each dialog, so items added or cleared here are what
        /// the next dialog shows.
        /// </summary>
        ObservableCollection<N8000Equipment> equipments;
        public NetworkStatusPanel()
        {
            InitializeComponent();
            this.lngConfig = null;
            this.equipments = new ObservableCollection<N8000Equipment>();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnStart)
            {
                Dialog_NetworkStatus dialog = new Dialog_NetworkStatus(equipments);
                // The foreach cast throws InvalidCastException if an item does not implement
                // INetworkStatusRequired.
                foreach(INetworkStatusRequired element in equipments)
                {
                    element.SetProvidedInterface(dialog);
                }

                dialog.Owner = Window.GetWindow(this);
                if (this.lngConfig != null)
                {
                    dialog.InitLanguage(lngConfig);
                }
                // ShowDialog blocks until the dialog closes, so the detach loop below only runs
                // after it is gone.
                dialog.ShowDialog();

                // Setting null drops each item's reference to the closed dialog before the next
                // run.
                foreach (INetworkStatusRequired element in equipments)
                {
                    element.SetProvidedInterface(null);
                }
            }
        }

        public void AddItem(N8000Equipment equipment)
        {
            this.equipments.Add(equipment);
        }

        public void ClearItem()
        {
            this.equipments.Clear();
        }

        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                // Only keys 31002 and 31102 are used and any other key is skipped.
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 31002:
                            this.tbNetworkStatus.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 31102:
                            this.btnStart.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                    }
                }
            }
            // Stored even when null, so later dialogs skip language setup.
            this.lngConfig = lngConfig;
        }
    }
}
