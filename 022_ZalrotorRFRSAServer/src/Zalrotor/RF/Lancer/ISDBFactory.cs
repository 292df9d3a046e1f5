/*
 * Builds the instrument state database at startup and registers it with the system. It creates the
 * root cells (analysis chains, global HI and global PI) and their dependencies inside a single
 * transaction. It also hooks the database's save and restore events so those cells are written or
 * read through a CellArchive. After a successful restore it makes sure at least one analysis chain
 * exists, then polls until the chains report no pending changes.
 */
using System;
using System.Xml;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
	public class ISDBFactory: IRSASubsystem
	{
		const string _m1Controls = "m1ctrls";
		const string _m1Results = "m1results";
		const string _chains = "a_chains";

		public int CreationOrder
		{
			get { return 10; }
		}

		public string Name
		{
			get { return "ISDB";}
		}

		public bool Startup(IRSASystem system)
		{
			m_isdb = new InstrumentStateDatabase("RSA");
			m_isdb.Initialize(system);
			((system as IRSASystemInternal)).SetISDB(m_isdb);
			// The database is already registered with the system before this check, so a system
			// that is not an ILancerSystem keeps it even though Startup returns false.
			m_lancerSystem = system as ILancerSystem;
			if (m_lancerSystem == null)
				return false;

			m_isdb.DoISDBSave += new InstrumentStateDatabase.SaveHandler(ISDB_DoISDBSave);
			m_isdb.DoISDBRestore += new InstrumentStateDatabase.RestoreHandler(ISDB_DoISDBRestore);


			
			// Cells and their dependencies are created inside one transaction, and notifications
			// are registered only after it ends.
			using (m_isdb.BeginTransaction())
			{
				CreateCells();
				m_isdb.RootCollection.CreateDependencies();
			}	
				
			m_cellArchive = new CellArchive();
			m_isdb.RegisterForNotifies();

			return true;
		}

		public bool Shutdown(IRSASystem system)
		{
			(system as IRSASystemInternal).SetISDB(null);
			m_isdb.Exit();
			return true;
		}

		public bool StartupCompleted
		{
			get { return true; }
		}

		public event EventHandler StartupCompletedChanged;

		#region Cells

		private void CreateCells()
		{
			// The chains cell is handed to the system before it is added to the root collection
			// and marked as done initializing.
			m_chains = new AnalysisChainsCell(m_isdb, _chains);
			(m_lancerSystem as IRSASystemInternal).SetAnalysisChains(m_chains);
			m_isdb.RootCollection.AddChild(m_chains);
			m_chains.DoneInitializing();

			m_ghi = new GlobalHICells(m_isdb, "globalHI");
			m_lancerSystem.GlobalHIParameters = m_ghi;
			m_isdb.RootCollection.AddChild(m_ghi);

			m_gpi = new GlobalPICells(m_isdb, "globalPI");			
			m_gpi.SaveSubsetMembership = SaveSubset.BackCompatable;
			m_lancerSystem.GlobalPIParameters = m_gpi;
			m_isdb.RootCollection.AddChild(m_gpi);
		}
		#endregion

		#region Save Restore

		/// <summary>
		/// Nothing is written when the subset is excluded or the writer is null.
		/// </summary>
		void ISDB_DoISDBSave(InstrumentStateDatabase db, XmlWriter writer, SaveSubset saveWhat)
		{
			if (SaveSubsetApplies(saveWhat))
			{
				using (db.BeginTransaction())
				{
					if (writer != null)
						m_cellArchive.SaveCells(writer, db.RootCollection, saveWhat);					
				}
			}
		}

        void ISDB_DoISDBRestore(InstrumentStateDatabase db, XmlReader reader, SaveSubset restoreWhat)
        {
            if (SaveSubsetApplies(restoreWhat))
            {
                bool done = false;
                // Constraint resolution is suspended for the whole restore.
                db.SuspendConstraintResolution = true;
                ITransaction transaction = db.BeginTransaction();
                try
                {
                    FindSpec findspec = new FindSpec("/", db.RootCollection.Name);
                    m_cellArchive.RestoreCell(reader, db.RootCollection, findspec, restoreWhat);
                    done = true;
                }
                catch (Exception Ex)
                {
                    // On failure the exception is fired as an Error and done stays false, so no
                    // default analysis is requested and there is no wait.
                    new Error(Ex, 114).Fire();
                }
                finally
                {
                    try
                    {
                        // The root is touched even after a failed restore, and the inner finally
                        // ends the transaction even if Touch throws.
                        db.RootCollection.Touch();
                    }
                    finally
                    {
                        transaction.End();
                    }

                    if (done)
                    {
                        EnsureAnAnalysis();
                        // Waits up to 300000 ms, which is five minutes.
                        WaitForPendingChanges(300000);
                    }
                }
            }
        }

		/// <summary>
		/// Returns true if changes are still pending when the loop gives up. Each pass pumps the
		/// message queue and then sleeps 30 ms.
		/// </summary>
		bool WaitForPendingChanges(System.Int32 timeout)
		{
			DateTime then = DateTime.Now;

			while (!ChangesCompleted())
			{
				if (DoEventsTimeout(then, timeout))
					break;
			}

			return !this.ChangesCompleted();
		}

        private bool DoEventsTimeout(DateTime then, System.Int32 timeOut)
		{
			bool timeout = false;

			System.Windows.Forms.Application.DoEvents();
			System.Threading.Thread.Sleep(30);

			// Elapsed time is measured from the start time, so time spent in DoEvents counts
			// toward the timeout.
			if ( DateTime.Now.Subtract(then).TotalMilliseconds > timeOut)
			{
				timeout = true;
			}

			return timeout;
		}

		private bool SaveSubsetApplies(SaveSubset what)
		{
			// Both flags must be clear. For example, any value with NoCollections set returns
			// false, and neither save nor restore runs.
			return (((long)what & (long)SaveSubset.NoCollectionsOrCalData) == 0) && (((long)what & (long)SaveSubset.NoCollections) == 0);
		}

        private bool ChangesCompleted()
        {
            return m_chains.PendingChanges.Equals(false);
        }

	    private void EnsureAnAnalysis()
	    {
            int n = m_lancerSystem.AnalysisChains.AnalysisIdentifiers.Length;
            // With zero analysis identifiers, a default chain is requested under a fresh
            // identifier.
            if (n == 0)
	            m_chains.RequestDefaultAnalysisChain(Identifier.NewIdentifier());
	    }

		#endregion Save Restore

		private  InstrumentStateDatabase m_isdb;
		private AnalysisChainsCell m_chains;

		GlobalHICells m_ghi;
		GlobalPICells m_gpi;
		ILancerSystem m_lancerSystem;
		CellArchive m_cellArchive;

    }

    /// <summary>
    /// Logged at Warning severity with a fixed message; the caller's text becomes the additional
    /// message.
    /// </summary>
    internal class RestoreError : Error
    {
        public RestoreError(String m)
        {
            message = "Error in restoring settings";
            errorLevel = Severity.Warning;
            logError = true;
            additionalMessage = m;
        }

    }
    internal class SaveError : Error
    {

        public SaveError(String message)
        {
            this.message = "Error in saving settings";
            errorLevel = Severity.Warning;
            logError = true;
            additionalMessage = message;

        }

    }
}
