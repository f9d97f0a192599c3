/*
 * Checks the client's own handling of its connection, with no MBS server at all. It tests rejected
 * settings, an unreachable port, a plain listener that sends a single event line, commands sent
 * with no connection, and the version text of GetInfo. Each test takes the process-wide cClient
 * from cMBS.Instance.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MBSControl;
using MBSControl.Client;
using Xunit;

// cClient and cMBS are process-wide singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MBSControl.Tests
{
    public class ClientTests
    {
        [Fact]
        public void ConnectRejectsBadConfigurationAndUnreachableServer()
        {
            cClient client = cMBS.Instance.Client;
            // A port of 0, for either the command port or the event port, or an empty host name is
            // expected to fail with MbsClientException.
            Assert.Throws<MbsClientException>(() => client.Connect("localhost", 0, 31286));
            Assert.Throws<MbsClientException>(() => client.Connect("localhost", 31285, 0));
            Assert.Throws<MbsClientException>(() => client.Connect("", 31285, 31286));

            // Binding to port 0 makes the system pick a free port; once the listener stops,
            // nothing listens there, so a connect to it is refused.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.Throws<MbsClientException>(() => client.Connect("localhost", port, port));
        }

        [Fact]
        public void DisconnectAfterProjectClosedClosesTheConnection()
        {
            TcpListener commands = new TcpListener(IPAddress.Loopback, 0), events = new TcpListener(IPAddress.Loopback, 0);
            commands.Start();
            events.Start();
            cClient client = cMBS.Instance.Client;
            Assert.True(client.Connect("localhost", ((IPEndPoint)commands.LocalEndpoint).Port, ((IPEndPoint)events.LocalEndpoint).Port));
            using (TcpClient command = commands.AcceptTcpClient())
            using (TcpClient eventSender = events.AcceptTcpClient())
            {
                // Sends the line "21", the same line cMbsServer.Close sends as ProjectClosed. The
                // sleep gives the client time to read it before Disconnect.
                eventSender.GetStream().Write(new byte[] { (byte)'2', (byte)'1', (byte)'\n' }, 0, 3);
                Thread.Sleep(200);
                Assert.True(client.Disconnect());
                // With a receive timeout, a connection the client leaves open makes Read throw
                // after 5 s instead of blocking the test.
                command.ReceiveTimeout = 5000;
                // Read returns 0 only when the client has closed its end of the command
                // connection.
                Assert.Equal(0, command.GetStream().Read(new byte[1], 0, 1));
            }
            commands.Stop();
            events.Stop();
        }

        [Fact]
        public void WithoutConnectionCommandsFail()
        {
            Assert.False(cMBS.Instance.Client.SendCommand(new string[] { "1" }));
            Assert.Equal(new[] { "Keine Verbindung zum Server." }, cMBS.Instance.Client.GetResultList);
            Assert.Equal("Error", cMBS.Instance.Info.Version);
        }

        [Fact]
        public void GetInfoNamesTheAssemblyVersion()
        {
            System.Version v = typeof(cMBS).Assembly.GetName().Version;
            Assert.Equal("MBS_Control v" + v.Major + "." + v.Minor, cMBS.Instance.GetInfo);
        }
    }
}
