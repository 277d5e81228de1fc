using System.Net;

namespace MaintenanceSoft.NetworkCom
{
	/// <summary>
	/// The operations that CgiControl offers to its clients. Results come back through
	/// ICgiControlRequired.
	/// Outgoing side of the web request contract; results and errors come back through the
	/// interface passed to SetRequiredInterface, so set it before any request.
	/// </summary>
	public interface ICgiControlProvided
	{
		/// <summary>
		/// 必要インタフェースの設定
		/// </summary>
		void SetRequiredInterface(ICgiControlRequired cgiControlRequired);

		/// <summary>
		/// Returns false when the address string is rejected.
		/// </summary>
		bool SetIPAddress(string targetIPAddress);
		/// <summary>
		/// Returns false when the port is outside 0–65535.
		/// The bool result reports whether the value was accepted; callers should check it before
		/// sending.
		/// </summary>
		bool SetPort(int port);

		/// <summary>
		/// プロキシ機能有効化
		/// </summary>
		void SetProxyEnable(bool value);

		/// <summary>
		/// Getリクエストの送信
		/// </summary>
		void Get(string targetUrl);
		/// <summary>
		/// Overloads without a timeout leave the wait time to the implementation.
		/// </summary>
		void Get(string targetUrl, int timeout);
		void Get(string targetUrl, string authUserName, string authPassword);
		/// <summary>
		/// User name and password are passed per request rather than stored on the object.
		/// </summary>
		void Get(string targetUrl, string authUserName, string authPassword, int timeout);

		/// <summary>
		/// Postリクエストの送信
		/// </summary>
		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary);
		/// <summary>
		/// The boundary argument is given even for content types that do not use one.
		/// </summary>
		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary, int timeout);
		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary, string authUserName, string authPassword);
		void Post(string targetUrl, byte[] sendData, CgiControl.ContentType contentType, string boundary, string authUserName, string authPassword, int timeout);

		IPAddress IPAddress { get; }
		string IPAddressString { get; }

		int Port { get; }

		bool ProxyEnable { get; }
	}
}
