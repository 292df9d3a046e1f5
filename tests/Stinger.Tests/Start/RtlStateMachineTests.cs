/*
 * Tests that drive an RTL control machine and its data machine through run, stop and abort
 * requests. StartChain builds the pair, and Post delivers requests to the control machine. Each
 * test then polls CurStateName through WaitFor until both machines reach the expected states.
 * Another test checks that an analysis module disposes a control machine whose Initialize fails.
 * The last test runs a source machine on a background thread and checks that a settings change
 * raised while one is being applied still gets applied.
 */
using System;
using System.Threading;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Start
{
    /// <summary>
    /// The RTL's control machine and one data machine, each on its own thread, as an analysis
    /// chain joins them; requests reach them the way the analysis' notifications do. An acquiring
    /// source's state machine runs on a thread of its own too.
    /// </summary>
    public class RtlStateMachineTests
    {
        class Control : ControlStateMachine
        {
            public bool Start()
            {
                InitializationIsComplete();
                return Initialize();
            }

            // The chain's sources stop at once.
            protected override ControlAnState MeasWaitSourcesStopped()
            {
                return ControlAnState.Dispatch;
            }

            public void Post(ThreadStart request)
            {
                // Post gives no result back, so each test sees a request's effect only by polling
                // the machines' state names.
                BlindInvoke(request, null);
            }
        }

        class Data : DataStateMachine
        {
            public Data(ControlStateMachine parent)
                : base(parent)
            {
            }

            public bool Start()
            {
                InitializationIsComplete();
                return Initialize();
            }
        }

        // An analysis module whose control machine fails to start.
        class Module : AnalysisBase
        {
            class FailingMachine : AnalysisControlStateMachine
            {
                public override bool Initialize(IAnalysisInternal parent, int index, IAnalysisConfiguration analysisConfig)
                {
                    // Returning false makes the module's start fail, which is the case
                    // AModuleWhoseMachineFailedToStartIsDisposed checks.
                    return false;
                }
            }

            public Module(IRSASystem system) : base(system, "module", "module") { }
            protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection) { }
            public override IAnalysisInformation Info { get; } = new AnalysisInformation("module", "module", null);
            public AnalysisControlStateMachine Machine;
            /// <summary>
            /// The created machine is kept in Machine so the test can check afterwards that it was
            /// disposed.
            /// </summary>
            protected override AnalysisControlStateMachine CreateStateMachine(IRSASystem system) { return Machine = new FailingMachine(); }
        }

        // An acquiring source's machine; the action, if any, runs while a change is applied.
        class Source : SourceStateMachine
        {
            public int Applied;
            public Action WhileApplying;

            public void Start()
            {
                // The flag is set before the thread starts, so the machine sees the source as
                // acquiring from its first pass.
                SM_Acquiring = true;
                new Thread(RunStateMachine) { IsBackground = true }.Start();
            }

            public void ChangeSettings()
            {
                // The flag is raised before the event is signalled, so the woken machine finds the
                // change waiting.
                SM_SettingsChanged = true;
                sourceSettingsChanged.Set();
            }

            public void Shutdown()
            {
                sourceShutdown.Set();
            }

            /// <summary>
            /// Setup and WaitForDataReady each block on their own set of events through
            /// SM_WaitForEvents.
            /// </summary>
            protected override SourceState Setup() { return SM_WaitForEvents(waitEventsForSetup); }
            protected override SourceState WaitForDataReady() { return SM_WaitForEvents(waitEventsForDataReady); }

            protected override bool SettingsToChange()
            {
                // The action is taken and cleared before it runs, so it runs in at most one
                // application; a ChangeSettings it triggers leads to a further pass that finds
                // WhileApplying null.
                Action action = WhileApplying;
                WhileApplying = null;
                if (action != null)
                    action();
                // Applied counts calls to SettingsToChange: one change gives 1, and a change
                // raised during it gives 2.
                Applied++;
                return true;
            }
        }

        static bool WaitFor(Func<bool> condition)
        {
            // There are 200 tries 25 ms apart, about 5 s in all; after that it returns false and
            // the caller's assert fails with its message.
            for (int i = 0; i < 200; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(25);
            }
            return false;
        }

        static Control StartChain(out Data data)
        {
            Control control = new Control();
            data = new Data(control);
            Assert.True(control.Start());
            Assert.True(data.Start());
            // The data machine is attached only after both machines report a successful start.
            control.AddDataMachine(data);
            control.ReadyForSetupFlag = true;
            return control;
        }

        [Fact]
        public void RunAndStopRequestsTakeTheMachinesThroughTheirStates()
        {
            Data data;
            Control control = StartChain(out data);
            try
            {
                Assert.Equal("Dispatch", control.CurStateName);
                Assert.Equal("Stopped", data.CurStateName);

                control.Post(delegate
                {
                    // Run on with an end count of 1, then a rerun: the control machine should
                    // reach Run and the data machine RunWaitData with RunningFlag set.
                    control.OnRunStopNotify(true);
                    control.OnEndNotify(1);
                    control.ScheduleRerunStateMachine();
                });
                Assert.True(WaitFor(() => control.CurStateName == "Run" && data.CurStateName == "RunWaitData"),
                    control.CurStateName + " / " + data.CurStateName);
                Assert.True(data.RunningFlag);

                control.Post(delegate
                {
                    // Stop together with an abort takes the control machine back to Dispatch and
                    // the data machine to Stopped, clearing RunningFlag.
                    control.OnRunStopNotify(false);
                    control.OnAbortNotify(true);
                    control.ScheduleRerunStateMachine();
                });
                Assert.True(WaitFor(() => control.CurStateName == "Dispatch" && data.CurStateName == "Stopped"),
                    control.CurStateName + " / " + data.CurStateName);
                Assert.False(data.RunningFlag);
            }
            finally
            {
                control.Dispose();
            }
            // Disposing the control machine leaves it in its Exit state.
            Assert.Equal("Exit", control.CurStateName);
        }

        [Fact]
        public void AStopAwaitingTheMeasurementLeavesTheDataMachineWaitingForData()
        {
            Data data;
            Control control = StartChain(out data);
            try
            {
                control.Post(delegate
                {
                    control.OnRunStopNotify(true);
                    control.OnEndNotify(1);
                    control.ScheduleRerunStateMachine();
                });
                Assert.True(WaitFor(() => control.CurStateName == "Run" && data.CurStateName == "RunWaitData"));

                // Stop without abort: the data machines are asked to stop when the measurement
                // completes, which needs data first.
                control.Post(delegate
                {
                    control.OnRunStopNotify(false);
                    control.ScheduleRerunStateMachine();
                });
                Assert.True(WaitFor(() => control.CurStateName == "WaitDataMachines"));
                // The 200 ms pause shows that WaitDataMachines and RunWaitData hold, not just that
                // they were passed through.
                Thread.Sleep(200);
                Assert.Equal("WaitDataMachines", control.CurStateName);
                Assert.Equal("RunWaitData", data.CurStateName);

                // An abort upgrades the stop that was sent.
                control.Post(delegate
                {
                    control.OnAbortNotify(true);
                    control.ScheduleRerunStateMachine();
                });
                Assert.True(WaitFor(() => control.CurStateName == "Dispatch" && data.CurStateName == "Stopped"),
                    control.CurStateName + " / " + data.CurStateName);
            }
            finally
            {
                control.Dispose();
            }
        }

        [Fact]
        public void AModuleWhoseMachineFailedToStartIsDisposed()
        {
            // The global system is saved here and restored in finally, so later tests see the same
            // RSASystem.System as before.
            IRSASystem previousSystem = RSASystem.System;
            try
            {
                ClientContext.Initialize();
                LancerSystem system = new LancerSystem();
                InstrumentStateDatabase db = new InstrumentStateDatabase("RSA");
                db.Initialize(system);
                system.SetISDB(db);
                system.SetAnalyses(new AnalysisPlugins(system));
                Module module = new Module(system);
                // a source it is given before it starts
                module.ConnectAcquisitionSource(new Measurements.MeasurementsRig.RFSource(db));
                module.Initialize();
                // Initialize fails because FailingMachine returns false, and the module disposes
                // that machine; the module itself is disposed next.
                Assert.True(module.Machine.Disposed);
                module.Dispose();
            }
            finally
            {
                RSASystem.System = previousSystem;
            }
        }

        [Fact]
        public void ASettingsChangeWhileAnotherIsAppliedIsAppliedToo()
        {
            Source source = new Source();
            source.Start();
            try
            {
                Assert.True(WaitFor(() => source.SM_State == SourceState.WaitForDataReady));
                // The first ChangeSettings triggers an application that runs the action, and the
                // action raises a second change mid-apply. Applied must then reach 2, not stay at
                // 1.
                source.WhileApplying = source.ChangeSettings;
                source.ChangeSettings();
                Assert.True(WaitFor(() => source.Applied == 2), source.Applied + " applied");
            }
            finally
            {
                // The machine's thread is a background thread, so it ends on this shutdown signal
                // or with the process.
                source.Shutdown();
            }
        }
    }
}
