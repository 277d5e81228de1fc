/*
 * Callbacks for a ping operation: one reports an exception, and the other passes on the completion
 * event arguments.
 */
using System;
using System.Net.NetworkInformation;

namespace MaintenanceSoft.NetworkCom
{
    public interface IPingControlRequired
    {
        /// <summary>
        /// Ping通信で例外が発生した時に通知
        /// </summary>
        void PingException(Exception e);

        /// <summary>
        /// Pingが完了した時に通知
        /// </summary>
        void PingCompleted(PingCompletedEventArgs e);
    }
}
