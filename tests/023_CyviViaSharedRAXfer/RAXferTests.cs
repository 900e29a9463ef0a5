using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CyviVia.Shared.RAXfer;
using Xunit;

namespace Tests.RAXfer
{
    /// <summary>The remote agent calls against this machine's agent (the raxfer.dll stand-in).</summary>
    public class RAXferTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "raxfer-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        [Fact]
        public void PingAnswersThisMachineAndNoOther()
        {
            string pong;
            Assert.Equal(RAXferStatus.Success, CyviVia.Shared.RAXfer.RAXfer.HTTPPing("127.0.0.1", "", out pong));
            Assert.Contains("<computer>" + Dns.GetHostName() + "</computer>", pong);

            Assert.Equal(RAXferStatus.IOError, CyviVia.Shared.RAXfer.RAXfer.HTTPPing("192.0.2.1", "", out pong));
            Assert.Null(pong);
        }

        [Fact]
        public void ExecuteRunsTheProgramAndHandsBackItsExitCodeAndOutput()
        {
            int exitCode;
            string output;
            int status = CyviVia.Shared.RAXfer.RAXfer.RemoteExeucte("127.0.0.1", "", "/bin/sh", "-c 'echo ran; exit 3'", true, out exitCode, out output);

            Assert.Equal(RAXferStatus.Success, status);
            Assert.Equal(3, exitCode);
            Assert.Equal("ran\n", output);
        }

        [Fact]
        public void FilesArePutFetchedAndDeleted()
        {
            Directory.CreateDirectory(_folder);
            string source = Path.Combine(_folder, "package.txt");
            File.WriteAllText(source, "package body");
            string remote = Path.Combine(_folder, "remote", "cache", "package.txt");
            string back = Path.Combine(_folder, "back.txt");

            Assert.Equal(0, CyviVia.Shared.RAXfer.RAXfer.PutFile("127.0.0.1", "", source, remote));
            Assert.Equal(0, CyviVia.Shared.RAXfer.RAXfer.GetFile(null, "localhost", remote, back));
            Assert.Equal("package body", File.ReadAllText(back));
            Assert.Equal(0, CyviVia.Shared.RAXfer.RAXfer.DeleteFile("127.0.0.1", "", remote));
            Assert.False(File.Exists(remote));

            int status = CyviVia.Shared.RAXfer.RAXfer.GetFile("127.0.0.1", "", remote, back);
            Assert.Equal(RAXferStatus.IOError, status);
            Assert.Equal("Unable to contact the remote agent.", RAXferStatus.GetStatusString(status));
        }

        [Fact]
        public void CredentialSetsComeBackAsTheyWereSecured()
        {
            string list;
            Assert.True(UserInfo.SecureUserList(out list, new[] { "SUITE", "" }, new[] { "alice", "bob" }, new[] { "Passw0rd", "s\u00e9cret" }));
            Assert.DoesNotContain("alice", list);

            string[] domains, users, passwords;
            Assert.True(UserInfo.GetUsers(list, out domains, out users, out passwords));
            Assert.Equal(new[] { "SUITE", "" }, domains);
            Assert.Equal(new[] { "alice", "bob" }, users);
            Assert.Equal(new[] { "Passw0rd", "s\u00e9cret" }, passwords);

            string one;
            Assert.True(UserInfo.SecureUser(out one, Encoding.ASCII.GetBytes("SUITE"), Encoding.ASCII.GetBytes("carol"), null));
            byte[] domain, user, password;
            Assert.True(UserInfo.GetUser(one, out domain, out user, out password));
            Assert.Equal("SUITE", Encoding.ASCII.GetString(domain));
            Assert.Equal("carol", Encoding.ASCII.GetString(user));
            Assert.Null(password);

            Assert.False(UserInfo.GetUsers(one, out domains, out users, out passwords));
            Assert.Empty(users);
            Assert.Throws<ArgumentException>(() => UserInfo.SecureUserList(out list, new[] { "a" }, new string[0], new[] { "p" }));
        }

        [Fact]
        public void StatusTextReadsTheCodeOfAnHResult()
        {
            Assert.Equal("The operation could not be completed because the specified timeout was reached.", RAXferStatus.GetStatusString(unchecked((int)0x80040709)));
            Assert.Equal("Unexpected error 42", RAXferStatus.GetStatusString(42));
        }

        [Fact]
        public void AnHttpRequestReachesTheAgentPortAndReturnsItsReply()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string request = null;
            Thread agent = new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    byte[] buffer = new byte[4096];
                    StringBuilder text = new StringBuilder();
                    while (!text.ToString().Contains("\r\n\r\nxml"))
                        text.Append(Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                    request = text.ToString();
                    byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 202 Accepted\r\nX-Agent: here\r\n\r\ndone");
                    stream.Write(reply, 0, reply.Length);
                }
            });
            agent.Start();
            string oldPort = Environment.GetEnvironmentVariable("RAXFER_AGENT_PORT");
            Environment.SetEnvironmentVariable("RAXFER_AGENT_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            try
            {
                int httpStatus;
                string headers;
                byte[] body;
                int status = CyviVia.Shared.RAXfer.RAXfer.HTTPRequest("127.0.0.1", "", "POST", "/ldclient/ldprovset.cgi/regwatch", null, null,
                    Encoding.ASCII.GetBytes("xml"), out httpStatus, out headers, out body);
                agent.Join();

                Assert.Equal(0, status);
                Assert.Equal(202, httpStatus);
                Assert.Contains("X-Agent: here", headers);
                Assert.Equal("done", Encoding.ASCII.GetString(body));
                Assert.StartsWith("POST /ldclient/ldprovset.cgi/regwatch HTTP/1.0\r\n", request);
                Assert.Contains("Content-Length:3\r\n", request);
                Assert.Equal(RAXferStatus.ParamError, CyviVia.Shared.RAXfer.RAXfer.HTTPRequest("127.0.0.1", "", "GET", "/", new[] { "A" }, null, null, out httpStatus, out headers, out body));
            }
            finally
            {
                Environment.SetEnvironmentVariable("RAXFER_AGENT_PORT", oldPort);
                listener.Stop();
            }
        }
    }
}
