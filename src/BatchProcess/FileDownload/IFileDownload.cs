/*
 * Declares one call that starts a download, with three bool flags choosing what to fetch.
 */
using MaintenanceSoft.N8000;
using MaintenanceSoft.BatchProcess;

namespace MaintenanceSoft.BatchProcess.FileDownload
{
	public interface IFileDownload
	{
		void StartFileDownload(bool operationLog, bool streamLog, bool settings);
	}
}
