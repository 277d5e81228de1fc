/*
 * Displays the call-in report list of one selected N8000 equipment and lets the station column
 * show a name, a number or a line number. SetEquipment swaps the equipment and notifies the
 * CallinReports binding. SetDisplayMode toggles three visibility properties and the list header.
 * InitLanguage replaces the header texts from a language table while keeping the current mode. The
 * control is its own DataContext, so its XAML binds to these properties, which notify only when a
 * method calls OnPropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using MaintenanceSoft.N8000;

namespace MaintenanceSoft.ConditionCheck
{
    public partial class CallinPanel : UserControl, INotifyPropertyChanged, IEquipmentCondition, IMultilingual
    {
        /// <summary>
        /// Starts with no equipment and in Line mode, with the header matching. InitLanguage later
        /// works out the mode from the header text, so the two must agree.
        /// </summary>
        public CallinPanel()
        {
            InitializeComponent();

            this.Equipment = null;

            this.ViewOptionLine = Visibility.Visible;
            this.ViewOptionName = Visibility.Collapsed;
            this.ViewOptionNumber = Visibility.Collapsed;

            hdrList.Header = strLineNumberHeader;

            this.DataContext = this;
        }

        /// <summary>N8000機器のプロパティ</summary>
        private N8000Equipment Equipment { get; set; }

        /// <summary>選択されたN8000機器の発報レポートリスト</summary>
        public ObservableCollection<RCallinReportBindingSource> CallinReports
        {
            // Returns the equipment's own collection, so changes to it show in the list. With no
            // equipment, a new empty collection is returned on each read, which clears the list.
            get
            {
                if (this.Equipment != null)
                {
                    return this.Equipment.RCallinReportBindingSources;
                }
                else
                {
                    return new ObservableCollection<RCallinReportBindingSource>();
                }
            }
        }

        /// <summary>
        /// Plain auto-properties: setting them does not notify the view, so SetDisplayMode raises
        /// the notifications itself.
        /// </summary>
        public Visibility ViewOptionName { get; set; }
        public Visibility ViewOptionNumber { get; set; }
        public Visibility ViewOptionLine { get; set; }

        /// <summary>
        /// Defaults used until InitLanguage replaces them. They are the header text and also what
        /// InitLanguage compares against to tell which mode is current.
        /// </summary>
        private string strNameHeader = "Station Name";
        private string strNumberHeader = "Station No.";
        private string strLineNumberHeader = "Line No.";

        /// <summary>
        /// Each known mode makes exactly one of the three columns Visible. A value outside the
        /// three leaves the visibilities and header as they were, but the three notifications still
        /// fire.
        /// </summary>
        public void SetDisplayMode(N8000Equipment.DisplayMode mode)
        {
            switch (mode)
            {
                case N8000Equipment.DisplayMode.Name:
                    this.ViewOptionName = Visibility.Visible;
                    this.ViewOptionNumber = Visibility.Collapsed;
                    this.ViewOptionLine = Visibility.Collapsed;

                    hdrList.Header = strNameHeader;
                    break;

                case N8000Equipment.DisplayMode.Number:
                    this.ViewOptionName = Visibility.Collapsed;
                    this.ViewOptionNumber = Visibility.Visible;
                    this.ViewOptionLine = Visibility.Collapsed;

                    hdrList.Header = strNumberHeader;
                    break;

                case N8000Equipment.DisplayMode.Line:
                    this.ViewOptionName = Visibility.Collapsed;
                    this.ViewOptionNumber = Visibility.Collapsed;
                    this.ViewOptionLine = Visibility.Visible;

                    hdrList.Header = strLineNumberHeader;
                    break;
            }

            this.OnPropertyChanged("ViewOptionName");
            this.OnPropertyChanged("ViewOptionNumber");
            this.OnPropertyChanged("ViewOptionLine");
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IEquipmentCondition メンバ
        /// <summary>
        /// Null is accepted and empties the list through the CallinReports fallback.
        /// </summary>
        public void SetEquipment(N8000Equipment equipment)
        {
            this.Equipment = equipment;
            this.OnPropertyChanged("CallinReports");
        }
        #endregion

        #region IMultilingual メンバ

        public void InitLanguage(LanguageConfig lngConfig)
        {
            // The mode is read back from the header before the texts change, because afterwards
            // the old header text would no longer equal any of the new strings. A header matching
            // none of them falls back to Line.
            N8000Equipment.DisplayMode mode = N8000Equipment.DisplayMode.Line;
            if ((string)hdrList.Header == strLineNumberHeader)
            {
                mode = N8000Equipment.DisplayMode.Line;
            }
            else if ((string)hdrList.Header == strNameHeader)
            {
                mode = N8000Equipment.DisplayMode.Name;
            }
            else if ((string)hdrList.Header == strNumberHeader)
            {
                mode = N8000Equipment.DisplayMode.Number;
            }

            if (lngConfig != null)
            {
                // Keys 204, 205 and 206 replace the number, name and line-number header strings,
                // and 24000 and 24001 set the two other headers directly. All other keys are
                // ignored, and each value is fetched by the key's position in the table.
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 204:
                            strNumberHeader = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 205:
                            strNameHeader = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 206:
                            strLineNumberHeader = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 24000: //発報一覧
                            expCallin.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 24001: //設備名
                            hdrCallin.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                    }
                }
            }

            // Reapplies the header in the new language. For example, a header of Line No. gives
            // Line mode, and the text read for key 206 then becomes the header. With a null
            // lngConfig the header is only set again from the unchanged strings.
            switch (mode)
            {
                case N8000Equipment.DisplayMode.Name:
                    hdrList.Header = strNameHeader;
                    break;

                case N8000Equipment.DisplayMode.Number:
                    hdrList.Header = strNumberHeader;
                    break;

                case N8000Equipment.DisplayMode.Line:
                default:
                    hdrList.Header = strLineNumberHeader;
                    break;
            }
        }
        #endregion
    }
}
