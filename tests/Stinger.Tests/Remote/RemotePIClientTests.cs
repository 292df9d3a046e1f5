using System;
using System.Runtime.Remoting.Channels;
using System.Threading;
using Xunit;
using Zalrotor.RF.Lancer.PI;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Remote
{
    // Pending: the client's ClientContext must reach the server with its remote calls (see the report).
    public partial class RemoteServerTests
    {
        /// <summary>The remote PI client, living in a second application domain.</summary>
        public class PIClient : MarshalByRefObject
        {
            RemotePIClient client = new RemotePIClient();

            public bool Start()
            {
                return client.Startup(false, false);
            }

            public RemotePIClient.ClientState WaitWhile(RemotePIClient.ClientState state)
            {
                for (int i = 0; i < 300 && client.State == state; i++)
                    Thread.Sleep(100);
                return client.State;
            }

            /// <summary>Closes the client; true when it has left the system and its channel.</summary>
            public bool Stop()
            {
                client.CloseClient();
                for (int i = 0; i < 300 && client.State != RemotePIClient.ClientState.NotConnected; i++)
                    Thread.Sleep(100);
                return client.State == RemotePIClient.ClientState.NotConnected && RSASystem.System == null &&
                    ChannelServices.RegisteredChannels.Length == 0;
            }
        }

        [Fact]
        public void PIClientConnectsAndStopsCleanlyAndTheServerShutsDownAfterIt()
        {
            AppDomain domain = AppDomain.CreateDomain("PI client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                PIClient client = InDomain<PIClient>(domain);
                Assert.True(client.Start());
                // With no server process of its own name to find, the client waits for the server
                // to signal its start, as Main does with /server.
                client.WaitWhile(RemotePIClient.ClientState.NotInitialized);
                Thread.Sleep(500);
                RemoteService.Started("server");
                Assert.Equal(RemotePIClient.ClientState.Connected, client.WaitWhile(RemotePIClient.ClientState.Waiting));
                Assert.True(client.Stop());
                // The system serves its clients: the last one to leave shuts it down.
                Assert.True(served.Stopped(60000));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
