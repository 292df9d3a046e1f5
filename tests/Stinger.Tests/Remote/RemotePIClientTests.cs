using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Channels;
using System.Threading;
using System.Windows.Forms;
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

        [DllImport("libX11")]
        static extern IntPtr XSetErrorHandler(IntPtr handler);

        /// <summary>
        /// Windows Forms on Mono sets Xlib's error handler, one for the whole process, to a delegate
        /// of its own application domain: the client's domain set its own, which is freed when that
        /// domain is unloaded, and the next X error would call freed code. This domain's is set again.
        /// </summary>
        static void RestoreXErrorHandler()
        {
            Type x11 = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11");
            Delegate handler = x11 == null ? null : (Delegate)x11.GetField("ErrorHandler", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (handler != null)
                XSetErrorHandler(Marshal.GetFunctionPointerForDelegate(handler));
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
                // The system looks for a client's shutdown signal every half second (ShutdownSequencer.Wait);
                // one that leaves before it has been found is waited for a minute.
                Thread.Sleep(2000);
                Assert.True(client.Stop());
                // The system serves its clients: the last one to leave shuts it down.
                Assert.True(served.Stopped(60000));
            }
            finally
            {
                RestoreXErrorHandler();
                AppDomain.Unload(domain);
            }
        }
    }
}
