using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Xunit;
using Zalrotor.RF.Lancer;
using SystemServer = Zalrotor.RF.RSA.RemoteServer.Server;

namespace Stinger.Tests.Remote
{
    /// <summary>The remote system server that Main publishes with the /server switch.</summary>
    public class RemoteServerTests
    {
        /// <summary>A remoting client, living in a second application domain.</summary>
        public class Client : MarshalByRefObject
        {
            public string ReadPersistFile(string url)
            {
                ChannelServices.RegisterChannel(new TcpClientChannel(), false);
                SystemServer proxy = (SystemServer)Activator.GetObject(typeof(SystemServer), url);
                return (string)proxy.LancerSystem.SubsystemObjects["persistFile"];
            }
        }

        [Fact]
        public void ServerPublishesTheSystemToATcpClient()
        {
            // The one system of the test process, made as the program makes it.
            LancerSystem system = Stinger.Tests.Server.ErrorSystemTests.System;
            SystemServer.RegisterChannel();
            SystemServer.RegisterRSASystemServer();
            AppDomain domain = AppDomain.CreateDomain("remote client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                Client client = (Client)domain.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName);
                string read = client.ReadPersistFile("tcp://127.0.0.1:6123/RSASystemServer");
                Assert.Equal((string)system.SubsystemObjects["persistFile"], read);
            }
            finally
            {
                AppDomain.Unload(domain);
                SystemServer.UnregisterChannel();
            }
        }
    }
}
