/*
 * Declares one entry point that starts a time adjustment.
 */
using MaintenanceSoft.N8000;
using MaintenanceSoft.BatchProcess;

namespace MaintenanceSoft.BatchProcess.TimeAdjust
{
	public interface ITimeAdjust
	{
		void StartTimeAdjust();
	}
}
