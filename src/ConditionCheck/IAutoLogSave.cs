/*
 * The calls through which AutoLogSave is configured, covering settings, language and system info,
 * and then fed operation log entries per equipment.
 */
using MaintenanceSoft.N8000; // SystemFileReader

namespace MaintenanceSoft.ConditionCheck
{
	public interface IAutoLogSave
	{
		void SetSettings(Settings settings);
		void SetLanguage(LanguageConfig lngConfig);
		void SetSystemInfo(SystemFileReader system);
		void AddOperationLog(N8000Equipment equipment, N8000.N8000Protocol.RLogReport logReport);
	}
}
