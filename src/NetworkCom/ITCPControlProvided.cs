/*
 * Operations a TCP control offers: registering its callback target, reading its state, setting the
 * port and address, connecting, disconnecting, and sending data.
 */
using System.Net.NetworkInformation;

namespace MaintenanceSoft.NetworkCom
{
    public interface ITcpControlProvided
    {
        //------------------------------
        // 初期化
        //------------------------------
        void SetRequiredInterface(ITcpControlRequired tcpControlRequired);

        //------------------------------
        // 制御、情報取得
        //------------------------------
        TCPControl.TCPCtrlState GetState();

        //------------------------------
        // TCP制御 操作
        //------------------------------
        bool SetPort(int port);
        bool SetIPAddress(string targetIPAddress);
        void Connect();
        void Disconnect();
        /// <summary>
        /// Two overloads accept raw bytes or a string; the interface leaves the string's encoding
        /// to the implementation.
        /// </summary>
        void SendMessage(byte[] data);
        void SendMessage(string message);
    }
}
