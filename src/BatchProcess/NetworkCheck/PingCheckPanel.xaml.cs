/*
 * Panel with a start button for a ping check, whose enabled state follows the ping check settings.
 * The button forwards to an IPingCheck supplied through SetPingCheck. SetSettings copies the
 * settings flag into RestartIsEnabled and raises PropertyChanged, so bindings on the panel's own
 * DataContext refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MaintenanceSoft.BatchProcess.NetworkCheck
{
    /// <summary>
    /// Interaction logic for PingCheckPanel.xaml
    /// </summary>
    public partial class PingCheckPanel : UserControl , INotifyPropertyChanged, IMultilingual
    {
        private IPingCheck itsPingCheck;
        /// <summary>
        /// The setter raises no change notification; only a change made through SetSettings reaches
        /// the bindings.
        /// </summary>
        public bool RestartIsEnabled { get; set; }

        public PingCheckPanel()
        {
            InitializeComponent();

            itsPingCheck = null;
            RestartIsEnabled = true;
            // The panel is its own binding source, so XAML bindings resolve RestartIsEnabled on
            // this instance.
            DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnStart)
            {
                StartPingCheck();
            }
        }

        public void SetPingCheck(IPingCheck pingCheck)
        {
            itsPingCheck = pingCheck;
        }



        public void SetSettings(Settings settings)
        {
            RestartIsEnabled = settings.Config.PingCheckSettings.IsEnabled;
            OnPropertyChanged("RestartIsEnabled");
        }

        private void OnPropertyChanged(String propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private void StartPingCheck()
        {
            // Until SetPingCheck has supplied an implementation, a press of the start button does
            // nothing.
            if (itsPingCheck != null)
            {
                itsPingCheck.StartPingCheck();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;


        //Language
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                // Only keys 31001 and 31101 are used; every other key of the language table is
                // passed over.
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 31001:
                            tbPingCheck.Text = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 31101:
                            btnStart.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }
}
