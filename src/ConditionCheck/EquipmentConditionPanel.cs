/*
 * Lists the connected N8000 equipment and forwards the selected one to every registered
 * IEquipmentCondition view. SetEquipmentCondition registers views, and ListBox_SelectionChanged
 * pushes the selection to them. SetConnectedEquipments brings ConnectedEquipments in line with a
 * new set in place, and tells the views to drop their equipment when the selected one disconnects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using MaintenanceSoft.N8000;
using System.Collections.ObjectModel;

namespace MaintenanceSoft.ConditionCheck
{
    /// <summary>
    /// EquipmentConditionPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class EquipmentConditionPanel : UserControl, INotifyPropertyChanged, IEquipmentCtrl
    {
        /// <summary>複数の IEquipmentCondition </summary>
        private ObservableCollection<IEquipmentCondition> itsEquipmentCondition;

        public EquipmentConditionPanel()
        {
            InitializeComponent();
            this.ConnectedEquipments = new ObservableCollection<N8000Equipment>();
            this.itsEquipmentCondition = new ObservableCollection<IEquipmentCondition>();
            this.DataContext = this;
        }

        public ObservableCollection<N8000Equipment> ConnectedEquipments { get; set; }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, so that case sends nothing and
            // the views keep their last equipment.
            if ((sender == this.lstEquipments) && (0 <= lstEquipments.SelectedIndex))
            {
                foreach (IEquipmentCondition condition in itsEquipmentCondition)
                {
                    condition.SetEquipment((N8000Equipment)this.lstEquipments.SelectedItem);
                }
            }
        }

        public void SetEquipmentCondition(IEquipmentCondition equipmentCondition)
        {
            // Duplicate registrations are ignored, so each view is notified once per change.
            if (itsEquipmentCondition.Contains(equipmentCondition) == false)
            {
                itsEquipmentCondition.Add(equipmentCondition);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IEquipmentCtrl メンバ
        public void SetConnectedEquipments(ObservableCollection<N8000Equipment> equipments)
        {
            // Read before the collection changes, because removing the selected item from a bound
            // list can clear the selection.
            N8000Equipment selectedEquipment = (N8000Equipment)this.lstEquipments.SelectedItem;

            ObservableCollection<N8000Equipment> connectAdd = new ObservableCollection<N8000Equipment>();
            ObservableCollection<N8000Equipment> connectDel = new ObservableCollection<N8000Equipment>();

            // The collection is updated by difference rather than replaced, so the instance bound
            // to the list keeps its remaining items. For example, current {A, B} and new {B, C}
            // remove A and add C, and B is left untouched.
            foreach (N8000Equipment add in equipments)
            {
                if (!(ConnectedEquipments.Contains(add)))
                {
                    connectAdd.Add(add);
                }
            }

            foreach (N8000Equipment del in ConnectedEquipments)
            {
                if (!(equipments.Contains(del)))
                {
                    connectDel.Add(del);
                }
            }

            foreach (N8000Equipment onCloseConnect in connectDel)
            {
                ConnectedEquipments.Remove(onCloseConnect);
            }

            foreach (N8000Equipment onConnect in connectAdd)
            {
                ConnectedEquipments.Add(onConnect);
            }

            // The views are cleared with null only when the previously selected equipment is among
            // those removed.
            if ((selectedEquipment != null) && (connectDel.Contains(selectedEquipment)))
            {
                foreach (IEquipmentCondition condition in itsEquipmentCondition)
                {
                    condition.SetEquipment(null);
                }
            }
            this.OnPropertyChanged("ConnectedEquipments");
        }
        #endregion
    }
}
