using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Threading;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.RSA.RTL
{
	/// <summary>
	/// Base class for analysis modules.
	/// </summary>
	public abstract class AnalysisBase : RemotableObject, IAnalysisInternal, IAnalysis, IDisposable, IProvideTimeContext
	{
		private EventHandler m_primaryAnalysisChanged;

		/// <summary>
		/// Sets up basic object. Maintains reference to the system.
		/// Creates a unique ID for debugging assistance.
		/// </summary>
		public AnalysisBase(
			IRSASystem system,
			string name,
			string analysisType)
		{
		    sys = system;
            m_name = name;
            m_analysisType = analysisType;
            // s_nextUniqueId is static and incremented without a lock, so IDs are distinct only
            // while modules are constructed on one thread at a time.
            m_aUniqueId = s_nextUniqueId++;
		}
		IRSASystem sys;
	    private bool m_init = false;
	    private bool m_dispose = false;
		private string m_name;
	    private string m_analysisType;
	    private Identifier m_id;
	    private int m_index;
		private int m_aUniqueId;
		private static int s_nextUniqueId = 0;
	    private IBooleanParameter m_runParameter;
	    private IBooleanParameter m_suspendParameter;
	    private IBooleanParameter m_resumeParamter;
	    private IBooleanParameter m_abortParameter;
	    private IBooleanParameter m_singleShotParameter;
	    private IBooleanParameter m_refreshSettingsParameter;
	    private AnalysisControlStateMachine m_stateMachine;

	    private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
	    private IAnalysisParameters m_systemParameters;

	    private IAnalysisChainParameter m_chain;

	    private ListDictionary m_sources = new ListDictionary();

	    private ListDictionary m_measurements = new ListDictionary();

	    private int m_primaryAnalysis = 0;

	    private string m_primaryMeasurementId = string.Empty;

	    private CellArchive m_cellArchive = new CellArchive();

	    /// <summary>
	    /// The analysis module information.
	    /// </summary>
	    public abstract IAnalysisInformation Info { get; }

	    protected abstract void CreateCells(InstrumentStateDatabase db,CompositeCell collection);
	    private CompositeCell m_cells;
        
	    /// <summary>
	    /// Creates a state machine for the module.  Default implementation returns 
	    /// an AnalysisControlStateMachine but this can be overridden in derived classes
	    /// to create an specialized state machines.
	    /// </summary>
	    /// <param name="system">The RSA system.</param>
	    /// <returns>A created AnalysisControlStateMachine</returns>
	    protected virtual AnalysisControlStateMachine CreateStateMachine(
	        IRSASystem system)
	    {
	        return new AnalysisControlStateMachine();
	    }

	    protected virtual void DisposeStateMachine(AnalysisControlStateMachine machine)
	    {
	        machine.Dispose();
	    }

	    /// <summary>
	    /// Initializes the base analysis module.
	    /// </summary>
	    public virtual void Initialize()
	    {
	        // Runs only once. A second call does nothing, so the parameters and cells stay as
	        // first built.
	        if (!m_init)
	        {
	            // If SetSystemParameters was never called, the control parameters stay null and
	            // the state machine is wired with null parameters.
	            if (m_systemParameters != null)
	            {
	                m_runParameter = m_systemParameters.Run;
	                m_suspendParameter = m_systemParameters.Suspend;
	                m_resumeParamter = m_systemParameters.Resume;
	                m_abortParameter = m_systemParameters.Abort;
	                m_singleShotParameter = m_systemParameters.FreeRun;
	                m_refreshSettingsParameter = m_systemParameters.RefreshHardwareSettings;
	            }
                InstrumentStateDatabase db = (InstrumentStateDatabase)Sys.ISDB;
                // Cells are created and their dependencies built inside one ISDB transaction, so
                // the cell tree is not seen half built.
                using (db.BeginTransaction())
                {
                    m_cells = new CompositeCell(db, "cells");
                    CreateCells(db, m_cells);
                    // Dependencies are created only after CreateCells has added every cell, so
                    // each dependency can find its target cells.
                    m_cells.CreateDependencies();
                }
	            // The state machine is built after the parameters and cells exist, because
	            // InternalCreateStateMachine reads the parameter fields and Info.
	            m_stateMachine = InternalCreateStateMachine();
	            m_init = true;
	        }
	    }
		/// <summary>
		/// Disposes of the base allocated resources.
		/// </summary>
	    public override void Dispose()
	    {
	        base.Dispose();
	        
	        // Cleanup runs only for a module that was initialized and not yet disposed. An
	        // uninitialized module never sets m_dispose, so base.Dispose still runs on every call.
	        if (!m_dispose)
	        {
	            if (m_init)
	            {
	                // A machine that failed to initialize was dropped, so there is none to dispose.
	                if (m_stateMachine != null)
	                {
	                    DisposeStateMachine(m_stateMachine);
	                }
	                m_notifyHelper.Dispose();
                    m_measurements.Clear();
	                m_init = false;
	                m_dispose = true;
	            }
	        }
	    }

	    /// <summary>
	    /// Called when the analysis creation is complete, including all settings
	    /// and binding of measurements and acquisitions.  
	    /// </summary>
	    public virtual void CreationComplete()
	    {
	        // The state machine is enabled only here, after settings and bindings are in place.
	        // Calling this before Initialize throws, because m_stateMachine is still null.
	        m_stateMachine.Enabled = true;
	    }

	    /// <summary>
	    /// Called when the primary measurement is changed.
	    /// </summary>
	    public virtual void PrimaryMeasurementChange()
	    {
	    }
		/// <summary>
		/// The ID associated with the analysis module.
		/// </summary>
		public Identifier ID
		{
			get
			{
				return m_id;
			}
		}
		/// <summary>
		/// The analysis module index in site table.
		/// </summary>
		public int Index
		{
			get
			{
				return m_index;
			}
		}
		public IAnalysisParameters SystemParameters
		{
			get
			{
				return m_systemParameters;
			}
		}
		/// <summary>
		/// analysis module is "on screen" and active.
		/// </summary>
		public bool PrimaryAnalysis
		{
			get
			{
				return GetPrimaryAnalysis();
			}
			set
			{
				SetPrimaryAnalysis(value);
			}
		}    
    
		/// <summary>
		/// all measurements bound to the analysis module.
		/// </summary>
		public IMeasurementInternal[] Measurements
		{
            get
            {
                IMeasurementInternal[] measurements = null;

                lock (m_measurements.SyncRoot)
                {
                    measurements =
                        new IMeasurementInternal[m_measurements.Count];

                    m_measurements.Values.CopyTo(measurements, 0);
                }

                return measurements;
            }		
        }
		/// <summary>
		/// id of the current primary measurement
		/// </summary>
		public string PrimaryMeasurement
		{
            get
            {
                string rc;

                // The lock is taken on the current string instance. SetPrimaryMeasurement replaces
                // the field without this lock, so readers may lock different objects.
                lock (m_primaryMeasurementId)
                {
                    rc = string.Copy(m_primaryMeasurementId);
                }

                return rc;
            }
		}
		/// <summary>
		/// fires when the primary state of this module changes
		/// </summary>
		public event EventHandler PrimaryAnalysisChanged
		{
			// Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
			// calls are serialized.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add
			{
				m_primaryAnalysisChanged += value;
			}
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove
			{
				m_primaryAnalysisChanged -= value;
			}
		}
		/// <summary>
		/// connects an acquisition source to the module
		/// </summary>
		public void ConnectAcquisitionSource(
			IAcquisitionSourceInternal src)
		{
            // Sources are keyed by ID. Connecting an already connected ID is ignored, so the state
            // machine never sees a duplicate.
            if (!m_sources.Contains(src.ID))
            {
                if (m_stateMachine != null)
                {
                    // Before Initialize there is no state machine. The source is only recorded
                    // here, and InternalCreateStateMachine connects it later.
                    m_stateMachine.ConnectAcquisitionSource(src);
                }

                m_sources.Add(src.ID, src);
            }
		}
		/// <summary>
		/// disconnects an acquisition source from the module
		/// </summary>
		public void DisconnectAcquisitionSource(
			IAcquisitionSourceInternal src)
		{
            if (m_sources.Contains(src.ID))
            {
                // The source is removed from the table before the state machine is told, the
                // reverse of the order used in ConnectAcquisitionSource.
                m_sources.Remove(src.ID);

                if (m_stateMachine != null)
                {
                    m_stateMachine.DisconnectAcquisitionSource(src);
                }
            }
        }
		/// <summary>
		/// adds a measurement to the analysis module
		/// </summary>
		/// <param name="measurement">The measurement object.</param>
		/// <param name="addMeasDelegate">reference to add measurement on analysis chain.</param>
		/// <param name="makePrimary">true if this measurement will become primary</param>
		/// <param name="defaulting">true if under defaulting control.</param>
		public void AddMeasurement(
			IMeasurementInternal measurement,
            AddRemoveMeasurement addMeasDelegate,
			bool makePrimary,			
			bool defaulting)
		{
            if (m_stateMachine != null)
            {
                m_stateMachine.AddMeasurement(
                    measurement,
                    addMeasDelegate,
                    makePrimary,
                    defaulting);
            }

            lock (m_measurements.SyncRoot)
            {
		        // ListDictionary.Add throws on a duplicate key. By then the state machine has
		        // already been told about the measurement.
		        m_measurements.Add(
			        measurement.Type.MeasurementIdentifier,
			        measurement);
            }
		}
		/// <summary>
		/// gets a measurement
		/// </summary>
		/// <param name="measurementIdentifier">View of measurement to obtain.</param>
		public IMeasurementInternal GetMeasurement(
			string measurementIdentifier)
		{
            IMeasurementInternal rc;

            lock (m_measurements.SyncRoot)
            {
                rc = null;

                if (m_measurements.Contains(measurementIdentifier))
                {
                    rc = m_measurements[measurementIdentifier] as IMeasurementInternal;
                }
            }

            return rc;
		}
		/// <summary>
		/// removes a measurement
		/// </summary>
		/// <param name="request">Contains the measurement view of the measurement to remove</param>
		/// <param name="removeMeasDelegate">reference to remove measurement from analysis chain.</param>
		public void RemoveMeasurement(
			MeasurementAddRemoveRequest request,
            AddRemoveMeasurement removeMeasDelegate)
		{
		    if (m_stateMachine != null)
		    {
		        m_stateMachine.RemoveMeasurement(
		            request, 
                    removeMeasDelegate);
		    }

            // The key is taken from the request's measurement view, so it matches the key that
            // AddMeasurement stored from Type.MeasurementIdentifier.
            string identifier =
                MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);

            lock (m_measurements.SyncRoot)
            {
		        m_measurements.Remove(identifier);
            }
		}

		/// <summary>
		/// sets the primary measurement
		/// </summary>
		/// <param name="measurementIdentifier">
		/// Identifier of the measurement to be set as primary measurement.
		/// </param>
		public virtual void SetPrimaryMeasurement(string measurementIdentifier)
		{
		    bool primarySet = false;
		    if (m_stateMachine != null)
		    {
		        primarySet = m_stateMachine.SetPrimaryMeasurement(measurementIdentifier);
		    }
		    // When the state machine rejects the ID or does not exist yet, the primary measurement
		    // is cleared to an empty string instead of keeping the old value.
		    m_primaryMeasurementId = primarySet ? measurementIdentifier : string.Empty;
		    PrimaryMeasurementChange();
        }
		/// <summary>
		/// saves the settings and data of the analysis module
		/// </summary>
		public void Save(
			System.Xml.XmlWriter writer,
			SaveSubset saveWhat)
		{
            // A primary-measurement or trace save is handed to that measurement. If it is not bound,
            // nothing is written and the cell tree is not saved either.
            if (((saveWhat & (SaveSubset.PriMeasCurrentApp | SaveSubset.SelectedTrace)) != 0) ||
                ((saveWhat & SaveSubset.PriMeasAll) != 0))
            {
                IMeasurementInternal cm =
                    GetMeasurement(
                        MeasurementViewParser.MeasurementIdentifier(m_chain.RequestedPrimaryMeasurementView));
			    
                if (cm != null)
			    {
                    cm.Save(writer, saveWhat);
			        
                    return;
			    }
            }
            else if ((saveWhat & SaveSubset.ResultLimit) != 0)
            {
                // For result limits, the measurement to save comes from the system-wide
                // SaveParameter. If that is not a ResultLimitInformation, error 117 is fired and
                // nothing is written.
                ResultLimitInformation resultlimitinfo =
                    RSASystem.System.SaveParameter as ResultLimitInformation;
                if (resultlimitinfo == null)
                {
                    new Error(117).Fire(null);

                    return;
                }

                IMeasurementInternal measurement_resultlimit = GetMeasurement(resultlimitinfo.MeasurementId);
                if (measurement_resultlimit != null)
                {
                    measurement_resultlimit.Save(writer, saveWhat);
			        
                    return;
                }
            }
            else
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    m_cellArchive.SaveCells(writer, m_cells, saveWhat);
                }
            }
		}
		/// <summary>
		/// restores the settings and data of the analysis module
		/// </summary>
		public void Restore(
			System.Xml.XmlReader reader,
			SaveSubset restoreWhat)
		{
            // Only PriMeasCurrentApp and a trace go to the primary measurement here. PriMeasAll falls
            // through to the cell restore, unlike in Save.
            if ((restoreWhat & (SaveSubset.PriMeasCurrentApp | SaveSubset.SelectedTrace)) != 0)
			{
				IMeasurementInternal cm = GetMeasurement( MeasurementViewParser.MeasurementIdentifier( m_chain.RequestedPrimaryMeasurementView ) );
			    if (cm != null)
			    {
                    cm.Restore(reader, restoreWhat);
			        return;
			    }
			}
            else
            {
                FindSpec fs = new FindSpec(FindSpec.PathSeparator, m_cells.Name);
                using (Sys.ISDB.BeginTransaction())
                {
                    m_cellArchive.RestoreCell(reader, m_cells, fs, restoreWhat);
                    // Touch runs inside the same transaction as the restore, so dependents see the
                    // restored values as one change.
                    m_cells.Touch();
                }
            }
		}
		/// <summary>
		/// restores the default settings into the analysis module
		/// </summary>
		public void Default(
			SaveSubset defaultWhat)
		{
			// A null reader asks for defaults. With PriMeasCurrentApp set it is passed straight to
			// the measurement's Restore.
			Restore(null, defaultWhat);
		}
		/// <summary>
		/// sets the ID of the analysis module
		/// </summary>
		public void SetIdentifier(Identifier id)
		{
			m_id = id;
            // The analysis chain is looked up by ID. Save and Restore need it to find the
            // requested primary measurement view.
            m_chain = sys.AnalysisChains.GetAnalysisChain(id);
		}
		/// <summary>
		/// sets the module's index in site table.
		/// </summary>
		public void SetIndex(int index)
		{
			m_index = index;
		}
		/// <summary>
		/// sets the system parameters connected to the module
		/// </summary>
		public void SetSystemParameters(IAnalysisParameters parameters)
		{
			m_systemParameters = parameters;
		}
		/// <summary>
		/// use to turn off notifications and state machine
		/// activity so that module can be disposed quickly.
		/// </summary>
		public bool Disposing
		{
			get
            {
               return m_disposing; 
            }
			set
            {
                // Any assignment turns disposing on, including false. After that the state machine
                // stays disabled.
                m_disposing = true;
                
                if (m_stateMachine != null)
                {
                    m_stateMachine.Enabled = false;
                }
            }
		}
		public ITimeContext GetTimeContext(int id)
		{
			if( m_stateMachine != null )
			{
				return m_stateMachine.GetTimeContext( id );
			}
			return null;
		}
		private bool m_disposing = false;
		#region IAnalysis

	    public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}
		#endregion
        #region Protected members
        
        protected IRSASystem Sys
        {
            get
            {
                return sys;
            }
        }
        protected IStateDatabase ISDB
        {
            get
            {
                return Sys.ISDB;
            }
        }
        
        protected CompositeCell Cells
        {
            get
            {
                return m_cells;
            }
        }

        protected void SetPrimaryAnalysis(bool primary)
        {
            // The old value is read and the new one written in two separate steps, so two
            // concurrent setters with the same value can both raise the event.
            bool oldPrimary = GetPrimaryAnalysis();
            if (primary != oldPrimary)
            {
                Interlocked.Exchange(ref m_primaryAnalysis, primary ? 1 : 0);
                if (m_primaryAnalysisChanged != null)
                {
                    m_primaryAnalysisChanged(this, EventArgs.Empty);
                }
                if (m_stateMachine != null)
                {
                    m_stateMachine.SetupHasChanged();
                }
            }
        }
        
        private bool GetPrimaryAnalysis()
        {
            // A compare-exchange that never matches reads the flag with a full fence.
            return Interlocked.CompareExchange(ref m_primaryAnalysis, 0, 0) != 0;
        }
        
        private AnalysisControlStateMachine InternalCreateStateMachine()
        {
            AnalysisControlStateMachine machine = 
                CreateStateMachine(Sys);
            machine.RunStopParameter = m_runParameter;
            machine.SuspendParameter = m_suspendParameter;
            machine.ResumeParameter = m_resumeParamter;
            machine.AbortParameter = m_abortParameter;
            machine.SingleShotParameter = m_singleShotParameter;
            machine.RefreshHardwareSettingsParameter = 
                m_refreshSettingsParameter;
            machine.ISDB = Sys.ISDB;
            m_notifyHelper.Add(
                machine, "Stopped", 
                new EventHandler(OnStateMachineStopped), 
                false);
            // Uses the configuration for this module's analysis type. A system whose Analyses is
            // not IAnalysisPluginsInternal gives null here and throws on the next call.
            IAnalysisPluginsInternal plugins = Sys.Analyses as IAnalysisPluginsInternal;
            if (!machine.Initialize(
                this, 
                Index, 
                plugins.GetConfiguration(Info.AnalysisType)))
            {
                // A machine that failed to initialize is disposed and dropped; the sources stay
                // recorded only.
                DisposeStateMachine(machine);
                return null;
            }
            
            // Sources connected before Initialize are replayed here, so the new state machine sees
            // all of them.
            foreach (DictionaryEntry entry in m_sources)
            {
                IAcquisitionSourceInternal source = entry.Value as IAcquisitionSourceInternal;
                if (source != null)
                {
                    machine.ConnectAcquisitionSource(source);
                }
            }
            
            return machine;
        }
        
        private void OnStateMachineStopped(object sender, EventArgs e)
        {
            // When the state machine reports Stopped, the abort parameter is set. This needs
            // Initialize to have found system parameters, or it throws.
            m_abortParameter.Value = true;
        }
        
        #endregion
	}
}
