/*
 * Collects connection results for one batch of units and, once every registered unit has reported,
 * shows a dialog listing the failed ones. Units are registered with AddEquipment, the batch is
 * armed by setting EnableCheck, and each unit reports through SetResult. The dialog is posted
 * through parentDispatcher, and tracking is then reset for the next batch.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using MaintenanceSoft.N8000;

namespace MaintenanceSoft.BatchProcess
{
    public class CgiConnectionFailedManager : ICgiConnectionFailedProvided, IMultilingual
    {
        #region member variables
        /// <summary>
        /// items and recvFlag are index-aligned: recvFlag[i] becomes true once items[i] has
        /// reported.
        /// </summary>
        private ObservableCollection<N8000Equipment> items;
        private ObservableCollection<bool> recvFlag;
        private LanguageConfig lngConfig;
        #endregion member variables
        #region variables accessor
        /// <summary>
        /// Units that failed in the current batch, each listed once.
        /// </summary>
        public ObservableCollection<N8000Equipment> FailedEquipments { get; private set; }
        public bool EnableCheck { get; set; }
        public Dispatcher parentDispatcher { private get; set; }
        public Window Owner { private get; set; }
        #endregion variables accessor
        #region constructor
        public CgiConnectionFailedManager()
        {
            Owner = null;
            lngConfig = null;
            items = new ObservableCollection<N8000Equipment>();
            recvFlag = new ObservableCollection<bool>();
            FailedEquipments = new ObservableCollection<N8000Equipment>();
        }
        #endregion constructor
        #region method
        public void SetOwner(Window owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Duplicates are skipped so that each unit has one flag and the two lists stay aligned.
        /// </summary>
        public void AddEquipment( N8000Equipment equipment )
        {
            if (items.Contains(equipment) == false)
            {
                items.Add(equipment);
                recvFlag.Add(false);
            }
        }

        // dispatcher
        delegate void ShowResultPermission(ObservableCollection<N8000Equipment> failedEquipments);

        /// <summary>
        /// Opens a modal dialog with Owner and the stored language config; any exception is
        /// swallowed, and then no dialog appears.
        /// </summary>
        public void ShowResult(ObservableCollection<N8000Equipment> failedEquipments)
        {
            try
            {
                Dialog_CgiConnectionFailed dialog = new Dialog_CgiConnectionFailed();
                dialog.Owner = this.Owner;
                dialog.InitLanguage(lngConfig);
                dialog.SetEquipments(failedEquipments);
                dialog.ShowDialog();
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Example: A, B and C are registered and armed. A succeeds and B fails, and each of those
        /// calls returns early while a flag is still false. C then succeeds, so a dialog lists B
        /// and all lists are cleared. Results from unregistered units are ignored.
        /// </summary>
        public void SetResult(N8000Equipment equipment, bool result )
        {
            try
            {
                if (items.Contains(equipment) == true)
                {
                    if ( result == false && FailedEquipments.Contains( equipment ) == false ) 
                    {
                        FailedEquipments.Add(equipment);
                    }

                    int index = items.IndexOf(equipment);

                    if (0 <= index && index < recvFlag.Count)
                    {
                        recvFlag[index] = true;
                    }

                    // While EnableCheck is false no completion check is made.
                    if (EnableCheck == true)
                    {
                        foreach (bool item in recvFlag)
                        {
                            if (item == false )
                            {
                                // condition not satisfy
                                // rerurn without doing anything
                                return;
                            }
                        }

                        // condition satisfied
                        EnableCheck = false;

                        if (FailedEquipments.Count > 0 && parentDispatcher != null)
                        {
                            // A copy is posted because FailedEquipments is cleared just below,
                            // before the dialog runs.
                            ObservableCollection<N8000Equipment> equipments = new ObservableCollection<N8000Equipment>();
                            foreach (N8000Equipment item in FailedEquipments)
                            {
                                equipments.Add(item);
                            }
                            parentDispatcher.BeginInvoke(new ShowResultPermission(ShowResult), equipments);
                        }
                    }

                    // Reached once the batch is complete, or for any result while EnableCheck is
                    // false: all tracking is reset, and a later result from a unit of that batch
                    // is then ignored, because that unit is no longer in items.
                    items.Clear();
                    recvFlag.Clear();
                    FailedEquipments.Clear();
                }
            }
            catch (Exception)
            {
                // Do nothing.
            }
        }
        #endregion methos
        #region interface Method [IMultilingual]
        /// <summary>
        /// Stored for the dialogs that ShowResult creates later.
        /// </summary>
        public void InitLanguage(LanguageConfig lngConfig)
        {
            this.lngConfig = lngConfig;
        }
        #endregion Interface Method [IMultilingual]
    }
}
