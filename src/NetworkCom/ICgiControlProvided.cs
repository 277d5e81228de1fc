using System.Net;

namespace MaintenanceSoft.NetworkCom
{
	/// <summary>
	/// The operations that CgiControl offers to its clients. Results come back through
	/// ICgiControlRequired.
	/// </summary>
	public interface ICgiControlProvided
	{
		void SetRequiredInterface(ICgiControlRequired cgiControlRequired);

		/// <summary>
		/// Returns false when the address string is rejected.
		/// </summary>
		bool SetIPAddress(string targetIPAddress);
		/// <summary>
		/// Returns false when the port is outside 0–65535.
		/// </summary>
		bool SetPort(int port);

		void SetProxyEnable(bool value);

		void Get(string targetUrl);
		void Get(string targetUrl, int timeout);
		void Get(string targetUrl, string authUserName, string authPassword);
		void Get(string targetUrl, string authUserName, string authPassword, int timeout);

		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary);
		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary, int timeout);
		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary, string authUserName, string authPassword);
		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary, string authUserName, string authPassword, int timeout);

		IPAddress IPAddress { get; }
		string IPAddressString { get; }

		int Port { get; }

		bool ProxyEnable { get; }
	}
}
