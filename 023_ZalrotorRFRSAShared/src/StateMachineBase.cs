using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// StateMachineBase class is the base class for the analysis state machine.
	/// </summary>
	public abstract class StateMachineBase : RemotableObject, System.IDisposable
	{
		/// <summary>
		/// One table entry per state: handlers for entering, running and leaving it, plus the state
		/// that follows it.
		/// </summary>
		protected struct StateTbl
		{
			public OnEnterDelegate onEnter;
			public OnWhileDelegate onWhile;
			public OnExitDelegate onExit;
			public NextStateDelegate nextState;
			public AnState state;

			/// <summary>
			/// The entry of the given state (a member of the machine's own state enum).
			/// </summary>
			public StateTbl
				(
				System.Enum tableState,
				OnEnterDelegate enterDelegate,
				OnWhileDelegate whileDelegate,
				OnExitDelegate exitDelegate,
				NextStateDelegate nextStateDelegate
				)
			{
				state = (AnState)System.Convert.ToInt32(tableState);
				onEnter = enterDelegate;
				onWhile = whileDelegate;
				onExit  = exitDelegate;
				nextState = nextStateDelegate;
			}

			// routines to copy list into indivdual state tables
			public void Init
				(
				OnEnterDelegate enterDelegate,
				OnWhileDelegate whileDelegate,
				OnExitDelegate exitDelegate,
				NextStateDelegate nextStateDelegate
				)
			{
				onEnter = enterDelegate;
				onWhile = whileDelegate;
				onExit  = exitDelegate;
				nextState = nextStateDelegate;
			}
		}

		public enum AnState
		{
			None = 0,
			Init,
			Exit,
			State0,
			State1,
			State2,
			State3,
			State4,
			State5,
			State6,
			State7,
			State8,
			State9
		}

		/// <summary>
		/// Enter receives the state being left and returns the state to settle in; returning a
		/// different state chains another transition.
		/// </summary>
		public delegate AnState OnEnterDelegate(AnState state);
		public delegate AnState OnWhileDelegate();
		public delegate void OnExitDelegate();
		public delegate AnState NextStateDelegate();


		private const int _true = 1;
		private const int _false = 0;


		#region Consturctors life and death
		private bool m_exitRcv = false;
		private bool m_initComplete = false;
		int m_index;
		int m_stateCounter;

		//
		// These two will be required to maintain uniqueness of numbers generated. 
		static int s_nextUniqueId = 0;
		int m_aUniqueId;

		public StateMachineBase()
		{
			
			// Not interlocked, so IDs stay unique only if instances are not created concurrently.
			m_aUniqueId = s_nextUniqueId++;	// Get a unique ID number	
			this.CurState = AnState.None;
		}
		#endregion

		/// <summary>
		/// Run the State Machine. This is a wrapper for the main state machine method.
		/// It is just needed for consistency in interface.
		/// </summary>
		/// <remarks>
		/// This is here to allow wrapping RunStateMachine in a while(true) loop inside
		/// the thread wrapper.
		/// </remarks>
		public void RunStateMachine()
		{
			// Caps one call at 50 transitions; reaching the cap reschedules rather than looping
			// on.
			uint watchdog = 0;
			AnState state = this.CurState;
			// Once in Exit the machine never runs again.
			if (AnState.Exit == state)
			{
				return;
			}

            try
            {
                do
                {
                    // go to the next state
                    state = this.GotoNextState(state);

                    // run the state
                    AnState newState = this.RunCurState();

                    // break out of the loop if the while state returns the advance state 
                    // or the machine is in a wait state.
                    if (state == newState)
                    {
                        if (this.IsWaitState(state) || (AnState.Exit == CurState))
	                    {
                            return;
	                    }

                        //schedule a retry and get out if we are not in a wait state
                        this.ScheduleRerunStateMachine();
                        return;
                    }

                    state = newState;
                    m_stateCounter++;


                    // Based on debug at 250x, it was running in excess of 24,000 iterations
                    //  while in exit.  To prvent this, this number MUST be large enought to
                    //  fully initialize the system.  If there is a watchdog fault, try increasing this value.
                    watchdog++;
                } while (watchdog < 50);

                ScheduleRerunStateMachine();
            }
            catch (Exception e)
            {
                string msg;
                msg = "Analysis State Machine aborted in state :" + state.ToString();
                // Wraps any handler failure with the state it happened in, keeping the original as
                // inner exception.
                throw new System.InvalidOperationException(msg, e);
            }
		}

		/// <summary>
		/// Runs the while handler of the current state.
		/// </summary>
		/// <returns>The state returned by the while handler.</returns>
		public AnState RunCurState()
		{
			return StateTableEntry(CurState).onWhile();
		}

		/// <summary>
		/// Advances the machine until the requested state is the current state,
		/// running the exit and enter handlers of each transition.
		/// </summary>
		/// <param name="state">The requested state. If it equals the current state,
		/// the next state of the current state table entry is requested.</param>
		/// <returns>The current state after the transitions.</returns>
		public AnState GotoNextState(AnState state)
		{
			// PrevState is the state before this call, not the last step of a chain of
			// transitions.
			PrevState = CurState;
			AnState previous = CurState;
			StateTbl entry = StateTableEntry(CurState);
			if (state == CurState)
			{
				// Asking for the current state means take its table successor.
				state = entry.nextState();
			}

			// Loops while enter handlers redirect, so an enter that keeps returning other states
			// never ends here.
			while (state != CurState)
			{
				// Exit of the old state always runs before CurState changes and before enter of
				// the new one.
				entry = StateTableEntry(CurState);
				if (entry.onExit != null)
				{
					entry.onExit();
				}
				previous = CurState;
				CurState = state;
				entry = StateTableEntry(CurState);
				if (entry.onEnter != null)
				{
					// Without an enter handler the requested state stands and the loop ends.
					state = entry.onEnter(previous);
				}
			}
			return CurState;
		}

		/// <summary>
		/// Schedule another run of this state machine.  
		/// Called if a state transition is not successful.   
		/// Implemenations must design so that RunStateMachine will be called later.
		/// </summary>
		/// <remarks>
		/// A subclass may have to override to provide additional feature
		/// such as WNDMSG_INVOKE_RUN_STATE_MACHINE for MLSpectrumAnalyzer 
		/// and THREAD_MSG_INVOKE_RUN_STATE_MACHINE for MLTemperatureProbe.
		/// The implementation needs to know what the thread and object here is,
        /// most likely using a pointer, and then send an user defined message to the GUI
        /// or other thread, which will wait in it's own message pump.  When it
        /// recieves the message, it should unpack the wparam and lparam message
        /// paramters and convert them back into a pointer, and then call back to the
        /// object through the RunStateMachine method.
		/// </remarks>
		public abstract void ScheduleRerunStateMachine();


        /// <summary>
		/// Method for getting the Analysis Name
		/// </summary>
		/// <remarks>
		/// Provides an interface for getting the Analysis name.
		/// Another part of the software uses this to parse and create
		/// the directory structure.
		/// </remarks>
		public abstract string Name{get;}

		/// <summary>
		/// Returns the next system initialization state.
		/// </summary>
		/// <returns>The next initialization state. Init is the final state.</returns>
		/// <remarks>This is called during initialization. Used to implement the sequence of system initialization steps.</remarks>
		protected abstract AnState NextInitState();

		/// <summary>
		/// Gets or sets the current state.
		/// </summary>
		/// <value>The current state to be executed</value>
		/// <remarks>The current state is the state that will be executed the next time RunStateMachine is called.</remarks>
		public abstract AnState CurState{get; set;}

		/// <summary>
		/// Gets or sets the previous state.
		/// </summary>
		/// <value>The previous state that was executed</value>
		/// <remarks>The previous state is the state that was last executed.</remarks>
		public abstract AnState PrevState{get; set;}
		
		/// <summary>
		/// State table access - implemented in derived class
		/// </summary>
		/// <param name="state">State.</param>
		/// <returns>returns the state table</returns>
		protected abstract StateTbl StateTableEntry(AnState state);

		// Perform any clean up of resources that need to be performed in the derived class.
		public override void Dispose()
		{
			base.Dispose();
		}

	    /// <summary>
	    /// Returning Init keeps the machine in Init, which RunStateMachine treats as no progress.
	    /// </summary>
	    protected virtual AnState MeasInit()
		{
			return AnState.Init;
		}

		// Override if there is something special that needs to be accomplished
		// when the measurement exits.
		protected virtual void MeasExit()
		{
		}

		// executed when a state is entered
		protected virtual void MeasOnEnterState(AnState state)
		{
		}
		// executed when a state is exited
		protected virtual void MeasOnExitState(AnState state)
		{
		}

		protected virtual AnState _MeasInit()
		{
			return MeasInit();
		}

		/// <summary>
		/// Access to variable that is the index and type.
		/// </summary>
		public int Index
		{
			get {return m_index;}
			set { m_index = value; }
		}

		/// <summary>
		/// Gets/sets the exit received flag. 
		/// </summary>
		/// <returns>A boolean indicating whether an exit was received.</returns>
		/// <remarks> Sets the flag to true if exit has been received.</remarks>
		public bool ExitRcvFlag
		{
			get
			{
				return m_exitRcv;
			}
			set
			{
				m_exitRcv = value;
			}
		}


		/// <summary>
		/// Gets/sets the initialization complete flag
		/// </summary>
		/// <returns>A boolean indicating whether initialization has completed</returns>
		/// <remarks> Sets the flag to true if initialization has completed</remarks>
		public bool InitializationCompleteFlag
		{
			get
			{
				return m_initComplete;
			}
			set
			{
				m_initComplete = value;
			}
		}

		
		

		/// <summary>
		/// First state in the table. This should only run once at the beginning of instantiation
		/// </summary>
		protected virtual AnState OnWhileNoneState() { return AnState.Init; }
		/// <summary>
		/// None always leads into Init.
		/// </summary>
		protected virtual AnState NextNoneState() { return AnState.Init; }
		protected virtual void OnExitNoneState() {  }

		/// <summary>
		/// Init performs a wait for other algorithms to initialize
		/// </summary>
		protected virtual AnState OnEnterInitState(AnState state)
		{
			MeasOnEnterState(AnState.Init);
			return AnState.Init;
		}

		protected virtual AnState OnWhileInitState()
		{
			return _MeasInit();
		}
		

		protected virtual void OnExitInitState()
		{
			MeasOnExitState(AnState.Init);
		}


		/// <summary>
		/// Exit Stage of the state machine.
		/// </summary>
        protected virtual AnState OnEnterExitState(AnState state)
		{
			MeasOnEnterState(AnState.Exit);
			return AnState.Exit;
		}

		protected virtual AnState OnWhileExitState()
		{
			MeasExit();
			return AnState.Exit;
		}

		protected virtual void OnExitExitState()
		{
			MeasOnExitState(AnState.Exit);
		}

		/// <summary>
		/// Exit has no successor; the machine stays in Exit.
		/// </summary>
		protected virtual AnState NextExitState()
		{
			return AnState.Exit;
		}


		/// <summary>
		/// Return the name of the current state (as a string)
		/// </summary>
		/// <value>The Name of the current state</value>
		/// <remarks>The current state named as a string.</remarks>
		public abstract string CurStateName{get;}

		/// <summary>
		/// Return the name of the previous state next state (as a string)
		/// </summary>
		/// <value>the name of the previous state</value>
		/// <remarks>The next state named as a string.  Used to fill in Wait boxes.</remarks>
		public abstract string PrevStateName{get;}


		/// <summary>
		/// Returns the name of the state corresponding to the input parameter.
		/// </summary>
		/// <param name="state">The state</param>
		/// <returns>A string containing the name of the state corrsponding to the input param</returns>
		public abstract string StateName(AnState state);

		/// <summary>
		/// Indicates whether the state provided will provide a wait state.
		/// </summary>
		/// <param name="state">The state</param>
		/// <returns>A boolean indicating whether the state corresponds to a wait state</returns>
		/// <remarks> Returns either true or false based on the provided state.</remarks>
		public abstract bool IsWaitState(AnState state);
	
		#region Protected Methods
		/// <summary>
		/// Signals to the state machine class that the initialization phase has completed.
		/// </summary>
		/// <remarks>
		/// When this is called, the state machine will begin running exit when the Application Quit notification is received.
		/// </remarks>
		protected void InitializationIsComplete()
		{
			this.InitializationCompleteFlag = true;
		}
		#endregion

		// Member variable accessors
		// Used when multiple threads must access a member variable.  System.Threading
		//  has these functions available when dealing eith int only.
		// For instance: myethod( boolean ) and the caller is on a different thread.  Use these functions
		//   when datatypes are boolean.  int type use the interlocked functions directly. 
		protected bool ThreadSafeGet(ref int prop)
		{
			// Any value other than 1 reads as false here, unlike AsBoolean, which treats any
			// nonzero value as true.
			return (_true == prop);
		}

		protected void ThreadSafeSet(ref int prop, bool newVal)
		{
			prop = ((true == newVal) ? _true : _false);
		}


		// Convert function from int to bool
		protected static bool AsBoolean(int i)
		{
			return(_false != i);
		}

		// Convert function from bool to int.
		protected static int AsInteger(bool b)
		{
			return (false == b ? _false : _true);
		}

        #region Protected Data Accessors
        /// <summary>
		/// Returns the Identifier assigned to this state machine.
		/// </summary>
		/// <returns>Identifier</returns>
		/// <remarks>This is the identifier that the software is currently using.</remarks>
		protected Identifier MyIdentifier { get { return m_myId; } }



       
        #endregion

        #region Protected Methods

		protected void SetMyIdentifier(Identifier id)
		{
			m_myId = id;
		}
        #endregion

        #region Private Data Members

		/// <summary>
		/// Stays Identifier.Empty until SetMyIdentifier is called.
		/// </summary>
		private Identifier m_myId = Identifier.Empty;
	
		protected string TraceName { get { return this.Name; } }

		protected void DebugTrace(string msg)
		{
		}

		#endregion

		#region Data Accessors
		/// <summary>
		/// Number of state transitions performed.
		/// </summary>
		protected int StateCounter { get { return m_stateCounter; } }
		#endregion
	}
}
