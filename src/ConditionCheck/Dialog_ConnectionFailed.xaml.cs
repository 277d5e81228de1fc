/*
 * Modal dialog that reports a failed connection to one piece of equipment. The caller fills the
 * number, name, type and address fields with SetInformation, can show a cause with SetCause, and
 * can relabel the controls through InitLanguage before showing the dialog. Clicking OK closes it
 * with a true result.
 */
using System;
using System.Windows;

namespace MaintenanceSoft.ConditionCheck
{
    /// <summary>
    /// Dialog_ConnectionFailed.xaml の相互作用ロジック
    /// </summary>
    public partial class Dialog_ConnectionFailed : Window, IMultilingual
    {
        public Dialog_ConnectionFailed()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnOK)
            {
                // Setting DialogResult closes a window that was opened with ShowDialog and makes
                // that call return true.
                this.DialogResult = true;
            }
        }

        public void SetInformation(string equipmentNumber, string equipmentName, string equipmentType, string ipAddress)
        {
            tbNumber.Text = equipmentNumber;
            tbName.Text = equipmentName;
            tbType.Text = equipmentType;
            tbAddress.Text = ipAddress;
        }

        public void SetCause(string cause)
        {
            // An empty string collapses the text block so that no blank row remains; any other
            // value, including null, makes it visible.
            if (cause != String.Empty)
            {
                tbCause.Text = cause;
                tbCause.Visibility = Visibility.Visible;
            }
            else
            {
                tbCause.Visibility = Visibility.Collapsed;
            }
        }

        #region Public methods

        /// <summary>
        /// 渡された言語データに基づきコントロールを更新します。
        /// </summary>
        /// <param name="lngConfig">更新に必要な言語データ</param>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig == null) { return; }

            // 更新
            foreach (int key in lngConfig.LngData.LngList.GetKeyList())
            {
                // Only the keys listed here update a control, and every other key in the language
                // table is ignored. Each value is fetched by converting the key to its index and
                // then reading the entry at that index.
                switch (key)
                {
                    // Content accepts any object, so this entry is assigned without the string
                    // cast that the Text and Title cases below use.
                    case 11: btnOK.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 201: tbEquipmentType.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 202: tbEquipmentNumber.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 203: tbEquipmentName.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 101: tbIPAddress.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 50070: this.Title = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                    case 50071: tbMessage.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key)); break;
                }
            }
        }

        #endregion
    }
}
