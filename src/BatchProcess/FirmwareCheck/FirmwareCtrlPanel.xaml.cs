/*
 * Hosts one firmware-selection subpanel per equipment family, plus a start button. The constructor
 * tags each subpanel with its EquipmentType, and SetFirmwareSelect hands all eight subpanels the
 * same selector. SetFirmwarePath maps each batch item's equipment type string to the matching
 * subpanel's chosen file and writes that path into the item. It enables the start button only when
 * every item got a non-empty path. Clicking start forwards to the upload object given through
 * SetFirmwareUpload, so that setter must be called before the button does anything.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MaintenanceSoft.BatchProcess.FirmwareCheck
{
	/// <summary>
	/// FirmwareCtrlPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class FirmwareCtrlPanel : UserControl, INotifyPropertyChanged, IMultilingual
    {
        /// <summary>
        /// Set by SetFirmwareUpload; while it is null, a start click does nothing.
        /// </summary>
        private IFirmwareUpload itsFirmwareUpload;
        /// <summary>
        /// Bound controls see a new value only when it is set through SetStartButtonPermission,
        /// because that method is what raises PropertyChanged.
        /// </summary>
        public bool StartButtonPermission { get; set; }

        public FirmwareCtrlPanel()
        {
            this.InitializeComponent();

            this.StartButtonPermission = true;

            itsFirmwareUpload = null;

            // Each subpanel is told which equipment family it serves; SetFirmwarePath later reads
            // FilePath from whichever subpanel matches a batch item's type.
            this.panel8000EX.SetFirmwareType(FirmwareSelectPanel.EquipmentType.N8000EX);
            this.panel8010EX.SetFirmwareType(FirmwareSelectPanel.EquipmentType.N8010EX);
            this.panel8000MI.SetFirmwareType(FirmwareSelectPanel.EquipmentType.N8000MI);
            this.panel85xx.SetFirmwareType(FirmwareSelectPanel.EquipmentType.N85xx);
            this.panel8000Unit.SetFirmwareType(FirmwareSelectPanel.EquipmentType.N8000Unit);
            this.panel86xx.SetFirmwareType(FirmwareSelectPanel.EquipmentType.N86xx);
            this.panel8616MS.SetFirmwareType(FirmwareSelectPanel.EquipmentType.N8616MS);
            this.panel200IP.SetFirmwareType(FirmwareSelectPanel.EquipmentType.SX200IP);

            // Makes this control the binding source, so bindings without their own source resolve
            // against this control's properties.
            DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The sender check keeps any other button wired to this handler from starting an
            // upload.
            if (sender == this.btnStart && this.itsFirmwareUpload != null)
            {
                itsFirmwareUpload.StartFirmwareUpload();
            }
        }

        public void SetFirmwareUpload(IFirmwareUpload firmwareUpload)
        {
            itsFirmwareUpload = firmwareUpload;
        }

        public void SetFirmwareSelect(IFirmwareSelect firmwareSelect)
        {
            this.panel8000EX.SetFirmwareSelect(firmwareSelect);
            this.panel8010EX.SetFirmwareSelect(firmwareSelect);
            this.panel8000MI.SetFirmwareSelect(firmwareSelect);
            this.panel85xx.SetFirmwareSelect(firmwareSelect);
            this.panel8000Unit.SetFirmwareSelect(firmwareSelect);
            this.panel86xx.SetFirmwareSelect(firmwareSelect);
            this.panel8616MS.SetFirmwareSelect(firmwareSelect);
            this.panel200IP.SetFirmwareSelect(firmwareSelect);
        }

        public bool SetFirmwarePath(ObservableCollection<IBatchProcessRequired> batchProcessRequired)
        {
            // Disabled first, so every early return below leaves the start button off until a
            // later call succeeds.
            this.btnStart.IsEnabled = false;

            // An empty collection returns false and leaves the button disabled.
            if (batchProcessRequired.Count > 0)
            {
                foreach (IBatchProcessRequired item in batchProcessRequired)
                {
                    string filePath = string.Empty;

                    // Matching uses the upper-cased type string, so "n-8000ex" still selects the
                    // N-8000EX panel. Several model names share one panel: for example, "N-8640DS"
                    // and "N-8650DS" both take the 86xx path.
                    switch (item.GetEquipmentType().ToUpper())
                    {
                        case "N-8000EX":
                            filePath = this.panel8000EX.FilePath;
                            break;
                        case "N-8010EX":
                            filePath = this.panel8010EX.FilePath;
                            break;
                        case "N-8000MI":
                            filePath = this.panel8000MI.FilePath;
                            break;
                        case "N-8500MS":
                        case "N-8510MS":
                        case "N-8515MS":
                        case "N-8510/5MS":
                        case "N-8540DS":
                            filePath = this.panel85xx.FilePath;
                            break;
                        case "N-8000RS":
                        case "N-8010RS":
                        case "N-8400RS":
                        case "N-8000CO":
                        case "N-8000AL":
                        case "N-8000AF":
                        case "N-8000DI":
                            filePath = this.panel8000Unit.FilePath;
                            break;
                        case "N-8600MS":
                        case "N-8610MS":
                        case "N-8610RM":
                        case "N-8640DS":
                        case "N-8650DS":
                        case "N-8640/50DS":
                            filePath = this.panel86xx.FilePath;
                            break;
                        case "N-8616MS":
                            filePath = this.panel8616MS.FilePath;
                            break;
                        case "SX-200IP":
                            filePath = this.panel200IP.FilePath;
                            break;
                        // An unknown type leaves filePath empty, which fails the whole call below.
                        default:
                            break;
                    }

                    // Stops at the first item without a path, and items handled earlier in the
                    // loop keep the path already set on them. For example, with [N-8000EX,
                    // SX-200IP] and only the 8000EX panel filled, the first item gets its path and
                    // the call returns false.
                    if (filePath == string.Empty)
                    {
                        return false;
                    }

                    item.SetFirmwarePath(filePath);
                }
                // Reached only when every item received a non-empty path.
                this.btnStart.IsEnabled = true;
                return true;
            }
            return false;
        }

        public void SetStartButtonPermission(bool value)
        {
            this.StartButtonPermission = value;
            OnPropertyChanged("StartButtonPermission");
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Replaces the group header and start button text from entries 35001 and 35104 and ignores
        /// other keys. It then lets each subpanel apply its own entries; a null config changes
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
                        case 35001:
                            // The text is found by turning the key into its index with IndexOfKey
                            // and reading it with GetByIndex.
                            this.grpFirmwareSelection.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 35104:
                            this.btnStart.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        default:
                            break;
                    }
                }

                this.panel8000EX.InitLanguage(lngConfig);
                this.panel8010EX.InitLanguage(lngConfig);
                this.panel8000MI.InitLanguage(lngConfig);
                this.panel85xx.InitLanguage(lngConfig);
                this.panel8000Unit.InitLanguage(lngConfig);
                this.panel86xx.InitLanguage(lngConfig);
                this.panel8616MS.InitLanguage(lngConfig);
                this.panel200IP.InitLanguage(lngConfig);
            }
        }
    }
}
