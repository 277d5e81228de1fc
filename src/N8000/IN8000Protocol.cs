/*
 * A two-sided contract for the N8000 protocol. The provided side builds request messages, parses
 * received messages given as bytes or as text, and looks up event information by code. Parsed
 * results are pushed to the required side registered through SetRequiredInterface, with one Notify
 * method per report kind and failures passed to N8000ProtocolException.
 */
using System.Collections.ObjectModel;

namespace MaintenanceSoft.N8000
{

	#region IN8000Protocol
	public interface IN8000ProtocolProvided
	{
		void SetRequiredInterface(IN8000ProtocolRequired n8000ProtocolRequired);

		void SetSystemName(string systemName);

		string GetMessage(N8000Protocol.ReceptibleRequest request);

		void AnalyzeMessage(byte[] recvMessage);
		void AnalyzeMessage(string message);

		void SetLanguage(LanguageConfig lngConfig);
		N8000Protocol.EventCode GetEventInfo(int code);
	}

	public interface IN8000ProtocolRequired
	{
		void NotifyLoginResult(N8000Protocol.LoginState state);
		void NotifyLogReport(N8000Protocol.RLogReport report);
		void NotifyLinkReport(N8000Protocol.RLinkReport report);
		void NotifyLineReport(N8000Protocol.RLineReport report);
		void NotifyContactReport(N8000Protocol.RContactReport report);
		void NotifyCallinResult(N8000Protocol.CallinState state);
		void NotifyCallinReport(N8000Protocol.LineNumber stnNumber, ObservableCollection<N8000Protocol.RCallinReport> reports);
		void NotifyNetReport(ObservableCollection<bool[]> reports);
		void N8000ProtocolException(System.Exception e);
	}
	#endregion
}
