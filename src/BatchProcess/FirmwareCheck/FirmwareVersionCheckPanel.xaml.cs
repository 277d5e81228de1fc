/*
 * A panel whose start button passes clicks to an injected version-check handler. The button is
 * enabled only while the collection given to ButtonConditionUpdate holds at least one item.
 * InitLanguage fills the panel's two texts from the language configuration.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using MaintenanceSoft;

namespace MaintenanceSoft.BatchProcess.FirmwareCheck
{
	//バージョンチェック機能
	public partial class FirmwareVersionCheckPanel : UserControl, IMultilingual
	{
		private IFirmwareVersionCheck itsFirmwareVersionCheck;

		public FirmwareVersionCheckPanel()
		{
			InitializeComponent();
			// Until SetFirmwareVersionCheck supplies a handler, clicks do nothing.
			this.itsFirmwareVersionCheck = null;
		}

		private void Button_Click(Object sender, RoutedEventArgs e)
		{
			// Only clicks raised by btnStart are acted on, and any other sender is ignored.
			if(sender == this.btnStart)
			{
				if(this.itsFirmwareVersionCheck != null)
				{
					this.itsFirmwareVersionCheck.StartFirmwareVersionCheck();
				}
			}
		}

		public void SetFirmwareVersionCheck(IFirmwareVersionCheck firmwareVersionCheck)
		{
			this.itsFirmwareVersionCheck = firmwareVersionCheck;
		}

		public void ButtonConditionUpdate(ObservableCollection<IBatchProcessRequired> batchProcessRequired)
		{
			// An empty collection disables the button, so a check cannot be started with nothing
			// selected.
			if(batchProcessRequired.Count > 0)
			{
				this.btnStart.IsEnabled = true;
			}
			else
			{
				this.btnStart.IsEnabled = false;
			}
		}

		#region IMultilingual メンバ

		public void InitLanguage(LanguageConfig lngConfig)
		{
			if(lngConfig != null)
			{
				//このコントロールのIDのみ抜き出して変更
				foreach(int key in lngConfig.LngData.LngList.GetKeyList())
				{
					// Every key in the language list is visited, but only these two IDs belong to
					// this panel and the rest are skipped.
					switch(key)
					{
						case 34000:
							// Text needs a string, hence the cast, while the button's Content
							// below takes the looked-up object as it is.
							this.tbFirmwareVersionCheck.Text = (string)lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
							break;
						case 34101:
							this.btnStart.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
							break;
					}
				}
			}
		}

		#endregion
	}
}
