/*
 * Creates and serves a single digitizer acquisition source, and saves or restores that source's IQ
 * data to and from files. Initialize builds and initializes the source, then reads the product
 * nomenclature, serial number and option mask from its acquisition control and sets the default
 * center frequency and span. CreateSource, the status bar, the getters and the save and restore
 * paths all reach that one source through a shared field. SaveData and RestoreData refuse re-entry
 * and more than one source range, then choose a data file, a MATLAB file writer or a scope
 * waveform reader by file extension or file content. A global status condition is raised for the
 * duration of each operation, and restore first stops a running analysis.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Zalrotor.Data;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Options;
using SaveFormat = Zalrotor.Data.DataFile.SaveFormat;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Internal use enum
    /// </summary>
    internal enum RestoreDataFormats
    {
        /// <summary> RSA style file format </summary>
        TIQ = 0,

        /// <summary> Scope waveform file format </summary>
        Scope = 1,

        /// <summary> Invalid or unknown file format </summary>
        Unknown = 2
    }

    /// <summary>
    /// Attempt to start new factory in wrapper layer
    /// </summary>
    public class Factory : IAcquisitionSourceFactory, IDisposable, IProvideConfigurationPersistence2, IProvideStatusBar, IProvideDefaultSettings
    {        
        /// <summary>
        /// The one acquisition source shared by every member; created in Initialize, reused by
        /// CreateSource, and set to null by Dispose.
        /// </summary>
        AcqSource source;
        
        /// <summary>
        /// Fixed one-element array whose entry is filled only in Initialize, so SupportedSources
        /// returns a null entry before that call.
        /// </summary>
        IAcquisitionSourceInformation[] acqInfos = new IAcquisitionSourceInformation[1];
        /// <summary>
        /// Filled by GetConfiguration in Initialize; GetOptionMask returns null until then.
        /// </summary>
        Zalrotor.RF.RSA.Options.OptionMaskWrapper optionMask;
        string productNomenclature = String.Empty;
        string serialNumber = String.Empty;
        /// <summary>
        /// Stays null until CreateStatusBar runs; RegisterAnalysis and UnregisterAnalysis do
        /// nothing while it is null.
        /// </summary>
        SourceStatusBar statusBar = null; 
        /// <summary>
        /// Looked up lazily by GlobalStatusCondition on first use and then cached.
        /// </summary>
        IStatusConditions m_statusConditions;
        /// <summary>
        /// Re-entry guards for SaveData and RestoreData, each reset in that method's finally block.
        /// </summary>
        bool m_savingData;
        bool m_restoringData;
        /// <summary> Default Center Frequency </summary>
        double m_defaultCF;

        /// <summary> Default Span </summary>
        double m_defaultSpan;

        /// <summary>
        /// Constructor
        /// </summary>
        public Factory()
        {
        }
                
        /// <summary>
        /// Supported Sources
        /// </summary>
        public IAcquisitionSourceInformation[] SupportedSources
        {
            get
            {
                return this.acqInfos;
            }
        }

        /// <summary>
        /// Initialize Factory
        /// </summary>
        /// <param name="system">IRSASystem</param>
        public void Initialize(IRSASystem system)
        {            
            // The proxy's class setup runs first, before the source is built and its digitizer
            // initialized.
            DigitizerProxy.InitClass();
            acqInfos[0] = AcqSource.infotype;
            // Built with an empty initialization parameter. CreateSource only constructs a source
            // when this field is null, so after Initialize its initializationParameter argument is
            // ignored.
            source = new AcqSource(String.Empty);
            source.InitializeDigitizer();                    
            // These three out values are stored in fields and later returned unchanged by
            // GetProductNomenclature, GetSerialNumber and GetOptionMask.
            source.AcqControl.GetConfiguration(out productNomenclature, out serialNumber, out optionMask);            
            // The fixed defaults 250E6 and 200E6 are exposed through the CF and Span properties.
            m_defaultCF = 250E6;
            m_defaultSpan = 200E6;            
            // When bit 80 of the option mask is clear, application use is switched off in the
            // system's enabled options; nothing in this class switches it back on.
            if (!optionMask.Get(80))
            {
                system.Options.EnabledOptions.ApplicationEnabled = false;
            }            
        }
        
        /// <summary>
        /// Register Analysis - Called by RSAInstance.
        /// </summary>
        /// <param name="analysisId"></param>
        public void RegisterAnalysis(Identifier analysisId)
        {           
            if (this.statusBar != null)
            {
                // The id is kept only on the most recently created status bar.
                this.statusBar.AnalysisId = analysisId;
            }
        }

        /// <summary>
        /// UnregisterAnalysis - Called by the RSAInstance.
        /// </summary>
        /// <param name="analysisId"></param>
        public void UnregisterAnalysis(Identifier analysisId)
        {
            if (this.statusBar != null)
            {
                // Clears the status bar's id whatever analysis id is passed in.
                this.statusBar.AnalysisId = null;
            }
        }

        /// <summary>
        /// Create Source
        /// </summary>
        /// <param name="type">string</param>
        /// <param name="identifier">Identifier</param>
        /// <param name="initializationParameter">string</param>
        /// <returns>IAcquisitionSourceInternal</returns>
        public IAcquisitionSourceInternal CreateSource(string type, Identifier identifier, string initializationParameter)
        {
            // Only a type string equal to the source's own SourceType yields a source; any other
            // type returns null.
            if (type == AcqSource.infotype.SourceType)
            {
                if (this.source == null)
                {
                    this.source = new AcqSource(initializationParameter);
                }
                // The identifier is reset on every call, so the shared instance carries the
                // identifier from the latest caller.
                this.source.SetIdentifier(identifier);
                return this.source;
            }
            return null;
        }

        /// <summary>
        /// Set Diagnostics State - does nothing
        /// </summary>
        /// <param name="state">state</param>
        public void SetDiagnosticsState(DiagnosticsState state)
        {

        }

        /// <summary>
        /// Save
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="writer">Xml Writer</param>
        /// <param name="saveWhat">Save SubSet</param>
        public void Save(string type, XmlWriter writer, SaveSubset saveWhat)
        {
        }

        /// <summary>
        /// Restore
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="reader">Xml Reader</param>
        /// <param name="restoreWhat">Restore SubSet</param>
        public void Restore(string type, XmlReader reader, SaveSubset restoreWhat)
        {
        }

        /// <summary>
        /// Default - does nothing
        /// </summary>
        /// <param name="type">Identifier</param>
        public void Default(string type)
        {
        }

        /// <summary>
        /// Save data for selected range.
        /// </summary>
        /// <param name="fileName"> Name of the file to write. </param>
        /// <param name="setupFileName"> Name of the setup file to write. </param>
        /// <param name="format">
        /// Format of the file. For bitfields the file extension selects
        /// CSV or MATLAB output.
        /// </param>
        /// <param name="sources"> 
        /// A variable length parameter of SourceRecordsetRanges that identify the
        /// sources and records for which to write files.
        /// </param>
        public void SaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            try
            {
                // Check-then-set guard: a second call while a save is running throws instead of
                // writing the same source twice.
                if (this.m_savingData)
                {
                    throw new InvalidOperationException("Save data already in progress");
                }
                this.m_savingData = true;

                // Only one source range is accepted because this factory owns a single source.
                if (sources.Length > 1)
                {
                    throw new ArgumentException("Invalid source of acquisition data");
                }

                this.InternalSaveData(fileName, setupFileName, format, sources);
            }
            finally
            {
                // Runs whatever the outcome, including when the guard above has thrown.
                this.m_savingData = false;
            }
        }

        /// <summary>
        /// Restore data for selected range.
        /// </summary>
        /// <param name="fileName"> Name of the file from which to read. </param>
        /// <param name="setupFileName"> Name of the setup file from which to read.  </param>
        /// <param name="format"> Format of the file. </param>
        /// <param name="sources"> 
        /// A variable length parameter of SourceRecordsetRanges that identify the
        /// sources and records for which to read files.
        /// </param>
        public void RestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            try
            {
                if (this.m_restoringData)
                {
                    throw new InvalidOperationException("Restore data already in progress");
                }
                this.m_restoringData = true;
                // Restoring on the source stays set for the whole call and is cleared in finally
                // alongside the guard flag.
                this.source.Restoring = true;

                if (sources.Length > 1)
                {
                    throw new ArgumentException("Invalid source of acquisition data");
                }

                bool needToRestart;
                // Data is read only after SuspendSystem reports success, that is, when no analysis
                // is running or the running one has stopped.
                if (this.SuspendSystem(out needToRestart))
                {
                    this.InternalRestoreData(fileName, setupFileName, format, sources);
                }
                else
                {
                    // Reached when the stop wait returns false, so no file is opened.
                    throw new InvalidOperationException("Unable to stop system");
                }
            }
            finally
            {
                this.m_restoringData = false;
                this.source.Restoring = false;
            }
        }

        public object[] GetHWInventoryVersion()
        {
            // Always returns null.
            return null;
        }

        public string[] GetHWInventoryVersionStrings()
        {
            // Always returns null.
            return null;
        }

        public bool CanSaveData(Identifier idSource)
        {
            // Reports true for any source id; the actual checks happen later in InternalSaveData.
            return true;
        }

        /// <summary>
        /// Dispose of internal resources.
        /// </summary>
        public void Dispose()
        {
            if (this.source != null)
            {
                // Disposing and then nulling the field makes a second Dispose do nothing;
                // afterwards AcquisitionSource returns null.
                this.source.Dispose();
                this.source = null;
            }
        }

        /// <summary>
        /// Gets the product code.
        /// </summary>
        /// <param name="nomenclature">
        /// When this method returns, contains the product nomenclature.  
        /// This parameter is passed uninitialized. 
        /// </param>
        /// <returns> true when successful; otherwise false. </returns>
        public bool GetProductNomenclature(out string nomenclature)
        {
            // Returns the value captured in Initialize, or an empty string before that; the result
            // is always true.
            nomenclature = this.productNomenclature;
            return true;
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <param name="serial">
        /// When this method returns, contains the serial number.  
        /// This parameter is passed uninitialized. 
        /// </param>
        /// <returns> true when successful; otherwise false. </returns>
        public bool GetSerialNumber(out string serial)
        {
            serial = this.serialNumber;
            return true;
        }

        /// <summary>
        /// Gets the option mask.
        /// </summary>
        /// <param name="optionMaskObject">
        /// When this method returns, contains the option mask object.  
        /// This parameter is passed uninitialized. 
        /// </param>
        /// <returns> true when successful; otherwise false. </returns>
        public bool GetOptionMask(out object optionMaskObject)
        {            
            optionMaskObject = this.optionMask;
            return true;
        }

        public StatusBar CreateStatusBar(Identifier id)
        {            
            // Each call replaces the stored status bar, so later RegisterAnalysis calls update
            // only the newest one.
            this.statusBar = new SourceStatusBar(this, id);
            return this.statusBar;
        }

        /// <summary>
        /// Default Center Frequency
        /// </summary>
        public double CF
        {
            get
            {
                return this.m_defaultCF;
            }
        }

        /// <summary>
        /// Default Span
        /// </summary>
        public double Span
        {
            get
            {
                return this.m_defaultSpan;
            }
        }

        /// <summary>
        /// The acquisition source
        /// </summary>
        public IAcqSource AcquisitionSource
        {
            get
            {
                return this.source;
            }
        }

        private void RestoreTIQ(string tiqFileName, string setupFileName, params SourceRecordsetRange[] sources)
        {
        }

        private bool SuspendSystem(out bool needToRestart)
        {
            needToRestart = false;
            bool success = true;
            IAnalysis analysis = this.source.RegisteredAnalysis;

            // A stop is requested only while the registered analysis is running. With no analysis,
            // or with one already stopped, success stays true and needToRestart stays false.
            if (this.source != null && analysis != null && analysis.SystemParameters.Run.Value)
            {
                StopWaiter stopWaiter = new StopWaiter();
                // Aborts the run and waits with a limit of 60000 for it to stop; the result
                // becomes the return value and decides whether the restore goes ahead.
                success = stopWaiter.AbortAndWaitForStop
                          (
                            analysis.SystemParameters,
                            60000,
                            false
                          );
                // Marks that the run was active before the stop, so a caller could resume it with
                // RestartSystem.
                needToRestart = true;
            }
            return success;
        }

        private void RestartSystem()
        {
            if (this.source != null && this.source.RegisteredAnalysis != null)
            {
                // Setting Run back to true resumes acquisition on the registered analysis.
                this.source.RegisteredAnalysis.SystemParameters.Run.Value = true;
            }
        }

        /// <summary>
        /// Adds or removes a global source status condition.
        /// </summary>
        private void GlobalStatusCondition(int errorNum, bool add)
        {
            // Overload that adds or removes the condition with no extra message.
            this.GlobalStatusCondition(errorNum, add, null);
        }

        /// <summary>
        /// Adds or removes a global source status condition.
        /// </summary>
        private void GlobalStatusCondition(int errorNum, bool add, string additionalMsg)
        {
            // The interface comes from the source's registered analysis. It is cached once found,
            // and a null result is looked up again on the next call.
            if (this.m_statusConditions == null)
            {
                this.m_statusConditions = source.RegisteredAnalysis.SystemParameters.StatusManager.GetInterfaceForSourceConditions(Identifier.Empty);
            }

            if (this.m_statusConditions != null)
            {
                if (add)
                {
                    // The optional message travels with the condition number; the three-argument
                    // overload passes null here.
                    this.m_statusConditions.AddStatusCondition(errorNum, additionalMsg);
                }
                else
                {
                    this.m_statusConditions.RemoveStatusCondition(errorNum);
                }
            }
        }

        private void InternalSaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            if (sources.Length > 1)
            {
                throw new ArgumentException("Invalid source of acquisition data");
            }
            // Data must exist and the single range must name this source's ID; otherwise there is
            // nothing of this source to save.
            if (this.source == null || this.source.DataSrc == null || sources[0].SourceId != this.source.ID)
            {
                throw new ArgumentException("There is no acquisition data");
            }
            // The data source must also implement ISaveIQData; any other data source is reported
            // as an internal error.
            ISaveIQData saver = this.source.DataSrc as ISaveIQData;
            if (saver == null)
            {
                throw new InvalidOperationException("Internal error");
            }

            // TIQ is the default, so Internal format and an Export with an unrecognized extension
            // both write TIQ through the data file. For example "run.csv" upper-cases to ".CSV"
            // and selects CSV, while "run.mat" picks the file writer and leaves the format as TIQ.
            SaveFormat saveFormat = SaveFormat.TIQ;
            bool useVSAFileWriter = false;
            switch (format)
            {
                case DataFormat.Export:
                    {
                        string ext = Path.GetExtension(fileName);
                        if (ext.ToUpper() == ".CSV")
                        {
                            saveFormat = SaveFormat.CSV;
                        }
                        else if (ext.ToUpper() == ".MAT")
                        {
                            useVSAFileWriter = true;
                        }
                        break;
                    }
                case DataFormat.Legacy:
                    // The legacy format is rejected before any status condition is raised or any
                    // file is opened.
                    throw new InvalidOperationException("iqt file save not supported");
                case DataFormat.Internal:
                    break;
            }

            // Condition 2019 is raised for the length of the save and removed in finally, so it is
            // cleared even when the writer throws.
            this.GlobalStatusCondition(2019, true);
            try
            {
                if (useVSAFileWriter)
                {
                    this.InternalSaveDataUsingVSAFileWriter(saver, fileName, setupFileName, saveFormat, sources);
                }
                else
                {
                    this.InternalSaveDataUsingDataFile(saver, fileName, setupFileName, saveFormat, sources);
                }
            }
            finally
            {
                this.GlobalStatusCondition(2019, false);
            }
        }

        private void InternalSaveDataUsingDataFile
        (
            ISaveIQData saver,
            string fileName,
            string setupFileName,
            SaveFormat format,
            params SourceRecordsetRange[] sources
        )
        {
            RSA6100DataFile df = null;
            try
            {
                // The setup file name is assigned before OpenWrite so it is in place when the file
                // is opened.
                df = new RSA6100DataFile();
                df.SetupFile = setupFileName;
                // A failed open throws, and the finally block still closes and disposes the data
                // file.
                if (!df.OpenWrite(fileName, format))
                {
                    throw new InvalidOperationException("Unable to open: " + fileName + " for save");
                }
                saver.Save(df, format, sources);
            }
            finally
            {
                if (df != null)
                {
                    // Close comes before Dispose, on both success and failure.
                    df.Close();
                    df.Dispose();
                }
            }
        }

        private void InternalSaveDataUsingVSAFileWriter
        (
            ISaveIQData saver,
            string fileName,
            string setupFileName,
            SaveFormat format,
            params SourceRecordsetRange[] sources
        )
        {
            DSPLWrapper.VSAFileWriterWrapper writer = null;
            try
            {
                // Any file posing as a .mat qualifies at this point
                // as a MATLAB file.
                writer = new DSPLWrapper.VSAFileWriterWrapper(fileName);
                // The same ISaveIQData.Save entry point receives the file writer instead of a data
                // file, together with the unchanged format.
                saver.Save(writer, format, sources);
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }

        private void InternalRestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
        {
            // Only the Internal format can be restored; Export and Legacy are rejected before any
            // file is examined.
            if (format != DataFormat.Internal)
            {
                throw new ArgumentException("The " + format + " file format is not supported");
            }
            if (sources.Length > 1)
            {
                throw new ArgumentException("Invalid source of acquisition data");
            }
            // Same preconditions as saving: data must exist and the range must name this source.
            if (this.source == null || this.source.DataSrc == null || sources[0].SourceId != this.source.ID)
            {
                throw new ArgumentException("There is no acquisition data");
            }
            // The data source must implement IRestoreIQData for any restore to happen.
            IRestoreIQData restorer = this.source.DataSrc as IRestoreIQData;
            if (restorer == null)
            {
                throw new InvalidOperationException("Internal error");
            }

            // Condition 2020 marks the restore in progress and is removed in finally, even when
            // format detection or reading fails.
            this.GlobalStatusCondition(2020, true);
            try
            {
                // The reader is picked from the file itself rather than from the format argument,
                // which by this point is always Internal.
                RestoreDataFormats rdf = this.DetermineFileFormat(fileName);
                switch (rdf)
                {
                    case RestoreDataFormats.TIQ:
                        this.InternalRestoreUsingDataFile(restorer, fileName, setupFileName, SaveFormat.TIQ, sources);
                        break;
                    case RestoreDataFormats.Scope:
                        // Scope waveform files go through the waveform reader; the TIQ format
                        // passed here is not given to the restorer on that path.
                        this.InternalRestoreUsingScopeReader(restorer, fileName, setupFileName, SaveFormat.TIQ, sources);
                        break;
                    case RestoreDataFormats.Unknown:
                        // Neither the data file extension nor the waveform reader recognized the
                        // file.
                        throw new ArgumentException("File format not supported");
                }
            }
            finally
            {
                this.GlobalStatusCondition(2020, false);
            }
        }

        private void InternalRestoreUsingDataFile
        (
            IRestoreIQData restorer,
            string fileName,
            string setupFileName,
            SaveFormat format,
            params SourceRecordsetRange[] sources
        )
        {
            RSA6100DataFile df = null;
            try
            {
                df = new RSA6100DataFile();
                df.SetupFile = setupFileName;
                // OpenRead takes no format argument; the restorer then receives the TIQ format
                // chosen by the caller.
                if (!df.OpenRead(fileName))
                {
                    throw new InvalidOperationException("Unable to open: " + fileName);
                }
                restorer.Restore(df, format, sources);
            }
            finally
            {
                if (df != null)
                {
                    df.Close();
                    df.Dispose();
                }
            }
        }

        private void InternalRestoreUsingScopeReader
        (
            IRestoreIQData restorer,
            string fileName,
            string setupFileName,
            SaveFormat format,
            params SourceRecordsetRange[] sources
        )
        {
            Beltara.Scope.WaveformIO.INormalizedVector data = null;
            try
            {
                // Whatever the reader returns is cast to a normalized vector; a null or any other
                // type becomes null and raises the error below.
                data = Beltara.Scope.WaveformIO.Reader.Read(fileName) as Beltara.Scope.WaveformIO.INormalizedVector;
                if (data == null)
                {
                    throw new InvalidOperationException("Unable to recall waveform data");
                }
                // This overload takes the vector and the ranges with no format, unlike the data
                // file path.
                restorer.Restore(data, sources);
            }
            finally
            {
                if (data != null)
                {
                    // The vector is disposed after Restore returns or throws.
                    data.Dispose();
                }
            }
        }

        private RestoreDataFormats DetermineFileFormat(string fileName)
        {
            RestoreDataFormats retVal = RestoreDataFormats.Unknown;
            string ext = Path.GetExtension(fileName);
            // The extension is compared case-sensitively with "." plus the data file extension,
            // unlike the upper-cased check used when saving, so an extension differing only in
            // case goes on to the waveform check.
            if (ext == "." + RSA6100DataFile.FileExtension)
            {
                retVal = RestoreDataFormats.TIQ;
            }
            else if
            (
                Beltara.Scope.WaveformIO.Reader.Identify(fileName) !=
                Beltara.Scope.WaveformIO.FileType.Unknown
            )
            {
                retVal = RestoreDataFormats.Scope;
            }
            return retVal;
        }
    }
}
