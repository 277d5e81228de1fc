/*
 * Sends one asynchronous ICMP echo to an address and reports the reply, or any thrown exception,
 * to an IPingControlRequired set through SetRequiredInterface. A single Ping object is created on
 * the first Start and reused, and its completion event is forwarded to PingCompleted on that
 * interface. Cancel aborts the send in progress.
 */
using System;
using System.Text;
using System.Net.NetworkInformation;


namespace MaintenanceSoft.NetworkCom
{
    class PingControl : IPingControlProvided
    {
        public String IPAddress { get; private set; }
        public int Timeout { get; private set; }
        private int initialTimeout = 5000;

        private Ping mainPing;
        private IPingControlRequired itsPingControlRequired;

        private String sendData = "N-8000 network connection check";
        private int ttl = 64;
        private bool dontFragment = true;

        public PingControl()
        {
            itsPingControlRequired = null;
            mainPing = null;
            IPAddress = String.Empty;
            // 5000 ms applies until Start is called with a timeout; the one-argument Start then
            // keeps whichever timeout was set last.
            Timeout = initialTimeout;
        }

        private void PingCompleted(object sender, PingCompletedEventArgs e)
        {
            if (itsPingControlRequired != null)
            {
                itsPingControlRequired.PingCompleted(e);
            }
        }

        private void Start()
        {
            try
            {
                // Creating the Ping once keeps the handler attached once, so each reply is
                // forwarded a single time.
                if (mainPing == null)
                {
                    mainPing = new Ping();
                    mainPing.PingCompleted += PingCompleted;
                }

                PingOptions options = new PingOptions(ttl, dontFragment);
                byte[] buffer = Encoding.ASCII.GetBytes(sendData);

                // Ping allows one pending send at a time, so starting again before completion
                // throws, and the exception goes to PingException.
                mainPing.SendAsync(IPAddress, Timeout, buffer, options, null);
            }
            catch (Exception exception)
            {
                if (itsPingControlRequired != null)
                {
                    itsPingControlRequired.PingException(exception);
                }
            }
        }

        public void SetRequiredInterface(IPingControlRequired pingControlRequired)
        {
            this.itsPingControlRequired = pingControlRequired;
        }

        public void Start(String ipAddress)
        {
            IPAddress = ipAddress;
            Start();
        }

        public void Start(String ipAddress , int timeout)
        {
            IPAddress = ipAddress;
            Timeout = timeout;

            Start();
        }

        public void Cancel()
        {
            try
            {
                // Before the first Start there is no Ping, and Cancel does nothing.
                if (mainPing != null)
                {
                    mainPing.SendAsyncCancel();
                }
            }
            catch (Exception exception)
            {
                if (itsPingControlRequired != null)
                {
                    itsPingControlRequired.PingException(exception);
                }

            }
        }
             
    }
}
