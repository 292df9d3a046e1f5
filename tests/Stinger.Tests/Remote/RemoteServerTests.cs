/*
 * Checks that the served system can be reached over TCP remoting. A client in a second application
 * domain registers a TCP client channel, gets a proxy for the server by its URL, and reads the
 * persistFile subsystem object. That object must match the one held by the fixture's own system.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Xunit;
using SystemServer = Zalrotor.RF.RSA.RemoteServer.Server;

namespace Stinger.Tests.Remote
{
    /// <summary>The remote system server that Main publishes with the /server switch, and its PI client.</summary>
    [Collection("Scope")]
    public partial class RemoteServerTests : IClassFixture<ServedSystem>
    {
        readonly ServedSystem served;

        public RemoteServerTests(ServedSystem served)
        {
            this.served = served;
        }

        /// <summary>A remoting client, living in a second application domain.</summary>
        public class Client : MarshalByRefObject
        {
            public string ReadPersistFile(string url)
            {
                // The channel is registered in the client's own domain; false asks for no channel
                // security.
                ChannelServices.RegisterChannel(new TcpClientChannel(), false);
                SystemServer proxy = (SystemServer)Activator.GetObject(typeof(SystemServer), url);
                return (string)proxy.LancerSystem.SubsystemObjects["persistFile"];
            }
        }

        static T InDomain<T>(AppDomain domain)
        {
            // Creates T inside the given domain and unwraps the proxy; T must derive from
            // MarshalByRefObject to be called across domains.
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        [Fact]
        public void ServerPublishesTheSystemToATcpClient()
        {
            // The new domain uses the current domain's setup, so the test assembly can load there.
            AppDomain domain = AppDomain.CreateDomain("remote client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                string read = InDomain<Client>(domain).ReadPersistFile("tcp://127.0.0.1:6123/RSASystemServer");
                Assert.Equal((string)served.System.SubsystemObjects["persistFile"], read);
            }
            finally
            {
                // Unloading happens in finally, so a failed assertion still removes the domain.
                AppDomain.Unload(domain);
            }
        }
    }
}
