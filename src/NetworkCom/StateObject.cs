/*
 * Holds state for an asynchronous socket receive: the socket, a fixed 1460-byte receive buffer,
 * and a StringBuilder for accumulating received text.
 */
using System.Text;
using System.Net.Sockets;

namespace MaintenanceSoft.NetworkCom
{
    /// <summary>
    /// Event関数のパラメータで使用する状態管理オブジェクト
    /// <remarks>
    /// 非同期でデータの受信を行う場合に、オブジェクトの状態を管理したいので
    /// このオブジェクトを使用する
    /// </remarks>
    /// </summary>
    public class StateObject
    {
        public Socket workSocket = null;

        public const int BufferSize = 1460;

        public byte[] buffer = new byte[BufferSize];

        public StringBuilder sb = new StringBuilder();
    }
}
