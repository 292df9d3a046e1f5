using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Adds savability and restorability to basic TraceCells class.
    /// </summary>
    /// <remarks>
    /// Classes derived from TraceCells may create an instance of this class to
    /// extend their basic functionality to handle save and recall of a trace file. Trace
    /// files may be loaded independent of instrument settings. Trace files may be loaded as a
    /// subcomponent of instrument settings.
    /// </remarks>
    public class SavableTraceCells : TraceCells, ISavableTraceParameters
    {
        #region Nested Types

        /// <summary>
        /// Cell which prevents TraceContent from getting set to Current when a file is loaded.
        /// </summary>
        /// <remarks>
        /// On a settings load used this cell must be "restored" after this cell's parent does so that
        /// TraceContent can be set to file. Therefore this cell must be saved after its parent in the
        /// save subsets which save and restore the settings file.
        /// </remarks>
        class MyTraceSourceCell : EnumCell<TraceDataSource>
        {
            public MyTraceSourceCell(InstrumentStateDatabase db, string name, TraceDataSource init, TraceDataSource def)
                : base(db, name, init, def)
            {
            }

            /// <summary>
            /// Runs the base restore first so the value read from the archive can be checked. A
            /// stored File value becomes RestoreFromFile, which makes UpdateDoRestore reload the file
            /// rather than trust cached contents.
            /// </summary>
            public override void Restore(CellArchive archive, SaveSubset restoreWhat)
            {
                // do the normal restore.
                base.Restore(archive, restoreWhat);

                // prevent setting TraceContent to Current when restored in Trace file.
                if (Value == TraceDataSource.File)
                    Value = TraceDataSource.RestoreFromFile;
            }
        }

        #endregion

        #region Private Data

        /// <summary>
        /// The actual cell that needs to track the trace content.
        /// </summary>
        MyTraceSourceCell m_traceContent;

        /// <summary>
        /// The actual cell that needs to track the filename.
        /// </summary>
        StringCell m_sourceFilename;

        /// <summary>
        /// File extension for save operations.
        /// </summary>
        string m_saveExtension;

        /// <summary>
        /// File extension for recall operations.
        /// </summary>
        string m_recallExtension;

        /// <summary>
        /// Archiver to restore trace settings from a saved file.
        /// </summary>
        CellArchive m_cellArchive = new CellArchive();

        #endregion

        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">Assumed to be non-null. The InstrumentStateDatabase for this group of cells.</param>
        /// <param name="name">Assumed to be non-null. The name of the trace being handled.</param>
        /// <param name="description">The text description of the trace being handled.</param>
        /// <param name="trace">The actual trace being handled.</param>
        /// <param name="saveExtension">The default extension when saving.</param>
        /// <param name="recallExtension">The default extension when recalling.</param>
        /// <param name="defaultActive">Specifies the IsActive default.</param>
        /// <param name="defaultEnabled">Specifies the IsEnabled default.</param>
        public SavableTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, string saveExtension, string recallExtension, bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, defaultActive, defaultEnabled)
        {
            SetFileExtensions(saveExtension, recallExtension);
        }

        /// <summary>
        /// Constructor to allow determining if non-virtual relationships should be created.
        /// </summary>
        /// <param name="db">Assumed to be non-null. The InstrumentStateDatabase for this group of cells.</param>
        /// <param name="name">Assumed to be non-null. The name of the trace being handled.</param>
        /// <param name="description">The text description of the trace being handled.</param>
        /// <param name="trace">The actual trace being handled.</param>
        /// <param name="saveExtension">The default extension when saving.</param>
        /// <param name="recallExtension">The default extension when recalling.</param>
        /// <param name="defaultActive">Specifies the IsActive default.</param>
        /// <param name="defaultEnabled">Specifies the IsEnabled default.</param>
        /// <param name="createChildren">Normally CreateChildren() is called but when false it is not called.</param>
        public SavableTraceCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace, string saveExtension, string recallExtension, bool defaultActive, bool defaultEnabled, bool createChildren)
            : base(db, name, description, trace, defaultActive, defaultEnabled, createChildren)
        {
            SetFileExtensions(saveExtension, recallExtension);
        }

        /// <summary>
        /// Both extensions are stored as given, with no checks. They are only returned by
        /// SaveFileExtension and RecallFileExtension.
        /// </summary>
        public void SetFileExtensions(string saveExtension, string recallExtension)
        {
            m_saveExtension = saveExtension;
            m_recallExtension = recallExtension;
        }

        #endregion

        #region Protected Methods

        public override void CreateChildren()
        {
            base.CreateChildren();

            // must use internal name since cell keys off of these names.
            m_traceContent = new MyTraceSourceCell(ISDB, "source", TraceDataSource.CurrentAcquisition, TraceDataSource.CurrentAcquisition);
            // These two cells belong only to the ApplicationState save subset. They are saved with
            // application state but are not part of the Trace subset that DoTraceRestore reads
            // back from a trace file.
            m_traceContent.SaveSubsetMembershipDontInherit = SaveSubset.ApplicationState;
            // Both cells share one update handler. It receives whichever cell changed and compares
            // its change reason with the filename cell's.
            m_traceContent.UpdateFunction = UpdateDoRestore;
            AddChild(m_traceContent);

            // must use internal name to key off of.
            m_sourceFilename = new StringCell(ISDB, "file", string.Empty, string.Empty);
            m_sourceFilename.SaveSubsetMembershipDontInherit = SaveSubset.ApplicationState;
            m_sourceFilename.UpdateFunction = UpdateDoRestore;
            AddChild(m_sourceFilename);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Each cell depends on itself so that its UpdateFunction runs whenever its own value
            // changes.
            m_traceContent.MakeDependentOn(m_traceContent);
            m_sourceFilename.MakeDependentOn(m_sourceFilename);

            // The settings description is recomputed when the source or the filename changes,
            // because GetDerivedSettingsDescription reads both.
            SettingsDescriptionCell.MakeDependentOn(TraceContent);
            SettingsDescriptionCell.MakeDependentOn(SourceFilename);
        }

        /// <summary>
        /// For those traces which support the ISettingsDescription this allows each to specify what the
        /// description actually contains. If each of these get called then each response gets appended
        /// to form the SettingsDescriptionCell.
        /// </summary>
        protected override string GetDerivedSettingsDescription()
        {
            // semi-basic implementation. Derived classes may bother to redefine this and chain up.
            string sd = string.Empty;

            if (TraceContent.Value == TraceDataSource.File)
            {
                string filename = SourceFilename.Value;
                // An empty filename with a File source gives an empty description. Only the file
                // name part is shown, with no directory; for example a path ending in "a.trc"
                // gives "File:a.trc".
                if (filename != string.Empty)
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(filename);
                    sd = string.Concat("File:", fi.Name);
                }
            }

            return sd;
        }

        #endregion

        #region Private Methods

        void UpdateDoRestore(Cell _cell)
        {
            // A new filename, restored or typed by the client, can change the source here. An
            // empty name falls back to the acquisition. A non-empty name typed directly by the
            // client while the source is File is turned into RestoreFromFile, so the file is
            // loaded below.
            if (this.ISDB.CellChangeReasonIncludes(this.m_sourceFilename, ChangeReason.ValueChanged))
            {
                if (this.m_sourceFilename.Value == string.Empty)
                {
                    // default to hardware/analyzer
                    this.m_traceContent.Value = TraceDataSource.CurrentAcquisition;
                }
                else
                {
                    // This applies only when the filename cell itself started the transaction. A
                    // restore begun elsewhere leaves File as it is.
                    if ((this.ISDB.TransactionInitiator == this.m_sourceFilename) &&
                        (this.m_traceContent.Value == TraceDataSource.File))
                    {
                        // if client has provided a filename and a data source of file then
                        // pretend they want to restore it as current even though they haven't told us so.
                        this.m_traceContent.Value = TraceDataSource.RestoreFromFile;
                    }
                }
            }

            // forced restore of file into current trace. Since TraceContent cell manages the content then cell owning the content must ask Traces to do this.
            if (this.ISDB.CellChangeReasonIncludes(_cell, ChangeReason.ValueChanged) && 
                (this.m_traceContent.Value == TraceDataSource.RestoreFromFile))
            {
                // update trace content now that contents are from file; without a file named, or
                // with one that holds no trace, it stays with the acquisition.
                if ((this.m_sourceFilename.Value != string.Empty) && DoTraceRestore())
                    this.m_traceContent.Value = TraceDataSource.File;
                else
                    this.m_traceContent.Value = TraceDataSource.CurrentAcquisition;
            }
        }

        /// <summary>
        /// True when the file held this trace's root and the trace was restored from it.
        /// </summary>
        bool DoTraceRestore()
        {
            // A file restore is keyed by the root's name, so without a root there is nothing to
            // match the archive against and the method does nothing.
            Cell root = FindRootAncestor();
            if (root == null)
                return false;

            // to bootstrap restoring made active and this will be restore when trace content gets set to restore.
            ISDB.BeginSubtransaction();
            try
            {
                Active.Value = true;
            }
            finally
            {
                ISDB.EndSubtransaction();
            }

            // don't write into the cells but cache the updates
            PersistDocument doc = null;
            bool restored = false;
            try
            {
                doc = new PersistDocument();
                if (doc.Open(this.m_sourceFilename.Value, PersistDocument.OpenMode.OpenExisting))
                {
                    FindSpec spec = new FindSpec(FindSpec.PathSeparator, root.Name);
                    // Only the Trace save subset is restored, starting at the root's path. Other
                    // settings under the root keep their current values. The file holds the
                    // system's cells before the analysis', each in a cells section of its own.
                    while (!restored && doc.Reader.ReadToFollowing("Internal"))
                        restored = this.m_cellArchive.RestoreCell(doc.Reader, root, spec, SaveSubset.Trace);
                }
                // When the file fails to open, opening throws, or no section holds the trace, the
                // TraceFileOpenFailed error is fired and not thrown on.
                if (!restored)
                    new Error((Exception)null, InstrumentErrorCode.TraceFileOpenFailed).Fire();
            }
            catch (Exception ex)
            {
                new Error(ex, InstrumentErrorCode.TraceFileOpenFailed).Fire();
            }
            finally
            {
                // doc is assigned as the first step of the try. If the PersistDocument constructor
                // throws, doc is still null here.
                doc.Close();
            }
            return restored;
        }

        #endregion

        #region ISavableTraceParameters Members

        /// <summary>
        /// Access to the trace source parameter.
        /// </summary>
        public IEnumParameter<TraceDataSource> TraceContent
        {
            get { return m_traceContent; }
        }

        /// <summary>
        /// Access to the trace filename parameter.
        /// </summary>
        public IStringParameter SourceFilename
        {
            get { return m_sourceFilename; }
        }

        /// <summary>
        /// Returns the configured save file extension.
        /// </summary>
        public string SaveFileExtension
        {
            get { return m_saveExtension; }
        }

        /// <summary>
        /// Returns the configured recall file extension.
        /// </summary>
        public string RecallFileExtension
        {
            get { return m_recallExtension; }
        }

        #endregion
    }
}
