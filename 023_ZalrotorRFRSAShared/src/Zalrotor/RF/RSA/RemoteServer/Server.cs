/*
 * Hosts the system over .NET Remoting on a local TCP channel. RegisterChannel opens a
 * loopback-only listener named lancerChannel, RegisterRSASystemServer publishes one shared Server
 * at SystemServerUrl, and clients reach the system through its LancerSystem property.
 * UnregisterChannel tears the channel down, and GetServerCmdLine reports whether the process was
 * started with /server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RemoteServer
{
    public class Server : RemotableObject
    {
        // Properties
        #region IRSASystem Members

        /// <summary>
        /// Gets the RSA system
        /// </summary>
        public IRSASystem LancerSystem
        {
            get
            {
                return RSASystem.System;
            }
        }

        #endregion

        private static TcpChannel s_channel = null;
        private static int s_channelPortName = 6123;
        private static string s_RSAServerName = "RSASystemServer";

        public static string ChannelUri
        {
            get
            {
                return "tcp://localhost:" + s_channelPortName.ToString();
            }
        }
        public static string SystemServerUrl
        {
            get
            {
                return ChannelUri + "/" + s_RSAServerName;
            }
        }

        public static void RegisterChannel()
        {
            AppDomain.CurrentDomain.AppendPrivatePath(RSASystem.RSADirectoryRelative +
                PluginManager.DefaultPluginPath);

            IClientChannelSinkProvider clientProvider = null;
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // The Full filter level lets calls on this channel pass any serializable type,
            // including object references; it is set both on the provider and in the channel
            // properties.
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

            /* properties for TCP channel */
            IDictionary props = new Hashtable();

            // The port is fixed, so constructing the channel fails if another process already
            // listens on it.
            props["port"] = s_channelPortName;
            // Listens only on the loopback address and refuses requests from other machines.
            props["bindTo"] = "127.0.0.1";
            props["rejectRemoteRequests"] = true;
            props["typeFilterLevel"] = TypeFilterLevel.Full;

            string randomNum = Guid.NewGuid().ToString();
            props["name"] = "lancerChannel";

            /* Create the channel */
            s_channel = new TcpChannel(props, clientProvider, serverProvider);

            try
            {
                // Any exception from unregistering a channel that was never registered is ignored.
                // Registering a second channel named lancerChannel still throws, so
                // UnregisterChannel must run before registering again.
                ChannelServices.UnregisterChannel(s_channel);
            }
            catch { }
            ChannelServices.RegisterChannel(s_channel);
        }

        public static void RegisterServer(Type type, string uri, WellKnownObjectMode mode)
        {
            RemotingConfiguration.RegisterWellKnownServiceType(type, uri, mode);
        }

        public static void RegisterRSASystemServer()
        {
            // Singleton mode means one Server instance serves every client call.
            RegisterServer(typeof(Server), s_RSAServerName,
                WellKnownObjectMode.Singleton);
        }

        public static void UnregisterChannel()
        {
            if (s_channel != null)
            {
                try
                {
                    ChannelServices.UnregisterChannel(s_channel);
                }
                catch { }
                // Nulling the field makes later calls no-ops.
                s_channel = null;
            }
        }

        public static bool GetServerCmdLine()
        {
            bool isServer = false;
            string[] cmds = Environment.GetCommandLineArgs();
            foreach (string cmd in cmds)
            {
                // Compares every argument, including the executable path at position 0, against
                // the whole token without regard to case: "/SERVER" matches, while "/server:1"
                // does not.
                if (cmd.ToLower() == "/server")
                {
                    isServer = true;
                    break;
                }
            }
            return isServer;
        }
    }
}
