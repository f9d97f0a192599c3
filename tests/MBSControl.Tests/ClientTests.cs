using System.Net;
using System.Net.Sockets;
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
            Assert.Throws<MbsClientException>(() => client.Connect("localhost", 0, 31286));
            Assert.Throws<MbsClientException>(() => client.Connect("localhost", 31285, 0));
            Assert.Throws<MbsClientException>(() => client.Connect("", 31285, 31286));

            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.Throws<MbsClientException>(() => client.Connect("localhost", port, port));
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
