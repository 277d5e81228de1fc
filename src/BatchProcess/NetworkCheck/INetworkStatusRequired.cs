/*
 * Registers the receiver for network status reports and TCP error notices.
 */
namespace MaintenanceSoft.BatchProcess.NetworkCheck
{

	public interface INetworkStatusRequired
	{
		void SetProvidedInterface(INetworkStatusProvided networkStatusProvided);
	}
}
