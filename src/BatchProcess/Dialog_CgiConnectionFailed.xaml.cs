/*
 * Shows a modal list of equipment that failed a connection, sorted by equipment number, with its
 * texts taken from the loaded language table. A caller fills it through SetEquipments, which
 * copies the items into FailedEquipments in ascending EquipmentNumber order and binds the list
 * control to that copy. The OK button empties the copy and closes the dialog with a true result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace MaintenanceSoft.BatchProcess
{
    /// <summary>
    /// Interaction logic for Dialog_CgiConnectionFailed.xaml
    /// </summary>
    public partial class Dialog_CgiConnectionFailed : Window, IMultilingual
    {
        /// <summary>
        /// Created once in the constructor and afterwards only cleared and refilled, so the list
        /// control stays bound to the same collection instance.
        /// </summary>
        public ObservableCollection<N8000.N8000Equipment> FailedEquipments { get; private set; }

        public Dialog_CgiConnectionFailed()
        {
            FailedEquipments = new ObservableCollection<N8000.N8000Equipment>();
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnOK)
            {
                // Empties the collection bound to the list before the dialog closes.
                FailedEquipments.Clear();
                DialogResult = true;
            }
        }

        public void SetEquipments(ObservableCollection<N8000.N8000Equipment> equipments)
        {
            FailedEquipments.Clear();

            int equipmentNumber = 1;

            // Walks equipment numbers upward from 1 and, for each number, takes the first
            // equipment carrying it; the loop ends once as many items are copied as the source
            // holds. For numbers 3 and 1, number 1 adds its item, number 2 finds nothing, number 3
            // adds its item, and a count of 2 stops the loop.
            while (FailedEquipments.Count < equipments.Count)
            {
                foreach (var equipment in equipments)
                {
                    if (equipment.EquipmentNumber == equipmentNumber)
                    {
                        FailedEquipments.Add(equipment);
                        break;
                    }
                }
                equipmentNumber++;
            }

            // The list binds to the sorted copy, not to the caller's collection, so later changes
            // to the caller's collection do not appear here.
            lstEquipments.DataContext = FailedEquipments;
        }


        //Language
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                // Keys come from a SortedList, so they are visited in ascending order; each text
                // is fetched by the key's index, and keys with no matching control are passed
                // over.
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 11:
                            btnOK.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 50070:
                            this.Title = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 50071:
                            tbMessage.Text = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 101:
                            hdrIPAddress.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 201:
                            hdrType.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 202:
                            hdrEquipmentNumber.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 203:
                            hdrEquipmentName.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }
}
