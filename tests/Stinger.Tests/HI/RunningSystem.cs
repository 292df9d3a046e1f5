using System;
using System.Threading;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.HI
{
    /// <summary>
    /// The system as RunApplication builds it, run by SystemManager.Run on its own thread from
    /// behind the licence check (as the start tests do): the started callback does what
    /// SystemIsUp does past that check. Dispose shuts it down and puts back RSASystem.System.
    /// </summary>
    public sealed class RunningSystem : IDisposable
    {
        public LancerSystem System;
        Exception failure;
        bool restored;
        readonly Thread main;
        readonly IRSASystem previousSystem = RSASystem.System;

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        public RunningSystem()
        {
            main = new Thread(delegate()
            {
                try
                {
                    ClientContext.Initialize();
                    System = new LancerSystem();
                    SystemManager.Run(System,
                        delegate
                        {
                            IAnalysisPluginsInternal analyses = System.Analyses as IAnalysisPluginsInternal;
                            analyses.PluginStateCreate = new AnalysisPluginStateCreateDelegate(AnalysisPluginState.Create);
                        },
                        delegate { restored = true; });
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            main.Name = "Main";
            main.SetApartmentState(ApartmentState.STA);
            main.Start();

            Assert.True(WaitFor(() => restored || failure != null, 120), "system not restored");
            Assert.Null(failure);
        }

        public void Dispose()
        {
            if (System != null && System.Shutdown != null)
                System.Shutdown.ShutdownTheSystem();
            Assert.True(main.Join(60000), "system did not shut down");
            RSASystem.System = previousSystem;
            Assert.Null(failure);
        }
    }
}
