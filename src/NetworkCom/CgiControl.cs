/*
 * Sends HTTP GET and POST requests to one stored address and port, and hands status, body text and
 * errors back to the ICgiControlRequired callback. Each public Get or Post only starts the work.
 * Request setup runs on the calling thread, while the blocking GetResponse and body writes run
 * through delegate BeginInvoke, so results arrive on a worker thread. Completion callbacks chain
 * the steps: for POST the body write leads to the response read, and every response ends in
 * EndGetProcess. Errors at any stage are reported through CatchWebException or CatchException
 * instead of being thrown. SetIPAddress must succeed first, since without an address the URL is
 * empty and creating the request fails.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace MaintenanceSoft.NetworkCom
{
	public class CgiControl : ICgiControlProvided
	{
		/// <summary>
		/// With Undefined, SetContentType leaves the ContentType header unset.
		/// </summary>
		public enum ContentType
		{
			MultipartFormData,
			FormUrlEncoded,
			Undefined
		}
		private ICgiControlRequired itsCgiControlRequired;

		/// <summary>
		/// Validates address strings and ports. It is built with the 0 to 65535 range defined just
		/// below.
		/// </summary>
		private CheckValue itsCheckValue;

		private int portMinValue=0;
		private int portMaxValue=65535;

		/// <summary>
		/// Port used until SetPort accepts another.
		/// </summary>
		private int initialPortNumber = 80;

		/// <summary>
		/// Encoding used to decode every response body.
		/// </summary>
		private string encodingCodepage = "Shift_JIS";
		/// <summary>
		/// SetContentType appends " boundary=" and the boundary to the multipart value. The form
		/// value is used as it is, trailing "; " included.
		/// </summary>
		private string contentTypeMultipartFormData = "multipart/form-data; ";
		private string contentTypeFormUrlEncoded = "application/x-www-form-urlencoded; ";

		/// <summary>
		/// Each delegate's BeginInvoke runs a blocking call off the caller's thread. The delegate
		/// is passed as AsyncState so the callback can call EndInvoke on it.
		/// </summary>
		private delegate HttpWebResponse GetResponseAsyncDelegate(WebRequest webRequest);
		private delegate WebRequest WriteSendDataAsyncDelegate(WebRequest webRequest, byte[] sendData);
		private delegate WebRequest WriteSendDataWithAuthenticationAsyncDelegate(WebRequest webRequest, string completeUrl, byte[] sendData, ContentType contentType, string boundary, string authUserName, string authPassword);

		public CgiControl()
		{
			this.itsCgiControlRequired = null;

			this.itsCheckValue = null;

			// A value of -1 or less leaves the WebRequest default timeout, because
			// SetAuthenticationAndTimeout applies only positive values.
			Timeout = -1;
			// Port 80 and the system proxy apply until the setters change them.
			Port = this.initialPortNumber;
			ProxyEnable = true;

			this.itsCheckValue = new CheckValue(this.portMinValue, this.portMaxValue);
		}

		#region Callback Method
		/// <summary>
		/// EndInvoke returns what GetWebResponse returned. Null means the error was already
		/// reported there, so nothing more is done. Exceptions raised by EndInvoke itself are
		/// caught below.
		/// </summary>
		private void GetResponseCallbackMethod(IAsyncResult ar)
		{
			try
			{
				GetResponseAsyncDelegate del = (GetResponseAsyncDelegate)ar.AsyncState;
				HttpWebResponse response = del.EndInvoke(ar);

				if(response != null)
				{
					this.EndGetProcess(response);
				}
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
			}
			catch(Exception e)
			{
				this.CatchException(e);
			}
		}

		/// <summary>
		/// A null request means writing the body failed and was already reported, so no response is
		/// awaited.
		/// </summary>
		private void WriteSendDataCallbackMethod(IAsyncResult ar)
		{
			try
			{
				WriteSendDataAsyncDelegate del = (WriteSendDataAsyncDelegate)ar.AsyncState;
				WebRequest webRequest = del.EndInvoke(ar);

				if(webRequest != null)
				{
					this.EndPostProcess(webRequest);
				}
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
			}
			catch(Exception e)
			{
				this.CatchException(e);
			}
		}

		/// <summary>
		/// Same as the unauthenticated callback, for the path that rebuilds the request with
		/// credentials.
		/// </summary>
		private void WriteSendDataWithAuthenticationCallbackMethod(IAsyncResult ar)
		{
			try
			{
				WriteSendDataWithAuthenticationAsyncDelegate del = (WriteSendDataWithAuthenticationAsyncDelegate)ar.AsyncState;
				WebRequest webRequest = del.EndInvoke(ar);

				if(webRequest != null)
				{
					this.EndPostProcess(webRequest);
				}
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
			}
			catch(Exception e)
			{
				this.CatchException(e);
			}
		}
		#endregion

		#region 非同期処理の開始・終了処理
		/// <summary>
		/// KeepAlive is off, so each request uses its own connection. Timeout, credentials and
		/// proxy are applied before GetWebResponse is started asynchronously.
		/// </summary>
		private void StartGetProcess(string targetUrl, string authUserName, string authPassword)
		{
			try
			{
				string completeUrl = this.GetTargetCompleteUrl(targetUrl);

				HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(completeUrl);

				webRequest.KeepAlive = false;

				webRequest = (HttpWebRequest)this.SetAuthenticationAndTimeout(webRequest, authUserName, authPassword);
				webRequest = (HttpWebRequest)this.SetProxy(webRequest);

				GetResponseAsyncDelegate del = new GetResponseAsyncDelegate(this.GetWebResponse);
				del.BeginInvoke(webRequest, new AsyncCallback(this.GetResponseCallbackMethod), del);
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
			}
			catch(Exception e)
			{
				this.CatchException(e);
			}
		}

		/// <summary>
		/// The status goes out through CgiReceiveStatus before the body is read, and then again
		/// with the body through CgiReceive. A successful response therefore reaches the receiver
		/// twice.
		/// </summary>
		private void EndGetProcess(HttpWebResponse webResponse)
		{
			try
			{
				HttpStatusCode statusCode = webResponse.StatusCode;
				string statusDescription = webResponse.StatusDescription;

				if(this.itsCgiControlRequired != null)
				{
					this.itsCgiControlRequired.CgiReceiveStatus(statusCode, statusDescription);
				}

				Stream responseStream = webResponse.GetResponseStream();
				StreamReader streamReader = new StreamReader(responseStream, Encoding.GetEncoding(encodingCodepage));

				string receiveData = streamReader.ReadToEnd();

				if(this.itsCgiControlRequired != null)
				{
					this.itsCgiControlRequired.CgiReceive(statusCode, statusDescription, receiveData);
				}

				streamReader.Close();
				responseStream.Close();
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
			}
			catch(Exception e)
			{
				this.CatchException(e);
			}
			finally
			{
				// Closed also when reading the body or a callback fails, so the connection is
				// released.
				webResponse.Close();
			}
		}

		/// <summary>
		/// Credentials count only when both are non-null. In that case WriteSendData discards the
		/// request built here and creates a new POST to completeUrl with PreAuthenticate set.
		/// Otherwise a POST is prepared here with its content type and a length equal to
		/// sendData.Length, and only the body write runs asynchronously.
		/// </summary>
		private void StartPostProcess(string targetUrl, byte[] sendData, ContentType contentType, string boundary, string authUserName, string authPassword)
		{
			try
			{
				string completeUrl = this.GetTargetCompleteUrl(targetUrl);

				HttpWebRequest webRequest;
				if(authUserName != null && authPassword != null)
				{
					webRequest = (HttpWebRequest)WebRequest.Create(this.GetTargetIPAddress());
				}
				else
				{
					webRequest = (HttpWebRequest)WebRequest.Create(completeUrl);
				}

				webRequest = (HttpWebRequest)this.SetAuthenticationAndTimeout(webRequest, authUserName, authPassword);
				webRequest = (HttpWebRequest)this.SetProxy(webRequest);

				webRequest.KeepAlive = false;

				if(authUserName != null && authPassword != null)
				{
					webRequest.Method = "GET";
					WriteSendDataWithAuthenticationAsyncDelegate del = new WriteSendDataWithAuthenticationAsyncDelegate(this.WriteSendData);
					del.BeginInvoke(webRequest, completeUrl, sendData, contentType, boundary, authUserName, authPassword, new AsyncCallback(this.WriteSendDataWithAuthenticationCallbackMethod), del);
				}
				else
				{
					webRequest.Method = "POST";
					webRequest = (HttpWebRequest)this.SetContentType(webRequest, contentType, boundary);
					webRequest.ContentLength = sendData.Length;

					WriteSendDataAsyncDelegate del = new WriteSendDataAsyncDelegate(this.WriteSendData);
					del.BeginInvoke(webRequest, sendData, new AsyncCallback(this.WriteSendDataCallbackMethod), del);
				}
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
			}
			catch(Exception e)
			{
				this.CatchException(e);
			}
		}

		/// <summary>
		/// After the body is written, the response is read asynchronously, so both POST paths also
		/// end in EndGetProcess.
		/// </summary>
		private void EndPostProcess(WebRequest webRequest)
		{
			try
			{
				GetResponseAsyncDelegate	del = new GetResponseAsyncDelegate(this.GetWebResponse);
				del.BeginInvoke(webRequest, new AsyncCallback(this.GetResponseCallbackMethod), del);
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
			}
			catch(Exception e)
			{
				this.CatchException(e);
			}
		}
		#endregion

		#region TargetIPAddress
		private string GetTargetIPAddress()
		{
			string completeUrl = string.Empty;

			if(this.IPAddressString != string.Empty)
			{
				switch(this.IPAddress.AddressFamily)
				{
					case System.Net.Sockets.AddressFamily.InterNetwork:
					{
						completeUrl = completeUrl + "http://" + this.IPAddressString + ":" + this.Port.ToString() + "/";
					}
					break;
					case System.Net.Sockets.AddressFamily.InterNetworkV6:
					{
						completeUrl = completeUrl + "http://[" + this.IPAddressString + "]:" + this.Port.ToString() + "/";
					}
					break;
				}
			}

			return completeUrl;
		}

		/// <summary>
		/// Same form as the base address, with targetUrl appended after the slash.
		/// </summary>
		private string GetTargetCompleteUrl(string targetUrl)
		{
			string completeUrl = string.Empty;
			if(this.IPAddressString != string.Empty)
			{
				switch(this.IPAddress.AddressFamily)
				{
					case System.Net.Sockets.AddressFamily.InterNetwork:
					{
						completeUrl = completeUrl + "http://" + this.IPAddressString + ":" + this.Port.ToString() + "/" + targetUrl;
					}
					break;
					case System.Net.Sockets.AddressFamily.InterNetworkV6:
					{
						completeUrl = completeUrl + "http://[" + this.IPAddressString + "]:" + this.Port.ToString() + "/" + targetUrl;
					}
					break;
				}
			}

			return completeUrl;
		}
		#endregion

		#region 送信処理のWebRequest設定
		/// <summary>
		/// Only a positive Timeout is applied. Credentials are set only when both the user name and
		/// the password are non-null.
		/// </summary>
		private WebRequest SetAuthenticationAndTimeout(WebRequest request, string authUserName, string authPassword)
		{
			if(Timeout > 0)
			{
				request.Timeout = Timeout;
			}

			if(authUserName != null && authPassword != null)
			{
				request.Credentials = new NetworkCredential(authUserName, authPassword);
			}

			return request;
		}

		/// <summary>
		/// Disabling the proxy or using an IPv6 target removes the proxy. Otherwise the request
		/// keeps its default proxy.
		/// </summary>
		private WebRequest SetProxy(WebRequest request)
		{
			if(ProxyEnable == false || this.IPAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
			{
				// Proxyを利用しない
				request.Proxy = null;
			}

			return request;
		}

		private WebRequest SetContentType(WebRequest request, ContentType contentType, string boundary)
		{
			switch(contentType)
			{
				case ContentType.MultipartFormData:
				{
					request.ContentType = this.contentTypeMultipartFormData + " boundary=" + boundary;
				}
				break;
				case ContentType.FormUrlEncoded:
				{
					request.ContentType = this.contentTypeFormUrlEncoded;
				}
				break;
				case ContentType.Undefined:
				{
				}
				break;
			}
			return request;
		}
		#endregion

		#region Webレスポンス取得メソッド
		/// <summary>
		/// HttpWebRequest throws a WebException for non-success status codes. Such responses reach
		/// the receiver only as a status through CatchWebException, never through CgiReceive, and
		/// null is returned.
		/// </summary>
		private HttpWebResponse GetWebResponse(WebRequest webRequest)
		{
			try
			{
				return (HttpWebResponse)webRequest.GetResponse();
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
				return null;
			}
			catch(Exception e)
			{
				this.CatchException(e);
				return null;
			}
		}
		#endregion

		#region 送信メソッド
		/// <summary>
		/// Builds a fresh request to completeUrl with the credentials, then writes the body through
		/// the two-argument overload. A null result from that overload, already reported, is passed
		/// on.
		/// </summary>
		private WebRequest WriteSendData(WebRequest webRequest, string completeUrl, byte[] sendData, ContentType contentType, string boundary, string authUserName, string authPassword)
		{
			try
			{
				webRequest = WebRequest.Create(completeUrl);
				webRequest = this.SetAuthenticationAndTimeout(webRequest, authUserName, authPassword);
				webRequest.PreAuthenticate = true;
				webRequest = this.SetProxy(webRequest);

				((HttpWebRequest)webRequest).KeepAlive = false;

				webRequest.Method = "POST";
				webRequest = this.SetContentType(webRequest, contentType, boundary);
				webRequest.ContentLength = sendData.Length;

				webRequest = this.WriteSendData(webRequest, sendData);

				return webRequest;
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
				return null;
			}
			catch(Exception e)
			{
				this.CatchException(e);
				return null;
			}
		}

		/// <summary>
		/// Writes the whole array. Callers must have set ContentLength to sendData.Length before
		/// this.
		/// </summary>
		private WebRequest WriteSendData(WebRequest webRequest, byte[] sendData)
		{
			try
			{
				Stream requestStream = webRequest.GetRequestStream();

				requestStream.Write(sendData, 0, sendData.Length);

				requestStream.Close();

				return webRequest;
			}
			catch(WebException e)
			{
				this.CatchWebException(e);
				return null;
			}
			catch(Exception e)
			{
				this.CatchException(e);
				return null;
			}
		}
		#endregion

		#region 例外オブジェクトキャッチ
		/// <summary>
		/// An HTTP error response reports only its status, and is then closed. A WebException
		/// without a response, such as a timeout or a refused connection, is reported as a general
		/// exception. Nothing is reported when no callback is registered.
		/// </summary>
		private void CatchWebException(WebException e)
		{
			if(this.itsCgiControlRequired != null)
			{
				HttpWebResponse webResponse = (HttpWebResponse)e.Response;
				if(webResponse != null)
				{
					this.itsCgiControlRequired.CgiReceiveStatus(webResponse.StatusCode, webResponse.StatusDescription);
				}
				else
				{
					this.CatchException(e);
				}
			}
			if(e.Response != null)
			{
				e.Response.Close();
			}
		}

		/// <summary>
		/// Errors are dropped when no receiver is registered.
		/// </summary>
		private void CatchException(Exception e)
		{
			if(this.itsCgiControlRequired != null)
			{
				this.itsCgiControlRequired.CgiException(e);
			}
		}
		#endregion

		#region CgiControlProvided
		public void SetRequiredInterface(ICgiControlRequired cgiControlRequired)
		{
			this.itsCgiControlRequired = cgiControlRequired;
		}

		/// <summary>
		/// Stores whatever CheckIPAddress returns, so a rejected string also clears a previously
		/// valid address, leaving IPAddress null and IPAddressString empty.
		/// </summary>
		public bool SetIPAddress(string targetIPAddress)
		{
			this.IPAddress = this.itsCheckValue.CheckIPAddress(targetIPAddress);
			if(this.IPAddress != null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// On rejection the previous port stays in place.
		/// </summary>
		public bool SetPort(int port)
		{
			if(this.itsCheckValue.CheckPort(port) == true)
			{
				this.Port = port;
				return true;
			}
			else
			{
				return false;
			}
		}

		public void SetProxyEnable(bool value)
		{
			this.ProxyEnable = value;
		}

		#region Get
		public void Get(string targetUrl)
		{
			this.Get(targetUrl, null, null);
		}

		/// <summary>
		/// The timeout is stored in the Timeout property and stays for later calls. Get with 5000
		/// followed by Get without a timeout still uses 5000.
		/// </summary>
		public void Get(string targetUrl, int timeout)
		{
			this.Get(targetUrl, null, null, timeout);
		}

		public void Get(string targetUrl, string authUserName, string authPassword)
		{
			this.StartGetProcess(targetUrl, authUserName, authPassword);
		}

		public void Get(string targetUrl, string authUserName, string authPassword, int timeout)
		{
			// Stored before the request is built, so SetAuthenticationAndTimeout applies it to
			// this request and to every later one.
			this.Timeout = timeout;
			this.Get(targetUrl, authUserName, authPassword);
		}
		#endregion

		#region Post
		public void Post(string targetUrl, byte[] sendData, ContentType contentType, string boundary)
		{
			this.Post(targetUrl, sendData, contentType, boundary, null, null);
		}

		public void Post(string targetUrl, byte[] sendData, ContentType contentType, string boundary, int timeout)
		{
			this.Post(targetUrl, sendData, contentType, boundary, null, null, timeout);
		}

		public void Post(string targetUrl, byte[] sendData, ContentType contentType, string boundary, string authUserName, string authPassword)
		{
			this.StartPostProcess(targetUrl, sendData, contentType, boundary, authUserName, authPassword);
		}

		public void Post(string targetUrl, byte[] sendData, ContentType contentType, string boundary, string authUserName, string authPassword, int timeout)
		{
			// As with Get, the timeout persists for all later requests.
			this.Timeout = timeout;
			this.Post(targetUrl, sendData, contentType, boundary, authUserName, authPassword);
		}
		#endregion
		#endregion

		#region コントロールプロパティ

		/// <summary>
		/// A value of zero or less leaves each WebRequest's own default timeout.
		/// </summary>
		private int Timeout { get; set; }

		/// <summary>
		/// Null until SetIPAddress succeeds, and reset to null by a rejected address.
		/// </summary>
		public System.Net.IPAddress IPAddress { get; private set; }

		/// <summary>
		/// The URL builders test this empty string to tell whether an address is set.
		/// </summary>
		public string IPAddressString
		{
			get
			{
				if(this.IPAddress != null)
				{
					return this.IPAddress.ToString();
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public int Port { get; private set; }

		public bool ProxyEnable { get; private set; }
		#endregion

	}
}
