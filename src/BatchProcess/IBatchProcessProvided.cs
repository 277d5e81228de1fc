/*
 * Callbacks through which each equipment object reports back to its batch-process owner: ping
 * result, CGI state, firmware version, downloaded logs and settings. Each call names its sender.
 */
namespace MaintenanceSoft.BatchProcess
{
	public interface IBatchProcessProvided
	{
		void NotifyPingResult(object sender);
		void NotifyCgiStateChanged(object sender);

		void NotifyFirmwareVersion(object sender, string version);

		void NotifyOperationLog(object sender, object operationLog);
		void NotifyStreamLog(object sender, object streamLog);
		void NotifySettings(object sender, object settings);

		void RequireStartFirmwareUpload(object sender); // 一括更新機能内部のみで使用可能
	}
}
