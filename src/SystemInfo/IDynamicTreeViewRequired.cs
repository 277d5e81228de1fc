/*
 * Called when the tree view's selection changes; only the sender is passed.
 */
namespace MaintenanceSoft.SystemInfo
{
    public interface IDynamicTreeViewRequired
    {
        void DynamicTreeViewSelectedItemChanged(object sender);
    }
}
