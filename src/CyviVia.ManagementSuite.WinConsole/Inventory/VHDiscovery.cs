using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CyviVia.ManagementSuite.WinConsole.Inventory
{
    /// <summary>
    /// Finds virtual hosts in an address range: a host whose VMware authentication daemon
    /// (TCP 902) answers with its banner is one; its name comes from reverse DNS. The range is
    /// asked 256 addresses at a time, each given ProbeTimeout milliseconds.
    /// </summary>
    public class VHDiscovery
    {
        public const int AuthdPort = 902;
        public const int ProbeTimeout = 1000;

        public class NodeInfo
        {
            public string Name = string.Empty;
            public string Address = string.Empty;
            public string OS = string.Empty;
            public string Type = "Virtual host";
        }

        public string strIPStart = string.Empty;
        public string strIPEnd = string.Empty;

        private readonly List<NodeInfo> _nodes = new List<NodeInfo>();

        public NodeInfo[] DiscoveredNodes
        {
            get { return _nodes.ToArray(); }
        }

        public int DiscoveredNodeCount
        {
            get { return _nodes.Count; }
        }

        public void DoDiscover()
        {
            _nodes.Clear();
            uint start = ToHost(IPAddress.Parse(strIPStart)), end = ToHost(IPAddress.Parse(strIPEnd));
            for (ulong first = start; first <= end; first += 256)
            {
                List<KeyValuePair<string, TcpClient>> probes = new List<KeyValuePair<string, TcpClient>>();
                List<IAsyncResult> connects = new List<IAsyncResult>();
                for (ulong a = first; a <= end && a < first + 256; a++)
                {
                    string ip = new IPAddress(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((int)(uint)a))).ToString();
                    TcpClient client = new TcpClient();
                    probes.Add(new KeyValuePair<string, TcpClient>(ip, client));
                    connects.Add(client.BeginConnect(ip, AuthdPort, null, null));
                }
                DateTime deadline = DateTime.Now.AddMilliseconds(ProbeTimeout);
                for (int i = 0; i < probes.Count; i++)
                {
                    using (TcpClient client = probes[i].Value)
                    {
                        int left = Math.Max(0, (int)(deadline - DateTime.Now).TotalMilliseconds);
                        string banner = connects[i].AsyncWaitHandle.WaitOne(left) && client.Connected ? Banner(client) : null;
                        if (banner != null && banner.StartsWith("220 VMware Authentication Daemon"))
                            _nodes.Add(new NodeInfo { Address = probes[i].Key, Name = NameOf(probes[i].Key), OS = "VMware ESX" });
                    }
                }
            }
        }

        private static string Banner(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = ProbeTimeout;
                byte[] buffer = new byte[256];
                return Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string NameOf(string ip)
        {
            try
            {
                return Dns.GetHostEntry(ip).HostName;
            }
            catch (Exception)
            {
                return ip;
            }
        }

        private static uint ToHost(IPAddress address)
        {
            byte[] b = address.GetAddressBytes();
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }
    }
}
