/*
 * Declares one entry point that starts a firmware upload.
 */
using MaintenanceSoft.N8000;
using MaintenanceSoft.BatchProcess;

namespace MaintenanceSoft.BatchProcess.FirmwareCheck
{
	public interface IFirmwareUpload
	{
		void StartFirmwareUpload();
	}
}
