/*
 * Receives a pass or fail result for the CGI connection of one equipment.
 */
using MaintenanceSoft.N8000;

namespace MaintenanceSoft.BatchProcess
{
	public interface ICgiConnectionFailedProvided
	{
		void SetResult(N8000Equipment equipment, bool result);
	}
}
