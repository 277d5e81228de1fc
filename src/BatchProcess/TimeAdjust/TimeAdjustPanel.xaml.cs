/*
 * Panel with a start button that, after an OK/Cancel confirmation, asks an ITimeAdjust
 * implementation to send clock data to the selected equipment. The caller supplies that
 * implementation through SetTimeAdjust and drives the button's enabled state through
 * ButtonConditionUpdate. InitLanguage replaces the heading, the button text and the confirmation
 * texts.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace MaintenanceSoft.BatchProcess.TimeAdjust
{
    /// <summary>
    /// TimeAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class TimeAdjustPanel : UserControl, IMultilingual
    {
        private ITimeAdjust itsTimeAdjust;
        /// <summary>
        /// English defaults for the confirmation box until InitLanguage finds keys 50060 and 50061;
        /// they are read at each click, so a later InitLanguage also changes the next confirmation.
        /// </summary>
        private String titleConfirmTimeAdjust = "Clock setting";
        private String msgConfirmTimeAdjust = "When OK button is pressed, clock data will be transmitted to the selected equipment.";

        public TimeAdjustPanel()
        {
            InitializeComponent();
            itsTimeAdjust = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnStart)
            {
                // Cancel or closing the box leaves the clock unchanged; the box appears even when
                // no ITimeAdjust is set, and then OK does nothing.
                if (MessageBoxResult.OK == MessageBox.Show(msgConfirmTimeAdjust, titleConfirmTimeAdjust, MessageBoxButton.OKCancel))
                {
                    if (itsTimeAdjust != null)
                    {
                        itsTimeAdjust.StartTimeAdjust();
                    }
                }
            }
            return;
        }

        public void SetTimeAdjust(ITimeAdjust timeAdjust)
        {
            itsTimeAdjust = timeAdjust;
        }

        public void ButtonConditionUpdate(ObservableCollection<IBatchProcessRequired> batchProcessRequired)
        {
            // The button is enabled only while the collection holds at least one entry.
            if (batchProcessRequired.Count > 0)
            {
                btnStart.IsEnabled = true;
            }
            else
            {
                btnStart.IsEnabled = false;
            }
        }

        //Language
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 33000:
                            tbTimeAdjust.Text = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 33101:
                            btnStart.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        // Unlike the other cases these fill fields, not controls, so the
                        // translated texts show only when the box is next opened.
                        case 50060:
                            titleConfirmTimeAdjust = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        case 50061:
                            msgConfirmTimeAdjust = (String)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;

                        default:
                            break;
                    }
                }
            }
        }
    }
}
