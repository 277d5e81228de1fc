/*
 * Hosts a tree view and an equipment info panel, handing the panel to the tree as its required
 * interface. Items added here and language settings are passed on to that panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace MaintenanceSoft
{
    namespace SystemInfo
    {
        public partial class SystemInfoView : UserControl, IMultilingual
        {
            public SystemInfoView()
            {
                InitializeComponent();
                treeSystemInfo.SetRequiredInterface(equipmentInfoPanel);    //TreeViewから情報を受け取って表示する
            }

            public void AddItem(IEquipmentInfoRequired item)
            {
                equipmentInfoPanel.AddItem(item);
            }

            #region IMultilingual メンバ

            public void InitLanguage(LanguageConfig lngConfig)
            {
                if (lngConfig != null)
                {
                    // Only the info panel is given the language config; a null config leaves its
                    // text unchanged.
                    this.equipmentInfoPanel.InitLanguage(lngConfig);
                }
            }

            #endregion

        }
    }
}
