/*
 * Declares one entry point that starts a ping check.
 */
using MaintenanceSoft.N8000;
using MaintenanceSoft.BatchProcess;

namespace MaintenanceSoft.BatchProcess.NetworkCheck
{
	public interface IPingCheck
	{
		void StartPingCheck();
	}
}
