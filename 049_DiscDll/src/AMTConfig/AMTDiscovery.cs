/*
 * Finds Intel AMT management engines among a list of addresses: each address is asked over HTTP on
 * AMT's port (16992) for its server header, and those that answer as Intel(R) Active Management
 * Technology become nodes. timeout is the wait for each address in milliseconds (0: the default);
 * the progress bar steps once an address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace _AMTConfig
{
    public class AMTDiscovery
    {
        public const int AmtHttpPort = 16992;
        private const int DefaultTimeout = 500;

        public class NodeInfo
        {
            public string IPAddr;
            public string HostName = string.Empty;
        }

        private NodeInfo[] _discoveredNodes = new NodeInfo[0];

        public NodeInfo[] DiscoveredNodes
        {
            get { return _discoveredNodes; }
        }

        public int DiscoveredNodeCount
        {
            get { return _discoveredNodes.Length; }
        }

        public void DoDiscover(ArrayList addresses, ProgressBar progress, ref int timeout, ref NodeInfo[] discoveredNodes)
        {
            int wait = timeout > 0 ? timeout : DefaultTimeout;
            List<NodeInfo> found = new List<NodeInfo>();
            foreach (string ip in addresses)
            {
                if (IsAmt(ip, wait))
                    found.Add(new NodeInfo { IPAddr = ip });
                if (progress != null && progress.Value < progress.Maximum)
                    progress.PerformStep();
            }
            _discoveredNodes = discoveredNodes = found.ToArray();
        }

        private static bool IsAmt(string ip, int wait)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    IAsyncResult connect = client.BeginConnect(ip, AmtHttpPort, null, null);
                    if (!connect.AsyncWaitHandle.WaitOne(wait) || !client.Connected)
                        return false;
                    client.EndConnect(connect);
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = wait;
                    byte[] request = Encoding.ASCII.GetBytes("HEAD / HTTP/1.1\r\nHost: " + ip + "\r\nConnection: close\r\n\r\n");
                    stream.Write(request, 0, request.Length);
                    byte[] buffer = new byte[2048];
                    int read = stream.Read(buffer, 0, buffer.Length);
                    return Encoding.ASCII.GetString(buffer, 0, read).IndexOf("Intel(R) Active Management Technology", StringComparison.OrdinalIgnoreCase) >= 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
