namespace MaintenanceSoft.NetworkCom
{
    public class BrowserControl
    {
        private string IPAddress { get; set; }

        public BrowserControl(string ipAddress)
        {
            this.IPAddress = ipAddress;
        }

        public void Start()
        {
            // The address is put after a plain http scheme without a port or path, and the shell's
            // default handler for that URL opens it.
            System.Diagnostics.Process.Start("http://" + this.IPAddress);
        }
    }
}
