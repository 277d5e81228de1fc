/*
 * Declares one entry point that starts a firmware version check.
 */
using MaintenanceSoft.N8000;
using MaintenanceSoft.BatchProcess;

namespace MaintenanceSoft.BatchProcess.FirmwareCheck
{
	public interface IFirmwareVersionCheck
	{
		void StartFirmwareVersionCheck();
	}
}
