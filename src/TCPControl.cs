using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace MaintenanceSoft
{
    namespace NetworkCom
    {
        /// <summary>
        /// Wraps one TCP socket with asynchronous connect, receive and send, and reports
        /// connection, data, disconnection and errors through ITcpControlRequired. State moves Idle
        /// -&gt; Connecting -&gt; Connected, and every failure path returns it to Idle.
        /// </summary>
        public class TCPControl : ITcpControlProvided
        {
            public enum TCPCtrlState
            {
                Idle,
                Connecting,
                Connected
            }

            public TCPCtrlState State { get; private set; }
            public IPAddress IPAddress { get; private set; }
            public string IPAddressString
            {
                get
                {
                    if (IPAddress != null) { return IPAddress.ToString(); }
                    return string.Empty;
                }
            }
            public int Port { get; private set; }
            protected Socket m_socket = null;

            private ITcpControlRequired itsTcpControlRequired = null;
            private CheckValue itsCheckValue = null;
            private int portMinValue = 0;
            private int portMaxValue = 65535;
            /// <summary>
            /// Port used until SetPort succeeds.
            /// </summary>
            private int initialPortNumber = 5001;

            public TCPControl() : base()
            {
                itsCheckValue = null;
                itsTcpControlRequired = null;

                State = TCPCtrlState.Idle;
                Port = initialPortNumber;

                // Ports outside 0..65535 are rejected by SetPort.
                itsCheckValue = new CheckValue(portMinValue, portMaxValue);
            }

            /// <summary>
            /// Disconnect does nothing when Idle, so finalizing an unconnected instance touches no
            /// socket.
            /// </summary>
            ~TCPControl()
            {
                Disconnect();
            }

            protected virtual void ConnectCallback(IAsyncResult ar)
            {
                try
                {
                    // Retrieve the socket from the state object.
                    Socket client = (Socket)ar.AsyncState;

                    // Complete the connection.
                    client.EndConnect(ar);

                    // Signal that the connection has been made. Connected is set before the
                    // first receive is posted, so data that arrives at once is not dropped, and
                    // TcpConnected is raised only if both EndConnect and that post succeeded.
                    State = TCPCtrlState.Connected;
                    Receive(client);
                    if (State == TCPCtrlState.Connected && itsTcpControlRequired != null) { itsTcpControlRequired.TcpConnected(); }

                }
                catch (Exception e)
                {
                    CatchException(e);
                }
            }
            protected virtual void ReceiveCallback(IAsyncResult ar)
            {
                try
                {
                    // Callbacks that complete after the state has left Connected are dropped, so
                    // no further receive is posted on a closed socket.
                    if (State == TCPCtrlState.Connected)
                    {
                        // Retrieve the state object and the client socket 
                        // from the asynchronous state object.
                        StateObject state = (StateObject)ar.AsyncState;
                        Socket client = state.workSocket;

                        // Read data from the remote device.
                        int recNum = client.EndReceive(ar);

                        // Zero bytes means the remote end closed the connection.
                        if (recNum > 0)
                        {
                            // There might be more data, so store the data received so far.
                            byte[] recData = new byte[recNum];
                            // Only the received bytes are copied, because state.buffer is handed
                            // straight back to the next BeginReceive. For example, 200 bytes read
                            // gives a 200-byte array.
                            for (int i = 0; i < recNum; i++) { recData[i] = state.buffer[i]; }

                            // The data is passed on before the next read is posted, so the
                            // handler gets the reads in order and never two at once.
                            if (itsTcpControlRequired != null) { itsTcpControlRequired.TcpReceive(recData); }

                            client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                                new AsyncCallback(ReceiveCallback), state);
                        }
                        else
                        {
                            // Peer closed: return to Idle, so that a late send callback is
                            // dropped, release the socket and notify once.
                            State = TCPCtrlState.Idle;
                            m_socket.Close();
                            if (itsTcpControlRequired != null) { itsTcpControlRequired.TcpDisconnected(); }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A read that fails on the open connection, e.g. reset by the peer, closes
                    // it; one that ends after its connection was closed is dropped.
                    if (((StateObject)ar.AsyncState).workSocket == m_socket && State == TCPCtrlState.Connected) { CatchException(e); }
                }
            }

            /// <summary>
            /// Posts the first read with a fresh StateObject; ReceiveCallback re-posts each later
            /// read itself.
            /// </summary>
            private void Receive(Socket client)
            {
                try
                {
                    // Create the state object.
                    StateObject state = new StateObject();
                    state.workSocket = client;

                    // Begin receiving the data from the remote device.
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                        new AsyncCallback(ReceiveCallback), state);
                }
                catch (Exception e)
                {
                    CatchException(e);
                }
            }
            private void Send(Socket client, byte[] data)
            {
                // Data is silently dropped unless Connected.
                if (State == TCPCtrlState.Connected)
                {
                    // Begin sending the data to the remote device.
                    try
                    {
                        client.BeginSend(data, 0, data.Length, 0, new AsyncCallback(SendCallback), client);
                    }
                    catch (Exception e)
                    {
                        CatchException(e);
                    }
                }
            }
            private void SendCallback(IAsyncResult ar)
            {
                try
                {
                    // Retrieve the socket from the state object.
                    Socket client = (Socket)ar.AsyncState;

                    // Complete sending the data to the remote device.
                    client.EndSend(ar);
                }
                catch (Exception e)
                {
                    // A send that ends after its connection was closed is dropped, like a late
                    // receive, so that it does not close the connection made since.
                    if (ar.AsyncState == m_socket && State == TCPCtrlState.Connected) { CatchException(e); }
                }
            }
            /// <summary>
            /// Common failure path. Idle is set first so later callbacks stop, then the socket is
            /// closed and the error is reported.
            /// </summary>
            private void CatchException(Exception e)
            {
                State = TCPCtrlState.Idle;
                if (m_socket != null) { m_socket.Close(); }
                if (itsTcpControlRequired != null) { itsTcpControlRequired.TcpException(e); }
            }

            public void SetRequiredInterface(ITcpControlRequired tcpControlRequired)
            {
                itsTcpControlRequired = tcpControlRequired;
            }
            public TCPCtrlState GetState() { return State; }
            /// <summary>
            /// Only allowed while Idle; otherwise returns false and keeps the current address. When
            /// Idle, a rejected string stores null, and a later Connect then fails in the
            /// IPEndPoint constructor and ends in CatchException.
            /// </summary>
            public bool SetIPAddress(string targetIPAddress)
            {
                if (State == TCPCtrlState.Idle)
                {
                    IPAddress = itsCheckValue.CheckIPAddress(targetIPAddress);
                    if (IPAddress != null) { return true; }
                    return false;
                }
                return false;
            }
            /// <summary>
            /// The port changes only while Idle and within the CheckValue range.
            /// </summary>
            public bool SetPort(int port)
            {
                if (State == TCPCtrlState.Idle && itsCheckValue.CheckPort(port))
                {
                    Port = port;
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Ignored unless Idle. State becomes Connecting before BeginConnect, so a repeated
            /// Connect call is ignored until the attempt ends.
            /// </summary>
            public void Connect()
            {
                if (State == TCPCtrlState.Idle)
                {
                    try
                    {
                        // Extablish the remote endpoint for the socket.
                        IPEndPoint remoteEP = new IPEndPoint(IPAddress, Port);

                        m_socket = new Socket(IPAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                        State = TCPCtrlState.Connecting;
                        m_socket.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), m_socket);
                    }
                    catch (Exception e)
                    {
                        CatchException(e);
                    }
                }
            }
            /// <summary>
            /// Does nothing when Idle. Otherwise the state returns to Idle and TcpDisconnected is
            /// raised here even if the socket was never connected.
            /// </summary>
            public void Disconnect()
            {
                if (State != TCPCtrlState.Idle)
                {
                    try
                    {
                        // Idle again, so that a later Connect runs and the pending receive is
                        // dropped.
                        State = TCPCtrlState.Idle;
                        if (m_socket.Connected)
                        { m_socket.Disconnect(true); }
                        m_socket.Close();

                        if (itsTcpControlRequired != null) { itsTcpControlRequired.TcpDisconnected(); }
                    }
                    catch (Exception e)
                    {
                        CatchException(e);
                    }
                }
            }
            public void SendMessage(byte[] data)
            {
                if (State == TCPCtrlState.Connected)
                {
                    // Begin sending the data to the remote device.
                    try
                    {
                        Send(m_socket, data);
                    }
                    catch (Exception e)
                    {
                        CatchException(e);
                    }
                }
            }
            public void SendMessage(string message)
            {
                if (State == TCPCtrlState.Connected)
                {
                    // Convert the string data to byte data.
                    try
                    {
                        // Encoding.ASCII turns non-ASCII characters into '?'. A null message
                        // throws here and goes through CatchException, which closes the
                        // connection.
                        byte[] byteData = Encoding.ASCII.GetBytes(message);
                        // Begin sending the data to the remote device.
                        Send(m_socket, byteData);
                    }
                    catch (Exception e)
                    {
                        CatchException(e);
                    }
                }
            }
        }
    }
}
