/*
 * A WPF user control that lists an equipment's operation log and switches between three display
 * options. The control is its own DataContext, so its bindings read LogReports and the three
 * Visibility properties. Those properties are plain auto-properties or computed getters, so
 * SetDisplayMode and SetEquipment raise PropertyChanged by hand after changing state; without
 * those calls the bound elements would keep showing stale values. InitLanguage replaces header
 * texts from a numbered language table and can be called independently of the other methods.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using MaintenanceSoft.N8000;

namespace MaintenanceSoft.ConditionCheck
{
    /// <summary>
    /// RealTimeLogPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class RealTimeLogPanel : UserControl, System.ComponentModel.INotifyPropertyChanged, IEquipmentCondition, IMultilingual
    {

        #region Properties

        #region Implements INotifyPropertyChanged

        /// <summary>
        /// PropertyChangedイベント
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// 設備の設定値
        /// </summary>
        private N8000Equipment Equipment { get; set; }

        /// <summary>
        /// While no equipment is set, each read returns a new empty collection, so anything added
        /// to it is discarded; bindings only see the equipment's real list after SetEquipment
        /// raises the "LogReports" notification and the getter is read again.
        /// </summary>
        public ObservableCollection<RLogReportBindingSource> LogReports
        {
            get
            {
                if (this.Equipment != null)
                {
                    return this.Equipment.RLogReportBindingSources;
                }
                else
                {
                    return new ObservableCollection<RLogReportBindingSource>();
                }
            }
        }

        /// <summary>
        /// 循環記録・名称表示
        /// </summary>
        public Visibility ViewOptionName { get; set; }

        /// <summary>
        /// 循環記録・ＩＤ表示
        /// </summary>
        public Visibility ViewOptionNumber { get; set; }

        /// <summary>
        /// 循環記録・系統表示
        /// </summary>
        public Visibility ViewOptionLine { get; set; }

        #endregion Properties

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RealTimeLogPanel()
        {
            InitializeComponent();

            // 設備の設定値
            this.Equipment = null;

            // 表示画面制御
            this.ViewOptionLine = Visibility.Visible;
            // The starting state matches the DisplayMode.Line case: only the line display is
            // visible.
            this.ViewOptionName = Visibility.Collapsed;
            this.ViewOptionNumber = Visibility.Collapsed;

            // Binding paths in the XAML resolve against this control's own properties, which is
            // why the notifications below must name them exactly.
            this.DataContext = this;
        }

        /// <summary>
        /// 表示モードの切替えを行う
        /// </summary>
        /// <param name="mode">表示モード</param>
        public void SetDisplayMode(N8000Equipment.DisplayMode mode)
        {

            // 表示画面制御
            switch (mode)
            {
                // Each recognised mode makes exactly one of the three options Visible and
                // collapses the other two.
                case N8000Equipment.DisplayMode.Name:
                    this.ViewOptionName = Visibility.Visible;
                    this.ViewOptionNumber = Visibility.Collapsed;
                    this.ViewOptionLine = Visibility.Collapsed;
                    break;
                case N8000Equipment.DisplayMode.Number:
                    this.ViewOptionName = Visibility.Collapsed;
                    this.ViewOptionNumber = Visibility.Visible;
                    this.ViewOptionLine = Visibility.Collapsed;
                    break;
                case N8000Equipment.DisplayMode.Line:
                    this.ViewOptionName = Visibility.Collapsed;
                    this.ViewOptionNumber = Visibility.Collapsed;
                    this.ViewOptionLine = Visibility.Visible;
                    break;
                // An unrecognised mode leaves all three values unchanged, but the notifications
                // below are still raised.
                default:
                    break;
            }

            // The Visibility properties do not notify on their own, so these three calls are what
            // make the bound elements refresh; the names must match the property names as strings.
            this.OnPropertyChanged("ViewOptionName");
            this.OnPropertyChanged("ViewOptionNumber");
            this.OnPropertyChanged("ViewOptionLine");
        }

        #region Method

        /// <summary>
        /// 指定されたプロパティの変更通知を発生
        /// </summary>
        /// <param name="PropertyName">値が変更されたプロパティの名前</param>
        private void OnPropertyChanged(string PropertyName)
        {
            // The event is null until something subscribes, such as a binding attached after
            // DataContext is set, so raising it without this check would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyName));
            }
        }
        #endregion

        #region Implements IMultilingual

        /// <summary>
        /// Initializes the language configuration.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            if (lngConfig != null)
            {
                // Every key in the table is visited; only keys 25000 to 25006 change a header and
                // all others are ignored. Each text is fetched by looking up the key's position
                // and then reading the value at that position. A null config leaves the headers as
                // they are.
                foreach (int key in lngConfig.LngData.LngList.GetKeyList())
                {
                    switch (key)
                    {
                        case 25000:     // "操作履歴:"
                            this.expOperationLog.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 25001:     // "時間"
                            this.hdrTime.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 25002:     // "大別"
                            this.hdrCategory.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 25003:     // "操作内容"
                            this.hdrContents.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 25004:     // "系統１"
                            this.hdrLine1.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 25005:     // "系統２"
                            this.hdrLine2.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        case 25006:     // "系統３"
                            this.hdrLine3.Header = lngConfig.LngData.LngList.GetByIndex(lngConfig.LngData.LngList.IndexOfKey(key));
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 設備の設定値を設定する。
        /// </summary>
        /// <param name="equipment">設備の設定値</param>
        public void SetEquipment(N8000Equipment equipment)
        {
            this.Equipment = equipment;

            // Raising this makes the list re-read the LogReports getter and switch to the new
            // equipment's collection; passing null switches it back to an empty collection.
            this.OnPropertyChanged("LogReports");

            // アイテムが未選択状態にする
            this.lstLog.SelectedItem = null;
        }
    }
}
