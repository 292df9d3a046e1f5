/*
 * Runs one measurement's data handling as a table-driven state machine: Stopped leads to Run,
 * RunWaitData, RunProcessData and Sync, and Sync goes back to Run or to Stopped. Callers post run,
 * stop, single-shot and control-run messages through the Send methods, which pass the delegates
 * built in MeasInit to BlindInvoke. The handlers record the request in flags backed by ints, read
 * and written through ThreadSafeGet and ThreadSafeSet, and then call RunStateMachine. Each state's
 * Next method reads those flags to choose the following state. Derived classes hook in through the
 * virtual Meas methods, whose returned state can override that choice.
 */
using System;
using System.Threading;
using Zalrotor;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
	/// -----------------------------------------------------------------------------
	/// <summary>
	/// The abstract data state machine that is common to all measurment types
	/// </summary>
    public abstract class DataStateMachine : ThreadStateMachine, ITimeContext
	{
		private DataAnState m_curState;
		private DataAnState m_prevState;
		/// <summary>
		/// Indexed directly by the integer value of a state, so row order must follow the enum
		/// values rather than the order of declaration.
		/// </summary>
		private StateTbl [] m_stateTbl;
        private ControlStateMachine m_parentMachine;
		
		private int m_running;
		private int m_runnable;
		private int m_stop;
		/// <summary>
		/// Held as an int so Interlocked can be used on it; its default of 0 reads as
		/// StopWhen.MeasurementComplete.
		/// </summary>
		private int m_stopWhen;
		private int m_notifyMsgId;
		private int m_resultConsumed;
		private int m_waitResultConsumed;
		private int m_suspend;
		private int m_singleShot;
		private int m_reanalysisEnabled;
		private int m_reanalysisActive;
		private int m_controlRun;
        /// <summary>
        /// Taken from the most recent run message and echoed back to the parent whenever this
        /// machine reports that it has stopped.
        /// </summary>
        private int m_stopMessageId;
		private ReanalysisSelection m_reanalyseWhat;

		private bool m_measComplete;
		private bool m_dataReady;

		/// <summary>
		/// True when a run state went to Stopped only because RunnableFlag was false.
		/// OnEnterStoppedState then leaves RunningFlag set, so NextStoppedState returns to Run once
		/// the machine is runnable again.
		/// </summary>
		private bool m_stopNotRunnable;
        private STADelegator m_delegator;
        private RunDelegate m_runDelegate;
        private StopNotifyDelegate m_stopDelegate;
        private BoolNotifyDelegate m_singleShotDelegate;
        private BoolNotifyDelegate m_systemRunStopDelegate;

		/// -----------------------------------------------------------------------------
		/// <summary>
		/// Builds the state table. Rows sit at the index of their DataAnState value.
		/// </summary>
		/// <param name="parent">The control machine told when this machine stops; may be null.</param>
		protected DataStateMachine(ControlStateMachine parent)
		{
			m_parentMachine = parent;
			// Exit has the value 2, which is why its row is third. Reordering or inserting rows
			// would pair a state with another state's handlers in StateTableEntry.
			m_stateTbl = new StateTbl[]
			{
				//state                             onEntry                         handler                         onExit                          nextstate
				new StateTbl(DataAnState.None,           null,                           OnWhileNoneState,               OnExitNoneState,                NextNoneState),
				new StateTbl(DataAnState.Init,           OnEnterInitState,               OnWhileInitState,               OnExitInitState,                NextInitState),
				new StateTbl(DataAnState.Exit,           OnEnterExitState,               OnWhileExitState,               OnExitExitState,                NextExitState),
				new StateTbl(DataAnState.Stopped,        OnEnterStoppedState,            OnWhileStoppedState,            OnExitStoppedState,             NextStoppedState),
				new StateTbl(DataAnState.Run,            OnEnterRunState,                OnWhileRunState,                OnExitRunState,                 NextRunState),
				new StateTbl(DataAnState.RunWaitData,    OnEnterRunWaitDataState,        OnWhileRunWaitDataState,        OnExitRunWaitDataState,         NextRunWaitDataState),
				new StateTbl(DataAnState.RunProcessData, OnEnterRunProcessDataState,     OnWhileRunProcessDataState,     OnExitRunProcessDataState,      NextRunProcessDataState),
				new StateTbl(DataAnState.Sync,           OnEnterSyncState,               OnWhileSyncState,               OnExitSyncState,                NextSyncState),
			};
		}

		/// -----------------------------------------------------------------------------
		/// <summary>
		/// When to stop
		/// </summary>
		public enum StopWhen
		{
			MeasurementComplete,
			CurrentRecordComplete,
			Abort,
			Invalid
		}

		/// <summary>
		/// Exit is declared last but has the value 2, and the state table relies on these exact
		/// numbers.
		/// </summary>
		public enum DataAnState
		{
			None = 0,
			Init = 1,
			Stopped = 3,
			Run = 4,
			RunWaitData = 5,
			RunProcessData = 6,
			Sync = 7,
			Exit = 2
		}

        /// <summary>
        /// Returns true when s1 is a more urgent stop than s2, using the ranking Abort over
        /// CurrentRecordComplete over MeasurementComplete, and always when s2 is Invalid. For
        /// example, (Abort, MeasurementComplete) gives true, while (MeasurementComplete, Abort)
        /// gives false because the Abort case is absent. Equal values give false.
        /// </summary>
        public static bool IsUpgradedStop(StopWhen s1, StopWhen s2)
        {
            bool rc = false;
            switch (s2)
            {
                case StopWhen.Invalid:
                    rc = true;
                    break;
                case StopWhen.MeasurementComplete:
                    if (s1 == StopWhen.CurrentRecordComplete || s1 == StopWhen.Abort)
                        rc = true;
                    break;
                case StopWhen.CurrentRecordComplete:
                    if (s1 == StopWhen.Abort)
                        rc = true;
                    break;
            }

            return rc;
        }

		#region ControlThread Interface

        public void SetMeasComplete()
        {
            MeasCompleteFlag = true;
        }

		/// <summary>
		/// None and Init count as stopped along with Stopped; the run states and Exit do not.
		/// </summary>
		public bool Stopped
		{
			get
			{
				return CurState == (AnState)DataAnState.None || CurState == (AnState)DataAnState.Init || CurState == (AnState)DataAnState.Stopped;
			}
		}

		// Messages sent TO the DataStateMachine.
		internal virtual void SendRunMessage(bool reAnalysisActive, ReanalysisSelection reanalyseWhat, int stopMessageId, bool controlRun)
		{
            // The array follows RunDelegate's parameter order, which must match OnRunNotify's
            // signature.
            BlindInvoke(m_runDelegate, new object[] { reAnalysisActive, reanalyseWhat, stopMessageId, controlRun });
		}

		internal virtual void SendStopMessage(StopWhen stop)
		{
            BlindInvoke(m_stopDelegate, new object[] { stop });
		}

		internal virtual void SendSingleShotMessage(bool singleShot)
		{
            BlindInvoke(m_singleShotDelegate, new object[] { singleShot });
		}

		internal virtual void SendControlRunStopMessage(bool run)
		{
            BlindInvoke(m_systemRunStopDelegate, new object[] { run });
		}

		

		// Message sent FROM the DataStateMachine
		internal virtual void ControlMachineStopping()
		{
		}
		#endregion
		
		#region State Machine Interface

		private delegate void VoidNotifyDelegate();
		private delegate void BoolNotifyDelegate(bool b);
		private delegate void BoolIntNotifyDelegate(bool b, int i);
		private delegate void IntNotifyDelegate(int i);
		
        private delegate void RunDelegate(bool b, ReanalysisSelection s, int i, bool b2);
        private delegate void StopNotifyDelegate(StopWhen stop);

		/// <summary>
		/// Holds in Init until initialization completes. Clearing m_stopNotRunnable makes the first
		/// entry into Stopped clear RunningFlag.
		/// </summary>
		protected override AnState NextInitState()
		{
			if(InitializationCompleteFlag)
			{
				// Assume that we will want to be running if our parent did initialize OK
				m_stopNotRunnable = false;
				return (AnState)DataAnState.Stopped;
			}
			return (AnState)DataAnState.Init;
		}

		public override AnState CurState
		{
			set
			{
				m_curState = (DataAnState)value;
			}
			get
			{
				return (AnState)m_curState;
			}
		}
		
		public override AnState PrevState
		{
			set
			{
				m_prevState = (DataAnState)value;
			}
			get
			{
				return (AnState)m_prevState;
			}
		}
		
		/// <summary>
		/// A state value outside 0 to 7 would index past the table and throw.
		/// </summary>
		protected override StateTbl StateTableEntry(AnState state)
		{
			return m_stateTbl[(int)state];
		}

		public override string CurStateName
		{
			get
			{
				return m_curState.ToString();
			}
		}

		public override string PrevStateName
		{
			get
			{
				return m_prevState.ToString();
			}
		}

		public override string StateName(AnState state)
		{
			return ((DataAnState)state).ToString();
		}

		/// <summary>
		/// Marks the states that wait for an outside flag rather than doing work. Init counts as
		/// waiting only until initialization has completed.
		/// </summary>
		public override bool IsWaitState(StateMachineBase.AnState state)
		{
			DataAnState it = (DataAnState)state;
			switch(it)
			{
				case DataAnState.Init:
						if(InitializationCompleteFlag)
							return false;
						return true;
				case DataAnState.Stopped:
				case DataAnState.RunWaitData:
				case DataAnState.Sync:
					return true;
				default:
					return false;
			}
			
		}
		
		public override string Name
		{
			
			get
			{
                // With a parent at index 1 and this machine at index 2, the result is "Data1.2".
                if (m_parentMachine != null)
                    return "Data" + m_parentMachine.Index + "." + Index.ToString();
				return "Data" + Index.ToString();
			}
		}
		
		#endregion State Machine Interface

        /// <summary>
        /// The message delegates are created here, so the Send methods have handlers to invoke only
        /// after MeasInit has run.
        /// </summary>
        protected override AnState MeasInit()
        {
            base.MeasInit();

            m_delegator = new STADelegator();
            m_runDelegate = new RunDelegate(OnRunNotify);
            m_stopDelegate = new StopNotifyDelegate(OnStopNotify);
            m_singleShotDelegate = new BoolNotifyDelegate(OnSingleShotNotify);
            m_systemRunStopDelegate = new BoolNotifyDelegate(OnControlRunStop);

            // Initialized, so runnable; a derived machine may add conditions of its own.
            RunnableFlag = true;

            return (AnState)DataAnState.Stopped;
        }

		protected virtual void MeasStopped()
		{
		}
		protected virtual DataAnState MeasRun()
		{
			return DataAnState.Run;
		}
		protected virtual DataAnState MeasRunWaitData()
		{
			return DataAnState.RunWaitData;
		}
		protected virtual DataAnState MeasRunProcessData()
		{
			return DataAnState.RunProcessData;
		}
		protected virtual void MeasSync()
		{
		}
		/// <summary>
		/// This wrapper always returns Stopped whatever the hook does, and _MeasSync below always
		/// returns Sync. Only the run, wait and process wrappers let a derived class redirect the
		/// machine.
		/// </summary>
		protected virtual DataAnState _MeasStopped()
		{
			MeasStopped();
			return DataAnState.Stopped;
		}
		protected virtual DataAnState _MeasRun()
		{
			return MeasRun();
		}
		protected virtual DataAnState _MeasRunWaitData()
		{
			return MeasRunWaitData();
		}
		protected virtual DataAnState _MeasRunProcessData()
		{
			return MeasRunProcessData();
		}
		protected virtual DataAnState _MeasSync()
		{
			MeasSync();
			return DataAnState.Sync;
		}

		/// <summary>
		/// RunStateMachine is called even when the value is unchanged, so every single-shot message
		/// causes the transitions to be re-evaluated.
		/// </summary>
		public void OnSingleShotNotify(bool val)
		{
			if(val != SingleShotFlag)
				SingleShotFlag = val;
			RunStateMachine();
		}
		
		public void OnControlRunStop(bool run)
		{
			ControlRunFlag = run;
			RunStateMachine();
		}
	
		/// <summary>
		/// These notifications only set a flag and do not call RunStateMachine. The change takes
		/// effect at the next evaluation of the machine.
		/// </summary>
		public void OnResultConsumedNotify()
		{
			ResultConsumedFlag = true;
		}
		public void OnSuspendNotify(bool suspend)
		{
			SuspendFlag = suspend;
		}

		public void OnDataReadyNotify()
		{
			DataReadyFlag = true;
		}

        /// <summary>
        /// All settings are stored before RunStateMachine runs, so NextStoppedState sees
        /// RunningFlag together with the new stop id and reanalysis choice.
        /// </summary>
        public void OnRunNotify(bool reAnalysisActive, ReanalysisSelection reanalyseWhat, int stopMessageId, bool controlRun)
        {
            m_stopMessageId = stopMessageId;
            ReanalysisActiveFlag = reAnalysisActive;
            ReanalyseWhat = reanalyseWhat;
            RunningFlag = true;
            ControlRunFlag = controlRun;
            RunStateMachine();
        }

		/// <summary>
		/// When the machine is already in Stopped, no transition will enter Stopped again, so the
		/// parent is told directly and RunningFlag is cleared. Otherwise a stop is left pending,
		/// and its kind is replaced only by a more urgent one. For example, with
		/// CurrentRecordComplete pending, a later MeasurementComplete is ignored but a later Abort
		/// replaces it.
		/// </summary>
		private void OnStopNotify(StopWhen stopWhen)
		{
			if(CurState == (AnState)DataAnState.Stopped)
			{
				InformParentWhileStopped();
				RunningFlag = false;
			}
			else
			{
				StopFlag = true;
				if(IsUpgradedStop(stopWhen, StopWhenFlag))
					StopWhenFlag = stopWhen;
			}
			RunStateMachine();
		}

		/// <summary>
		/// Reports to the parent, if there is one, using the stop id from the last run message.
		/// </summary>
		private bool InformParentWhileStopped()
		{
			/// We've keyed off the stop message that the SM is in the stopped state. This doesn't
			/// necessarily mean we are stopped because we have to get done processing the current
			/// data and that might take a while.
			if (m_parentMachine != null)
				m_parentMachine.SendDataMachineStoppedMessage(Index, m_stopMessageId);
			return true;
		}
		
		public void OnExitNotify()
		{
			ExitRcvFlag = true;
		}


		/// <summary>
		/// The boolean flags below use int fields through ThreadSafeGet and ThreadSafeSet, so
		/// message handlers and the state functions can share them.
		/// </summary>
		public bool ReAnalysisEnabledFlag
		{
			get
			{
                return ThreadSafeGet(ref m_reanalysisEnabled);
			}
			set
			{
                ThreadSafeSet(ref m_reanalysisEnabled, value);
			}
		}

		public bool ReanalysisActiveFlag
		{
			get
			{
                return ThreadSafeGet(ref m_reanalysisActive);
			}
			set
			{
                ThreadSafeSet(ref m_reanalysisActive, value);
			}
		}

		public ReanalysisSelection ReanalyseWhat
		{
			get
			{
				return m_reanalyseWhat;
			}
			set
			{
				m_reanalyseWhat = value;
			}
		}

		public bool ResultConsumedFlag
		{
			get
			{
                return ThreadSafeGet(ref m_resultConsumed);
			}
			set
			{
                ThreadSafeSet(ref m_resultConsumed, value);
			}
		}

		public bool WaitForResultsConsumedFlag
		{
			get
			{
                return ThreadSafeGet(ref m_waitResultConsumed);
			}
			set
			{
                ThreadSafeSet(ref m_waitResultConsumed, value);
			}
		}
		
		public bool SuspendFlag
		{
			get
			{
                return ThreadSafeGet(ref m_suspend);
			}
			set
			{
                ThreadSafeSet(ref m_suspend, value);
			}
		}

		public int NotifyMessageId
		{
			get
			{
				// A compare-exchange that writes nothing new is used as an atomic read.
				return Interlocked.CompareExchange(ref m_notifyMsgId, 0, 0);
			}
			set
			{
				Interlocked.Exchange(ref m_notifyMsgId, value);
			}
		}

		public bool SingleShotFlag
		{
			get
			{
                return ThreadSafeGet(ref m_singleShot);
			}
			set
			{
                ThreadSafeSet(ref m_singleShot, value);
			}
		}

		public bool ControlRunFlag
		{
			get
			{
                return ThreadSafeGet(ref m_controlRun);
			}
			set
			{
                ThreadSafeSet(ref m_controlRun, value);
			}
		}

		/// <summary>
		/// This flag and DataReadyFlag are plain bool fields and do not go through ThreadSafeGet or
		/// ThreadSafeSet.
		/// </summary>
		public bool MeasCompleteFlag
		{
			get
			{
				return m_measComplete;
			}
			set
			{
				m_measComplete = value;
			}
		}

		public bool DataReadyFlag
		{
			get
			{
				return m_dataReady;
			}
			set
			{
				m_dataReady = value;
			}
		}

		public bool RunningFlag
		{
			get
			{
                return ThreadSafeGet(ref m_running);
			}
			set
			{
                ThreadSafeSet(ref m_running, value);
			}
		}

		public virtual bool RunnableFlag
		{
			get
			{
                return ThreadSafeGet(ref m_runnable);
			}
			set
			{
                ThreadSafeSet(ref m_runnable, value);
			}
		}

		public bool StopFlag
		{
			get
			{
                return ThreadSafeGet(ref m_stop);
			}
			set
			{
                ThreadSafeSet(ref m_stop, value);
			}
		}

        public StopWhen StopWhenFlag
        {
            get
            {
                return (StopWhen)Interlocked.CompareExchange(ref m_stopWhen, 0, 0);
            }
            set
            {
                Interlocked.Exchange(ref m_stopWhen, (int)value);
            }
        }

		/// <summary>
		/// Tells the parent, clears any pending stop, sets the stop kind back to
		/// MeasurementComplete and ends reanalysis, so the next run starts with no leftover
		/// requests. RunningFlag is cleared unless the stop came from the machine not being
		/// runnable.
		/// </summary>
		private AnState OnEnterStoppedState(AnState state)
		{
			if(m_parentMachine != null)
				m_parentMachine.SendDataMachineStoppedMessage(Index, m_stopMessageId);

			if(!m_stopNotRunnable)
				RunningFlag = false;

			m_stopNotRunnable = false;
			StopFlag = false;
			StopWhenFlag = StopWhen.MeasurementComplete;
			ReanalysisActiveFlag = false;
			MeasOnEnterState((AnState)DataAnState.Stopped);
			return (AnState)DataAnState.Stopped;
		}
		
		private AnState OnWhileStoppedState()
		{
			_MeasStopped();
			return NextStoppedState();
		}
		private void OnExitStoppedState()
		{
			MeasOnExitState((AnState)DataAnState.Stopped);
		}
				
		private AnState NextStoppedState()
		{
			// Exit is reached only from here. The run states first come to Stopped on ExitRcvFlag,
			// and the next evaluation then moves on to Exit.
			if(ExitRcvFlag)
				return (AnState)DataAnState.Exit;
			
			// Both flags are needed: a run request while the machine is not runnable stays pending
			// here.
			if((RunnableFlag && RunningFlag))
				return (AnState)DataAnState.Run;

			return (AnState)DataAnState.Stopped;
		}
				


		/// <summary>
		/// Clears the completion and consumed-result flags so that each pass through the run loop
		/// starts fresh.
		/// </summary>
		private AnState OnEnterRunState(AnState state)
		{
			MeasCompleteFlag = false;
			ResultConsumedFlag = false;
			MeasOnEnterState((AnState)DataAnState.Run);

			return (AnState)DataAnState.Run;
		}
		private AnState OnWhileRunState()
		{
			MeasCompleteFlag = false;
			// A hook that returns a state other than Run goes straight to that state and skips the
			// checks in NextRunState.
			DataAnState it = _MeasRun();
			if (it == DataAnState.Run)
				return NextRunState();
			return (AnState)it;
		}
		private void OnExitRunState()
		{
			MeasOnExitState((AnState)DataAnState.Run);
		}
		
		/// <summary>
		/// Abort and CurrentRecordComplete stop here at once. A MeasurementComplete stop keeps
		/// running until NextSyncState sees MeasCompleteFlag.
		/// </summary>
		private AnState NextRunState()
		{
			if(ExitRcvFlag || (StopFlag && StopWhenFlag == StopWhen.Abort) || (StopFlag && StopWhenFlag == StopWhen.CurrentRecordComplete))
			{
				m_stopNotRunnable = false;
				return (AnState)DataAnState.Stopped;
			}
			else if(!RunnableFlag)
			{
				m_stopNotRunnable = true;
				return (AnState)DataAnState.Stopped;
			}
			return (AnState)DataAnState.RunWaitData;
		}



		private AnState OnEnterRunWaitDataState(AnState state)
		{
			MeasOnEnterState((AnState)DataAnState.RunWaitData);
			return (AnState)DataAnState.RunWaitData;
		}
		private AnState OnWhileRunWaitDataState()
		{
			DataAnState it = _MeasRunWaitData();
			if (it == DataAnState.RunWaitData)
				return NextRunWaitDataState();
			return (AnState)it;
		}
		private void OnExitRunWaitDataState()
		{
			// Clearing the flag on exit means the next pass waits for new data instead of
			// reprocessing the old notice.
			DataReadyFlag = false;
			MeasOnExitState((AnState)DataAnState.RunWaitData);
		}
		
		/// <summary>
		/// Data that is ready is checked before a pending Abort, so a record that has already
		/// arrived is still processed. Reanalysis goes to processing without waiting for new data.
		/// </summary>
		private AnState NextRunWaitDataState()
		{

			if(ExitRcvFlag)
			{
				m_stopNotRunnable = false;
				return (AnState)DataAnState.Stopped;
			}
			else if(DataReadyFlag)
					return (AnState) DataAnState.RunProcessData;
			else if((StopFlag && StopWhenFlag == StopWhen.Abort) || (StopFlag && StopWhenFlag == StopWhen.CurrentRecordComplete))
			{
				m_stopNotRunnable = false;
				return (AnState)DataAnState.Stopped;
			}
			else if(!RunnableFlag)
			{
				m_stopNotRunnable = true;
				return (AnState)DataAnState.Stopped;
			}
			else if(ReanalysisActiveFlag)
				return (AnState)DataAnState.RunProcessData;
			
			return (AnState)DataAnState.RunWaitData;
		}


		private AnState OnEnterRunProcessDataState(AnState state)
		{
			MeasOnEnterState((AnState)DataAnState.RunProcessData);
			return (AnState)DataAnState.RunProcessData;
		}
		private AnState OnWhileRunProcessDataState()
		{
			// Unlike the other states, this does not call NextRunProcessDataState; whatever the
			// hook returns is used as the result unchanged.
			DataAnState it = _MeasRunProcessData();
            return (AnState)it;
		}
		private void OnExitRunProcessDataState()
		{
			MeasOnExitState((AnState)DataAnState.RunProcessData);
		}
		
		private AnState NextRunProcessDataState()
		{
			return (AnState)DataAnState.Sync;
		}

		private AnState OnEnterSyncState(AnState state)
		{
			MeasOnEnterState((AnState)DataAnState.Sync);
			return (AnState)DataAnState.Sync;
		}
		private AnState OnWhileSyncState()
		{

			DataAnState it = _MeasSync();
			if (it == DataAnState.Sync)
				return NextSyncState();
			return (AnState)it;
		}
		private void OnExitSyncState()
		{
			MeasOnExitState((AnState)DataAnState.Sync);
		}
		
		
		/// <summary>
		/// The checks run in priority order: exit, then waiting for the result to be consumed, then
		/// suspend, then stop conditions, then runnability. For example, single shot with
		/// MeasCompleteFlag true goes to Stopped, while a MeasurementComplete stop with
		/// MeasCompleteFlag false loops back to Run for another record.
		/// </summary>
		private AnState NextSyncState()
		{
			if(ExitRcvFlag)
			{
				m_stopNotRunnable = false;
				return (AnState)DataAnState.Stopped;
			}
			else if(WaitForResultsConsumedFlag && !ResultConsumedFlag)
				return (AnState)DataAnState.Sync;
			else if(SuspendFlag)			// Pause
				return (AnState)DataAnState.Sync;
			else if(((StopFlag && StopWhenFlag == StopWhen.Abort) || 
				(StopFlag && StopWhenFlag == StopWhen.CurrentRecordComplete) || 
				(StopFlag && StopWhenFlag == StopWhen.MeasurementComplete && MeasCompleteFlag) || 
				(SingleShotFlag && MeasCompleteFlag) ||
				(ReanalysisActiveFlag && MeasCompleteFlag)))
			{
				m_stopNotRunnable = false;
				return (AnState)DataAnState.Stopped;
			}
			else if(!RunnableFlag)
			{
				m_stopNotRunnable = true;
				return (AnState)DataAnState.Stopped;
			}
			return (AnState)DataAnState.Run;
		}

		
		#region ITimeContext interface implementation

		
		public int ContextId
		{
			get
			{
				// The state counter serves as the time context id, so the id changes as the
				// machine advances.
				return StateCounter;
			}
		}
		#endregion
	}
}
