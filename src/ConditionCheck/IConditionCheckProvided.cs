/*
 * Callbacks for login results and errors, incoming log reports, TCP disconnection or exception,
 * and property updates. Each call names its sender.
 */
using MaintenanceSoft.N8000; // N8000Protocol

namespace MaintenanceSoft.ConditionCheck
{
	public interface IConditionCheckProvided
	{
		void NotifyLoginResult(object sender);
		void NotifyLoginError(object sender);
		void NotifyLogReport(object sender, N8000Protocol.RLogReport logReport);
		void TCPDisconnected(object sender);
		void TCPException(object sender);
		void PropertyUpdate(object sender);
	}
}
