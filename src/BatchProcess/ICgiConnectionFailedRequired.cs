/*
 * Lets an object be given the receiver for its CGI connection results.
 */
namespace MaintenanceSoft.BatchProcess
{
	public interface ICgiConnectionFailedRequired
	{
		void SetProvidedInterface(ICgiConnectionFailedProvided cgiConnectionFailedProvided);
	}
}
