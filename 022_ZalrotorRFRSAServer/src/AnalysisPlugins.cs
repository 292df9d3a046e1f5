/*
 * Keeps the server's registry of analysis plugins. Discovery loads analysis factories and records,
 * for each analysis type, its configuration and the measurement views it supports. CreateAnalysis
 * then builds instances on request and tracks them by Identifier together with their connected
 * acquisition sources. Creation takes two steps: CreateAnalysis registers, indexes and initializes
 * an instance, and FinishCreateAnalysis restores persisted state or marks the plugin pending until
 * a later plugin Restore completes it. Measurements are added and removed through the analysis
 * with callbacks into this class that initialize, persist, restore and dispose them and keep
 * markers and system parameters in step. Save, Restore, Default and Export map a SaveSubset to one
 * action and hand it to AnalysisPluginArchive or to the active analysis.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.Collections.Generic;

using System;
using Zalrotor.RF.RSA.Shared;
using System.Diagnostics;
using RSAError = Zalrotor.RF.RSA.Shared.Error;



namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The factory, plugin and source tables are ListDictionary collections guarded by their
    /// SyncRoot. Most reads copy what they need under that lock and work on the copy after the lock
    /// is released.
    /// </summary>
    public class AnalysisPlugins : RemotableObject, IAnalysisPluginsInternal
    {
        #region Private Properties
        /// <summary>
        /// Maps each analysis type string to the factory that reported it. One factory appears
        /// under several keys when it supports several types.
        /// </summary>
        ListDictionary m_factories;
        /// <summary>
        /// Holds one _AnalysisMeasurementsInformation per discovered analysis type, in discovery
        /// order. Lookups scan it linearly by AnalysisType.
        /// </summary>
        ArrayList m_availableAnalyses;
        /// <summary>
        /// Maps an analysis Identifier to its Plugin. The entry exists from the index assignment in
        /// CreateAnalysis until RemoveAnalysis or a creation failure removes it.
        /// </summary>
        ListDictionary m_instantiatedPlugins;
        /// <summary>
        /// Maps an analysis Identifier to an ArrayList of the acquisition sources connected to it.
        /// CreateAnalysis adds the entry only after measurement state has been created, so its
        /// presence also tells the failure path that DisposeState is due.
        /// </summary>
        ListDictionary m_connectedSources;
        /// <summary>
        /// Element type passed to ArrayList.ToArray, so source snapshots come back as
        /// IAcquisitionSourceInternal[] rather than object[].
        /// </summary>
        Type m_typeOfSourceArray;
        OutputPlugins m_outputPlugins;
        IRSASystem m_system;
        AnalysisPluginStateCreateDelegate m_creationHook;
        /// <summary>
        /// Identifier of the analysis that SaveSelected, RestoreSelected, Export and Unpersist
        /// treat as the active one.
        /// </summary>
        Identifier m_activeAnalysis;
        /// <summary>
        /// Path handed to the archive for persisting and restoring. When it is null, Persist writes
        /// nothing and Unpersist reads nothing and reports false.
        /// </summary>
        string m_persistFile;
        /// <summary>
        /// Scratch list reused by GetNewAnalysisIndex. It is cleared at each use, so it carries no
        /// state between calls.
        /// </summary>
        List<long> m_currentIndexes;
        IMeasurementPlugins m_measurements;
        /// <summary>
        /// Created once in Initialize and passed to each IAnalysisInternal add or remove call as
        /// the callback that runs FinishMeasurementCreation or FinishMeasurementRemoval.
        /// </summary>
        AddRemoveMeasurement m_finishCreateDelegate;
        AddRemoveMeasurement m_finishRemoveDelegate;
        #endregion

        #region Constructor 
        /// <summary>
        /// Passes a null persist file, so Initialize takes the path from the system's "persistFile"
        /// subsystem object when one is present.
        /// </summary>
        public AnalysisPlugins(IRSASystem system)
        {
            Initialize(system, null);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Loads every type matching CriteriaType from the default plugin path. LoadPluginTypes
        /// returns one array per criteria type, so types[0] holds the IAnalysisFactory
        /// implementations.
        /// </summary>
        public void DoDiscovery(IAcquisitionSourceInformation[] sources, OutputPlugins outputs,
            IMeasurementPlugins measurements)
        {
            PluginManager.PluginPath = GetPluginPath();
            Type[][] types = PluginManager.LoadPluginTypes(new Type[] { CriteriaType });
            DoDiscovery(types[0], sources, outputs, measurements);
        }

        /// <summary>
        /// A null factory list leaves the registry unchanged, and the measurement and output
        /// references are then not stored either.
        /// </summary>
        public void DoDiscovery(Type[] factories, IAcquisitionSourceInformation[] sources, 
            OutputPlugins outputs, IMeasurementPlugins measurements)
        {
            if (factories == null)
            {
                return;
            }

           
            
            object factoryObject;
            AnalysisException exception;

            lock (this)
            {
                // These are stored before any factory is added because AddToAvailableAnalyses
                // reads m_measurements to build each type's measurement views. With m_measurements
                // null, types are registered without views.
                m_measurements = measurements;
                m_outputPlugins = outputs;
                foreach (Type type in factories)
                {
                    try
                    {
                        // A factory that cannot be constructed aborts the loop. Factories later in
                        // the array are not created, and those added earlier stay registered.
                        factoryObject = PluginManager.CreateInstance(type);
                    }
                    catch (Exception e)
                    {
                        exception = new AnalysisException("Cant create Analysis Factory", e);
                        throw exception;
                    }


                    // An object that does not implement IAnalysisFactory becomes null here, and
                    // AddAnalysisFactory skips it.
                    AddAnalysisFactory(factoryObject as IAnalysisFactory, sources, outputs);
                }
            }
        }

        public Type CriteriaType
        {
            get { return typeof(IAnalysisFactory); }
        }

        public IAnalysis GetAnalysisInstance(Identifier identifier)
        {
            Plugin plugin = GetPluginInstance(identifier);
            if (plugin != null)
            {
                return plugin.Analysis;
            }

            return null;
        }

        public IAnalysis GetAnalysisInstance(string analysisType, int index)
        {
            // Returns the analysis of the first instantiated plugin whose type and index both
            // match, or null.
            Plugin plugin = GetPluginInstance(analysisType, index);
            if (plugin != null)
            {
                return plugin.Analysis;
            }

            return null;
        }

        /// <summary>
        /// Returns null for an unknown analysis. Otherwise the analysis decides what an unknown
        /// measurementId yields.
        /// </summary>
        public IMeasurement GetMeasurement(Identifier analysisId, string measurementId)
        {
            Plugin plugin = GetPluginInstance(analysisId);
            if (plugin != null)
            {
                return plugin.Analysis.GetMeasurement(measurementId);
            }

            return null;
        }

        public IMeasurement GetMeasurement(string analysisType, int index, string measurementId)
        {
            Plugin plugin = GetPluginInstance(analysisType, index);
            if (plugin != null)
            {
                return plugin.Analysis.GetMeasurement(measurementId);
            }

            return null;
        }

        /// <summary>
        /// Returns the plugin's InternalState as the save target, or null for an unknown
        /// identifier.
        /// </summary>
        public ISaveTarget GetAnalysisSystemState(Identifier identifier)
        {
            Plugin plugin = GetPluginInstance(identifier);
            if (plugin != null)
            {
                return plugin.InternalState;
            }

            return null;
        }

        /// <summary>
        /// With a null measurementId the active measurement is used, meaning the one named by the
        /// analysis chain's requested primary view; otherwise the named measurement is used.
        /// Returns null when neither resolves.
        /// </summary>
        public string GetSaveTraceFileExtension(Identifier analysisId, string measurementId)
        {
            string extension = null;
            IMeasurementInternal measurement = null;

            if (measurementId == null)
            {
                measurement = GetActiveMeasurement(analysisId);
            }
            else
            {
                measurement = GetMeasurement(analysisId, measurementId) as IMeasurementInternal;
            }

            if (measurement != null)
            {
                extension = measurement.SaveTraceFileExtension;
            }

            return extension;
        }

        /// <summary>
        /// Only the active measurement, the one named by the chain's requested primary view, is
        /// consulted for the recall extension.
        /// </summary>
        public string GetRecallTraceFileExtension(Identifier analysisId)
        {
            string extension = null;
            IMeasurementInternal measurement = GetActiveMeasurement(analysisId);
            if (measurement != null)
            {
                extension = measurement.RecallTraceFileExtension;
            }

            return extension;
        }

        public RSAView CreateMeasurementView(Identifier analysisIdentifier,
            string measurementIdentifier, int viewIdentifier)
        {
            RSAView view = null;
            IAnalysisInternal analysis = GetAnalysisInstance(analysisIdentifier) as IAnalysisInternal;
            // An analysis whose registry entry does not list the measurement identifier yields
            // null without calling either plugin set.
            if (analysis != null && AnalysisSupportsMeasurement(analysis.Info.AnalysisType, measurementIdentifier))
            {
                try
                {
                    IMeasurement measurement = GetMeasurement(analysisIdentifier, measurementIdentifier);
                    if (measurement != null)
                    {
                        // Output plugins get the first chance to build the view. The measurement
                        // plugins are asked only when no view came back, for example when
                        // m_outputPlugins is null or returns null.
                        if (m_outputPlugins != null)
                        {
                            view = m_outputPlugins.CreateMeasurementView(measurement, viewIdentifier);
                        }

                        if (view == null && m_measurements != null)
                        {
                            view = m_measurements.CreateMeasurementView(measurement, viewIdentifier);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The failure is logged here and then rethrown to the caller.
                    m_system.Error.LogError("Cant create MeasurementView: " + ExceptionHelper.Message(exception));
                    view = null;
                    throw exception;
                }
            }

            return view;
        }

        public void Save(XmlWriter writer, SaveSubset saveWhat)
        {
            Plugin[] plugins;
            AnalysisPluginArchive ar;

            // GetSaveAction picks one action from the subset flags. A subset that resolves to
            // ExportResults or ExportSetup matches no case here and writes nothing.
            switch (GetSaveAction(saveWhat))
            {
                case SaveAction.Plugin:
                    // Takes a snapshot of the plugins with their Sources refreshed, so the archive
                    // sees current connections without holding the dictionary lock.
                    plugins = CopyPluginsCollection();
                    ar = new AnalysisPluginArchive(m_measurements);
                    ar.SavePlugins(m_persistFile, writer, plugins, saveWhat);
                    ar.Dispose();
                    break;
                case SaveAction.Trace:
                case SaveAction.Result:
                    SaveSelected(writer, saveWhat);
                    break;
            }
        }

        public void Restore(XmlReader reader, SaveSubset restoreWhat)
        {
            Plugin[] plugins;
            AnalysisPluginArchive ar;

            // Only Plugin and Trace are handled on restore. A subset that resolves to Result,
            // ExportResults or ExportSetup restores nothing.
            SaveAction action = GetSaveAction(restoreWhat);

            switch (action)
            {
                case SaveAction.Plugin:
                    plugins = CopyPluginsCollection();
                    ar = new AnalysisPluginArchive(m_measurements);
                    ar.RestorePlugins(reader, plugins, restoreWhat);
                    ar.Dispose();
                    // Plugins whose FinishCreateAnalysis could not restore state were flagged
                    // pending. Once the archive has restored them, their creation is completed
                    // here.
                    foreach (Plugin plugin in plugins)
                    {
                        if (plugin.PendingCreationComplete)
                        {
                            plugin.AnalysisCreationComplete();
                        }
                    }
                    break;
                case SaveAction.Trace:
                    RestoreSelected(reader, restoreWhat);
                    break;
            }
        }

        /// <summary>
        /// Defaulting is a restore with no reader, so the archive or the active analysis receives a
        /// null XmlReader.
        /// </summary>
        public void Default(SaveSubset defaultWhat)
        {
            Restore(null, defaultWhat);
        }

        public void Export(string fileName, SaveSubset exportWhat, ExportFormat format)
        {
            AnalysisPluginArchive ar;

            // Exports work on the active plugin only. Plugin, Trace and Result actions export
            // nothing.
            switch (GetSaveAction(exportWhat))
            {
                case SaveAction.ExportResults:
                    ar = new AnalysisPluginArchive(m_measurements);
                    ar.ExportSelected(ExportWhat.Results, format, fileName, GetActivePlugin());
                    ar.Dispose();
                    break;
                case SaveAction.ExportSetup:
                    ar = new AnalysisPluginArchive(m_measurements);
                    ar.ExportSelected(ExportWhat.Setup, format, fileName, GetActivePlugin());
                    ar.Dispose();
                    break;

            }
        }

        /// <summary>
        /// Three checks run in order. The type must be listed with Diagnostics set, else
        /// InvalidOperationException is thrown. A factory must be registered for it, else
        /// InvalidOperationException is thrown. A factory without IDiagnosticsAnalysisSupport
        /// counts as passing, and true is returned.
        /// </summary>
        public bool RunPOST(string analysisType)
        {
            bool foundAnalysis = false;

            lock (m_availableAnalyses.SyncRoot)
            {
                foreach (IAnalysisMeasurementsInformation info in m_availableAnalyses)
                {
                    if (analysisType == info.AnalysisType)
                    {
                        // An unknown type and a known non-diagnostics type both leave
                        // foundAnalysis false and lead to the exception below.
                        foundAnalysis = info.Diagnostics;
                        break;
                    }
                }
            }

            if (!foundAnalysis)
            {
                throw new InvalidOperationException("Calling RunPOST on non-Diagnostics Analysis");
            }

            IAnalysisFactory analysisFactory = null;
            lock (m_factories.SyncRoot)
            {
                analysisFactory = (IAnalysisFactory)m_factories[analysisType];
            }

            if (analysisFactory == null)
            {
                throw new InvalidOperationException("Invalid Analysis type");
            }

            IDiagnosticsAnalysisSupport diagnostics = analysisFactory as IDiagnosticsAnalysisSupport;
            if (diagnostics == null)
            {
                return true;
            }

            return diagnostics.RunPOST(analysisType);
        }

        public IAnalysisMeasurementsInformation GetAnalysisInformation(string analysisType)
        {
            IAnalysisMeasurementsInformation information = null;

            lock (m_availableAnalyses.SyncRoot)
            {
                foreach (IAnalysisMeasurementsInformation info in m_availableAnalyses)
                {
                    if (info.AnalysisType == analysisType)
                    {
                        // Returns a new AnalysisMeasurementsInformation built from the stored
                        // entry rather than the entry itself. Returns null when the type is
                        // unknown.
                        information = new AnalysisMeasurementsInformation(info);
                        break;
                    }
                }
            }

            return information;
        }
        #endregion

        #region Properties
        public IAnalysisMeasurementsInformation[] AvailableAnalyses
        {
            get
            {
                IAnalysisMeasurementsInformation[] availableAnalyses = null;
                lock (m_availableAnalyses.SyncRoot)
                {
                    // Each entry is rebuilt into a new AnalysisMeasurementsInformation while the
                    // list is locked, so the caller receives new objects, not the registry's
                    // entries.
                    availableAnalyses = new IAnalysisMeasurementsInformation[m_availableAnalyses.Count];
                    for (int i = 0; i < m_availableAnalyses.Count; i++)
                    {
                        availableAnalyses[i]
                            = new AnalysisMeasurementsInformation(m_availableAnalyses[i] as IAnalysisMeasurementsInformation);
                    }
                }

                return availableAnalyses;
            }
        }

        public Identifier[] InstantiatedAnalyses
        {
            get
            {
                Identifier[] identifiers;
                lock (m_instantiatedPlugins.SyncRoot)
                {
                    // The identifiers are copied under the lock, so later creations or removals do
                    // not change the returned array.
                    identifiers = new Identifier[m_instantiatedPlugins.Keys.Count];
                    m_instantiatedPlugins.Keys.CopyTo(identifiers, 0);
                }

                return identifiers;
            }
        }

        public Identifier ActiveAnalysis
        {
            get
            {
                lock (m_activeAnalysis)
                {
                    return m_activeAnalysis;
                }
            }

            set
            {
                lock (m_activeAnalysis)
                {
                    m_activeAnalysis = value;
                }
            }
            
        }


        #endregion

        #region IAnalysisPluginsInternal Members

        /// <summary>
        /// Creation runs in stages: factory lookup, construction, creation hook, registration with
        /// a new index, measurement state, source list, Initialize. A failure at the hook, state or
        /// Initialize stage sets message and skips the later stages. The block at the end then
        /// undoes whatever was registered and throws InvalidOperationException carrying the stage
        /// name and cause.
        /// </summary>
        public IAnalysisInternal CreateAnalysis(string analysisType, Identifier identifier,
            int defaultAnalysisIndex, RestoreInstructions restoreInstructions, string initParam)
        {
            // An identifier already in use returns the existing analysis when its type matches and
            // null when it holds another type. Nothing new is created in either case.
            Plugin plugin = GetPluginInstance(identifier);
            if (plugin != null)
            {
                if (plugin.Analysis.Info.AnalysisType == analysisType)
                {
                    return plugin.Analysis;
                }

                return null;
            }

            IAnalysisInternal analysis = null;
            IAnalysisFactory analysisFactory = null;

            string message = string.Empty;
            Exception innerException = null;

            lock (m_factories.SyncRoot)
            {
                analysisFactory = (IAnalysisFactory) m_factories[analysisType];
            }

            // An unregistered type, or a factory that returns null, makes the method return null
            // rather than throw.
            if (analysisFactory != null)
            {
                try
                {
                    analysis = analysisFactory.CreateAnalysis(analysisType, initParam);
                }
                catch (Exception exception)
                {
                    // Factory failures are wrapped before anything is registered, so nothing needs
                    // undoing.
                    throw new InvalidOperationException("CreateAnalysis error", exception);
                }

                if (analysis != null)
                {
                    analysis.SetIdentifier(identifier);
                    IAnalysisParameters analysisSystemParameters = null;
                    try
                    {
                        if (m_creationHook != null)
                        {
                            // The hook supplies the system parameters. Without a hook the plugin
                            // is created with null parameters.
                            analysisSystemParameters = m_creationHook(m_system, analysis);
                        }
                    }
                    catch (Exception exception)
                    {
                        innerException = exception;
                        message = "CreationHook error";
                    }

                    if (message == string.Empty)
                    {
                        plugin = new Plugin(analysis, analysisSystemParameters);
                        lock (m_instantiatedPlugins.SyncRoot)
                        {
                            // The index is chosen and the plugin added under one hold of the lock,
                            // so a concurrent creation sees this plugin's index when it picks its
                            // own.
                            int index = GetNewAnalysisIndex(analysis.Info.AnalysisType, defaultAnalysisIndex, restoreInstructions);
                            plugin.Analysis.SetIndex(index);
                            plugin.Analysis.SetSystemParameters(analysisSystemParameters);

                            m_instantiatedPlugins.Add(identifier, plugin);
                        }

                        if (m_measurements != null)
                        {
                            try
                            {
                                // If this throws, the plugin is in the dictionary but the source
                                // list was never added. The failure path then removes the plugin
                                // and skips DisposeState.
                                m_measurements.CreateState(identifier);
                            }
                            catch (Exception exception)
                            {
                                innerException = exception;
                                message = "MeasurementFactory CreateState error";
                            }
                        }
                    }

                    if (message == string.Empty)
                    {
                        // The source list is made only after the measurement state exists. The
                        // failure path below removes the plugin and this entry.
                        lock (m_connectedSources.SyncRoot)
                        {
                            m_connectedSources.Add(identifier, new ArrayList());
                        }

                        try
                        {
                            analysis.Initialize();
                        }
                        catch (Exception exception)
                        {
                            innerException = exception;
                            message = "Analysis Initialize error";
                        }
                    }

                    // message is non-empty only when one stage failed. Its text names the stage,
                    // and innerException carries the cause.
                    if (message != string.Empty)
                    {
                        lock (m_instantiatedPlugins.SyncRoot)
                        {
                            if (m_instantiatedPlugins.Contains(identifier))
                            {
                                m_instantiatedPlugins.Remove(identifier);
                            }
                        }

                        // stateCreated is inferred from the source-list entry, which exists only
                        // once the CreateState stage has passed.
                        bool stateCreated = false;
                        lock (m_connectedSources.SyncRoot)
                        {
                            if (m_connectedSources.Contains(identifier))
                            {
                                m_connectedSources.Remove(identifier);
                                stateCreated = true;
                            }
                        }

                        // The analysis is disposed before its measurement state. A DisposeState
                        // failure is only logged, so the original error is still the one thrown.
                        analysis.Dispose();

                        if (stateCreated && m_measurements != null)
                        {
                            try
                            {
                                m_measurements.DisposeState(identifier);
                            }
                            catch (Exception e)
                            {
                                m_system.Error.LogError(new RSAError(e));
                            }
                        }

                        throw new InvalidOperationException(message, innerException);
                    }
                }
            }

            return analysis;
        }

        /// <summary>
        /// Returns true when the plugin exists and Unpersist finished without throwing, whether or
        /// not anything was actually restored.
        /// </summary>
        public bool FinishCreateAnalysis(Identifier identifier, RestoreInstructions restoreInstructions)
        {
            bool success = false;
            Plugin plugin = null;

            lock (m_instantiatedPlugins.SyncRoot)
            {
                if (m_instantiatedPlugins.Contains(identifier))
                {
                    plugin = (Plugin)m_instantiatedPlugins[identifier];
                }
            }

            bool restoredState = false;
            try
            {
                if (plugin != null)
                {
                    // Unpersist reports true only for a full unpersist, or for a clone whose
                    // source plugin exists, and only when a persist file is set.
                    restoredState = Unpersist(plugin,
                        restoreInstructions.TypeOfRestore,
                        restoreInstructions.CloneAnalysisId,
                        SaveSubset.All);

                    success = true;
                }

            }

            catch (Exception e)
            {
                success = false;
                m_system.Error.LogError(new RSAError(e));
            }
            finally
            {
                // A plugin whose state was restored completes creation at once. Any other existing
                // plugin, including one whose restore threw, is marked pending and completed later
                // by a plugin Restore.
                if (restoredState)
                {
                    plugin.AnalysisCreationComplete();
                }
                else if (plugin != null)
                {
                    // Set pending creation complete, so if the persist/unpersist 
                    // is complete later, we know we need to call the Analysis Creation Complete 
                    plugin.PendingCreationComplete = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Cleanup runs in order: persist the setup, dispose the plugin, dispose the measurement
        /// state, drop the dictionary entries. Each of the first three steps is wrapped, so a
        /// failure is logged and the remaining steps still run.
        /// </summary>
        public void RemoveAnalysis(Identifier identifier, SaveType saveType)
        {
            Plugin plugin = GetPluginInstance(identifier);
            if (plugin != null)
            {
                try
                {
                    // Persist acts only for SaveType.FullPersist with a persist file set. Other
                    // save types go straight to disposal.
                    Persist(plugin, saveType, SaveSubset.Setup);
                }
                catch (Exception e)
                {
                    m_system.Error.LogError(new RSAError(e));
                }
            }

            try
            {
                plugin.Dispose();
            }
            catch (Exception e)
            {
                m_system.Error.LogError(new RSAError(e));
            }


            try
            {
                if (m_measurements != null)
                {
                    m_measurements.DisposeState(identifier);
                }
            }
            catch (Exception e)
            {
                m_system.Error.LogError(new RSAError(e));
            }

            lock (m_instantiatedPlugins.SyncRoot)
            {
                // ListDictionary.Remove does nothing for a key that is not present, so an
                // identifier that was never instantiated passes through here quietly.
                m_instantiatedPlugins.Remove(identifier);
            }

            lock (m_connectedSources.SyncRoot)
            {
                if (m_connectedSources.Contains(identifier))
                {
                    m_connectedSources.Remove(identifier);
                }
            }
        }

        /// <summary>
        /// Returns the new measurement's ID, or null when the measurement cannot be created or
        /// IAnalysisInternal.AddMeasurement throws. That exception is logged, not rethrown.
        /// </summary>
        public Identifier AddMeasurement(Identifier analysisId, MeasurementAddRemoveRequest request, bool makePrimary)
        {
            Identifier newMeasurementIdentifier = null;

            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            // The request names a measurement view, and only its measurement part is used to
            // choose what to create.
            string measurementId = MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);
            IMeasurementInternal measurement = CreateMeasurement(analysis, measurementId);
            if (measurement != null)
            {
                // The measurement joins the analysis's system parameters before the analysis
                // itself receives it.
                AddMeasurementToSystemParameters(analysisId, measurement);

                try
                {
                    // m_finishCreateDelegate is the callback that runs FinishMeasurementCreation,
                    // which initializes the measurement, registers its markers and restores its
                    // saved settings.
                    analysis.AddMeasurement(measurement, m_finishCreateDelegate, makePrimary, request.Defaulting);

                    newMeasurementIdentifier = measurement.ID;
                }
                catch (Exception e)
                {
                    m_system.Error.LogError("Exception in IAnalysisInternal.AddMeasurement: " + ExceptionHelper.Message(e));
                }
            }

            return newMeasurementIdentifier;
        }

        /// <summary>
        /// Returns the removed measurement's ID, or null when the analysis is unknown or the
        /// removal throws.
        /// </summary>
        public Identifier RemoveMeasurement(Identifier analysisId, MeasurementAddRemoveRequest request)
        {
            Identifier removedMeasurementIdentifier = null;

            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            if (analysis != null)
            {
                IMeasurementInternal measurement = null;
                try
                {
                    string measurementId = MeasurementViewParser.MeasurementIdentifier(request.MeasurementView);
                    // The measurement is looked up before removal so its ID can still be read and
                    // markers and system parameters can be updated afterwards.
                    measurement = analysis.GetMeasurement(measurementId);

                    analysis.RemoveMeasurement(request, m_finishRemoveDelegate);

                    removedMeasurementIdentifier = measurement.ID;
                }
                catch (Exception e)
                {
                    m_system.Error.LogError("Exception in IAnalysisInternal.RemoveMeasurement: " + ExceptionHelper.Message(e));
                }

                // Marker and parameter cleanup run even after a logged failure. A null measurement
                // makes the marker step return at once.
                AddRemoveMeasurementForMarkers(analysisId, measurement, false);
                RemoveMeasurementFromSystemParameters(analysisId, measurement);
            }

            return removedMeasurementIdentifier;
        }

        /// <summary>
        /// Connection runs in order. The analysis connects the source, the archive restores that
        /// source's saved settings (falling back to defaults if that throws), the source's data
        /// sources go into system parameters, and the source is recorded in the connected list.
        /// </summary>
        public void ConnectAcquisitionSource(Identifier analysisId, IAcquisitionSourceInternal source)
        {
            Plugin plugin = null;

            lock (m_instantiatedPlugins.SyncRoot)
            {
                if (m_instantiatedPlugins.Contains(analysisId))
                {
                    plugin = (Plugin)m_instantiatedPlugins[analysisId];
                }
            }

            if (plugin != null)
            {
                plugin.Analysis.ConnectAcquisitionSource(source);

                AnalysisPluginArchive ar = new AnalysisPluginArchive(m_measurements);
                try
                {
                    ar.UnpersistSource(plugin, source);
                }
                catch (Exception e)
                {
                    m_system.Error.LogError(new RSAError(e));
                    ar.DefaultSource(plugin, source);
                }
                finally
                {
                    ar.Dispose();

                }

                ConnectSourceToSystemParameters(analysisId, source);
                AddRemoveConnectedSources(analysisId, source, true);
            }
        }

        /// <summary>
        /// Source settings are persisted before the analysis disconnects the source, while the
        /// analysis still holds it. A persist failure is logged, and the disconnection still
        /// happens.
        /// </summary>
        public void DisconnectAcquisitionSource(Identifier analysisId, IAcquisitionSourceInternal source)
        {
            Plugin plugin = null;

            lock (m_instantiatedPlugins.SyncRoot)
            {
                if (m_instantiatedPlugins.Contains(analysisId))
                {
                    plugin = (Plugin)m_instantiatedPlugins[analysisId];
                }
            }

            if (plugin != null)
            {
                AnalysisPluginArchive ar = new AnalysisPluginArchive(m_measurements);
                try
                {
                    ar.PersistSource(plugin, source);
                }
                catch (Exception e)
                {
                    m_system.Error.LogError(new RSAError(e));
                }
                finally
                {
                    ar.Dispose();
                }

                plugin.Analysis.DisconnectAcquisitionSource(source);
                AddRemoveConnectedSources(analysisId, source, false);
            }
        }

        /// <summary>
        /// Write-only hook that CreateAnalysis calls to build the system parameters of each new
        /// analysis.
        /// </summary>
        public AnalysisPluginStateCreateDelegate PluginStateCreate
        {
            set { m_creationHook = value; }
        }

        public void NewPrimaryMeasurement(Identifier analysisId, string primaryMeasurementIdentifier)
        {
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;

            if (analysis != null)
            {
                foreach (IMeasurementInternal measurement in analysis.Measurements)
                {
                    if (measurement.Type.MeasurementIdentifier == primaryMeasurementIdentifier)
                    {
                        return;
                    }
                }
            }
        }
        #endregion

        #region IAnalysisPlugins Members

        /// <summary>
        /// Each entry is cast to _AnalysisMeasurementsInformation, the type AddToAvailableAnalyses
        /// stores. Returns null for an unknown type.
        /// </summary>
        public IAnalysisConfiguration GetConfiguration(string analysisType)
        {
            IAnalysisConfiguration config = null;

            lock (m_availableAnalyses.SyncRoot)
            {
                foreach (_AnalysisMeasurementsInformation info in m_availableAnalyses)
                {
                    if (info.AnalysisType == analysisType)
                    {
                        config = info.Configuration;
                        break;
                    }
                }
            }

            return config;
        }

        #endregion

        #region RemotableObject Members

        /// <summary>
        /// The factory of each dictionary entry is disposed. A factory registered under several
        /// analysis types is reached once per type.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // dispose all the factories
            IAnalysisFactory factory = null;
            foreach (DictionaryEntry entry in m_factories)
            {
                factory = entry.Value as IAnalysisFactory;
                if (factory != null)
                {
                    factory.Dispose();
                }
            }
        }

        #endregion

        #region Private Methods 
        /// <summary>
        /// An explicit persistFile takes precedence. Otherwise the path comes from the system's
        /// "persistFile" subsystem object, and it stays null when neither exists.
        /// </summary>
        void Initialize(IRSASystem system, string persistFile)
        {
            m_factories = new ListDictionary();
            m_availableAnalyses = new ArrayList();
            m_instantiatedPlugins = new ListDictionary();
            m_connectedSources = new ListDictionary();
            m_typeOfSourceArray = typeof(IAcquisitionSourceInternal);
            m_system = system;
            m_activeAnalysis = Identifier.Empty;
            m_currentIndexes = new List<long>();
            m_persistFile = null;

            if (persistFile != null)
            {
                m_persistFile = persistFile;
            }
            else if (
                system != null &&
                system.SubsystemObjects != null &&
                system.SubsystemObjects.Contains("persistFile"))
            {
                m_persistFile = (string)system.SubsystemObjects["persistFile"];
            }

            m_finishCreateDelegate = new AddRemoveMeasurement(FinishMeasurementCreation);
            m_finishRemoveDelegate = new AddRemoveMeasurement(FinishMeasurementRemoval);
        }

        /// <summary>
        /// Builds the registry entry for one analysis type. With a measurement set, it copies
        /// defaults and compatible source types from the type's configuration into info, adds each
        /// configured view that the measurement set also offers, then adds output-plugin views for
        /// measurements already present, and freezes the view list. Without a measurement set, the
        /// entry is stored with no views.
        /// </summary>
        void AddToAvailableAnalyses(IAnalysisInformation info, OutputPlugins outputs)
        {
            _AnalysisMeasurementsInformation availableAnalysis = new _AnalysisMeasurementsInformation(info);

            // get measurement view information from the measurement factory
            if (m_measurements != null)
            {
                if (availableAnalysis.Configuration.DefaultAnalysis)
                {
                    // The default flags are written both to the registry entry and to the
                    // factory's own info object.
                    availableAnalysis.SetDefault(availableAnalysis.Configuration.DefaultSourceTypes);
                    info.Default = true;
                    info.DefaultSourceTypes = availableAnalysis.Configuration.DefaultSourceTypes;
                }

                IMeasurementViewInformation[] analysisMeasurements = availableAnalysis.Configuration.AssignedMeasurementViews;
                availableAnalysis.CompatibleSourceTypes = availableAnalysis.Configuration.AcqSourceTypes;
                info.CompatibleSourceTypes = availableAnalysis.Configuration.AcqSourceTypes;
                if (analysisMeasurements != null)
                {
                    IMeasurementViewInformation[] factoryMeasViews = m_measurements.AvailableMeasurementViews;
                    foreach (IMeasurementViewInformation inform in analysisMeasurements)
                    {
                        // A configured view that the measurement set does not offer comes back
                        // null, and AddMeasurementViewInformation ignores it.
                        IMeasurementViewInformation foundView = MeasurementViewAvailable(inform, factoryMeasViews);
                        availableAnalysis.AddMeasurementViewInformation(foundView, inform.Default, inform.Category);
                    }
                }

                if (outputs != null)
                {
                    foreach (IMeasurementViewInformation inform in outputs.AvailableMeasurementViews)
                    {
                        // Output views are considered only for measurements already added and only
                        // when the configuration also lists that view. With configured view (M1,
                        // 2) and output view (M1, 2), the output's information replaces the
                        // earlier entry and keeps the configured default and category.
                        if (availableAnalysis.ContainsMeasurement(inform.MeasurementIdentifier))
                        {
                            IMeasurementViewInformation foundView = MeasurementViewAvailable(inform, analysisMeasurements);
                            if (foundView != null)
                            {
                                availableAnalysis.AddMeasurementViewInformation(inform, foundView.Default, foundView.Category);
                            }
                        }
                    }
                }


                // After this the working list is released, so ContainsMeasurement on this entry
                // returns false from then on.
                availableAnalysis.DoneAddingMeasurementViews();
            }

            m_availableAnalyses.Add(availableAnalysis);
        }

        /// <summary>
        /// Initializes the factory with the system and sources, then registers it under each
        /// analysis type it reports.
        /// </summary>
        void AddAnalysisFactory(IAnalysisFactory factory, IAcquisitionSourceInformation[] sources,
            OutputPlugins outputs)
        {
            if (factory != null)
            {
                IAnalysisInformation[] analyses;
                try
                {
                    if (sources == null)
                    {
                        // Factories receive an empty array instead of null when no sources were
                        // given.
                        sources = new IAcquisitionSourceInformation[0];
                    }
                    factory.Initialize(m_system, sources);
                    analyses = factory.SupportedAnalyses;
                }
                catch (Exception e)
                {
                    AnalysisException analysisException = new AnalysisException("Problem initializing analysis factory", e);
                    throw analysisException;
                }


                // add measurement descriptions
                if (analyses != null)
                {
                    foreach (IAnalysisInformation info in analyses)
                    {
                        // ListDictionary.Add throws on an existing key, so a second factory
                        // reporting the same analysis type stops discovery at that point.
                        m_factories.Add(info.AnalysisType, factory);
                        AddToAvailableAnalyses(info, outputs);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a plugin to the persist file only for FullPersist when a persist file is set. The
        /// plugin's Sources are refreshed first so the archive records its current connections.
        /// </summary>
        void Persist(Plugin savePlugin, SaveType saveType, SaveSubset saveWhat)
        {
            switch (saveType)
            {
                case SaveType.FullPersist:
                    if (m_persistFile != null)
                    {
                        savePlugin.Sources = GetCopyOfConnectedSources(savePlugin);
                        AnalysisPluginArchive ar = new AnalysisPluginArchive(m_measurements);
                        ar.PersistPlugin(m_persistFile, savePlugin);
                        ar.Dispose();
                    }
                    break;

            }
        }

        /// <summary>
        /// Returns whether a restore was attempted. With no persist file, or for the None and
        /// Default restore types, nothing is read and false is returned. For Clone the source
        /// plugin must exist, else false is returned.
        /// </summary>
        bool Unpersist(Plugin restorePlugin, RestoreType restoreType, Identifier cloneAnalysisId, SaveSubset restoreWhat)
        {
            bool unpersisted = false;
            if (m_persistFile != null)
            {
                Plugin restoreFromPlugin = null;
                switch (restoreType)
                {
                    case RestoreType.FullUnpersist:
                        unpersisted = true;
                        break;
                    case RestoreType.Clone:
                        restoreFromPlugin = GetPluginInstance(cloneAnalysisId);
                        if (restoreFromPlugin != null)
                        {
                            restoreFromPlugin.Sources = GetCopyOfConnectedSources(restoreFromPlugin);
                            unpersisted = true;
                        }
                        break;
                    case RestoreType.None:
                        // do nothing
                        break;
                    case RestoreType.Default:
                        // do nothing - default function is called
                        break;

                }

                if (unpersisted)
                {
                    // Sources are refreshed on the target, the clone source and the active plugin,
                    // so the archive works from current connection lists.
                    restorePlugin.Sources = GetCopyOfConnectedSources(restorePlugin);
                    Plugin activePlugin = GetActivePlugin();
                    if (activePlugin != null)
                    {
                        activePlugin.Sources = GetCopyOfConnectedSources(activePlugin);
                    }

                    AnalysisPluginArchive ar = new AnalysisPluginArchive(m_measurements);
                    try
                    {
                        ar.UnpersistPlugin(m_persistFile, activePlugin, restoreFromPlugin, restorePlugin);
                    }
                    catch (Exception e)
                    {
                        m_system.Error.LogError(new RSAError(e));
                        // If reading fails, the error is logged and the archive is called again
                        // with only the target plugin and no file, clone source or active plugin.
                        ar.UnpersistPlugin(null, null, null, restorePlugin);
                    }
                    finally
                    {
                        ar.Dispose();

                    }
                }
            }

            return unpersisted;
        }


        /// <summary>
        /// ListDictionary.Contains throws ArgumentNullException on a null key, which is why null is
        /// checked first. A null or unknown identifier gives null.
        /// </summary>
        Plugin GetPluginInstance(Identifier identifier)
        {
            Plugin plugin = null;
            lock (m_instantiatedPlugins.SyncRoot)
            {
                if (identifier != null && m_instantiatedPlugins.Contains(identifier))
                {
                    plugin = (Plugin)m_instantiatedPlugins[identifier];
                }
            }

            return plugin;
        }

        /// <summary>
        /// Linear scan; the first plugin in dictionary order with a matching type and index wins.
        /// </summary>
        Plugin GetPluginInstance(string analysisType, int index)
        {
            Plugin plugin = null;

            lock (m_instantiatedPlugins.SyncRoot)
            {
                foreach (DictionaryEntry entry in m_instantiatedPlugins)
                {
                    Plugin p = entry.Value as Plugin;
                    if (p != null && p.Analysis.Info.AnalysisType == analysisType && p.Analysis.Index == index)
                    {
                        plugin = p;
                        break;
                    }
                }
            }

            return plugin;
        }

        /// <summary>
        /// With RestoreType.None the caller's index is kept. Otherwise the lowest index not taken
        /// by any instantiated plugin, of any analysis type, is chosen. For taken indexes 0, 1, 3
        /// the loop stops at i = 2 because 3 &gt; 2, giving 2. For 0, 1, 2 it runs to the end,
        /// giving 3, and with none taken it gives 0. It reads m_instantiatedPlugins without
        /// locking, so the caller must hold that lock, as CreateAnalysis does.
        /// </summary>
        int GetNewAnalysisIndex(string analysisType, int currentIndex, RestoreInstructions restoreInstructions)
        {
            int newIndex = currentIndex;
            if (restoreInstructions.TypeOfRestore != RestoreType.None)
            {
                m_currentIndexes.Clear();

                Plugin p;
                foreach (DictionaryEntry entry in m_instantiatedPlugins)
                {
                    p = (Plugin)entry.Value;
                    if (p != null)
                    {
                        m_currentIndexes.Add(p.Analysis.Index);
                    }
                }

                m_currentIndexes.Sort();

                int i = 0;
                for (; i < m_currentIndexes.Count; i++)
                {
                    if (m_currentIndexes[i] > i)
                    {
                        break;
                    }
                }

                newIndex = i;
            }

            return newIndex;
        }

        /// <summary>
        /// Sources for an analysis with no list entry are ignored. Removing a source that is not in
        /// the list does nothing.
        /// </summary>
        void AddRemoveConnectedSources(Identifier analysisId, IAcquisitionSourceInternal source, bool add)
        {
            ArrayList sources = GetConnectedSources(analysisId);
            if (sources != null)
            {
                if (add)
                {
                    sources.Add(source);
                }
                else
                {
                    sources.Remove(source);
                }
            }
        }

        ArrayList GetConnectedSources(Identifier analysisId)
        {
            ArrayList source = null;
            lock (m_connectedSources.SyncRoot)
            {
                if (m_connectedSources.Contains(analysisId))
                {
                    source = (ArrayList)m_connectedSources[analysisId];
                }
            }

            return source;
        }

        /// <summary>
        /// Values are copied under the plugin lock, and Sources are refreshed after it is released.
        /// GetConnectedSources takes the connected-sources lock on its own.
        /// </summary>
        Plugin[] CopyPluginsCollection()
        {
            Plugin[] plugins = null;
            lock (m_instantiatedPlugins.SyncRoot)
            {
                plugins = new Plugin[m_instantiatedPlugins.Count];
                m_instantiatedPlugins.Values.CopyTo(plugins, 0);
            }


            foreach (Plugin plugin in plugins)
            {
                plugin.Sources = GetCopyOfConnectedSources(plugin);
            }

            return plugins;
        }

        /// <summary>
        /// Resolves m_activeAnalysis through the plugin table, so an active identifier with no
        /// instantiated plugin yields null.
        /// </summary>
        Plugin GetActivePlugin()
        {
            return GetPluginInstance(m_activeAnalysis);
        }

        /// <summary>
        /// ToArray with the stored element type yields a typed array. Returns null when the plugin,
        /// its analysis or its source list is missing.
        /// </summary>
        IAcquisitionSourceInternal[] GetCopyOfConnectedSources(Plugin plugin)
        {
            IAcquisitionSourceInternal[] sourcesCopy = null;
            if (plugin != null && plugin.Analysis != null)
            {
                ArrayList sources = GetConnectedSources(plugin.Analysis.ID);
                if (sources != null)
                {
                    sourcesCopy = sources.ToArray(m_typeOfSourceArray) as IAcquisitionSourceInternal[];
                }
            }

            return sourcesCopy;
        }

        /// <summary>
        /// Shared by discovery and by each _AnalysisMeasurementsInformation, so configuration files
        /// are read from the same folder the plugins load from.
        /// </summary>
        static string GetPluginPath()
        {
            string pluginPath = PluginManager.DefaultPluginPath;
            return pluginPath;
        }

        /// <summary>
        /// A view matches only when both the measurement and view identifiers are equal. The first
        /// match is returned, or null.
        /// </summary>
        IMeasurementViewInformation MeasurementViewAvailable(
            IMeasurementViewInformation measView,
            IMeasurementViewInformation[] available)
        {
            IMeasurementViewInformation foundView = null;

            foreach (IMeasurementViewInformation info in available)
            {
                if (measView.MeasurementIdentifier == info.MeasurementIdentifier &&
                    measView.ViewIdentifier == info.ViewIdentifier)
                {
                    foundView = info;
                    break;
                }
            }

            return foundView;
        }

        /// <summary>
        /// Returns null when the analysis is missing, its type does not list the measurement, or
        /// the measurement set throws. In each of these cases an RSAError is fired.
        /// </summary>
        IMeasurementInternal CreateMeasurement(IAnalysisInternal analysis, string measurementId)
        {
            IMeasurementInternal measurement = null;
            if (analysis != null && AnalysisSupportsMeasurement(analysis.Info.AnalysisType, measurementId))
            {
                try
                {
                    measurement = m_measurements.CreateMeasurement(analysis, measurementId);
                }
                catch (Exception e) { ExceptionHelper.Message(e); }
            }

            if (measurement == null)
            {
                new RSAError(105).Fire(null);
            }

            return measurement;
        }

        /// <summary>
        /// Matches on measurement identifier alone, so any view of that measurement counts as
        /// support.
        /// </summary>
        bool AnalysisSupportsMeasurement(string analysisType, string measurementId)
        {
            bool supported = false;

            IAnalysisMeasurementsInformation info = GetAnalysisInformation(analysisType);
            if (info != null)
            {
                foreach (IMeasurementViewInformation mesurementView in info.MeasurementViews)
                {
                    if (mesurementView.MeasurementIdentifier == measurementId)
                    {
                        supported = true;
                        break;
                    }
                }
            }

            return supported;
        }
        #endregion


        #region AddRemove Measrement - Initialize/Ready routines
        /// <summary>
        /// Callback for AddMeasurement. It initializes the measurement against its analysis,
        /// registers its traces with the markers, then restores its saved settings, using defaults
        /// if the restore throws. Nothing happens for a null measurement or an unknown analysis.
        /// </summary>
        void FinishMeasurementCreation(Identifier analysisId, IMeasurementInternal measurement, bool defaulting)
        {
            if (measurement != null)
            {
                Plugin plugin = GetPluginInstance(analysisId);
                if (plugin != null)
                {
                    measurement.Initialize(plugin.Analysis);
                    AddRemoveMeasurementForMarkers(analysisId, measurement, true);
                    AnalysisPluginArchive ar = new AnalysisPluginArchive(m_measurements);
                    try
                    {
                        ar.UnpersistMeasurement(plugin, measurement, SaveSubset.All);
                    }
                    catch (Exception e)
                    {
                        m_system.Error.LogError(new RSAError(e));
                        ar.DefaultMeasurement(plugin, measurement, SaveSubset.All);
                    }
                    finally
                    {
                        ar.Dispose();
                    }



                }
            }
        }

        /// <summary>
        /// Callback for RemoveMeasurement. Unless defaulting, it saves the measurement's settings
        /// through the archive and logs any failure. The measurement is disposed whether or not the
        /// save ran or succeeded.
        /// </summary>
        void FinishMeasurementRemoval(Identifier analysisId, IMeasurementInternal measurement, bool defaulting)
        {
            if (measurement != null)
            {

                if (!defaulting)
                {
                    Plugin plugin = GetPluginInstance(analysisId);
                    if (plugin != null)
                    {
                        AnalysisPluginArchive ar = new AnalysisPluginArchive(m_measurements);
                        try
                        {
                            ar.PersistMeasurement(plugin, measurement, SaveSubset.All);
                        }
                        catch (Exception exception)
                        {
                            m_system.Error.LogError(new RSAError(exception));
                        }
                        finally
                        {
                            ar.Dispose();
                        }
                    }
                }

                // dispose of it!!!!
                measurement.Dispose();
            }
        }
        #endregion

        #region AddRemove Measurement - Markers
        /// <summary>
        /// Only measurements with at least one trace take part. Without a markers object in the
        /// analysis's system parameters nothing happens, and removal is keyed by measurement
        /// identifier.
        /// </summary>
        void AddRemoveMeasurementForMarkers(Identifier analysisId,
            IMeasurementInternal measurement, bool add)
        {
            // don't have to create a marker availability for measurements with no traces
            if (measurement == null || measurement.Traces == null || measurement.Traces.Length == 0)
            {
                return;
            }

            IMarkers markers = GetMarkers(analysisId);
            if (markers == null)
            {
                return;
            }

            if (add)
            {
                markers.AddMeasurement(measurement.Type.MeasurementIdentifier, measurement.Traces);
            }
            else
            {
                markers.RemoveMeasurement(measurement.Type.MeasurementIdentifier);
            }
        }

        /// <summary>
        /// Returns null when the plugin is unknown or has no system parameters.
        /// </summary>
        IMarkers GetMarkers(Identifier analysisId)
        {
            IMarkers markers = null;
            Plugin plugin = GetPluginInstance(analysisId);
            if (plugin != null)
            {
                IAnalysisParameters analysisParameters = plugin.Analysis.SystemParameters;
                if (analysisParameters != null)
                {
                    markers = analysisParameters.Markers;
                }
            }

            return markers;
        }
        #endregion

        #region AddRemove Measurements SystemParameter Stuff
        /// <summary>
        /// Has no effect when the analysis is unknown or its system parameters are not
        /// IAnalysisParametersInternal.
        /// </summary>
        void AddMeasurementToSystemParameters(Identifier analysisId, IMeasurementInternal measurement)
        {
            IAnalysisParametersInternal analysisParameters = GetAnalysisParameters(analysisId);
            if (analysisParameters != null)
            {
                analysisParameters.AddMeasurement(measurement);
            }
        }

        void RemoveMeasurementFromSystemParameters(Identifier analysisId, IMeasurementInternal measurement)
        {
            IAnalysisParametersInternal analysisParameters = GetAnalysisParameters(analysisId);
            if (analysisParameters != null)
            {
                analysisParameters.RemoveMeasurement(measurement);
            }
        }

        /// <summary>
        /// Acts only when the source's type is among the analysis's compatible source types. At the
        /// first match, each supported data source is fetched at instance 0 and set into the
        /// parameters, and the type loop ends.
        /// </summary>
        void ConnectSourceToSystemParameters(Identifier analysisId, IAcquisitionSourceInternal source)
        {
            IAnalysis analysis = GetAnalysisInstance(analysisId);
            if (analysis != null && analysis.Info != null &&
                analysis.Info.CompatibleSourceTypes != null)
            {
                foreach (string type in analysis.Info.CompatibleSourceTypes)
                {
                    if (source.Info.SourceType == type)
                    {
                        IAnalysisParametersInternal analysisParameters = GetAnalysisParameters(analysis);
                        if (analysisParameters == null)
                        {
                            break;
                        }
                        foreach(IDataSourceInformation dataSourceInfo in source.Info.SupportedDataSources)
                        {
                            IDataSource dataSource = source.GetDataSourceObject(dataSourceInfo.SourceType, 0);
                            analysisParameters.SetDataSource(dataSource);
                        }
                        
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the analysis is unknown.
        /// </summary>
        IAnalysisParametersInternal GetAnalysisParameters(Identifier analysisId)
        {
            return GetAnalysisParameters(GetAnalysisInstance(analysisId));
        }

        IAnalysisParametersInternal GetAnalysisParameters(IAnalysis analysis)
        {
            IAnalysisParametersInternal analysisParameters = null;
            if (analysis != null)
            {
                analysisParameters = analysis.SystemParameters as IAnalysisParametersInternal;
            }

            return analysisParameters;
        }
        #endregion

        #region Save, Restore, Default, Export
        /// <summary>
        /// Internal dispatch for Save, Restore and Export, chosen from the SaveSubset flags by
        /// GetSaveAction.
        /// </summary>
        enum SaveAction
        {
            Plugin,
            Trace,
            Result,
            ExportResults,
            ExportSetup
        };

        /// <summary>
        /// Flags are tested in fixed precedence: Trace, Results, ExportResults, ExportSetup.
        /// Anything else, including no flag at all, means Plugin. For example, Trace | Results
        /// yields Trace, so the results flag is not acted on separately.
        /// </summary>
        SaveAction GetSaveAction(SaveSubset what)
        {
            if ((what & SaveSubset.Trace) != 0)
            {
                return SaveAction.Trace;
            }
            else if ((what & SaveSubset.Results) != 0)
            {
                return SaveAction.Result;
            }
            else if ((what & SaveSubset.ExportResults) != 0)
            {
                return SaveAction.ExportResults;
            }
            else if ((what & SaveSubset.ExportSetup) != 0)
            {
                return SaveAction.ExportSetup;
            }
            else
            {
                return SaveAction.Plugin;
            }
        }

        /// <summary>
        /// Trace and result saves go to the active analysis only. With no active plugin nothing is
        /// written.
        /// </summary>
        void SaveSelected(XmlWriter writer, SaveSubset saveWhat)
        {
            Plugin plugin = GetActivePlugin();
            if (plugin != null)
            {
                plugin.Analysis.Save(writer, saveWhat);
            }
        }

        /// <summary>
        /// Restores into the active analysis only. With no active plugin the reader is left
        /// untouched.
        /// </summary>
        void RestoreSelected(XmlReader reader, SaveSubset restoreWhat)
        {
            Plugin plugin = GetActivePlugin();
            if (plugin != null)
            {
                plugin.Analysis.Restore(reader, restoreWhat);
            }
        }

       
        /// <summary>
        /// The active measurement is the one named by the analysis chain's requested primary view.
        /// Returns null when the analysis is unknown or has no such measurement.
        /// </summary>
        IMeasurementInternal GetActiveMeasurement(Identifier analysisId)
        {
            IMeasurementInternal measurement = null;
            IAnalysisInternal analysis = GetAnalysisInstance(analysisId) as IAnalysisInternal;
            if (analysis != null)
            {
                IAnalysisChainParameter parameter = m_system.AnalysisChains.GetAnalysisChain(analysisId);
                string measurementId = MeasurementViewParser.MeasurementIdentifier(parameter.RequestedPrimaryMeasurementView);
                measurement = analysis.GetMeasurement(measurementId);
            }

            return measurement;
        }
        #endregion

        #region An internal class - based on AnalysisMeasurementsInformation<--AnalysisInformation
        /// <summary>
        /// Registry entry that collects measurement views in a working list during discovery and
        /// then publishes them as a fixed array. Its configuration is an AnalysisConfigurationFile
        /// read from the plugin path for this analysis type.
        /// </summary>
        public class _AnalysisMeasurementsInformation : AnalysisMeasurementsInformation
        {
            AnalysisConfigurationFile m_configFile;
            private ArrayList _viewsArrayList = new ArrayList();

            public _AnalysisMeasurementsInformation(IAnalysisInformation info) :
                base(info)
            {
                m_configFile = new AnalysisConfigurationFile(GetPluginPath());
                m_configFile.SetAnalysisType(info.AnalysisType);
            }

            /// <summary>
            /// Null view information, as MeasurementViewAvailable returns for an unmatched view, is
            /// ignored.
            /// </summary>
            public void AddMeasurementViewInformation(IMeasurementViewInformation info, bool def, string category)
            {
                if (info != null)
                {
                    AddMeasurementViewInformation(info.MeasurementIdentifier, info.DisplayName,
                        info.ViewIdentifier, info.DisplayIcon, category, def);
                }
            }

            /// <summary>
            /// An entry with the same measurement and view identifier is replaced, so the last
            /// version added is kept and moves to the end of the list.
            /// </summary>
            public void AddMeasurementViewInformation(string measId, string name, int viewId, System.Drawing.Icon icon,
                string category, bool def)
            {
                int index = ContainsMeasurementView(measId, viewId);
                if (index >= 0)
                {
                    _viewsArrayList.RemoveAt(index);
                }

                MeasurementViewInformation info = new MeasurementViewInformation(measId, viewId, name, icon, category, def);
                _viewsArrayList.Add(info);
            }

            /// <summary>
            /// Must come after every AddMeasurementViewInformation call. The working list is nulled
            /// here, so afterwards ContainsMeasurement returns false and ContainsMeasurementView
            /// returns -1.
            /// </summary>
            public void DoneAddingMeasurementViews()
            {
                IMeasurementViewInformation[] array =
                    new IMeasurementViewInformation[_viewsArrayList.Count];

                _viewsArrayList.CopyTo(array);
                SetMeasurementViews(array);
                _viewsArrayList.Clear();
                _viewsArrayList = null;
            }

            /// <summary>
            /// Checks only the working list, so it answers during discovery and returns false after
            /// DoneAddingMeasurementViews.
            /// </summary>
            public bool ContainsMeasurement(string measurementId)
            {
                bool success = false;
                if (_viewsArrayList != null)
                {
                    for (int i = 0; i < _viewsArrayList.Count; i++)
                    {
                        if (((IMeasurementViewInformation)_viewsArrayList[i]).MeasurementIdentifier == measurementId)
                        {
                            success = true;
                            break;
                        }
                    }
                }

                return success;
            }

            public IAnalysisConfiguration Configuration
            {
                get { return m_configFile; }
            }

            /// <summary>
            /// Returns the index in the working list of the entry matching both identifiers, or -1.
            /// </summary>
            int ContainsMeasurementView(string measurementIdentifier, int viewIdentifier)
            {
                if (_viewsArrayList != null)
                {
                    for (int i = 0; i < _viewsArrayList.Count; i++)
                    {
                        if (((IMeasurementViewInformation)_viewsArrayList[i]).MeasurementIdentifier == measurementIdentifier &&
                            ((IMeasurementViewInformation)_viewsArrayList[i]).ViewIdentifier == viewIdentifier)
                        {
                            return i;
                        }
                    }
                }

                return -1;
            }
        }
        #endregion
    }
}
