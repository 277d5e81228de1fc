/*
 * Passes the collection of connected equipment to an implementer.
 */
using System.Collections.ObjectModel;
using MaintenanceSoft.N8000;

namespace MaintenanceSoft.ConditionCheck
{
	public interface IEquipmentCtrl
	{
		void SetConnectedEquipments(ObservableCollection<N8000Equipment> equipments);
	}
}
