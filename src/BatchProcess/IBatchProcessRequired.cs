/*
 * The operations a batch process drives on each equipment: ping, firmware query and upload, file
 * download, time adjustment, a check flag, and clearing results by ClearParameter. Results come
 * back through the interface given to SetProvidedInterface.
 */
namespace MaintenanceSoft.BatchProcess
{
	public enum ClearParameter
	{
		Ping,
		FirmwareVersion,
		All
	};

	public interface IBatchProcessRequired
	{
		void SetProvidedInterface(IBatchProcessProvided batchProcessProvided);

		void StartPingCheck();

		void GetFirmwareVersion();

		bool SetFirmwarePath(string path);
		void FirmwareUpload();
		void FirmwareUpload(bool downgradeCheck);

		void FileDownload(bool operationLog, bool streamLog, bool settings);
		void TimeAdjust();

		void SetCheck(bool onoff);
		bool GetCheck();

		void ClearResult(ClearParameter param);

		string GetEquipmentType();
	}
}
