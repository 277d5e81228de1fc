/*
 * Parses an IP address string, giving null when it cannot be parsed, and tests a port against an
 * inclusive range that runs from 0 to 0xFFFF by default.
 */
using System.Net;

namespace MaintenanceSoft.NetworkCom
{
    class CheckValue
    {
        private int portMinValue;
        public int PortMinValue { get; private set; }
        public int PortMaxValue { get; private set; }

        /// <summary>
        /// Field initializers run before the constructor body, so the default constructor reads
        /// 0xFFFF here even though the field is declared below the properties.
        /// </summary>
        private int portMaxValue = 0xFFFF;

        public CheckValue()
        {
            PortMinValue = portMinValue;
            PortMaxValue = portMaxValue;
        }

        public CheckValue(int minPort, int maxPort)
        {
            PortMinValue = minPort;
            PortMaxValue = maxPort;
        }

        public IPAddress CheckIPAddress(string targetIPAddress)
        {
            IPAddress ipAddress; if (IPAddress.TryParse(targetIPAddress, out ipAddress)) { return ipAddress; }
            return null;
        }

        public bool CheckPort(int port)
        {
            if (port < PortMinValue || PortMaxValue < port)
            {
                return false;
            }

            return true;
        }
    }
}
