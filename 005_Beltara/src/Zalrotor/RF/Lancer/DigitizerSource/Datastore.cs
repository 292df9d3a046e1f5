using System.Diagnostics;
using System;
using System.Threading;
using System.Windows.Forms;
using Beltara.ManagedLib;

using Beltara.Scope;
using Beltara.Scope.WaveformIO;
using Zalrotor.RF.RSA.Shared;
using System.Runtime.CompilerServices;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
	public class Datastore : ITimeData
	{

		#region Data Members
		private const int s_viewSiteId		= 0;			// Data Store View Site ID
		private const int s_viewSiteSize    = 25000000;		// Size of the view site (25 million samples)
		private const int s_viewSize        = 20000000;

		// Delegate for notify data available event
		private DataAvailableDelegate      m_dataAvailable;
		private Thread                     m_dataThread;

        // Whether to exit the Datastore class
        private bool    m_exit = false;

		private long    m_dataId;                // an increasing identifier for good data
		private bool	m_dataValid    = false;  // currently valid data in sequence

		//Performance Profiling
		private AutoResetEvent		m_finishedWithSequence = new AutoResetEvent(false);

	    private IDataWrapper m_currentData; // handle for the most recent, hopefully good, data
        private DataStore m_ds;
        private String m_dataSource;

		private TimeStamp m_timestamp;

		private bool m_systemStopping;
		private long m_prevTOC = -1;

		private bool m_run;

		private IAnalysis m_analysis;

		private IAcqControl m_control;
		#region IsdbDisposed Helper Members

		private IsdbNotifyHelper m_helper = new IsdbNotifyHelper();

		#endregion

		#endregion


		public Datastore()
		{
		}

		#region Public Members

		public event DataAvailableDelegate DataAvailable
        {
            [MethodImpl( MethodImplOptions.Synchronized )]
            add
            {
                m_dataAvailable += value;
            }
            [MethodImpl( MethodImplOptions.Synchronized )]
            remove
            {
                m_dataAvailable -= value;
            }
        }

		public void InitClass()
		{
			DataStore.InitializeDDI();
			DataStore.InitializeMemorySite(s_viewSiteId, s_viewSiteSize);
		}

		public void Initialize()
		{	

			// Start a thread for the Datastore class
			ThreadStart exeThread = new ThreadStart(DataThreadProc);
			m_dataThread = new System.Threading.Thread(exeThread);
			m_dataThread.Start();

		}

		public IAnalysis Analysis
		{
			get
			{
				return m_analysis;
			}
			set
			{
				m_analysis = value;

				// The helper is initialized after the handler is added. Assigning a second
				// IAnalysis adds another registration without removing the first.
				m_helper.Add(value.SystemParameters.Run, new EventHandler(OnSystemRunChanged), false);
				m_helper.Initialize();		// Call this after everything else is set.
			}
		}

		public ITimeDataRecord GetData(long offset, long length)
		{
			// The window is not checked against Count or MaximumDataWindow here. The caller must
			// keep offset plus length within the view.
			IDataWrapper data = m_currentData;
			return (m_dataValid && data != null) ? new DataRecord(data, offset, length) : null;
		}

		public void FinishedWithData(long dataID)
		{
			// Acknowledgements for an older record, or arriving when nothing is valid, are ignored
			// so that they cannot release a later wait.
			if (m_dataValid && m_dataId == dataID)
			{
				m_finishedWithSequence.Set();
			}
		}

		public int MaximumDataWindow
		{
			get { return s_viewSize; }
		}

		public long Count
		{
			get
			{
				long count = 0;
				INormalizedVector data = m_currentData as INormalizedVector;
				if (m_dataValid && data != null)
					count = data.Count;
				return count;
			}
		}

		public TimeStamp Timestamp
		{
			get
			{
				return m_timestamp;
			}
		}
		#endregion

		#region IDisposed Members
		public void Dispose()
		{
			// Check if the designer has been disposed
			if (m_dataThread == null)
				return;

            // Tell the thread to exit
            m_exit = true;

			// Clean up this class...
			// Dispose the IsdbNotifyHelper
			m_helper.Dispose();

			// Remove reference to Analysis trace
			m_analysis = null;

			// This sets m_finishedWithSequence so that a loop waiting on a consumer can wake up,
			// see m_exit, and dispose the store.
			DataStoreExit();

            // Wait for the thread to exit
            if (!m_dataThread.Join(2000))
                SetupToKillSystem();
		}

		#endregion

        public void Abort()
        {
            // StartSequence is only called while no record is being served, so a record in use is
            // never cut off.
            bool go = m_dataValid;

            if (!go)
            {
                DataStore.StartSequence();
            }

        }

        public string DataSource
        {
            get
            {
                return m_dataSource;
            }
            set
            {
                m_dataSource = value;
            }
        }

		public bool Run
		{
			get
			{
				return m_run;
			}

			set
			{
				// A stop request is cleared only on a transition from stopped to running. Setting
				// the value to true again while already running leaves the request in place.
				if (!m_run)
					if (value)
						m_systemStopping = false;

				m_run = value;
			}
		}

		public IAcqControl Control
		{
			set
			{
				m_control = value;
			}
		}

		#region Private Members
		private void OnSystemRunChanged(object sender, EventArgs e)
		{
			if (m_analysis != null)
			{
				if (m_analysis.SystemParameters.Run.Value == false)
					m_systemStopping = true;
			}
		}

		private void DataStoreExit()
		{
			// only some versions of the Scope's DataStore implement a shutdown
			// so check to make sure it exists
			System.Reflection.MethodInfo mi = m_ds.GetType().GetMethod("UnRegister", Type.EmptyTypes);
			// When no UnRegister method is present, StartSequence is called instead. This is
			// presumably so that a blocked WaitForSequence returns.
			if (mi != null)
				mi.Invoke(m_ds, null);
			else
				DataStore.StartSequence();
			m_finishedWithSequence.Set();
		}

		private void DataThreadProc()
		{
			Thread.CurrentThread.Name = "Datastore";
			m_ds = DataStore.Register("Stinger", ClientRole.ReadOnly);

			m_prevTOC = 0;

			// Each pass handles one acquisition: wait for the store, open the record, hand it to
			// consumers, then release it in the finally block. The finally always releases the
			// sequence and deletes the views, even when nothing was opened or an exception was
			// thrown.
			while (!m_exit)
			{
				try
				{
					if (!m_ds.WaitForSequence())
					{
						m_exit = true;
						break;
					}

						// this is run backwards to normal to help avoid being able to get and
						// use data at an unsafe time

					if (!m_exit)
					{
						// This is set before the record is opened. Any GetData or Count call made
						// before m_currentData is assigned therefore sees the previous pass's
						// value, which the finally block cleared to null.
						m_dataValid = true;

						// the following resources must be freed
						// for clean up on a mid processing exit
						IDataWrapper last_frame        = null;
						INormalizedVector dataRecord = null;
						IDataStatus ds = null;

						if (m_dataSource != null)
						{

							if ((last_frame = m_ds.Open(m_dataSource, s_viewSize)) != null)
							{
								dataRecord = last_frame as INormalizedVector;
								ds = last_frame as IDataStatus;
							} // normalized data available
						} // Sequence started

						if (m_run && dataRecord != null && dataRecord.Count > 0 && ds != null)
						{
							// An unchanged TOC means the store returned the acquisition already
							// announced, so it is skipped. The exception is a pending stop, where
							// the last record is announced again.
							if (ds.TOC != m_prevTOC || m_systemStopping)
							{
								// A trigger position below 1 percent is accepted as it is.
								// Otherwise the record is only announced once its zero index has
								// moved away from 0.
								if (m_control.TriggerPositionPercent < 1 || dataRecord.Horizontal.ZeroIndex != 0.0)
								{
									m_currentData = last_frame;
									m_timestamp = TimeStamp.Now;

									// step 4, do something with the trace
									// but only if someone wants it!
									if (m_dataAvailable != null)
									{
										// fire off an event showing that new data is available
										m_dataAvailable(m_dataId, dataRecord.Count);
										// it is now the designer's job to get that data and process it
										// once the designer is complete with this data it will call finishedWithData
										// which releases this wait; the sequence is then finished and this data
										// resident is made invalid. Designers must know to do this

										// wait here for the designer to acknowledge that the screen has been painted and is done with the data
										m_finishedWithSequence.WaitOne();		//this is here in case the designer's thread calls back into the datastore
									}
								}
							}
						}
						// Set the previous toc value
						if (ds != null) // avoid any weirdness with empty last_frame
							m_prevTOC = ds.TOC;
					}
				}
				catch (Exception e)
				{
					// The pause gives a closing instrument process time to disappear before the
					// process check. An access violation while "scope" is absent ends the loop;
					// any other failure is reported, and the loop continues.
					System.Threading.Thread.Sleep(500);
					Process[] n = Process.GetProcessesByName("scope");
					bool scopeRunning = (n != null && n.Length > 0);
					if ((e is AccessViolationException) && (!scopeRunning))
					{
						m_exit = true;
						break;
					}

					new Error(e, (int)App.Codes.UserMessage, "scope.exe running: " + scopeRunning).Fire(null);
				}
				finally
				{
					// This invalidates the record before m_dataId advances. An acknowledgement for
					// the finished record then no longer matches and cannot release the next wait
					// early.
					m_dataValid = false;
					m_dataId++;
					m_currentData = null;

					m_ds.FinishedWithSequence(false);
					m_ds.DeleteViews(s_viewSiteId);

					if (m_exit)
						m_ds.Dispose();
				}
			}
		}

		/// <summary>
		/// The actions we take when the system has disposed all the things
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
        private void OnShutdownCompleted(object sender, EventArgs e)
        {
            // Close the debug output file
            DebugFile.dfile.Close();

            // Now terminate the application
            Process.GetCurrentProcess().Kill();
        }

		/// <summary>
		/// Sets up the system to call the method to kill the system process if the ShutdownComplete event has been fired.
		/// </summary>
		private void SetupToKillSystem()
		{
			if (!RSASystem.System.Shutdown.ShutdownComplete)
				RSASystem.System.Shutdown.ShutdownCompleteChanged += new EventHandler(OnShutdownCompleted);
			else
				OnShutdownCompleted(this, EventArgs.Empty);
		}
		#endregion

		private class DataRecord : ITimeDataRecord
		{
			public DataRecord(IDataWrapper data, long offset, long length)
			{
				m_data = data;
				m_vector = data as INormalizedVector;
				m_offset = offset;
				m_length = length;
			}


			public double this[long index]
			{
				get
				{
					// this *must* call the long index as the one used to extract the window from the data store
					return m_vector[index + m_offset];
				}
			}

			public double SamplingInterval
			{
				get
				{
					return m_vector.Horizontal.Spacing;
				}
			}

			public double TriggerPosition
			{
				get
				{
					// This converts the trigger index to time. For example, a zero index of 100
					// and a spacing of 1e-9 give 1e-7.
					return m_vector.Horizontal.ZeroIndex * m_vector.Horizontal.Spacing;
				}
			}

			public long Count
			{
				get
				{
					return m_length;
				}
			}
			private IDataWrapper m_data;
			private INormalizedVector m_vector;
			private long m_offset;
			private long m_length;
		}
	}
}
