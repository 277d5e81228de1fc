/*
 * Callback contract for a CGI HTTP exchange: it reports the status code and description, the
 * received response body, or an exception raised during the exchange.
 */
using System;
using System.Net;

namespace MaintenanceSoft.NetworkCom
{
    public interface ICgiControlRequired
    {
        /// <summary>
        /// CGIレスポンスをステータスコードで通知するイベント
        /// </summary>
        void CgiReceiveStatus(HttpStatusCode code, string description);

        /// <summary>
        /// CGIレスポンス受信完了通知するイベント
        /// </summary>
        void CgiReceive(HttpStatusCode code, string description, string recvMessage);

        /// <summary>
        /// CGI通信途中で例外発生通知
        /// </summary>
        void CgiException(Exception e);
    }
}
