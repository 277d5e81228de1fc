/*
 * Hosts the condition-check screen: an equipment control panel, a condition panel, a real-time log
 * panel and a call-in panel. It also holds radio buttons for the label mode (line, number or name)
 * and check boxes for which condition kinds are shown. The constructor chains the panels: the
 * control panel is given the condition panel, which is given both the log and call-in panels. The
 * view keeps its own list of equipment, filled through AddItem and cleared by SetSystemInfo. That
 * list lets display-mode and condition changes reach every item directly, while mode changes also
 * go to the log and call-in panels.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using MaintenanceSoft.N8000;

namespace MaintenanceSoft.ConditionCheck
{
	/// <summary>
	/// ConditionCheckView.xaml の相互作用ロジック
	/// </summary>
	public partial class ConditionCheckView : UserControl, IMultilingual
    {
        /// <summary>
        /// Mirrors the items handed to panelEquipmentCtrl so the option handlers can update each
        /// one. It is created after InitializeComponent, so it is still null if a handler runs
        /// during that call.
        /// </summary>
        private ObservableCollection<N8000Equipment> equipments;

        public ConditionCheckView()
        {
            this.InitializeComponent();
            this.panelEquipmentCtrl.SetEquipmentCtrl(this.panelEquipmentCondition);
            this.panelEquipmentCondition.SetEquipmentCondition(this.panelRealTimeLog);
            // SetEquipmentCondition is called once for each of the two panels.
            this.panelEquipmentCondition.SetEquipmentCondition(this.panelCallin);
            equipments = new ObservableCollection<N8000Equipment>();
        }

        /// <summary>
        /// Shared by the three label-mode radio buttons; it reads all three states rather than
        /// relying on the sender alone.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == this.chkLineNumber || sender == this.chkStationNumber || sender == this.chkStationName)
            {
                N8000Equipment.DisplayMode selectMode = N8000Equipment.DisplayMode.Line;
                // A null IsChecked counts as selected. The checks run in the order line, number,
                // name, and if none is set the mode stays Line.
                if (this.chkLineNumber.IsChecked == true || this.chkLineNumber.IsChecked == null)
                {
                    selectMode = N8000Equipment.DisplayMode.Line;
                }
                else if (this.chkStationNumber.IsChecked == true || this.chkStationNumber.IsChecked == null)
                {
                    selectMode = N8000Equipment.DisplayMode.Number;
                }
                else if (this.chkStationName.IsChecked == true || this.chkStationName.IsChecked == null)
                {
                    selectMode = N8000Equipment.DisplayMode.Name;
                }

                if (this.panelRealTimeLog != null)
                {
                    // The chosen mode goes to both panels and to each stored equipment.
                    this.panelRealTimeLog.SetDisplayMode(selectMode);
                }

                if (this.panelCallin != null)
                {
                    this.panelCallin.SetDisplayMode(selectMode);
                }

                if (this.equipments != null)
                {
                    foreach (N8000Equipment equipment in this.equipments)
                    {
                        equipment.SetDisplayMode(selectMode);
                    }
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // All three boxes are read fresh, so a change to one re-sends the full set of flags; a
            // null IsChecked counts as on.
            if (sender == this.chkLine || sender == this.chkLink || sender == this.chkContact)
            {
                if (this.panelEquipmentCondition != null)
                {
                    bool isLine = false;
                    bool isLink = false;
                    bool isContact = false;

                    if (this.chkLine.IsChecked == true || this.chkLine.IsChecked == null)
                    {
                        isLine = true;
                    }

                    if (this.chkLink.IsChecked == true || this.chkLink.IsChecked == null)
                    {
                        isLink = true;
                    }

                    if (this.chkContact.IsChecked == true || this.chkContact.IsChecked == null)
                    {
                        isContact = true;
                    }

                    // Only the stored equipment is updated here; the panels receive nothing.
                    if (this.equipments != null)
                    {
                        foreach (N8000Equipment equipment in equipments)
                        {
                            equipment.SetDisplayCondition(isLine, isLink, isContact);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to both the local list and panelEquipmentCtrl so the two stay in step. The current
        /// label mode and condition flags are not applied to the new item here, only on the next
        /// option change.
        /// </summary>
        public void AddItem(N8000Equipment item)
        {
            this.equipments.Add(item);
            this.panelEquipmentCtrl.AddItem(item);
        }

        public void SetSettings(Settings settings)
        {
            this.panelEquipmentCtrl.SetSettings(settings);
        }

        public void SetStateSettings(State state)
        {
            this.panelEquipmentCtrl.SetStateSettings(state);
        }

        public void SetSystemInfo(SystemFileReader reader)
        {
            // Both lists are cleared before the new system data is loaded, so items from a
            // previous file do not remain.
            this.equipments.Clear();
            this.panelEquipmentCtrl.ClearItem();
            this.panelEquipmentCtrl.SetSystemInfo(reader);

            // 応答方式が呼掛け（Call-in）のときは、「Call-in」のタブを表示する
            if (reader.ResponseMode == 1)
            {
                this.panelCallin.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Any other ResponseMode value hides the panel, and Collapsed also frees its
                // layout space, unlike Hidden.
                this.panelCallin.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void SetOwner(Window owner)
        {
            this.panelEquipmentCtrl.SetOwner(owner);
        }

        /// <summary>
        /// Applies texts for keys 22001–22004 and 22011–22014 to this view's own headers and
        /// options, then passes the same config to three child panels; a null config changes
        /// nothing.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 22001:
                            // Each text is found by turning the key into an index with IndexOfKey
                            // and reading it with GetByIndex; keys without a case are skipped.
                            this.grpViewContents.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 22002:
                            this.chkLine.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 22003:
                            this.chkLink.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 22004:
                            this.chkContact.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 22011:
                            this.grpViewOption.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 22012:
                            this.chkLineNumber.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 22013:
                            this.chkStationNumber.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 22014:
                            this.chkStationName.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        default:
                            break;
                    }
                }

                panelEquipmentCtrl.InitLanguage(lngConfig);
                panelCallin.InitLanguage(lngConfig);
                panelRealTimeLog.InitLanguage(lngConfig);
            }
        }
    }
}
