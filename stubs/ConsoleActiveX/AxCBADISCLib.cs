using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;

namespace AxCBADISCLib
{
    public delegate void _DCbaDiscEvents_CreateWindowEventHandler(object sender, _DCbaDiscEvents_CreateWindowEvent e);
    public delegate void _DCbaDiscEvents_AddMachineToDatabaseEventHandler(object sender, _DCbaDiscEvents_AddMachineToDatabaseEvent e);

    public class _DCbaDiscEvents_CreateWindowEvent
    {
        public int lParam;

        public _DCbaDiscEvents_CreateWindowEvent(int lParam)
        {
            this.lParam = lParam;
        }
    }

    public class _DCbaDiscEvents_AddMachineToDatabaseEvent
    {
        public string name;
        public string deviceID;
        public string mac;
        public string ipAddress;
        public string subnetMask;

        public _DCbaDiscEvents_AddMachineToDatabaseEvent(string name, string deviceID, string mac, string ipAddress, string subnetMask)
        {
            this.name = name;
            this.deviceID = deviceID;
            this.mac = mac;
            this.ipAddress = ipAddress;
            this.subnetMask = subnetMask;
        }
    }

    /// <summary>
    /// Agent discovery control. The native scan of the network for agents is not here: Scan
    /// reports this computer's IPv4 adapters, then signals the end of the scan (lParam -1).
    /// </summary>
    public class AxCbaDisc : ConsoleActiveX.AxControl
    {
        public event _DCbaDiscEvents_CreateWindowEventHandler CreateWindow;
        public event _DCbaDiscEvents_AddMachineToDatabaseEventHandler AddMachineToDatabase;

        public AxCbaDisc() : base("Agent discovery")
        {
            Button scan = new Button();
            scan.Text = "Scan";
            scan.Dock = DockStyle.Bottom;
            scan.Click += delegate { Scan(); };
            Controls.Add(scan);
        }

        public void RaiseOnCreateWindow(object sender, _DCbaDiscEvents_CreateWindowEvent e)
        {
            if (CreateWindow != null)
                CreateWindow(sender, e);
        }

        public void RaiseOnAddMachineToDatabase(object sender, _DCbaDiscEvents_AddMachineToDatabaseEvent e)
        {
            if (AddMachineToDatabase != null)
                AddMachineToDatabase(sender, e);
        }

        public void Scan()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation address in nic.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily != AddressFamily.InterNetwork)
                        continue;
                    string mask = address.IPv4Mask == null ? "" : address.IPv4Mask.ToString();
                    RaiseOnAddMachineToDatabase(this, new _DCbaDiscEvents_AddMachineToDatabaseEvent(
                        Environment.MachineName, "", nic.GetPhysicalAddress().ToString(), address.Address.ToString(), mask));
                }
            }
            RaiseOnCreateWindow(this, new _DCbaDiscEvents_CreateWindowEvent(-1));
        }
    }
}
