using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    /// <summary>
    /// Control state machine.
    /// </summary>
    public abstract class ControlStateMachine : ThreadStateMachine
    {
        /// <summary>
        /// Builds the state table.
        /// </summary>
        protected ControlStateMachine()
        {
            // Rows are looked up by casting the state to an index, so each row must sit at the
            // position equal to its ControlAnState value, None (0) first. Keep this order
            // in step with the enum values when adding a state.
            m_stateTbl = new StateTbl[] 
            {            
                //state                         onEntry                     handler                     onExit                      nextstate
			    new StateTbl(ControlAnState.None,        null,                       OnWhileNoneState,          OnExitNoneState,            NextNoneState),
			    new StateTbl(ControlAnState.Init,        OnEnterInitState,          OnWhileInitState,          null,                       NextInitState),
		        new StateTbl(ControlAnState.Exit,        null,                       OnWhileExitState,          null,                       NextExitState),
		        new StateTbl(ControlAnState.Dispatch,    OnEnterDispatchState,   OnWhileDispatchState,   OnExitDispatchState,    NextDispatchState),
		        new StateTbl(ControlAnState.Setup,       OnEnterSetupState,      OnWhileSetupState,      OnExitSetupState,       NextSetupState),
		        new StateTbl(ControlAnState.Run,         OnEnterRunState,        OnWhileRunState,        OnExitRunState,         NextRunState),
		        new StateTbl(ControlAnState.WaitSourcesStopped, OnEnterWaitSourcesStoppedState,    OnWhileWaitSourcesStoppedState,   OnExitWaitSourcesStoppedState,      NextWaitSourcesStoppedState),
		        new StateTbl(ControlAnState.WaitDataMachines,   OnEnterWaitForDataMachinesState,    OnWhileWaitForDataMachinesState,   OnExitWaitForDataMachinesState,      NextWaitForDataMachinesState),
            };
        }

        /// <summary>
        /// Indicates that this Control machine is stopped.
        /// </summary>
        public event EventHandler Stopped
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_stoppedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_stoppedHandler -= value; }
        }

        /// <summary>
        /// Adds a data machine to this Control machine's collection of data machines.
        /// During a measurement, if a Run message is sent to the Control machine, it will
        /// be propagated to all data machines. Conversely, if the Control machine stops itself
        /// by some other reason (e.g., it has completed it's single-shot), it will send a stop
        /// to its sources via ControlMachineStopping() and in turn each of the sources will stop
        /// appropriately. The Control machine will wait until the sources have stopped gathering data,
        /// then will send a message to all of its data machines to also stop gathering data in an
        /// appropriate manner (e.g., accumulate the current data into an existing record)
        /// </summary>
        /// <param name="machine"></param>
        public void AddDataMachine(DataStateMachine machine)
        {
            // Adding the same machine twice is ignored; the check and the add are not under one
            // lock, so concurrent adds of one machine can still duplicate it.
            if (!HaveDataMachine(machine)) 
            {
                InternalAddDataMachine(machine);
            }
        }

        /// <summary>
        /// Removes a data machine from the Control state machine
        /// </summary>
        /// <param name="machine"></param>
        public void RemoveDataMachine(DataStateMachine machine)
        {
            // The machine is disposed even when it is not in this collection.
            machine.Dispose();
            if (HaveDataMachine(machine)) 
            {
                InternalRemoveDataMachine(machine);
            }
        }

        /// <summary>
        /// Used by the data machines to signify they have stopped.
        /// </summary>
        internal void SendDataMachineStoppedMessage(int machineId, int stopMessageId)
        {
            IntIntDelegate sender = new IntIntDelegate(OnDataMachineStopped);
            // Posted to the machine's thread rather than run on the data machine's thread.
            BlindInvoke(sender, new object[] {machineId, stopMessageId});
        }

        /// <summary>
        /// Override... defines our name.
        /// </summary>
        public override string Name
        {
            get { return "Control" + Index.ToString(); }
        }

        /// <summary>
        /// Override... this is called by the base class when the next state is Init.
        /// </summary>
        protected override Shared.StateMachineBase.AnState NextInitState()
        {
            // Init repeats until initialization completes, then hands over to Dispatch.
            if (InitializationCompleteFlag)
                return (Shared.StateMachineBase.AnState) ControlAnState.Dispatch;
            else
                return (Shared.StateMachineBase.AnState) ControlAnState.Init;
        }

        /// <summary>
        /// Override to return correct type.
        /// </summary>
        public override Shared.StateMachineBase.AnState CurState
        {
            get { return (Shared.StateMachineBase.AnState) m_curState; }
            set { m_curState = (ControlAnState) value; }
        }

        /// <summary>
        /// Override to return correct type.
        /// </summary>
        public override Shared.StateMachineBase.AnState PrevState
        {
            get { return (Shared.StateMachineBase.AnState) m_prevState; }
            set { m_prevState = (ControlAnState) value; }
        }

        /// <summary>
        /// This is the state table entry accessed by the base functionality.
        /// </summary>
        protected override Shared.StateMachineBase.StateTbl StateTableEntry(Shared.StateMachineBase.AnState state)
        {
            // The state value is used directly as an array index; a state whose numeric value does
            // not match its row position returns the wrong handlers, and a value past the end
            // throws.
            return m_stateTbl[(int) state]; 
        }

        /// <summary>
        /// Text version of current state for diagnostics.
        /// </summary>
        public override string CurStateName
        {
            get { return m_curState.ToString(); }
        }

        /// <summary>
        /// Text version of previous state for diagnostics.
        /// </summary>
        public override string PrevStateName
        {
            get { return m_prevState.ToString(); }
        }

        /// <summary>
        /// Text version of any state for diagnostics.
        /// </summary>
        public override string StateName(Shared.StateMachineBase.AnState state)
        {
            return ((ControlAnState) state).ToString();
        }

        /// <summary>
        /// This property identifies whether or not the passed in state property is
        /// part of a synchronization point (aka "wait state").
        /// True if ret_val refers to a wait state; false otherwise
        /// </summary>
        public override bool IsWaitState(Shared.StateMachineBase.AnState state)
        {
            switch (state)
            {
                case (Shared.StateMachineBase.AnState) ControlAnState.Init:
                    // Init counts as a wait state only until initialization has completed.
                    if (InitializationCompleteFlag)
                        return false;
                    else
                        return true;

                case (Shared.StateMachineBase.AnState) ControlAnState.Dispatch:
                case (Shared.StateMachineBase.AnState) ControlAnState.Run:
                case (Shared.StateMachineBase.AnState) ControlAnState.WaitSourcesStopped:
                case (Shared.StateMachineBase.AnState) ControlAnState.WaitDataMachines:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Override... allows calling with args as the class needs...
        /// </summary>
        protected override void MeasOnEnterState(Shared.StateMachineBase.AnState state)
        {
            base.MeasOnEnterState(state);

            // Send Exit message to data machines.
            if (state == (Shared.StateMachineBase.AnState) ControlAnState.Exit)
                SendExitToDataMachines();
        }

        /// <summary>
        /// Override... remove the data machines
        /// </summary>
        protected override void MeasExit()
        {
            // Entries that are not DataMachinesInfo or hold no machine are skipped rather than
            // throwing.
            for (int i = 0; i < DataMachines.Count; i++)
            {
                DataMachinesInfo info = DataMachines[i] as DataMachinesInfo;
                if (info == null)
                continue;

                DataStateMachine machine = info.Machine;
                if (machine != null)
                    machine.Dispose();
            }
            DataMachines.Clear();

            base.MeasExit();
        }

        /// <summary>
        /// This is the state machine's measurement-specific initialization code that gets
        /// called just once when the machine is first run.
        /// </summary>
        protected override Shared.StateMachineBase.AnState MeasInit()
        {
            base.MeasInit();

            // Created once on first run; SendDataMachineStoppedMessage builds its own delegate
            // instead.
            m_dataMachineStoppedDelegate = 
                new IntIntDelegate(OnDataMachineStopped);

            return (Shared.StateMachineBase.AnState) ControlAnState.Dispatch;
        }

        /// <summary>
        /// For measurement-specific Dispatch state processing. Called on entry to, while in, and
        /// on exit from the Dispatch state. Must be overridden if there is specific behavior
        /// needed while we're in this state.
        /// </summary>
        protected virtual void MeasDispatch() 
        {
            if (!RunRcvFlag)
            {
                // We are stopped - propagate to data machines
                SendControlStopToDataMachines();
            }
        }

        /// <summary>
        /// For measurement-specific Setup state processing. Called on entry to, while in, and
        /// on exit from the Setup state. Must be overridden if there is specific behavior
        /// needed while we're in this state.
        /// </summary>
        protected virtual ControlAnState MeasSetup() 
        { 
            return ControlAnState.Setup; 
        }

        /// <summary>
        /// For measurement-specific Run state processing. Called on entry to, while in, and
        /// on exit from the Run state. Must be overridden if there is specific behavior
        /// needed while we're in this state.
        /// </summary>
        protected virtual void MeasRun() 
        { 
        }

        /// <summary>
        /// For measurement-specific WaitSourcesStopped state processing. Called on entry to, while in, and
        /// on exit from the WaitSourcesStopped state. Must be overridden by all derived measurements.
        /// </summary>
        protected virtual ControlAnState MeasWaitSourcesStopped() 
        { 
            return ControlAnState.WaitSourcesStopped; 
        }

        /// <summary>
        /// For measurement-specific WaitDataMachines state processing. Called on entry to, while in, and
        /// on exit from the WaitDataMachines state.
        /// </summary>
        protected virtual void MeasWaitForDataMachines() 
        { 
        }
        //************ Handler routines implementing a state machine model ***********
        protected virtual ControlAnState _MeasDispatch() 
        { 
            MeasDispatch(); 
            return ControlAnState.Dispatch; 
        }
        protected virtual ControlAnState _MeasSetup() 
        { 
            return MeasSetup(); 
        }
        protected virtual ControlAnState _MeasRun() 
        { 
            MeasRun(); 
            return ControlAnState.Run; 
        }
        protected virtual ControlAnState _MeasWaitSourcesStopped() 
        { 
            return MeasWaitSourcesStopped(); 
        }
        protected virtual ControlAnState _MeasWaitForDataMachines() 
        { 
            MeasWaitForDataMachines(); 
            return ControlAnState.WaitDataMachines; 
        }

        /// <summary>
        /// This notification indicates that somebody upstream is initiating a request
        /// for a parameter change. This notification happens BEFORE the actual request.
        /// Implementation should pass notification to enabled machines downstream.
        /// Parameters: none
        /// </summary>
        public void OnBeginNotify()
        {
            EndNotifyFlag = false;
        }

        /// <summary>
        /// This notification indicates that somebody has completed a request for a 
        /// parameter change. This notification happens AFTER the actual request 
        /// has been completed or rejected. Implementation should pass notification to 
        /// enabled machines downstream.
        /// Parameters: messageID (int)
        /// Returns: void
        /// <param name="notifyMessageId"></param>
        /// </summary>
        public void OnEndNotify(int notifyMessageId)
        {
            EndNotifyFlag = true;
            NotifyMessageId = notifyMessageId;
        }

        /// <summary>
        /// This notification indicates that somebody has requested switching between run 
        /// and stop modes. Implementation should pass notification to enabled machines
        /// downstream.
        /// Parameters: runstop  (boolean), true= run mode, false=stop mode
        /// Returns: void
        /// </summary>
        public void OnRunStopNotify(bool runstop)
        {
            // Repeated notices with the same value are ignored, so RunChangedFlag only marks real
            // transitions.
            if (runstop != RunRcvFlag)
            {
                RunRcvFlag = runstop;
                RunChangedFlag = true;

                if (runstop)
                {
                    // IMPORTANT: we should check the abort CLEARED flag every time through the dispatch
                    // loop and STOP the analysis if it's cleared. But there's a condition where it
                    // would never be cleared. This construct covers that case. Sequence of events
                    // that got us here:
                    // 1) Open Shoebox file looks at Overview record, puts device to STOP - this sets
                    //    abort to TRUE
                    // 2) Run some measurements with device still in Run. This leaves the abort flag
                    //    set to TRUE and Dispatch doesn't see the cleared state and doesn't stop.
                    // 3) Change device to STOP
                    // So by setting the abort flag to TRUE here, we make the IsAnalysisRunning flag
                    // correct (after the data measurement we just started has stopped). We didn't need
                    // to do this when device was already in RUN because we never saw the cleared state
                    // (we never went to STOP).
                    AbortFlag = true;
                }
            }
        }

        /// <summary>
        /// This notification indicates that somebody has requested suspend be started/stopped. 
        /// Implementation should pass notification to enabled machines downstream.
        /// Parameters: suspend (boolean) –true = start suspend, false = stop suspend
        /// Returns: void
        /// </summary>
        public void OnSuspendNotify(bool suspend)
        {
            SuspendFlag = suspend;
            if (!suspend)
            {
                AbortFlag = true;
                ParamChangedFlag = true;
            }
        }

        /// <summary>
        /// This notification indicates that somebody has requested resume be started/stopped. 
        /// Implementation should pass notification to downstream machines.
        /// Parameters: resume (Boolean) - true= start resume, false = stop resume
        /// Returns: void
        /// </summary>
        public void OnResumeNotify(bool resume)
        {
            // A resume is ignored while an abort is pending unless this machine stopped itself, so
            // a user abort cannot be undone by a resume.
            if (!AbortFlag || m_stoppedMyself)
                ResumeFlag = resume;
        }

        /// <summary>
        /// This notification indicates that somebody has requested aborting any currently running measurements.
        /// Implementation should pass notification to all currently running downstream machines.
        /// Parameters: abort (Boolean) - true= abort measurement
        /// Returns: void
        /// </summary>
        public void OnAbortNotify(bool abort)
        {
            // A false argument is ignored; the abort flag is cleared only on leaving Dispatch.
            if (abort)
                AbortFlag = abort;
        }

        /// <summary>
        /// This notification indicates that the machine may need to be reanalysed if it is running.
        /// The flag is cleared if the machine doesn't need to be restared one the end notification is received.
        /// Implementation should pass notification to all currently running downstream machines.
        /// Parameters: which (ReanalysisSelection) - what to reanalyse
        /// Returns: void
        /// </summary>
        public void OnReAnalysisActive(Shared.ReanalysisSelection which)
        {
            // Reanalysis is only taken while stopped; during a live run the notice is dropped
            // entirely.
            if (!RunRcvFlag)
            {
                ReanalyseWhat = which;
                ReAnalysisActiveFlag = true;
                // Keeps the active flag from being cleared on the next Dispatch entry, which would
                // otherwise drop this request before setup sees it.
                m_reanalysisNotifyReceived = true;
                AbortFlag = true;
            }
        }

        /// <summary>
        /// This notification indicates that somebody has requested a single shot. 
        /// Implementation should pass notification to enabled machines downstream.
        /// Parameters: val (Boolean), true = do a single shot, false = not a valid request.
        /// Returns: void
        /// </summary>
        public void OnSingleShotNotify(bool val)
        {
            // Data machines are told only when the value changes; machines added later receive the
            // current value in InternalAddDataMachine.
            if (val != SingleShotFlag)
            {
                SingleShotFlag = val;
                SendSingleShotToDataMachines(val);
            }
        }

        /// <summary>
        /// This notification indicates that somebody has requested that the engine use
        /// this parameter change to restart the analysis. 
        /// The "setupOnly" flag determines whether a new upload of information is necessary.
        /// Parameters: setupOnly (Boolean), true = only parameter changes influencing the setup, false = ??
        /// Returns: void
        /// </summary>
        public void OnParamChangedNotify(bool setupOnly, bool abort)
        {
            // If either the new setupOnly or old setupOnly is false, we need a full setup
            if (!setupOnly)
                ParamChangedSetupOnlyFlag = setupOnly;

            ParamChangedFlag = true;

            // Only raises the abort; a false argument never clears an abort set by another notice.
            if (abort)
                AbortFlag = abort;
        }

        /// <summary>
        /// This notification indicates that one of the data machines has stopped.
        /// </summary>
        public void OnDataMachineStopped(int dataMachineIndex, int stopMessageId)
        {
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                if (info.Machine.Index == dataMachineIndex)
                {
                    // Caveat: a data machine could fail to stop or may take too long to stop.
                    // So the RTL times out and stops all of the data machines. Meanwhile, one or
                    // more of the data machines is still doing its stuff and "sees" the stop as
                    // a stop of what it was previously doing. That is - it sends the stop message
                    // after the RTL has started again and is running on new data. So a check is
                    // made here to see if the stop message sent by a data machine is actually 
                    // for the most recent stop message id.
                    if (m_stopMessageId == stopMessageId)
                    {
                        info.Stopped = true;
                    }
                    // Only the first machine with a matching index is examined; a second machine
                    // sharing that index is never marked stopped.
                    break;
                }
            }

            // Run the state machine if we're in the WaitForDataMachines state
            RunStateMachine();
        }

        /// <summary>
        /// This notification indicates that the measurement should stop immediately and shut down the RTL.
        /// </summary>
        public void OnExitNotify()
        {
            ExitRcvFlag = true;
            ParamChangedFlag = true;
        }

        //********************************************************************
        // READ ONLY Provide accessibility to derived classes without exposing anything else.
        //********************************************************************
        public virtual bool ReAnalysisEnabledFlag
        {
            get { return true; }
        }
        public bool ReAnalysisActiveFlag
        {
            get { return ThreadSafeGet(ref m_reanalysisActive); }
            set { ThreadSafeSet(ref m_reanalysisActive, value); }
        }
        public ReanalysisSelection ReanalyseWhat
        {
            get { return m_reanalyseWhat; }
            set { m_reanalyseWhat = value; }
        }
        public bool SetupParameterHasChanged 
        {
            get { return m_setupParamChanged; }
            set { m_setupParamChanged = value; }
        }
        public bool SetupOnlyFlag 
        {
            get { return m_setupOnlyParamChanged; }
            set { m_setupOnlyParamChanged = value; }
        }
        public bool RunRcvFlag
        {
            get { return ThreadSafeGet(ref m_runRcv); }
            set { ThreadSafeSet(ref m_runRcv, value); }
        }
        public bool SuspendFlag
        {
            get { return ThreadSafeGet(ref m_suspend); }
            set { ThreadSafeSet(ref m_suspend, value); }
        }
        public bool ResumeFlag
        {
            get { return ThreadSafeGet(ref m_resume); }
            set { ThreadSafeSet(ref m_resume, value); }
        }
        public bool AbortFlag
        {
            get { return ThreadSafeGet(ref m_abort); }
            set { ThreadSafeSet(ref m_abort, value); }
        }
        public bool EndNotifyFlag
        {
            get { return ThreadSafeGet(ref m_endNotify); }
            set { ThreadSafeSet(ref m_endNotify, value); }
        }
        public int NotifyMessageId
        {
            // A compare-exchange that writes nothing new acts as an atomic read.
            get { return Interlocked.CompareExchange(ref m_notifyMsgId, 0, 0); }
            set { Interlocked.Exchange(ref m_notifyMsgId, value); }
        }
        public bool ParamChangedFlag
        {
            get { return ThreadSafeGet(ref m_paramChanged); }
            set { ThreadSafeSet(ref m_paramChanged, value); }
        }
        public bool ParamChangedSetupOnlyFlag
        {
            get { return ThreadSafeGet(ref m_paramChangedSetupOnly); }
            set { ThreadSafeSet(ref m_paramChangedSetupOnly, value); }
        }
        public bool RunChangedFlag
        {
            get { return ThreadSafeGet(ref m_runChanged); }
            set { ThreadSafeSet(ref m_runChanged, value); }
        }
        public bool SingleShotFlag
        {
            get { return ThreadSafeGet(ref m_singleShot); }
            set { ThreadSafeSet(ref m_singleShot, value); }
        }
        public bool ReadyForSetupFlag
        {
            get { return m_readyForSetup; }
            set { m_readyForSetup = value; }
        }

        //********************************************************************
        //*************** Privates below this line *******************************
        //********************************************************************
        // Handle event passing
        private EventHandler m_stoppedHandler;
        //********************************** State machine ***********************************
        public enum ControlAnState
        {
            /// <summary>
            /// The numbers, not the declaration order, decide which state table row each state
            /// uses; Dispatch is 3 and Exit is 2 even though they are listed later.
            /// </summary>
            None = 0,
            Init = 1,
            Setup = 4,
            Run = 5,
            Dispatch = 3,
            Exit = 2,
            WaitSourcesStopped = 6,
            WaitDataMachines = 7,
        }
        private delegate void IntIntDelegate(int i1, int i2);

        private ControlAnState m_curState = ControlAnState.None;
        private ControlAnState m_prevState = ControlAnState.None;
        private StateTbl[] m_stateTbl;

        private int m_runRcv;
        private int m_suspend;
        private int m_resume;
        private int m_abort;
        private int m_endNotify;
        private int m_notifyMsgId;
        private int m_paramChanged;
        private int m_paramChangedSetupOnly;
        private int m_runChanged;
        private int m_singleShot;
        private int m_reanalysisActive;
        private ReanalysisSelection m_reanalyseWhat;
        private bool m_reanalysisNotifyReceived;

        private bool m_readyForSetup;
        private int m_stopMessageId;

        private bool m_setupParamChanged;
        private bool m_setupOnlyParamChanged;

        private bool m_stoppedMyself;

        private DataStateMachine.StopWhen m_dataMachinesLatestStopSent = DataStateMachine.StopWhen.Invalid;
        private ArrayList m_dataMachines = new ArrayList();

        private IntIntDelegate m_dataMachineStoppedDelegate;

        //
        // Data machines helper class
        protected class DataMachinesInfo
        {
            public DataStateMachine Machine;
            public bool Stopped;
            public bool ControlRunStopSent;

            public DataMachinesInfo(DataStateMachine machine)
            {
                Machine = machine;
                // A new machine starts as stopped so it does not hold up the wait state before it
                // has been sent a run.
                Stopped = true;
            }
        }

        //
        // Control machines have to handle these state OnEnter, OnWhile, and OnExit functions specially.
        // Basically, the DspMiniGui framework calls the next set of state OnEnter functions on the framework's thread
        // and any custom DspMiniGui actions are thus also on the framework's thread. However, the RSA3300RTL functions all
        // need to execute on the RTL thread so we have empty handler "Enter" functions and containing "Met*State" functions
        // that get called on the RTL thread from RunStateMachine() and then internal handles those for each custom RSA3300RTL state.
        //
        // This is a workaround for the Control machine because it needs to communicate information synchronously with Source machines.
        //
        // Don't rename!!!
        // The RSA6100 DSP's Dispatch state OnEnter, OnWhile, and OnExit functions.
        private Shared.StateMachineBase.AnState OnEnterDispatchState(Shared.StateMachineBase.AnState state)
        {
            // A reanalysis flag left over from a finished pass is cleared here unless a new
            // reanalysis notice arrived since Dispatch was last left.
            if (!m_reanalysisNotifyReceived)
                ReAnalysisActiveFlag = false;

            if (!RunRcvFlag)
            {
                // We are stopped - propagate to data machines
                SendControlStopToDataMachines();
            }

            // Invoke this function at one point as the state machines need it.
            MeasOnEnterState((Shared.StateMachineBase.AnState) ControlAnState.Dispatch);

            // And return Dispatch so that the OnWhile* functions are invoked.
            return (Shared.StateMachineBase.AnState) ControlAnState.Dispatch;
        }
        private Shared.StateMachineBase.AnState OnWhileDispatchState()
        {
            _MeasDispatch();

            // If we've received an End Notification for this device, we must do a setup.
            // If we are in Run, do a setup and call MeasRun until we stop
            // If we are not in Run, set ReadyForSetup to true.
            return NextDispatchState();
        }
        private void OnExitDispatchState()
        {
            // All per-cycle request flags are cleared together when Dispatch is left, so a notice
            // arriving after this point applies to the next cycle.
            EndNotifyFlag = false;
            AbortFlag = false;
            m_stoppedMyself = false;
            m_reanalysisNotifyReceived = false;

            // Invoke this function at one point as the state machines need it.
            MeasOnExitState((Shared.StateMachineBase.AnState) ControlAnState.Dispatch);
        }
        private Shared.StateMachineBase.AnState NextDispatchState()
        {
            // Exit is checked first so it is honoured even when no end notice has arrived.
            if (ExitRcvFlag)
                return (Shared.StateMachineBase.AnState) ControlAnState.Exit;

            if (this.EndNotifyFlag)
            {
                // Setup needs both an end notice and ReadyForSetupFlag, which nothing in this
                // class sets; derived code must set it or Dispatch never advances except to Exit.
                if (ReadyForSetupFlag &&
                    (RunRcvFlag || ParamChangedFlag || 
                    (ReAnalysisActiveFlag && ReAnalysisEnabledFlag)))
                    return (Shared.StateMachineBase.AnState) ControlAnState.Setup;
            }

            // If we haven't received the End Notification yet, nothing gets done
            // except driving the Dispatch state.
            return (Shared.StateMachineBase.AnState) ControlAnState.Dispatch;
        }
        
        // The RSA6100 DSP's Setup state OnEnter, OnWhile, and OnExit functions.
        private Shared.StateMachineBase.AnState OnEnterSetupState(Shared.StateMachineBase.AnState state)
        {
            // Cache the state of the flags.
            SetupParameterHasChanged = ParamChangedFlag;
            // Flags are copied before being cleared so setup code sees the requests that started
            // it while new notices during setup collect in the live flags.
            SetupOnlyFlag = ParamChangedSetupOnlyFlag;

            // Clear the flags.
            ParamChangedFlag = false;
            // True is the resting value; a later notice with setupOnly false forces a full setup
            // on the next pass.
            ParamChangedSetupOnlyFlag = true;
            RunChangedFlag = false;

            // Invoke this function at one point as the state machines need it.
            MeasOnEnterState((Shared.StateMachineBase.AnState) ControlAnState.Setup);

            return (Shared.StateMachineBase.AnState) ControlAnState.Setup;
        }
        private Shared.StateMachineBase.AnState OnWhileSetupState()
        {
            // A derived setup can jump straight to another state; only returning Setup hands the
            // choice to NextSetupState.
            ControlAnState state = _MeasSetup();
            if (state == ControlAnState.Setup)
                return NextSetupState();
            return (Shared.StateMachineBase.AnState) state;
        }
        private void OnExitSetupState()
        {
            SetupParameterHasChanged = false;
            // Restores the cached values to their resting state so the next setup does not inherit
            // this one's request.
            SetupOnlyFlag = true;
            
            // Invoke this function at one point as the state machines need it.
            MeasOnExitState((Shared.StateMachineBase.AnState) ControlAnState.Setup);
        }
        private Shared.StateMachineBase.AnState NextSetupState()
        {
            // If we are not in run mode and not to extract exit
            if (!RunRcvFlag && !ReAnalysisActiveFlag)
                return (Shared.StateMachineBase.AnState) ControlAnState.Dispatch;

            // If we are in run mode and not going to extra exit
            return (Shared.StateMachineBase.AnState) ControlAnState.Run;
        }
        
        // The RSA6100 DSP's Run state OnEnter, OnWhile, and OnExit functions.
        private Shared.StateMachineBase.AnState OnEnterRunState(Shared.StateMachineBase.AnState state)
        {
            // Send the Run Request to the children.
            SendRunToDataMachines(ReAnalysisActiveFlag, ReanalyseWhat);

            // Cleared after the Run messages so that, once stopped again, Dispatch sends each
            // machine exactly one control-stop message.
            ResetControlRunStopDataMachines();

            // Invoke this function at one point as the state machines need it.
            MeasOnEnterState((Shared.StateMachineBase.AnState) ControlAnState.Run);

            return (Shared.StateMachineBase.AnState) ControlAnState.Run;
        }
        private Shared.StateMachineBase.AnState OnWhileRunState()
        {
            ControlAnState state = _MeasRun();
            if (state == ControlAnState.Run)
                return NextRunState();
            return (Shared.StateMachineBase.AnState) state;
        }
        private void OnExitRunState()
        {
            // Invoke this function at one point as the state machines need it.
            MeasOnExitState((Shared.StateMachineBase.AnState) ControlAnState.Run);
        }
        private Shared.StateMachineBase.AnState NextRunState()
        {
            // Any of these ends the run; the data machines are stopped first and the sources only
            // after all of them have reported.
            if (SingleShotFlag || ReAnalysisActiveFlag || ParamChangedFlag || ExitRcvFlag || !RunRcvFlag)
                return (Shared.StateMachineBase.AnState) ControlAnState.WaitDataMachines;

            return (Shared.StateMachineBase.AnState) ControlAnState.Run;
        }

        //
        // The RSA6100 DSP's WaitSourcesStopped state OnEnter, OnWhile, and OnExit functions
        private Shared.StateMachineBase.AnState OnEnterWaitSourcesStoppedState(Shared.StateMachineBase.AnState state)
        {
            // Invoke this function at one point as the state machines need it.
            MeasOnEnterState((Shared.StateMachineBase.AnState) ControlAnState.WaitSourcesStopped);

            return (Shared.StateMachineBase.AnState) ControlAnState.WaitSourcesStopped;
        }
        private Shared.StateMachineBase.AnState OnWhileWaitSourcesStoppedState()
        {
            ControlAnState state = _MeasWaitSourcesStopped();
            if (state == ControlAnState.WaitSourcesStopped)
                return NextWaitSourcesStoppedState();
            return (Shared.StateMachineBase.AnState) state;
        }
        private void OnExitWaitSourcesStoppedState()
        {
            // Send the Stopping message to data machines that need to know that we're stopping
            // so they can manipulate their data.
            SendStoppingMessageToDataMachines();

            // This next section is a tad weird... we need to know not only that the RunChangedFlag is set, but
            // that the RunRcvFlag itself is set. This section of the code determines that (a personal bleh to this
            // but it does work)
            bool doStopOurself = (RunChangedFlag && RunRcvFlag);

            // If we're told to do a single shot - fire a "stopped" event. The single shot could be due to
            // a parameter change which does not turn off the Run flag so we need the check for the
            // "RunChanged" flag as well. If all we're doing is a parameter-change state - do not turn the
            // Run flag off. May also be being doing in Re-analysis.
            if (!doStopOurself && SingleShotFlag || ReAnalysisActiveFlag)
                StopOurself();

            // Invoke this function at one point as the state machines need it.
            MeasOnExitState((Shared.StateMachineBase.AnState) ControlAnState.WaitSourcesStopped);
        }
        private Shared.StateMachineBase.AnState NextWaitSourcesStoppedState()
        {
            // Stays here until MeasWaitSourcesStopped returns another state; derived machines must
            // do so or this state never ends.
            return (Shared.StateMachineBase.AnState) ControlAnState.WaitSourcesStopped;
        }

        //
        // Wait for things to stop, do processing, and update our outputs
        // SINGLE SUBCLASS USAGE - AuralMonitor - see that for further info.
        private Shared.StateMachineBase.AnState OnEnterWaitForDataMachinesState(Shared.StateMachineBase.AnState state)
        {
            // The first stop sent is remembered so later passes only resend when the requested
            // stop becomes stronger.
            m_dataMachinesLatestStopSent = ShouldStopWhen();
            SendStopToDataMachines(m_dataMachinesLatestStopSent);

            // Invoke this function at one point as the state machines need it.
            MeasOnEnterState((Shared.StateMachineBase.AnState) ControlAnState.WaitDataMachines);

            return (Shared.StateMachineBase.AnState) ControlAnState.WaitDataMachines;
        }
        private Shared.StateMachineBase.AnState OnWhileWaitForDataMachinesState()
        {
            ControlAnState state = _MeasWaitForDataMachines();

            // This state checks to see if there's a stop on another thread that's upgraded and if so sends the upgraded stop.
            // Otherwise the MeasWaitForDataMachines() call may stay here long enough for the data machines to complete normally.
            DataStateMachine.StopWhen upgradedStop;
            // An abort or parameter change that arrives on another thread while waiting raises the
            // stop, for example from MeasurementComplete to Abort; a weaker or equal request sends
            // nothing new.
            if (NeedToUpgradeStop(out upgradedStop))
            {
                m_dataMachinesLatestStopSent = upgradedStop;
                SendStopToDataMachines(m_dataMachinesLatestStopSent);
            }

            if (state == ControlAnState.WaitDataMachines)
                return NextWaitForDataMachinesState();
            return (Shared.StateMachineBase.AnState) state;
        }
        private DataStateMachine.StopWhen ShouldStopWhen()
        {
            // This if intentionally doesn't call NeedToUpgradeStop because it may be called from the
            // OnWhileWaitForDataMachines, which must compare against the latest one sent, and should
            // never be called on entry to the state since the stop has never been sent.
            if (ExitRcvFlag || AbortFlag)
                return DataStateMachine.StopWhen.Abort;
            else if (ParamChangedFlag)
                return DataStateMachine.StopWhen.CurrentRecordComplete;

            return DataStateMachine.StopWhen.MeasurementComplete;
        }
        private bool NeedToUpgradeStop(out DataStateMachine.StopWhen upgradedStop)
        {
            upgradedStop = ShouldStopWhen();
            return DataStateMachine.IsUpgradedStop(upgradedStop, m_dataMachinesLatestStopSent);
        }
        private void OnExitWaitForDataMachinesState()
        {
            // Reset so the next entry starts comparing against no stop sent.
            m_dataMachinesLatestStopSent = DataStateMachine.StopWhen.Invalid;

            // Invoke this function at one point as the state machines need it.
            MeasOnExitState((Shared.StateMachineBase.AnState) ControlAnState.WaitDataMachines);
        }
        private Shared.StateMachineBase.AnState NextWaitForDataMachinesState()
        {
            if (AllDataMachinesStopped())
                return (Shared.StateMachineBase.AnState) ControlAnState.WaitSourcesStopped;

            return (Shared.StateMachineBase.AnState) ControlAnState.WaitDataMachines;
        }

        //
        // Impersonate a parameter change to cause the state machine to do a setup... SEE DERIVED USES
        protected void ImpersonateParameterChangeNotify()
        {
            ImpersonateParameterChangeNotify(true, true);
        }
        protected void ImpersonateParameterChangeNotify(bool setupOnly, bool abort)
        {
            OnParamChangedNotify(setupOnly, abort);
            // Marks the end notice as received so Dispatch can move to Setup without an outside
            // end notification.
            EndNotifyFlag = true;
        }

        //
        // For data machines that want this control machine to stop itself
        // without requiring any user interaction...
        protected void StopOurself()
        {
            // Captured before clearing so the Stopped event fires only on a real transition from
            // running to stopped; calling this while already stopped does nothing visible.
            bool runRcv = RunRcvFlag;
            RunRcvFlag = false;
            if (runRcv)
            {
                // Make note that we stopped ourselves.
                m_stoppedMyself = true;

                // Let the outside world know that we have stopped.
                FireStoppedEvent();
            }
        }

        protected ArrayList DataMachines
        {
            get { return m_dataMachines; }
        }

        //
        // For internal machines/processing...
        private void FireStoppedEvent()
        {
            // Listeners run on the thread that is stopping the machine.
            if (m_stoppedHandler != null)
                m_stoppedHandler(this, EventArgs.Empty);
        }
        private bool HaveDataMachine(DataStateMachine machine)
        {
            bool ret = false;
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                if (info.Machine == machine)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }
        private void InternalAddDataMachine(DataStateMachine machine)
        {
            // Pass single shot flag to data machines and add to list
            machine.SendSingleShotMessage(SingleShotFlag);
            lock (m_dataMachines.SyncRoot)
                m_dataMachines.Add(new DataMachinesInfo(machine));
        }
        private void InternalRemoveDataMachine(DataStateMachine machine)
        {
            for (int i = 0; i < m_dataMachines.Count; i++)
            {
                DataMachinesInfo info = m_dataMachines[i] as DataMachinesInfo;
                if (info != null && info.Machine == machine)
                {
                    m_dataMachines.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// With no data machines attached this returns true, so WaitDataMachines passes straight on
        /// to WaitSourcesStopped.
        /// </summary>
        private bool AllDataMachinesStopped()
        {
            bool retVal = true;
            // On an exit request this reports all machines stopped without looking at them, so the
            // wait state does not hang on a machine that will never answer.
            if (!ExitRcvFlag)
            {
                foreach (DataMachinesInfo info in m_dataMachines)
                {
                    if (!info.Stopped)
                    {
                        retVal = false;
                        break;
                    }
                }
            }
            return retVal;
        }
        private void SendRunToDataMachines(bool reanalysisActive, ReanalysisSelection reanalyseWhat)
        {
            // Incremented before any Run message goes out so every machine in this run carries the
            // same id; stop reports from an earlier run then fail the match in
            // OnDataMachineStopped.
            m_stopMessageId++;
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                // Every machine is marked running before the Run message is sent, so a stop report
                // that arrives during this loop is not overwritten afterwards.
                info.Stopped = false;
                info.Machine.SendRunMessage(reanalysisActive, reanalyseWhat, m_stopMessageId, RunRcvFlag);
            }
        }
        private void SendStopToDataMachines(DataStateMachine.StopWhen stopWhen)
        {
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                // Re-marks machines as running even if they had already reported stopped; an
                // upgraded stop therefore needs a fresh report from every machine before the wait
                // state can end.
                info.Stopped = false;
                info.Machine.SendStopMessage(stopWhen);
            }
        }
        private void SendSingleShotToDataMachines(bool singleShot)
        {
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                info.Machine.SendSingleShotMessage(singleShot);
            }
        }
        private void SendControlStopToDataMachines()
        {
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                // Sends the stop at most once per run even though Dispatch calls this on every
                // pass while stopped.
                if (!info.ControlRunStopSent)
                {
                    info.Machine.SendControlRunStopMessage(false);
                    info.ControlRunStopSent = true;
                }
            }
        }
        private void ResetControlRunStopDataMachines()
        {
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                info.ControlRunStopSent = false;
            }
        }
        private void SendExitToDataMachines()
        {
            foreach (DataMachinesInfo info in m_dataMachines)
            {
                info.Machine.Dispose();
            }
        }
        private void SendStoppingMessageToDataMachines()
        {
            foreach (DataMachinesInfo info in DataMachines)
            {
                // Only analysis data machines receive the stopping notice; other kinds are
                // skipped.
                AnalysisDataStateMachine machine = info.Machine as AnalysisDataStateMachine;
                if (machine != null)
                {
                    machine.ControlMachineStopping();
                }
            }
        }
    }
}
