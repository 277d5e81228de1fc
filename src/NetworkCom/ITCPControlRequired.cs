/*
 * Callbacks a TCP control raises on connect, on disconnect, on received bytes and on exceptions.
 */
using System;
using System.Net.NetworkInformation;

namespace MaintenanceSoft.NetworkCom
{
    public interface ITcpControlRequired
    {
        //下位層の種類に依存しない形で、汎用性を持たせること

        void TcpConnected();

        void TcpDisconnected();

        void TcpReceive(byte[] recvMessage);

        void TcpException(Exception e);
    }
}
