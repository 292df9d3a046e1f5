using System;
using System.Threading;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    // SourceStateMachine provides a finite state machine framework used to control all source activities.
    // A derived class implements the finite state machine by overriding the methods in this base
    // class to create a customized state machine.
    //
    // When acquiring, the source enters the WaitForDataReady state, waiting for data to be ready.  When data is ready,
    // PrepareData, ProcessData and DataReady are called, and then the source transitions to the WaitForFinishedWithData state.
    //
    // Derived classes needing to do special actions when entering or leaving states should override the
    // WorkerOnEnterState and WorkerOnExitState methods.
    //
    // Overridden methods are:
    //
    // Init, to initialize the state machine to Setup, so that acquisition can be started.
    //
    // Setup, to provide an action to check for start of acquisition, and possibly other actionable conditions.
    //
    // ConnectSettings, to get all of the source parameters and associated Settings ready after source initialization.
    //
    // EnteringWaitForDataReadyNotAcquiringAndSettingsChanged, to provide an action to perform when entering WaitForDataReady and SettingsChanged is true, but
    //       source is not acquiring, so SettingsChanged is reset and the source returns to Setup.
    //
    // SettingsToChange, to provide an action to perform settings changes to the HI hardware for the unit being initialized.
    //       This method is called while in setup, and when SettingsChanged is true.
    //
    // StartAcquisition, to provide an action to perform when starting acquisition.
    //
    // WaitForDataReady, to provide an action to check for a DataReady signal, and possibly other actionable conditions.  This is called from the run state machine loop.
    //
    // PrepareData, to provide an action to perform upon DataReady, so the data can be prepared for processing.
    //
    // ProcessData, to provide an action to perform upon DataReady, after PrepareData is called but before DataReady.
    //
    // WaitForFinishedWithData, to provide an action while waiting for the FinishedWithData signal, and possibly other actionable conditions.
    //
    // The SourceStateMachine supports these states:
    //
    // Init, the custom action portion of this state is defined by the overloading the Init method to return Setup.
    // Setup, the custom action portion for this state is defined by overloading the Setup method.
    // WaitForDataReady, the custom action portion for this state is defined by overloading the WaitForDataReady method.
    // WaitForFinishedWithData, the custom action portion for this state is defined by overloading the WaitForFinishedWithData method.
    // Shutdown, the custom action portion for this state is defined by overloading the Shutdown method.
    // ExitStateMachine, the state machine exits its loop upon entering this state.
    //
    // SourceStateMachine also supports an Invalid state.
    public abstract class SourceStateMachine : RemotableObject
    {
        //AutoResetEvent objects
        protected AutoResetEvent sourceStartAcq = new AutoResetEvent(false);
        protected AutoResetEvent sourceContinue = new AutoResetEvent(false);
        protected AutoResetEvent sourceStopAcq = new AutoResetEvent(false);

        /// <summary>
        /// Not waited on by any table set up in this class.
        /// </summary>
        protected AutoResetEvent sourceStopAcqExit = new AutoResetEvent(false);
        /// <summary>
        /// Set from OnEnterSetup when SM_ConfirmInSetup is true, so a caller can block until the
        /// machine is back in Setup.
        /// </summary>
        protected AutoResetEvent sourceInSetupState = new AutoResetEvent(false);

        //AutoResetEvent shutdown event
        protected AutoResetEvent sourceShutdown = new AutoResetEvent(false);

        protected AutoResetEvent sourceConnectSettings = new AutoResetEvent(false);
        protected AutoResetEvent sourceSettingsConnected = new AutoResetEvent(false);
        protected AutoResetEvent sourceSettingsChanged = new AutoResetEvent(false);

        protected AutoResetEvent sourceSuspendChanged = new AutoResetEvent(false);
        /// <summary>
        /// Set in the finally of OnSuspendEvent, so a waiter is released on every path through the
        /// suspend handler, including an exception.
        /// </summary>
        protected AutoResetEvent sourceSuspendActionCompleted = new AutoResetEvent(false);

        //AutoResetEvent to indicate that acquired data is ready for processing
        protected AutoResetEvent acqDataReady = new AutoResetEvent(false);

        //private State variables
        //Note: Do not add setting source parameter variables here!

        private SourceState m_curState;
        private StateTbl[] m_stateTbl;
        private SourceState m_prevState;

        /// <summary>
        /// Guards the state fields and every SM_ flag; each accessor holds it only for a single
        /// read or write.
        /// </summary>
        private SM_Lock m_lock;							//Use to control m_curState, and m_prevState access, and SM_StateName
        /// <summary>
        /// Held by the state machine thread while it works inside a state and dropped only around
        /// each onWhile call, so other threads can break in only between state actions.
        /// </summary>
        private SM_Lock m_inStateLock;          // Used to block GotoNextState() while processing in a state

        //Running state
        private bool running;
        private bool confirmInSetup;
        private bool acquiring;
        private bool suspended;
        private bool waitingToSuspend;
        private bool aborting;
        private bool resuming;
        private bool wasStopped;
        private bool wasStarted;

        //ConnectSettings() event
        private bool connectSettingsEvent;
        private bool settingsChangedEvent;

        //Associated source ID (such as the source that loads into this one, or vice versa)
        private Identifier assocSourceID;

        //Events to wait for while in setup --- these are here so derived classes can override them of they want to
        //reduce SourceStartAcquisition time, and Source State change time when running via polling option.
        protected WaitForEvents[] waitEventsForSetup;

        //Events to wait for while waiting for data ready --- these are here so derived classes can override them of they want to
        //reduce SourceStartAcquisition time, and Source State change time when running via polling option.
        protected WaitForEvents[] waitEventsForDataReady;

        //Events to wait for while waiting for WaitForFinishedWithData! --- these are here so derived classes can override them of they want to
        //reduce SourceStartAcquisition time, and Source State change time when running via polling option.
        protected WaitForEvents[] waitEventsForWaitForFinishedWithData;

        /// <summary>
        /// Not filled by any Init method in this class.
        /// </summary>
        protected WaitForEvents[] waitEventsForProcessIOPEvent;

        //Function pointer to the state transition table  
        private delegate SourceState OnEnterDelegate(SourceState state);
        private delegate void OnExitDelegate(SourceState nextState);
        private delegate SourceState OnWhileDelegate();

        protected delegate void CallBackDelegate();

        //ExitDelegate is called by WaitForEvents struct to handle the event, and select the next state
        protected delegate SourceState ExitDelegate(SourceState state);

        /// <summary>
        /// One entry in a wait list: the handle to wait on and the handler that picks the next
        /// state. Give each entry either an auto-reset or a manual-reset event; when both are set,
        /// SM_WaitForEvents waits on the manual one.
        /// </summary>
        protected struct WaitForEvents
        {           
            public AutoResetEvent areEvent;                         //Event to wait for
            public ManualResetEvent mreEvent;                       //Manual reset event to wait for
            public ExitDelegate exitDelegate;   //Exit functiontion delegate
            public void Init(AutoResetEvent are, ExitDelegate del)
            {
                areEvent = are;
                exitDelegate = del;
            }
            public void Init(ManualResetEvent mre, ExitDelegate del)
            {
                mreEvent = mre;
                exitDelegate = del;
            }
        }

        //This is the transition table that stores the delegate methods for each state
        private struct StateTbl
        {
            public OnEnterDelegate onEnter;
            public OnWhileDelegate onWhile;
            public OnExitDelegate onExit;
            public void Init(OnEnterDelegate enterDelegate, OnWhileDelegate whileDelegate, OnExitDelegate exitDelegate)
            {
                onEnter = enterDelegate;
                onWhile = whileDelegate;
                onExit = exitDelegate;
            }
        }

        //*****************************************************
        //Override these wait events when operating thru polling
        protected virtual void InitWaitForSetupEvents()
        {
            // The array order is the WaitHandle.WaitAny priority: when several are signalled
            // together the lowest index wins, so shutdown comes before suspend, settings and
            // start.
            waitEventsForSetup = new WaitForEvents[6];
            waitEventsForSetup[0].Init(sourceShutdown, new ExitDelegate(OnShutdownEvent));
            waitEventsForSetup[1].Init(sourceSuspendChanged, new ExitDelegate(OnSuspendEvent));
            waitEventsForSetup[2].Init(sourceConnectSettings, new ExitDelegate(OnConnectSettingsEvent));
            waitEventsForSetup[3].Init(sourceSettingsChanged, new ExitDelegate(OnSettingsChangedEvent));
            waitEventsForSetup[4].Init(sourceStopAcq, new ExitDelegate(OnStopAcqNoHWEvent));
            waitEventsForSetup[5].Init(sourceStartAcq, new ExitDelegate(OnStartAcqEvent));
        }

        //Override these wait events when operating thru polling
        protected virtual void InitWaitForDataReadyEvents()
        {
            // Same priority as in setup, except that data ready replaces start acquisition in the
            // last slot.
            waitEventsForDataReady = new WaitForEvents[6];
            waitEventsForDataReady[0].Init(sourceShutdown, new ExitDelegate(OnShutdownEvent));
            waitEventsForDataReady[1].Init(sourceSuspendChanged, new ExitDelegate(OnSuspendEvent));
            waitEventsForDataReady[2].Init(sourceConnectSettings, new ExitDelegate(OnConnectSettingsEvent));
            waitEventsForDataReady[3].Init(sourceSettingsChanged, new ExitDelegate(OnSettingsChangedEvent));
            waitEventsForDataReady[4].Init(sourceStopAcq, new ExitDelegate(OnStopAcqNoHWEvent));
            waitEventsForDataReady[5].Init(acqDataReady, new ExitDelegate(OnDataReadyEvent));
        }

        //Override these wait events when operating thru polling
        protected virtual void InitWaitForFinishedWithDataEvents()
        {
            // Here stop comes before the settings events and uses OnStopAcq. The settings handlers
            // stay in WaitForFinishedWithData, and only the continue event can leave to
            // WaitForDataReady.
            waitEventsForWaitForFinishedWithData = new WaitForEvents[6];
            waitEventsForWaitForFinishedWithData[0].Init(sourceShutdown, new ExitDelegate(OnShutdownEvent));
            waitEventsForWaitForFinishedWithData[1].Init(sourceSuspendChanged, new ExitDelegate(OnSuspendEvent));
            waitEventsForWaitForFinishedWithData[2].Init(sourceStopAcq, new ExitDelegate(OnStopAcq));
            waitEventsForWaitForFinishedWithData[3].Init(sourceConnectSettings, new ExitDelegate(OnWFFWDConnectSettingsEvent));
            waitEventsForWaitForFinishedWithData[4].Init(sourceSettingsChanged, new ExitDelegate(OnWFFWDSettingsChangedEvent));
            waitEventsForWaitForFinishedWithData[5].Init(sourceContinue, new ExitDelegate(OnSourceContinueEvent));
        }

        //****************************************************************************
        //Override these event handlers, output is next state!!
        //
        protected virtual SourceState OnConnectSettingsEvent(SourceState state)
        {
            // The AutoResetEvent was already reset by WaitAny; this Reset also clears a signal
            // that arrived after the wake.
            this.sourceConnectSettings.Reset();
            // The flag is read and cleared by OnEnterSetup, which then calls ConnectSettings.
            SM_ConnectSettings = true;
            return SourceState.Setup;
        }

        protected virtual SourceState OnSettingsChangedEvent(SourceState state)
        {
            // This does not set SM_SettingsChanged; whoever signals the event is expected to set
            // that flag itself.
            this.sourceSettingsChanged.Reset();
            return SourceState.Setup;
        }

        protected virtual SourceState OnStartAcqEvent(SourceState state)
        {
            this.sourceStartAcq.Reset();
            // A start while suspended stays in Setup; acquisition only begins once SM_Acquiring is
            // set and the suspend is cleared.
            if (SM_Suspended)
                return SourceState.Setup;

            if (SM_Acquiring)
                return SourceState.WaitForDataReady;

            return SourceState.Setup;
        }

        //Do not override this one!!
        //
        protected virtual SourceState OnSuspendEvent(SourceState state)
        {
            // The finally below signals sourceSuspendActionCompleted on every return, so whoever
            // set sourceSuspendChanged can wait for the handler to finish.
            this.sourceSuspendChanged.Reset();

            try
            {
                //Let the suspend init to setup
                if (SourceState.Setup == state)
                {
                    if (SM_Suspended)
                        return SourceState.Setup;
                    //Need to continue on from waitfordataready                    
                    if (SM_Acquiring)
                        return SourceState.WaitForDataReady;
                    
                    return SourceState.Setup;
                }

                //Pause or continue on same state
                //We always pause in setup mode, so finished with data and resumed can pause immediately
                if (SourceState.WaitForFinishedWithData == state)
                    return SourceState.WaitForFinishedWithData;
                
                // Any state other than Setup or WaitForFinishedWithData falls back to Setup.
                return SourceState.Setup;
            }
            finally
            {
                sourceSuspendActionCompleted.Set();
            }
        }
        
        protected virtual SourceState OnDataReadyEvent(SourceState state)
        {
            this.acqDataReady.Reset();
            return SourceState.WaitForFinishedWithData;
        }

        protected virtual SourceState OnShutdownEvent(SourceState state)
        {
            this.sourceShutdown.Reset();
            return SourceState.Shutdown;
        }

        //If called from within setup, just confirm it is stopped
        protected virtual SourceState OnStopAcqNoHWEvent(SourceState state)
        {
            this.sourceStopAcq.Reset();
            return SourceState.Setup;
        }

        protected virtual SourceState OnStopAcq(SourceState state)
        {
            this.sourceStopAcq.Reset();
            return SourceState.Setup;
        }

        protected virtual SourceState OnSourceContinueEvent(SourceState state)
        {
            this.sourceContinue.Reset();
            // Any pending settings connection, settings change, suspend, or stop means the next
            // frame is not started; the WFFWD exit worker runs first with Setup as the target.
            if (SM_ConnectSettings || !SM_Acquiring || SM_SettingsChanged || SM_Suspended)
            {                
                // Called here as well as through the normal exit chain, so WorkerOnExitWFFWD runs
                // only on this path to Setup.
                WorkerOnExitWFFWD(SourceState.Setup);
                return SourceState.Setup;
            }
            return SourceState.WaitForDataReady;
        }

        protected virtual SourceState OnWFFWDConnectSettingsEvent(SourceState state)
        {
            this.sourceConnectSettings.Reset();
            SM_ConnectSettings = true;
            // Only records the request; the machine stays put until continue, and
            // OnSourceContinueEvent then routes to Setup.
            return SourceState.WaitForFinishedWithData;
        }

        protected virtual SourceState OnWFFWDSettingsChangedEvent(SourceState state)
        {
            this.sourceSettingsChanged.Reset();
            // Stays in WaitForFinishedWithData; the change is handled at the next continue only if
            // SM_SettingsChanged was set by the signaller.
            return SourceState.WaitForFinishedWithData;
        }

        protected virtual SourceState OnWFFWDStopAcqNoHWEvent(SourceState state)
        {
            this.sourceStopAcq.Reset();
            return SourceState.WaitForFinishedWithData;
        }

        //*****************************************************
        //Return a string indicating the SourceID associated w/ this state machine
        public string SourceID
        {
            get
            {
                string strSourceID;
                lock (m_lock)
                {
                    // Throws if assocSourceID was never set and Identifier is a reference type.
                    strSourceID = assocSourceID.ToString();
                }
                return strSourceID;
            }
        }

        //Get/Set locked acquiring value
        protected bool SM_Acquiring
        {
            get
            {
                bool acquiringValue;
                lock (m_lock)
                {
                    acquiringValue = acquiring;
                }
                return acquiringValue;
            }
            set
            {
                lock (m_lock)
                {
                    acquiring = value;
                }
            }
        }


        //Get/Set locked Associated Source ID value
        protected Identifier SM_AssociatedSourceID
        {
            get
            {
                Identifier assocSourceIDValue;
                lock (m_lock)
                {
                    assocSourceIDValue = assocSourceID;
                }
                return assocSourceIDValue;
            }
            set
            {
                lock (m_lock)
                {
                    assocSourceID = value;
                }
            }
        }


        //Get/Set locked connectSettings value
        protected bool SM_ConnectSettings
        {
            get
            {
                bool connectSettingsValue;
                lock (m_lock)
                {
                    connectSettingsValue = connectSettingsEvent;
                }
                return connectSettingsValue;
            }
            set
            {
                lock (m_lock)
                {
                    connectSettingsEvent = value;
                }
            }
        }

        //Get/Set locked suspended value
        protected bool SM_Suspended
        {
            get
            {
                bool suspendedValue;
                lock (m_lock)
                {
                    suspendedValue = suspended;
                }
                return suspendedValue;
            }
            set
            {
                lock (m_lock)
                {
                    suspended = value;
                }
            }
        }

        //Get/Set locked waitingToSuspend value
        protected bool SM_WaitingToSuspend
        {
            get
            {
                bool waitingToSuspendValue;
                lock (m_lock)
                {
                    waitingToSuspendValue = waitingToSuspend;
                }
                return waitingToSuspendValue;
            }
            set
            {
                lock (m_lock)
                {
                    waitingToSuspend = value;
                }
            }
        }

        //Get/Set locked Aborting value
        protected bool SM_Aborting
        {
            get
            {
                bool abortingValue;
                lock (m_lock)
                {
                    abortingValue = aborting;
                }
                return abortingValue;
            }
            set
            {
                lock (m_lock)
                {
                    aborting = value;
                }
            }
        }

        //Get/Set locked Resuming value
        protected bool SM_Resuming
        {
            get
            {
                bool resumingValue;
                lock (m_lock)
                {
                    resumingValue = resuming;
                }
                return resumingValue;
            }
            set
            {
                lock (m_lock)
                {
                    resuming = value;
                }
            }
        }

        //Predecessor State information
        protected SourceState SM_PreviousState
        {
            get
            {
                SourceState previousState;
                lock (m_lock)
                {
                    previousState = m_prevState;
                }
                return previousState;
            }
        }

        //Get/Set locked running value
        protected bool SM_Running
        {
            get
            {
                bool runningVal;
                lock (m_lock)
                {
                    runningVal = this.running;
                }
                return runningVal;
            }
            set
            {
                lock (m_lock)
                {
                    this.running = value;
                }
            }
        }

        //Get/Set locked wasStopped value
        protected bool SM_WasStopped
        {
            get
            {
                bool wasStoppedVal;
                lock (m_lock)
                {
                    wasStoppedVal = this.wasStopped;
                }
                return wasStoppedVal;
            }
            set
            {
                lock (m_lock)
                {
                    this.wasStopped = value;
                }
            }
        }

        //Get/Set locked wasStarted value
        protected bool SM_WasStarted
        {
            get
            {
                bool wasStartedVal;
                lock (m_lock)
                {
                    wasStartedVal = this.wasStarted;
                }
                return wasStartedVal;
            }
            set
            {
                lock (m_lock)
                {
                    this.wasStarted = value;
                }
            }
        }

        //Get/Set locked confirm in setup value
        protected bool SM_ConfirmInSetup
        {
            get
            {
                bool confirmInSetupVal;
                lock (m_lock)
                {
                    confirmInSetupVal = this.confirmInSetup;
                }
                return confirmInSetupVal;
            }
            set
            {
                lock (m_lock)
                {
                    this.confirmInSetup = value;
                }
            }
        }


        //Get/Set locked settings changed value
        protected bool SM_SettingsChanged
        {
            get
            {
                bool settingsChangedValue;
                lock (m_lock)
                {
                    settingsChangedValue = settingsChangedEvent;
                }
                return settingsChangedValue;
            }
            set
            {
                lock (m_lock)
                {
                    settingsChangedEvent = value;
                }
            }
        }

        //Get locked state
        public SourceState SM_State
        {
            get
            {
                SourceState state;
                lock (m_lock)
                {
                    state = m_curState;
                }
                return state;
            }
        }

       //Get state name string
        protected string SM_StateName
        {
            get
            {
                string stName;
                lock (m_lock)
                {
                    stName = m_curState.ToString();
                }
                return stName;
            }
        }


        //Constructor
        public SourceStateMachine()
        {
            // The machine always starts in Init, and the first RunStateMachine pass builds the
            // wait lists.
            this.m_curState = SourceState.Init;
            m_lock = new SM_Lock();
            m_inStateLock = new SM_Lock();

            // The table is indexed by the SourceState value cast to int, so the enum values must
            // be dense and start at 0. States with no row, such as ExitStateMachine or Invalid,
            // have null delegates.
            this.m_stateTbl = new StateTbl[Enum.GetValues(typeof(SourceState)).Length];
            this.m_stateTbl[(int)SourceState.Init].Init(new OnEnterDelegate(OnEnterInit), new OnWhileDelegate(OnWhileInit), new OnExitDelegate(OnExitInit));
            this.m_stateTbl[(int)SourceState.Setup].Init(new OnEnterDelegate(OnEnterSetup), new OnWhileDelegate(OnWhileSetup), new OnExitDelegate(OnExitSetup));
            this.m_stateTbl[(int)SourceState.WaitForDataReady].Init(new OnEnterDelegate(OnEnterWaitForDataReady), new OnWhileDelegate(OnWhileWaitForDataReady),new OnExitDelegate(OnExitWaitForDataReady));
            this.m_stateTbl[(int)SourceState.WaitForFinishedWithData].Init(new OnEnterDelegate(OnEnterWaitForFinishedWithData), new OnWhileDelegate(OnWhileWaitForFinishedWithData), new OnExitDelegate(OnExitWaitForFinishedWithData));
            this.m_stateTbl[(int)SourceState.Shutdown].Init(new OnEnterDelegate(OnEnterShutdown), new OnWhileDelegate(OnWhileShutdown), new OnExitDelegate(OnExitShutdown));
        }

        //****************************
        //Init is derived by the custom source to enable the source to return to Setup
        protected virtual SourceState Init()
        {
            return SourceState.Setup;
        }

        protected virtual SourceState Setup()
        {
            //Go to acquire mode, if enabled
            if (SM_Acquiring)
                return SourceState.WaitForDataReady;

            return SourceState.Setup;
        }
        protected virtual SourceState WaitForDataReady()
        {
            return SourceState.WaitForFinishedWithData;
        }


        protected virtual SourceState WaitForFinishedWithData()
        {
            return SourceState.WaitForDataReady;
        }

        protected virtual SourceState Shutdown()
        {
            return SourceState.ExitStateMachine;
        }

        //Typically used to init hardware and source settings
        protected virtual void WorkerOnEnterState(SourceState state)
        {
        }

        //Typically used to flush.  Not called for ExitStateMachine state
        protected virtual void WorkerOnExitState(SourceState state)
        {
        }

        protected virtual bool ConnectSettings()
        {
            return true;
        }

        //Typically to program hardware to state of current parameters.
        protected virtual bool SettingsToChange()
        {
            return true;
        }

        protected virtual void EnteringWaitForDataReadyNotAcquiringAndSettingsChanged()
        {
        }

        //Typically used to pulse detriggle if required
        protected virtual bool StartAcquisition()
        {
            return true;
        }

        //Callback for interested parties, after HW has been stopped.
        //Do not acquire stop mutex in this callback!!
        protected virtual void Stopped()
        {
            // Clears the one-shot flags so the callback fires once per stop; an override that
            // skips the base call leaves them set and fires again on every Setup pass.
            this.SM_WasStopped = false;
            this.SM_Aborting = false;
        }

        protected virtual void Started()
        {
            // Clears the one-shot flag so Started fires only once per start.
            this.SM_WasStarted = false;
        }

        protected virtual bool PrepareData()
        {
            return true;
        }

        protected virtual bool ProcessData()
        {
            return true;
        }

        protected virtual bool DataReady()
        {
            return true;
        }

        protected virtual void WorkerOnExitSetup(SourceState nextState)
        {
        }

        protected virtual void WorkerOnExitWFFWD(SourceState nextState)
        {
        }

        //*******************************
        //State table functions --- do not override these!!  These are for the state machine only.
        private SourceState OnEnterInit(SourceState state)
        {
            this.WorkerOnEnterState(SourceState.Init);
            return SourceState.Init;
        }

        private SourceState OnWhileInit()
        {
            // Built here and not in the constructor, so virtual overrides run after derived
            // constructors have set up their events.
            this.InitWaitForSetupEvents();
            this.InitWaitForDataReadyEvents();
            this.InitWaitForFinishedWithDataEvents();

            return Init();
        }

        //Worker function called when transitioning out
        private void OnExitInit(SourceState nextState)
        {
            // Forces ConnectSettings on the first entry to Setup.
            SM_ConnectSettings = true; //Needed on entry to setup
            this.WorkerOnExitState(SourceState.Init);
        }

        private SourceState OnEnterSetup(SourceState state)
        {
            //Call state actions
            this.WorkerOnEnterState(SourceState.Setup);

            //Redundant, but keeps the callee from having to unlock it manually
            if (SM_ConfirmInSetup)
            {
                // Cleared before signalling, so one request produces exactly one Set.
                SM_ConfirmInSetup = false;
                this.sourceInSetupState.Set();
            }

            //Get current settings to HW
            if (SM_ConnectSettings)
            {
                // Cleared before the call, so a request arriving during ConnectSettings is kept
                // for the next entry; the return value of ConnectSettings is ignored.
                SM_ConnectSettings = false;
                ConnectSettings();
            }
            return SourceState.Setup;
        }

        private SourceState OnWhileSetup()
        {
            //Set settings as necessary
            if (SM_SettingsChanged)
            {
                // While not acquiring, the flag stays set, so SettingsToChange runs on every Setup
                // pass and OnEnterWaitForDataReady can later clear it.
                // It is cleared before the call, so a change made during the call is kept.
                if (SM_Acquiring)
                    SM_SettingsChanged = false;

                SettingsToChange();
            }


            //go back to setup if not acquiring or if suspended
            if (!SM_Acquiring || SM_Suspended)
            {
                // SM_Running being true means resumed, so the Stopped callback is held back until
                // running is cleared.
                if (!SM_Running) //do not call if we are resumed!
                {
                    if (SM_WasStopped)
                    {
                        Stopped();
                    }
                }

                return Setup();
            }

            //Else transition out of setup
            return SourceState.WaitForDataReady;
        }

        //Worker function called when transitioning out
        private void OnExitSetup(SourceState nextState)
        {
            this.WorkerOnExitState(SourceState.Setup);
            this.WorkerOnExitSetup(nextState);

            // Started fires only on the way into acquisition, and only when SM_WasStarted was set.
            if ((SourceState.WaitForDataReady == nextState) && (SM_WasStarted))
            {
                Started();
            }
        }

        private SourceState OnEnterWaitForDataReady(SourceState state)
        {
            //Force back to setup after updating some settings
            if (!SM_Acquiring && SM_SettingsChanged && !(SM_Suspended))
            {
                this.SM_SettingsChanged = false;
                EnteringWaitForDataReadyNotAcquiringAndSettingsChanged();
                return SourceState.Setup;
            }

                // A change while acquiring, or a suspend, sends the machine back to Setup;
                // OnWhileSetup applies the change there and clears the flag.
                if (!SM_Acquiring || (SM_SettingsChanged) || (SM_Suspended))
                return SourceState.Setup;

            // A failed start returns to Setup without the enter worker running for
            // WaitForDataReady.
            if (false == this.StartAcquisition())
            {
                return SourceState.Setup;
            }

            this.WorkerOnEnterState(SourceState.WaitForDataReady);

            return SourceState.WaitForDataReady;
        }

        private SourceState OnWhileWaitForDataReady()
        {
            return this.WaitForDataReady();
        }

        //Worker function called when transitioning out
        private void OnExitWaitForDataReady(SourceState nextState)
        {
            this.WorkerOnExitState(SourceState.WaitForDataReady);
        }

        private SourceState OnEnterWaitForFinishedWithData(SourceState state)
        {
            // Stop or suspend seen after data ready: the data is dropped and nothing is handed on.
            if (!SM_Acquiring || SM_Suspended)
                return SourceState.Setup;

            //Prepare data for processing by the engine algorithms
            if (false == this.PrepareData())
            {
                return SourceState.Setup;
            }

            //Process the data for analysis by the engine algorithms
            if (false == this.ProcessData())
            {
                return SourceState.Setup;
            }

            //Tell the engine algorithms we have data available for them to process
            if (false == this.DataReady())
            {
                return SourceState.Setup;
            }

            this.WorkerOnEnterState(SourceState.WaitForFinishedWithData);

            return SourceState.WaitForFinishedWithData;
        }

        private SourceState OnWhileWaitForFinishedWithData()
        {
            return this.WaitForFinishedWithData();
        }

        //Worker function called when transitioning out
        private void OnExitWaitForFinishedWithData(SourceState nextState)
        {
            this.WorkerOnExitState(SourceState.WaitForFinishedWithData);
        }

        private SourceState OnEnterShutdown(SourceState state)
        {
            this.WorkerOnEnterState(SourceState.Shutdown);
            return SourceState.Shutdown;
        }

        private SourceState OnWhileShutdown()
        {
            return this.Shutdown();
        }

        //Worker function called when transitioning out
        private void OnExitShutdown(SourceState nextState)
        {
            this.WorkerOnExitState(SourceState.Shutdown);
        }

        //***********************************
        //Use this to block while doing things that need to remain in a source state that
        //are BLOCKING (lengthy).  Only a single thread can own this lock at any one time.
        protected void GetInStateLock()
        {
            try
            {
                // Monitor.Enter is reentrant, so nested GetInStateLock calls on one thread need
                // the same number of releases.
                Monitor.Enter(this.m_inStateLock);
            }
            catch
            {

            }
        }

        //***********************************
        //Use this to release the inState lock in a blocking state call
        protected void ReleaseInStateLock()
        {            
            try
            {
                // The exception from releasing an unowned monitor is swallowed, so a release
                // without a matching get does nothing visible.
                Monitor.Exit(m_inStateLock);
            }
            catch (Exception )
            {
            }
        }

        //This allows other threads to briefly get the lock, and then goes back to waiting.
        protected void ReleaseAndGetInStateLock()
        {
            try
            {
                Monitor.Exit(m_inStateLock);
                // Yields so a waiting thread can take the monitor before this thread takes it
                // back; taking it is not guaranteed.
                Thread.Sleep(0);
                Monitor.Enter(m_inStateLock);
            }
            catch
            {
            }
        }

        //********************************
        //This is the central part of the state machine.  The state machine loops continuously until it reaches ExitStateMachine
        protected void RunStateMachine()
        {
            SourceState curState = this.SM_State;
            SourceState nextState;

            try
            {
                try
                {
                    // Taken once for the whole loop; RunCurState drops it only around each
                    // onWhile.
                    this.GetInStateLock();

                    //Keep going forever until the state method says it is ExitStateMachine
                    while (true)
                    {
                        //Run state worker methods and return next state selected by the state method
                        nextState = this.RunCurState();

                        //Check next state
                        if (SourceState.Invalid == nextState)
                        {
                            this.ProcessStateMachineError("Invalid state method encountered");
                            // An invalid result restarts from Init, which rebuilds the wait lists
                            // and forces a new ConnectSettings.
                            nextState = SourceState.Init;
                        }

                        //Enter ExitStateMachine state, so do not go to the next state
                        if (SourceState.ExitStateMachine == nextState)
                        {
                            lock (m_lock)
                            {
                                // Set directly without GotoNextState, so no exit worker runs for
                                // the last state.
                                this.m_curState = SourceState.ExitStateMachine;
                                break;
                            }
                        }

                        //Goto the next state upon returning from state method
                        this.GotoNextState(nextState);
                    }
                }
                catch (ThreadAbortException )
                {
                    //this is thrown when Abort is called
                }
                catch (Exception ex)
                {
                    // Any other exception ends the loop after the error is reported, and the
                    // current state stays as it was.
                    Error error = new Error(ex, 117, "Unhandled source exception in state machine");
                    error.Fire(null);
                }
            }
            finally
            {
                // Pairs with the GetInStateLock above on every exit path, including abort.
                this.ReleaseInStateLock();
            }
        }

        //Waits for events specified in pairs in the events array, and returns the next state selected by
        //the exit delegate of the event that was signalled
        protected SourceState SM_WaitForEvents(WaitForEvents[] waitForEvents)
        {
            // Handles line up by index with the entries, so WaitAny's result selects the matching
            // exit delegate. WaitAny accepts at most 64 handles.
            WaitHandle[] waitHandles = new WaitHandle[waitForEvents.Length];
            int i;
            for (i = 0; i < waitForEvents.Length; ++i)
            {
                waitHandles[i] = waitForEvents[i].areEvent;

                if (waitForEvents[i].mreEvent != null)
                {
                    waitHandles[i] = waitForEvents[i].mreEvent;
                }
            }

            // Waits with no timeout; returns the lowest index among the signalled handles.
            int eventIndex = WaitHandle.WaitAny(waitHandles);

            if (waitForEvents[eventIndex].areEvent != null)
            {
                // An auto-reset event is already reset by WaitAny; this also clears any repeat
                // signal that came in before the handler.
                waitForEvents[eventIndex].areEvent.Reset();
            }

            return waitForEvents[eventIndex].exitDelegate(this.SM_State);
        }

        //Run the worker methods, and get the next state
        private SourceState RunCurState()
        {
            // Read under m_lock once here, but SM_State is read again below; only this thread
            // changes the state, so the reads agree.
            StateTbl stbl = this.m_stateTbl[(int)this.SM_State];
            SourceState nextState = SourceState.Invalid;

            //Worker performs action upon entering state
            if (stbl.onEnter != null)
            {
                nextState = stbl.onEnter(this.SM_State);
                // An enter worker that returns a different state skips onWhile; the machine then
                // exits straight to that state.
                if (nextState != this.SM_State)
                {
                    return nextState;
                }
            }

            //Run the current state method to get the next state.
            if (stbl.onWhile != null)
            {
                //This needs to be here so another thread like a suspend, stop can get thru before the looping
                this.ReleaseInStateLock();
                nextState = stbl.onWhile();
                this.GetInStateLock();
            }
            else
            {
                // A state with no onWhile delegate is treated as invalid, which RunStateMachine
                // turns into a restart from Init.
                return SourceState.Invalid;
            }

            return nextState;
        }

        //Goto to the next state --- the exit worker of the current state is called before the state changes.
        //    Keep in mind that GotoNextState() will not be called when the ExitStateMachine state is entered, because the
        //    RunStateMachine loop will exit before attemping to advance to the next state.
        private SourceState GotoNextState(SourceState state)
        {
            StateTbl stbl;

            //Save predecessor state
            lock (this.m_lock)
            {
                // SM_PreviousState is the state left in this transition; it is saved before
                // onExit, so exit workers already see it.
                this.m_prevState = this.m_curState;
            }
            stbl = this.m_stateTbl[(int)this.SM_State];

            //Call OnExitxxxx worker
            if (stbl.onExit != null)
            {
                // onExit receives the target state while SM_State still reports the old one; the
                // switch happens only after it returns.
                stbl.onExit(state);
            }


            //Set curState
            lock (this.m_lock)
            {
                this.m_curState = state;
            }

            return this.SM_State;
        }

        //Convert a state into a string
        public string StateName(SourceState state)
        {
            return state.ToString();
        }

        //Will provide error reporting of state machine anomolies
        private void ProcessStateMachineError(string err)
        {
            Error fsmError = new Error(err, "SourceStateMachine", 117);
            fsmError.Fire(null);
        }
    }
}
