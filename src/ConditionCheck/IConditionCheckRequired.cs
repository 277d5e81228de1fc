/*
 * Registers the callback receiver and starts or ends a login session.
 */
namespace MaintenanceSoft.ConditionCheck
{

	public interface IConditionCheckRequired
	{
		void SetProvidedInterface(IConditionCheckProvided conditionCheckProvided);

		void Login();
		void Logout();
	}
}
