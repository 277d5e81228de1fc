/*
 * Declares a callback raised when the chosen firmware file changes.
 */
namespace MaintenanceSoft.BatchProcess.FirmwareCheck
{
	public interface IFirmwareSelect
	{
		void FirmwareFileSelectionChanged();
	}
}
