/*
 * Gives an implementer the equipment object it should work with.
 */
using MaintenanceSoft.N8000;

namespace MaintenanceSoft.ConditionCheck
{

	public interface IEquipmentCondition
	{
		void SetEquipment(N8000Equipment equipment);
	}
}
