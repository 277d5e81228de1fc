/*
 * Gives a dynamic tree view the callback object it reports to.
 */
namespace MaintenanceSoft.SystemInfo
{
    public interface IDynamicTreeViewProvided
    {
        //Initialize
        void SetRequiredInterface(IDynamicTreeViewRequired dynamicTreeViewRequired);
    }
}
