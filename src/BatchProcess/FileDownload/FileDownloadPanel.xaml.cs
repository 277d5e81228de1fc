/*
 * Lets the user pick which of three file kinds to download and starts the download through an
 * injected IFileDownload. SetSettings checks and enables each box by whether its download
 * directory is set, SetVisible hides kinds, and ButtonConditionUpdate records whether any
 * equipment is selected. BtnStartEnable is worked out on each read from that equipment flag and
 * the visible boxes. A change notice is raised when a box is clicked or the equipment list
 * changes. SetFileDownload must be called first, or the start button does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace MaintenanceSoft
{
    namespace BatchProcess
    {
        namespace FileDownload
        {
            public partial class FileDownloadPanel : UserControl, INotifyPropertyChanged, IMultilingual
            {
                #region フィールド

                /// <summary>
                /// Set only by SetFileDownload; while it is null, pressing start is ignored.
                /// </summary>
                private IFileDownload itsFileDownload = null;
                /// <summary>
                /// Whether the latest collection passed to ButtonConditionUpdate was non-empty; it
                /// gates BtnStartEnable.
                /// </summary>
                private bool flagSomeEquipmentsSelected = false;

                #endregion

                #region プロパティ

                //開始ボタンの状態を取得 
                public bool BtnStartEnable
                {
                    // Recomputed on each read, so listeners see a new value only after
                    // PropertyChanged tells them to read it again.
                    get { return StartButtonUpdate(); }
                }

                #endregion

                #region コンストラクタ
                public FileDownloadPanel()
                {
                    InitializeComponent();
                    this.itsFileDownload = null;
                    // True here, overriding the field's false initializer, so before the first
                    // ButtonConditionUpdate the equipment condition counts as met and start
                    // depends on the boxes alone.
                    this.flagSomeEquipmentsSelected = true;
                    // Bindings against this control resolve to its own properties, such as
                    // BtnStartEnable.
                    this.DataContext = this;
                }
                #endregion

                #region 画面制御用メソッド
                /// <summary>
                /// One handler serves the start button and the three check boxes, which are told
                /// apart by comparing sender by reference.
                /// </summary>
                private void Button_Click(object sender, RoutedEventArgs e)
                {
                    if (sender == btnStart)
                    {//開始ボタン

                        if (this.itsFileDownload != null)
                        {
                            bool flagOLog = false;
                            bool flagSLog = false;
                            bool flagConf = false;

                            // IsChecked is a nullable bool, so != false treats the indeterminate
                            // state as checked, and a collapsed box is never downloaded even if
                            // checked. These tests match GetAnyItemsIsChecked, so when
                            // BtnStartEnable is true at least one of the three flags comes out
                            // true.
                            if ((chkOperationLog.IsChecked != false) && (chkOperationLog.Visibility == Visibility.Visible)) { flagOLog = true; }
                            if ((chkStreamLog.IsChecked     != false) && (chkStreamLog.Visibility == Visibility.Visible)) { flagSLog = true; }
                            if ((chkSettings.IsChecked      != false) && (chkSettings.Visibility == Visibility.Visible)) { flagConf = true; }

                            itsFileDownload.StartFileDownload(flagOLog, flagSLog, flagConf);
                        }
                    }
                    else if ((sender == chkOperationLog) || (sender == chkStreamLog) || (sender == chkSettings))
                    {
                        // A box click may change whether any item is selected, so listeners read
                        // BtnStartEnable again.
                        OnPropertyChanged("BtnStartEnable");
                    }
                }
                #endregion

                #region  相互参照用メソッド
                //ファイル移送インターフェース登録
                public void SetFileDownload(IFileDownload fileDownload)
                {
                    this.itsFileDownload = fileDownload;
                }
                #endregion

                #region 設定反映用メソッド
                //設定反映
                public void SetSettings(Settings settings)
                {
                    // Only a null directory unchecks and disables a box; any other value, even an
                    // empty string, checks and enables it.
                    if(settings.Config.FileDownloadSettings.OperationLogDownloadDirectory != null)
                    {
                        this.chkOperationLog.IsChecked  = true;
                        this.chkOperationLog.IsEnabled  = true;
                    }
                    else
                    {
                        this.chkOperationLog.IsChecked  = false;
                        this.chkOperationLog.IsEnabled  = false;
                    }

                    if(settings.Config.FileDownloadSettings.StreamLogDownloadDirectory != null)
                    {
                        this.chkStreamLog.IsChecked     = true;
                        this.chkStreamLog.IsEnabled     = true;
                    }
                    else
                    {
                        this.chkStreamLog.IsChecked     = false;
                        this.chkStreamLog.IsEnabled     = false;
                    }

                    if(settings.Config.FileDownloadSettings.SettingsFileDownloadDirectory != null)
                    {
                        this.chkSettings.IsChecked      = true;
                        this.chkSettings.IsEnabled      = true;
                    }
                    else
                    {
                        this.chkSettings.IsChecked      = false;
                        this.chkSettings.IsEnabled      = false;
                    }
                }

                //表示設定
                public void SetVisible(bool operationLog, bool streamLog, bool configFile)
                {
                    // Collapsed rather than Hidden, so the box takes no layout space; visibility
                    // is also what the start flags and GetAnyItemsIsChecked test.
                    if(operationLog == false)   { this.chkOperationLog.Visibility   = Visibility.Collapsed; }
                    else                        { this.chkOperationLog.Visibility   = Visibility.Visible; }

                    if(streamLog == false)      { this.chkStreamLog.Visibility      = Visibility.Collapsed; }
                    else                        { this.chkStreamLog.Visibility      = Visibility.Visible; }

                    if(configFile == false)     { this.chkSettings.Visibility       = Visibility.Collapsed; }
                    else                        { this.chkSettings.Visibility       = Visibility.Visible; }
                }

                //開始ボタン表示制御
                public void ButtonConditionUpdate(ObservableCollection<IBatchProcessRequired> batchProcessRequired)
                {
                    // An empty collection clears the flag and so turns start off whatever the
                    // boxes say.
                    if (batchProcessRequired.Count > 0)
                    { this.flagSomeEquipmentsSelected = true; }
                    else
                    { this.flagSomeEquipmentsSelected = false; }

                    OnPropertyChanged("BtnStartEnable");
                }

                //開始ボタン状態の変更を通知
                private void OnPropertyChanged(string propertyName)
                {
                    // With no handler attached there is nothing to notify.
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

                //開始ボタン状態の更新
                private bool StartButtonUpdate()
                {
                    // Example: equipment is selected, operation log is checked but collapsed,
                    // stream log is visible but unchecked, and settings is collapsed, so
                    // GetAnyItemsIsChecked returns false and this returns false.
                    if (flagSomeEquipmentsSelected == true)
                    {
                        if (GetAnyItemsIsChecked()) { return true; }
                    }
                    return false;
                }

                //いずれかの項目が選択されているか
                private bool GetAnyItemsIsChecked()
                { 
                    // Returns at the first visible box whose IsChecked is true or null.
                    if ((chkOperationLog.IsChecked != false) && (chkOperationLog.Visibility == Visibility.Visible)) { return true; }
                    if ((chkStreamLog.IsChecked    != false) && (chkStreamLog.Visibility == Visibility.Visible)) { return true; }
                    if ((chkSettings.IsChecked     != false) && (chkSettings.Visibility == Visibility.Visible)) { return true; }

                    return false;
                }
                #endregion

                #region INotifyPropertyChanged メンバ

                public event PropertyChangedEventHandler PropertyChanged;

                #endregion

                #region IMultilingual メンバ

                /// <summary>
                /// Walks every key of the language list and copies the text for the four known keys
                /// into the matching control's Content. Other keys are skipped, a control whose key
                /// is absent keeps its Content, and a null config changes nothing.
                /// </summary>
                public void InitLanguage(LanguageConfig lngConfig)
                {
                    if (lngConfig != null)
                    {
                        foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                        {
                            switch (key)
                            {
                                case (int)Languages.Text.itemOperationLog:
                                    // The key is turned into its position with IndexOfKey, and
                                    // GetByIndex reads the text stored at that position.
                                    chkOperationLog.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                                    break;
                                case (int)Languages.Text.itemStreamLog:
                                    chkStreamLog.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                                    break;
                                case (int)Languages.Text.itemSettings:
                                    chkSettings.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                                    break;
                                case (int)Languages.Text.btnStart:
                                    btnStart.Content = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                                    break;
                            }
                        }
                    }
                }

                #endregion

            }
        }
    }
}
