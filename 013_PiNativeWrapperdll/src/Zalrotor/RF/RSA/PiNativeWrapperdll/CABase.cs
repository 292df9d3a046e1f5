using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    /// <summary>Base class for the new client architecture for async SCPI commands.</summary>
    public partial class CABase : RemotableObject
    {
        /// <summary>Singleton instance.</summary>
        public static CABase Instance;
        #region Analysis/Application specific data/handlers

        private class AnalysisSpecificStuff : IDisposable
        {
            /// <summary>Status condition manager</summary>
            public IStatusConditionsManager StatusMgr;
            /// <summary>Helper object for subscribing to run parameter</summary>
            private IsdbNotifyHelper helper;
            /// <summary>CABase object</summary>
            private CABase parent;
            /// <summary>Constructor</summary>
            /// <param name="analysis">Analysis</param>
            /// <param name="parent">CABase parent</param>
            public AnalysisSpecificStuff(IAnalysis analysis, CABase parent)
            {
                StatusMgr = analysis.SystemParameters.StatusManager;
                helper = new IsdbNotifyHelper();
                this.parent = parent;
                // Both handlers belong to the parent. Dispose removes the status handler, and the
                // helper owns the Run subscription.
                StatusMgr.StatusConditionChanged += new StatusConditionDelegate(parent.OnStatusCondition);
                helper.Add(analysis.SystemParameters.Run, "ValueChanged", new EventHandler(parent.OnMeasStatusChanged), false);
            }

            #region IDisposable Members

            /// <summary>Clean up</summary>
            private void AnalysisSpecificStuff_Disposed()
            {
                if (helper != null)
                {
                    IDisposable disposable = helper as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                if (StatusMgr != null)
                {
                    StatusMgr.StatusConditionChanged -= new StatusConditionDelegate(parent.OnStatusCondition);
                }
            }

            /// <summary>Implements IDisposable dispose pattern.</summary>
            /// <param name="disposing">True if running in dispose(), false if running in finalize()</param>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    //dispose of managed resources
                    AnalysisSpecificStuff_Disposed();
                }
            }

            /// <summary>Presentation pattern.  Implements Dispose() from IDisposable interface.</summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion
        }
        #endregion
        #region Data structures
        /// <summary>Data structure used to store added status conditions</summary>
        class StatusConditionAdded
        {
            /// <summary>AnalysisId</summary>
            public Identifier AnalysisId;
            /// <summary>Status condition</summary>
            public IStatusCondition Condition;
            /// <summary>Constructor</summary>
            /// <param name="analysisId">Analysis ID</param>
            /// <param name="condition">Status Condition</param>
            public StatusConditionAdded(Identifier analysisId, IStatusCondition condition)
            {
                AnalysisId = analysisId;
                Condition = condition;
            }
        }

        #endregion


        #region new delegates form PINATIVEWRAPPER.H

        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool PerformReadWaitDelegate(IAnalysisParameters analysisParameters);

        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool WaitAnalysisDelegate(Identifier id);

        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool WaitDelegate(IAnalysisChainParameter pChain, string measViewId, [MarshalAs(UnmanagedType.U1)]bool add);

        private delegate string SaveRestoreDelegate(string fileName, SaveSubset what);

        private delegate string SaveRestoreDataDelegate(string fileName, [MarshalAs(UnmanagedType.U1)]bool includeSetup, DataFormat format);

        private delegate string ExportDelegate(string fileName, SaveSubset what, ExportFormat format);

        private delegate void VoidVoidDelegate();

        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool WaitStoppedDelegate(IAnalysisParameters analysisParameters, int timeout, [MarshalAs(UnmanagedType.U1)]bool runState);

        #endregion
        #region Member variables
        /// <summary>Enum mapping for markers during SCPI commands</summary>
        public static EnumMappings MapMarkerMode;
        /// <summary>Enum mapping for lancer analysis during SCPI commands</summary>
        public static EnumMappings MapTimingReference;
        /// <summary>Enum mapping for spectrum time during SCPI commands</summary>
        public static EnumMappings MapSpectrumTime;
        /// <summary>Enum mapping for colors during SCPI commands</summary>
        public static EnumMappings MapColors;
        /// <summary>Enum mapping for power units during SCPI commands</summary>
        public static EnumMappings MapPowerUnits;
        /// <summary>Enum mapping for phase units during SCPI commands</summary>
        public static EnumMappings MapPhaseUnits;
        /// <summary>Enum mapping for measurements during SCPI commands</summary>
        public static EnumMappings MapMeasurements;
        /// <summary>Enum mapping for traces during SCPI commands</summary>
        private static EnumMappings MapTraceSelection;

        /// <summary>Analysis that is selected</summary>
        private IAnalysis m_pSelectedAnalysis;
        /// <summary>Collection of additional analysis data mapped to analysis IDs</summary>
        private Dictionary<Identifier, AnalysisSpecificStuff> m_analysisStuff;
        /// <summary>List of StatusConditionAdded objects</summary>
        private ArrayList m_addedStatusConditions;
        /// <summary>List of StatusConditionAdded objects</summary>
        private ArrayList m_removedStatusConditions;
        /// <summary>A glocal because apps use the wait for measurement and wait for results functions and it is simpler than reinventing the wait</summary>
        private string m_waitingForThisMeasurementView;
        /// <summary>
        /// m_resultsComplete - A global that is set to TRUE when the ResultsComplete event is raised. Like m_waitingForThisMeasurementView
        /// it makes it simpler as both the WaitForResultsFunction and the ResultsComplete Event handler are in this object
        /// </summary>
        private bool m_resultsComplete;
        /// <summary>Results new collection</summary>
        private IResultsCollectionParameter[] m_results;
        /// <summary>Class that allows client to wait for overlapped command</summary>
        private IOverlappedCmdWaitTarget m_pOverlappedCmdWaitTarget;
        /// <summary>Client used to invoke delegates on the client thread</summary>
        private IPIClient m_PIClient;
        /// <summary>Used in the OPC complete event handler function</summary>
        private bool m_resultsOPCComplete;
        //Used in measurementView added/removed event handler function
        /// <summary>True if measurement view is available</summary>
        private bool m_measurementIsAvailable;
        //Used in measurementView added/removed event handler function
        private bool m_measurementIsPrimary;
        //Used in the wait for analysis deleted event handler function
        private bool m_AnalysisWindowRemoved;

        /// <summary>True if acquisition is running</summary>
        private bool m_running;
        /// <summary>Buffersize to be used</summary>
        private int m_bufferSize;
        /// <summary>Result collections being waited for</summary>
        private ArrayList m_waitingForResultCollection;
        /// <summary>Object to support waiting for OPC completion</summary>
        private ResultsCompleteWait m_opcwaiter;

        /// <summary>Overlapped command to be waited for</summary>
        private IOverlappedCommand m_olc;
        /// <summary>Applications to be called</summary>
        private StringMapping m_applicationNameMappings;
        /// <summary>Helper object for subscribing to/unsubscribing from events</summary>
        private IsdbNotifyHelper m_helper;

        /// <summary>Delegate that refers to the OnAddErrors function</summary>
        private VoidVoidDelegate m_addErrorsDelegate;
        /// <summary>Delegate that refers to the OnRemoveErrors function</summary>
        private VoidVoidDelegate m_removeErrorsDelegate;

        /// <summary>True while the application is shutting down</summary>
        private bool m_appShuttingDown;
        /// <summary>Number of results complete messages received</summary>
        private int m_numOfMessages;
        /// <summary>RSA system object</summary>
        private IRSASystem m_pSystem;

        /// <summary>Helper object for UI control invocation</summary>
        private STADelegator m_delegator;
        /// <summary>Helper object for waiting on system stop events</summary>
        private StopWaiter m_systemStopWaiter;

        /// <summary>For handling new style analysis chains in restore.</summary>
        private bool m_restoreComplete;

        unsafe sbyte* m_buffer;
        #endregion
        #region Constructor
        /// <summary>Creates the singleton instance and the SCPI enum mappings</summary>
        static CABase()
        {
            // The singleton is created first; the instance constructor does not use the enum
            // mappings built below.
            Instance = new CABase();
            MapTraceSelection = new EnumMappings();
            // Each key is a SCPI mnemonic and each value is the enum or parameter name it stands
            // for. Upper-case letters mark the short form in the usual SCPI style.
            MapTraceSelection.Add("TRACE1", "Trace1");
            MapTraceSelection.Add("TRACE2", "Trace2");
            MapTraceSelection.Add("TRACE3", "Trace3");
            MapTraceSelection.Add("TRACE4", "Trace4");
            MapTraceSelection.Add("TRACE5", "Trace5");
            MapTraceSelection.Add("TRACE6", "Trace6");
            MapTraceSelection.Add("TRACE7", "Trace7");
            MapTraceSelection.Add("TRACE8", "Trace8");
            // FinishedAdds closes each mapping after its last Add.
            MapTraceSelection.FinishedAdds();
            MapMarkerMode = new EnumMappings();
            MapMarkerMode.Add("ABSolute", "Absolute");
            MapMarkerMode.Add("DELTa", "Delta");
            MapMarkerMode.FinishedAdds();
            MapTimingReference = new EnumMappings();
            MapTimingReference.Add("ACQSTART", "AcquisitionStart");
            MapTimingReference.Add("TRIGGER", "TriggerPoint");
            MapTimingReference.FinishedAdds();
            MapPowerUnits = new EnumMappings();
            MapPowerUnits.Add("DBM", "dBm");
            MapPowerUnits.Add("DBV", "dBV");
            MapPowerUnits.Add("VOLTs", "Volts");
            MapPowerUnits.Add("WATTs", "Watts");
            MapPowerUnits.Add("DBUW", "dBuW");
            MapPowerUnits.Add("DBW", "dBW");
            MapPowerUnits.Add("DBUV", "dBuV");
            MapPowerUnits.Add("DBMV", "dBmV");
            MapPowerUnits.Add("DBUA", "dBuA");
            MapPowerUnits.Add("DBUV_M", "dBuVPerMeter");
            MapPowerUnits.Add("DBUA_M", "dBuAPerMeter");
            MapPowerUnits.Add("AMPS", "Amps");
            MapPowerUnits.FinishedAdds();
            MapPhaseUnits = new EnumMappings();
            MapPhaseUnits.Add("DEGRees", "Degrees");
            MapPhaseUnits.FinishedAdds();
            MapSpectrumTime = new EnumMappings();
            MapSpectrumTime.Add("INDependent", "Independent");
            MapSpectrumTime.Add("COMMon", "Common");
            MapSpectrumTime.FinishedAdds();
            MapColors = new EnumMappings();
            MapColors.Add("RED", "Red");
            MapColors.Add("GREen", "Green");
            MapColors.Add("BLUe", "Blue");
            MapColors.Add("CYAN", "Cyan");
            MapColors.Add("BCYan", "BinaryCyan");
            MapColors.Add("YELLow", "Yellow");
            MapColors.Add("MAGenta", "Magenta");
            MapColors.Add("GRAY", "Gray");
            MapColors.Add("TEMPerature", "Temperature");
            MapColors.Add("SPECtral", "Spectral");
            MapColors.FinishedAdds();
            MapMeasurements = new EnumMappings();
            // Measurement values take the form of a view name and an index separated by "|",
            // always index 0 here.
            MapMeasurements.Add("SPECtrum", "specan|0");
            MapMeasurements.Add("DPSA", "dpsa|0");
            MapMeasurements.Add("PHVTime", "phaseVsTime|0");
            MapMeasurements.Add("FVTime", "frequencyVsTime|0");
            MapMeasurements.Add("IQVTime", "iqVsTime|0");
            MapMeasurements.Add("MAGVTime", "magVsTime|0");
            MapMeasurements.Add("TOVerview", "timeoverview|0");
            MapMeasurements.Add("SGRAM", "spectrogram|0");
            MapMeasurements.Add("ACPower", "acpr|0");
            MapMeasurements.Add("MCPower", "mcpr|0");
            MapMeasurements.Add("CCDF", "ccdf|0");
            MapMeasurements.Add("CONSte", "constellation|0");
            MapMeasurements.Add("PERRor", "phaseErrorVsTime|0");
            MapMeasurements.Add("MERRor", "magnitudeErrorVsTime|0");
            MapMeasurements.Add("EVM", "evmVsTime|0");
            MapMeasurements.Add("SIGNalqual", "signalquality|0");
            MapMeasurements.Add("STABle", "symboltable|0");
            MapMeasurements.Add("RESult", "pulseresultstable|0");
            MapMeasurements.Add("TRACe", "pulsetrace|0");
            MapMeasurements.Add("STATistics", "pulsestatistics|0");
            MapMeasurements.Add("OBW", "obw|0");
            MapMeasurements.Add("SPURious", "spurious|0");
            MapMeasurements.Add("PNOise", "phaseNoise|0");
            MapMeasurements.FinishedAdds();
        }

        /// <summary>Constructor for the Base async command client class</summary>
        public unsafe CABase()
        {
            bool success = false;
            try
            {
                // 1024-byte scratch buffer; m_bufferSize below must match the allocation.
                m_buffer = (sbyte*)PInvoke.alloc(1024);
                m_bufferSize = 1024;
                m_applicationNameMappings = new StringMapping();
                m_waitingForResultCollection = new ArrayList(); ;

                m_helper = new IsdbNotifyHelper();
                m_analysisStuff = new Dictionary<Identifier, AnalysisSpecificStuff>();
                m_addedStatusConditions = new ArrayList();
                m_removedStatusConditions = new ArrayList();

                m_addErrorsDelegate = new VoidVoidDelegate(this.OnAddErrors);
                m_removeErrorsDelegate = new VoidVoidDelegate(this.OnRemoveErrors);

                m_appShuttingDown = false;
                m_systemStopWaiter = new StopWaiter();
                m_restoreComplete = false;
                success = true;
            }
            finally
            {
                // If any step throws, the partly built object is disposed before the exception
                // propagates.
                if (!success)
                {
                    ((IDisposable)this).Dispose();
                }
            }
        }


        #endregion
        #region CABase Public functions

        /// <summary>Setter function for the RSA system object</summary>
        /// <param name="system">RSA system to be set</param>
        public void SetSystem(IRSASystem system)
        {
            // Records whether a system was already set. Only a change from a set system to null
            // clears the cached state; any other call, including null over null, clears the
            // shutting-down flag instead.
            bool nullitude = m_pSystem == null;
            m_pSystem = system;
            if ((!nullitude) && (system == null))
            {
                // once the value is set to null it will be disposed
                m_pSelectedAnalysis = null;
                // Status notifications that arrive from now on are dropped by OnStatusCondition.
                m_appShuttingDown = true;
                m_analysisStuff.Clear();
                m_addedStatusConditions.Clear();
                m_removedStatusConditions.Clear();
                m_waitingForThisMeasurementView = null;
                m_waitingForResultCollection.Clear();
                // With the delegator cleared, status conditions can no longer be posted to the
                // client thread.
                m_delegator = null;
            }
            else
            {				// once a Server object is set then the AppShutting down flag must be false
                m_appShuttingDown = false;
            }
        }

        /// <summary>Getter function for RSA system object</summary>
        /// <returns></returns>
        public IRSASystem GetSystem()
        {
            InitializeClientContext();
            return m_pSystem;
        }
        /// <summary>Setter function for overlapped command interface</summary>
        /// <param name="client">Overlapped Command client to be set</param>
        public void SetClient(IOverlappedCmdWaitTarget client)
        {
            m_pOverlappedCmdWaitTarget = client;
            m_PIClient = client as IPIClient;
            Debug.Assert(m_PIClient != null);
        }

        /// <summary>Adds a App name to the global, for use in the GPIB commands</summary>
        /// <param name="scpiAppName">GPIB command string</param>
        /// <param name="analysisType">Analysis type identifier</param>
        public void AddApplicationNameMapping(string scpiAppName, string analysisType)
        {
            // The first mapping added for a SCPI name is kept; later duplicates are ignored.
            if (!m_applicationNameMappings.Contains(scpiAppName))
            {
                m_applicationNameMappings.Add(scpiAppName, analysisType);
            }
        }

        /// <summary>Gets the selected analysis, refreshing it from the system and falling back to the active analysis.</summary>
        /// <returns>Selected analysis</returns>
        public IAnalysis GetSelectedAnalysis()
        {
            IRSASystem pSystem = null;
            Identifier analysisId = null;

            pSystem = this.GetSystem();
            if (m_pSelectedAnalysis != null && pSystem != null)
            {
                // The cached analysis is looked up again by its ID on every call, so a stale
                // instance is replaced. A lookup that finds nothing leaves null, which drops
                // through to the active-analysis fallback below.
                m_pSelectedAnalysis = pSystem.Analyses.GetAnalysisInstance(m_pSelectedAnalysis.ID);
            }
            if (pSystem == null)
            {
                m_pSelectedAnalysis = null;
            }
            // With no selection yet, or one that has gone away, the active analysis of the
            // analysis chains becomes the selection.
            if (m_pSelectedAnalysis == null && pSystem != null)
            {
                analysisId = pSystem.AnalysisChains.ActiveAnalysis;
                m_pSelectedAnalysis = pSystem.Analyses.GetAnalysisInstance(analysisId);
            }

            return m_pSelectedAnalysis;
        }

        /// <summary>Get the status conditions for the selected analysis</summary>
        /// <returns>Analysis filtered status conditions object</returns>
        public IFilteredStatusConditions GetSelectedAnalysisStatusConditionsFilter()
        {
            IAnalysis pAnalysis = null;
            Identifier analysisId = null;
            IFilteredStatusConditions pFilter = null;
            AnalysisSpecificStuff aStuff = null;

            pAnalysis = GetSelectedAnalysis();
            if (pAnalysis != null)
            {
                analysisId = pAnalysis.ID;
                if (m_analysisStuff.ContainsKey(analysisId))
                {
                    aStuff = m_analysisStuff[analysisId];
                    pFilter = aStuff.StatusMgr.GetFilteredConditionsInterface();
                }
            }

            return pFilter;
        }

        /// <summary>Gets the selected analysis parameters, sets the error status flag if fails</summary>
        /// <param name="status">Flag that gets set to false if function is successful</param>
        /// <returns>selected analysis parameters</returns>
        public unsafe IAnalysisParameters GetSelectedAnalysisParameters(ParseStatusSrun* status)
        {
            IAnalysis pAnalysis = null;
            IAnalysisParameters pParams = null;

            pAnalysis = GetSelectedAnalysis(status);
            if (pAnalysis != null)
            {
                pParams = pAnalysis.SystemParameters;
            }

            return pParams;
        }

        /// <summary>Gets the selected Lancer analysis parameters, sets the error status flag if fails</summary>
        /// <param name="status">Flag that gets set to false if function is successful</param>
        /// <returns>selected Lancer analysis parameters</returns>
        public unsafe ILancerAnalysisParameters GetSelectedLancerAnalysisParameters(ParseStatusSrun* status)
        {
            IAnalysisParameters pParams = null;
            ILancerAnalysisParameters pLParams = null;

            pParams = Instance.GetSelectedAnalysisParameters(status);
            if (pParams != null)
            {
                pLParams = pParams as ILancerAnalysisParameters;
            }

            return pLParams;
        }
        /// <summary>Gets the analysis chain parameters of the selected analysis, sets the error status flag if fails</summary>
        /// <param name="status">Flag that gets set to false if function is successful</param>
        /// <returns>analysis chain parameters of selected analysis</returns>
        public unsafe IAnalysisChainParameter GetSelectedAnalysisChain(ParseStatusSrun* status)
        {
            IAnalysis pAnalysis = null;
            IAnalysisChainParameter pChain = null;

            pAnalysis = GetSelectedAnalysis(status);
            if (pAnalysis != null)
            {
                pChain = GetSystem(status).AnalysisChains.GetAnalysisChain(pAnalysis.ID);
            }

            return pChain;
        }

        /// <summary>Gets the Identifier of the selected analysis, sets the error status flag if fails</summary>
        /// <param name="status">Flag that gets set to false if function is successful</param>
        /// <returns>Identifier of the selected analysis</returns>
        public unsafe Identifier GetSelectedAnalysisIdentifier(ParseStatusSrun* status)
        {
            IAnalysis pAnalysis = null;
            Identifier analysisId = null;

            pAnalysis = GetSelectedAnalysis(status);
            if (pAnalysis != null)
            {
                analysisId = pAnalysis.ID;
            }

            return analysisId;
        }

        /// <summary>
        /// Figure out the file name of the file to save to and make sure the user is able 
        /// to write this file (at least to the point of getting a FileStream).
        /// </summary>
        /// <param name="measurementId">measurement Id</param>
        /// <param name="fileName">file name</param>
        /// <param name="status">parse status</param>
        /// <param name="action">what action to take</param>
        /// <returns>measurement Id</returns>
        public unsafe string GetFileName(string measurementId, string fileName, ParseStatusSrun* status, SaveAction action)
        {
            return GetFileName(measurementId, fileName, status, action, true);
        }

        /// <summary>
        /// save a specific trace
        /// </summary>
        /// <param name="measId">measurement Id</param>
        /// <param name="fileName">file name</param>
        /// <param name="traceParams">trace parameter to save</param>
        /// <param name="status">error message</param>
        public unsafe void SaveTrace(string measId, string fileName, ITraceParameters traceParams, ParseStatusSrun* status)
        {
            object[] args;
            string errString = null;

            args = null;

            // The measurement window is selected before the trace is made active and the file name
            // is worked out.
            SelectMeasWindowHelper(measId, status);
            {
                traceParams.Active.Value = true;
                errString = GetFileName(MeasurementViewParser.MeasurementIdentifier(measId),
                    fileName, status, SaveAction.SaveSetup);
                if (errString == null)
                {
                    return;
                }
                // The save runs on the client thread with the IndividualTrace subset.
                args = new object[2];
                args[0] = errString;
                args[1] = SaveSubset.IndividualTrace;
                ClientInvoke(new SaveRestoreDelegate(this.SaveInternal), args);
            }
        }

        /// <summary>Gets the measurement marker parameter for the index and measurement id specified</summary>
        /// <param name="index">Maximum number of markers</param>
        /// <param name="measurementId">Measurement Id of the measurement for which markers to be found</param>
        /// <param name="status">Flag that gets set to false if function is successful</param>
        /// <returns>Measurement marker parameter</returns>
        public unsafe IMeasurementMarkerParameter GetMeasurementMarkerParameter(ParseStatusSrun* status,
            int index, string measurementId)
        {
            IMarkerParameter pMarker = null;
            IMeasurementMarkerParameter pMeasMarker = null;

            pMarker = GetMarkerParameter(status, index);
            if (pMarker != null)
            {
                pMeasMarker = pMarker.GetMeasurementMarker(measurementId);
            }

            return pMeasMarker;
        }
        /// <summary>Selects the window based on the type and the input index</summary>
        /// <param name="analysisType">Type of the analysis for which window has to be selected</param>
        /// <param name="inputlist">List of input parameters</param>
        /// <param name="status">Flag to get updated with the success state</param>
        public unsafe void SelectWindow(string analysisType, DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            IAnalysis pAnalysis = null;

            int index = InputInteger(inputlist);

            pAnalysis = SetSelectedAnalysis(status, analysisType, index);
            if (pAnalysis != null)
            {
                CheckCRLF(status);
            }
        }

        /// <summary>Gets a list of all analysis windows</summary>
        /// <param name="outputlist">List of analysis Ids</param>
        /// <param name="status">Flag to be updated with the success state</param>
        public unsafe void SelectAllWindowQuery(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            int i;
            IRSASystem pSystem = null;
            IAnalysis analysis = null;
            Identifier[] analysisIDArray = null;
            string scpiAppName = null;

            analysis = null;

            pSystem = GetSystem(status);
            if (pSystem != null)
            {
                analysisIDArray = pSystem.Analyses.InstantiatedAnalyses;
                for (i = 0; i < analysisIDArray.Length; i++)
                {
                    analysis = pSystem.Analyses.GetAnalysisInstance(analysisIDArray[i]);
                    // Reverse lookup from analysis type to SCPI name. Each analysis adds a name
                    // and an index to the output.
                    scpiAppName = m_applicationNameMappings.GetKey(analysis.Info.AnalysisType, true);
                    OutputString(scpiAppName, status, outputlist);
                    OutputInteger(analysis.Index, status, outputlist);
                }
                CheckCRLF(status);
            }
        }
        /// <summary>Gets the selected window</summary>
        /// <param name="outputlist">List that stores out parameters</param>
        /// <param name="status">Flag to be updated with the success state of the function</param>
        public unsafe void SelectActiveWindowQuery(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            IAnalysis analysis = null;
            string scpiAppName = null;

            analysis = GetSelectedAnalysis(status);
            if (analysis != null)
            {
                // Reverse lookup from analysis type to SCPI name; a null result means no mapping
                // was added for this type.
                scpiAppName = m_applicationNameMappings.GetKey(analysis.Info.AnalysisType, true);
                if (scpiAppName == null)
                {
                    Debug.Assert(false, "you forgot to call AddApplicationNameMapping()");
                }

                // The index and line ending are sent only if the name was written.
                if (OutputString(scpiAppName, status, outputlist))
                {
                    OutputInteger(analysis.Index, status, outputlist);
                    CheckCRLF(status);
                }
            }
        }

        /// <summary>Displays a new window</summary>
        /// <param name="analysisType">Analysis type to be displayed</param>
        /// <param name="sourceType">Type of the source</param>
        /// <param name="status">Flag to update with the success state</param>
        public unsafe void DisplayNewWindow(string analysisType, string sourceType, ParseStatusSrun* status)
        {
            DisplayNewOrReplaceWindow(analysisType, sourceType, status, true);
        }

        /// <summary>Displays analysis window</summary>
        /// <param name="analysisType">Analysis type to be replaced</param>
        /// <param name="sourceType">Type of the source</param>
        /// <param name="status">Flag to update with the success state</param>
        public unsafe void DisplayReplaceWindow(string analysisType, string sourceType, ParseStatusSrun* status)
        {
            DisplayNewOrReplaceWindow(analysisType, sourceType, status, false);
        }

        /// <summary>Deletes the display window</summary>
        /// <param name="analysisType">Type of the analysis</param>
        /// <param name="inputlist">List of input parameters</param>
        /// <param name="status">Flag to update with the success state</param>
        public unsafe void DisplayWindowDelete(string analysisType, DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            int index = InputInteger(inputlist);
            DisplayWindowDelete(analysisType, index, status);
        }

        /// <summary>Returns the result of ClientInvoke</summary>
        /// <param name="d">Client Delegate</param>
        /// <param name="args">Arguments</param>
        /// <returns>Result from PIClient Invoke</returns>
        public object ClientInvoke(Delegate d, object[] args)
        {
            return m_PIClient.Invoke(d, args);
        }

        /// <summary>Spells out all the options available separated by ","</summary>
        /// <returns>String of the options</returns>
        public string GetOptionsString()
        {
            string optionString = null;
            int i;
            string[] enOptStrings;
            IEnabledOptions enOpts;
            IRSAOptions options;
            IRSASystem pSystem = null;


            options = null;
            enOpts = null;
            enOptStrings = null;

            optionString = String.Empty;
            pSystem = GetSystem();
            if (null != pSystem)
            {
                options = pSystem.Options;
                if (options != null)
                {
                    enOpts = options.EnabledOptions;
                    if (enOpts != null)
                    {
                        enOptStrings = enOpts.EnabledOptionsShortStrings;
                        // Options are joined with commas and no trailing comma, so "a" and "b"
                        // give "a,b". With no options enabled the result is an empty string.
                        int count = enOptStrings.Length;
                        for (i = 0; i < count; i++)
                        {
                            optionString += enOptStrings[i];
                            if (i != count - 1)
                            {
                                optionString += ",";
                            }
                        }
                    }
                }
            }
            return optionString;
        }

        /// <summary>Clears error bit</summary>
        /// <param name="info">Error information</param> 
        public void ClearErrorBit(PIErrorInformation info)
        {;}

        /// <summary>Subscribes calling client to events: Analysis Chains and event handler function delegates</summary>
        /// <param name="remoteClient">True if it is a remote client, false if native client</param>
        public void SubscribeToEvents([MarshalAs(UnmanagedType.U1)] bool remoteClient)
        {
            IRSASystem pSystem = null;
            ILancerSystem lancerSystem = null;
            EventHandler gpibEventHandler;
            EventHandler analChainEventHandler = null;
            EventHandler analChainRemovedEventHandler;
            Identifier currentAnalysis = null;

            //Atach events handlers
            analChainEventHandler = new EventHandler(this.OnAnalysisAdded);

            pSystem = GetSystem();
            if (pSystem == null)
            {
                // Subscribing needs a running system; without one the caller gets an exception
                // instead of a partial subscription.
                throw new System.InvalidOperationException("Server not running");
            }

            pSystem.AnalysisChains.AnalysisChainAdded += analChainEventHandler;
            analChainRemovedEventHandler = new EventHandler(this.OnAnalysisRemoved);
            pSystem.AnalysisChains.AnalysisChainRemoved += analChainRemovedEventHandler;
            // The delegator is captured here because OnStatusCondition uses it to reach the client
            // thread.
            m_delegator = ClientContext.ClientID.Delegator;
            // Only native clients follow the GPIB primary address.
            if (!remoteClient)
            {
                lancerSystem = pSystem as ILancerSystem;
                gpibEventHandler = new EventHandler(this.OnGPIBPrimaryAddressChanged);
                m_helper.Add(lancerSystem.GlobalPIParameters.GPIBPrimaryAddress, gpibEventHandler, true);
                m_helper.Initialize();
            }

            // The analysis already active at subscribe time raised its add event earlier, so it is
            // registered here directly.
            currentAnalysis = pSystem.AnalysisChains.ActiveAnalysis;
            if (currentAnalysis != null)
            {
                OnAnalysisAdded(currentAnalysis);
            }
        }

        /// <summary>Unsubscribes client from Events: Analysis Chains and event handler function delegates</summary>
        /// <param name="remoteClient">True if remote client, false if native client</param>
        public void UnsubscribeFromEvents([MarshalAs(UnmanagedType.U1)] bool remoteClient)
        {
            IRSASystem pSystem = null;
            EventHandler removeAnalEventHandler;
            EventHandler addAnalEventHandler = null;

            removeAnalEventHandler = new EventHandler(this.OnAnalysisAdded);

            pSystem = GetSystem();
            if (pSystem != null)
            {
                pSystem.AnalysisChains.AnalysisChainAdded -= removeAnalEventHandler;
                addAnalEventHandler = new EventHandler(this.OnAnalysisRemoved);
                pSystem.AnalysisChains.AnalysisChainRemoved -= addAnalEventHandler;
                m_delegator = null;
                if (!remoteClient)
                {
                    m_helper.RemoveAll();


                }
            }
        }

        #endregion
        #region Marker functions

        /// <summary>Verifies the header keyword with a minimum of zero</summary>
        /// <param name="keyWord">Keyword index</param>
        /// <param name="max">Maximum allowed value</param>
        /// <param name="header">Command header</param>
        /// <param name="status">Parse status</param>
        public unsafe void VerifyHeader(int keyWord, uint max, HeaderSrun* header, ParseStatusSrun* status)
        {
            VerifyHeader(keyWord, 0u, max, header, status);
        }

        /// <summary>Disables all markers of the selected analysis</summary>
        /// <param name="status">Parse status</param>
        public unsafe void SetAllMarkersDisabled(ParseStatusSrun* status)
        {
            int i;
            IMarkerParameter pMarker = null;
            IMarkers pMarkers = null;

            pMarkers = GetMarkers(status);
            if (pMarkers != null)
            {
                // Markers are fetched by index from 0 to Count-1, and any missing marker is
                // skipped.
                for (i = 0; i < pMarkers.Count; i++)
                {
                    pMarker = GetMarkerParameter(status, i);
                    if (pMarker != null)
                    {
                        pMarker.Enabled = false;
                    }
                }
                CheckCRLF(status);
            }
        }

        /// <summary>Outputs the marker mode of the selected analysis</summary>
        /// <param name="outputlist">List that stores out parameters</param>
        /// <param name="status">Parse status</param>
        public unsafe void QueryMarkerMode(DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            IMarkers pMarkers = null;

            pMarkers = GetMarkers(status);
            if (pMarkers != null)
            {
                MarkerMode mode = pMarkers.Mode.Value;
                if (OutputEnum(mode, MapMarkerMode, status, outputlist))
                {
                    CheckCRLF(status);
                }
            }
        }

        /// <summary>Sets the trace a marker is attached to</summary>
        public unsafe void SetMarkerTrace(string measurementId, int whichMarker, DTOListSrun* inputlist, ParseStatusSrun* status)
        {
            SetMarkerTrace(measurementId, whichMarker, MapTraceSelection, inputlist, status);
        }

        /// <summary>Outputs the trace a marker is attached to</summary>
        public unsafe void QueryMarkerTrace(string measurementId, int whichMarker, DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarkerTrace(measurementId, whichMarker, MapTraceSelection, outputlist, status);
        }

        /// <summary>Moves the marker to the maximum</summary>
        public unsafe void SetMarkerMaximum(string measurementId, int whichMarker, ParseStatusSrun* status)
        {
            SetMarkerX(SearchMode.Maximum, measurementId, whichMarker, status);
        }

        /// <summary>Moves the marker to the next lower peak</summary>
        public unsafe void SetMarkerPeakLower(string measurementId, int whichMarker, ParseStatusSrun* status)
        {
            SetMarkerX(SearchMode.PeakLower, measurementId, whichMarker, status);
        }

        /// <summary>Moves the marker to the next higher peak</summary>
        public unsafe void SetMarkerPeakHigher(string measurementId, int whichMarker, ParseStatusSrun* status)
        {
            SetMarkerX(SearchMode.PeakHigher, measurementId, whichMarker, status);
        }

        /// <summary>Moves the marker to the next peak on the right</summary>
        public unsafe void SetMarkerPeakRight(string measurementId, int whichMarker, ParseStatusSrun* status)
        {
            SetMarkerX(SearchMode.PeakRight, measurementId, whichMarker, status);
        }

        /// <summary>Moves the marker to the next peak on the left</summary>
        public unsafe void SetMarkerPeakLeft(string measurementId, int whichMarker, ParseStatusSrun* status)
        {
            SetMarkerX(SearchMode.PeakLeft, measurementId, whichMarker, status);
        }

        /// <summary>Sets the X value of a marker</summary>
        public unsafe void SetMarkerXValue(string measurementId, IXDomainDescription xDomain, int whichMarker, double x, ParseStatusSrun* status)
        {
            SetMarkerX(x, measurementId, xDomain, whichMarker, status);
        }

        /// <summary>Outputs the X value of a marker</summary>
        public unsafe void QueryMarkerXValue(string measurementId, IXDomainDescription xDomain, int whichMarker, DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarker(WaveformPointProperty.X, measurementId, xDomain, whichMarker, outputlist, status, false);
        }

        /// <summary>Outputs the Y value of a marker</summary>
        public unsafe void QueryMarkerYValue(string measurementId, int whichMarker, WaveformPointProperty whichY, DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            QueryMarker(whichY, measurementId, null, whichMarker, outputlist, status, false);
        }

        /// <summary>Gets the X value of a measurement marker in the given domain</summary>
        public double GetMarkerXValue(IMeasurementMarkerParameter marker, IXDomainDescription xDomain)
        {
            return marker.X[xDomain].XValue;
        }

        /// <summary>Gets the X value of a marker in the given domain</summary>
        public double GetMarkerXValue(IMarkerParameter marker, IXDomainDescription xDomain)
        {
            return marker.Xs[xDomain].XValue;
        }

        /// <summary>Outputs the delta Y value of a marker</summary>
        public unsafe void GetMarkerDeltaY(string measurementId, int whichMarker, DTOListSrun* outputlist, ParseStatusSrun* status)
        {
            IMeasurementMarkerParameter pMeasMarker = null;

            pMeasMarker = GetMeasurementMarkerParameter(status, whichMarker, measurementId);
            if (pMeasMarker != null)
            {
                QueryMarker(WaveformPointProperty.YMaximum, measurementId, null, whichMarker, outputlist, status, true);
            }
        }

        #endregion
        #region Analysis parameter functions

        /// <summary>Pumps pending window messages and tells whether the timeout has elapsed</summary>
        /// <param name="then">Time the wait started</param>
        /// <param name="timeOut">Timeout in milliseconds</param>
        /// <returns>True if the timeout has elapsed</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool DoEventsTimeout(DateTime then, int timeOut)
        {
            bool timedOut = false;
            // Pumping messages lets events raised on this thread reach the handlers that the wait
            // loops poll. The 15 ms sleep keeps the loop from spinning.
            Application.DoEvents();
            Thread.Sleep(15);
            TimeSpan elapsed = DateTime.Now.Subtract(then);
            // Timed out only once the elapsed time is strictly greater than timeOut.
            if (elapsed.TotalMilliseconds > timeOut)
            {
                timedOut = true;
            }
            return timedOut;
        }

        /// <summary>Sets continuous acquisition, waiting for the producers to settle</summary>
        public unsafe void SetInitContinuous(IAnalysisParameters analysisParameters, IBooleanParameter parameter, [MarshalAs(UnmanagedType.U1)] bool value, ParseStatusSrun* status)
        {
            bool wasContinuous;

            TraceCommand("SetInitContinous: " + value.ToString());
            wasContinuous = parameter.Value;
            // Turning continuous on from off first waits, with a 1000000 ms timeout, for the
            // producers to stop. Turning it off waits afterwards, with a 10000000 ms timeout, for
            // a quiescent state. Setting the same value again never waits.
            if (!wasContinuous && value)
            {
                WaitForProducersStopped(analysisParameters, 1000000, true);
            }
            SetBooleanParameter(parameter, value, status);
            if (wasContinuous && !value)
            {
                WaitForQuiescentState(analysisParameters, 10000000, true);
            }
        }

        /// <summary>Sets the analysis start reference</summary>
        public unsafe void SetAnalysisStartReference(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;
            sbyte* value = Instance.InputEnum(inputlist);

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.SetEnumParameter(pLParams.AnalysisTiming.StartReference, new string(value), MapTimingReference, status);
            }
        }

        /// <summary>Outputs the analysis start reference</summary>
        public unsafe void QueryAnalysisStartReference(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputEnumParameter(pLParams.AnalysisTiming.StartReference, MapTimingReference, status, outputlist);
            }
        }

        /// <summary>Sets the power units</summary>
        public unsafe void SetPowerUnits(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;
            sbyte* value = Instance.InputEnum(inputlist);

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.SetEnumParameter(pLParams.PowerUnits, new string(value), MapPowerUnits, status);
            }
        }

        /// <summary>Outputs the power units</summary>
        public unsafe void QueryPowerUnits(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputEnumParameter(pLParams.PowerUnits, MapPowerUnits, status, outputlist);
            }
        }

        /// <summary>Sets the phase units</summary>
        public unsafe void SetPhaseUnits(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;
            sbyte* value = Instance.InputEnum(inputlist);

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.SetEnumParameter(pLParams.PhaseUnits, new string(value), MapPhaseUnits, status);
            }
        }

        /// <summary>Outputs the phase units</summary>
        public unsafe void QueryPhaseUnits(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputEnumParameter(pLParams.PhaseUnits, MapPhaseUnits, status, outputlist);
            }
        }

        /// <summary>Outputs the measurement frequency</summary>
        public unsafe void QueryMeasurementFrequency(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputNumericParameter(pLParams.MeasurementFrequency, status, outputlist);
            }
        }

        /// <summary>Resets the processing of all processed traces</summary>
        /// <param name="tc">Trace collection</param>
        public void ResetTraces(ITraceParametersCollection tc)
        {
            int i;
            IProcessedTraceParameters trace = null;

            for (i = 0; i < tc.Traces.Length; i++)
            {
                trace = tc.Traces[i] as IProcessedTraceParameters;
                if (trace != null)
                {
                    // Only processed traces can reset processing; other trace types are skipped.
                    trace.ResetProcessing.Value = true;
                }
            }
        }

        /// <summary>Sets the auto state of the analysis length</summary>
        public unsafe void SetAutoAnalysisLength(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;
            bool value = Instance.InputBool(inputlist);

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.SetNumericParameterAuto(pLParams.AnalysisTiming.LengthRequested, value, status);
            }
        }

        /// <summary>Outputs the auto state of the analysis length</summary>
        public unsafe void QueryAutoAnalysisLength(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputNumericParameterAuto(pLParams.AnalysisTiming.LengthRequested, status, outputlist);
            }
        }

        /// <summary>Sets the analysis length</summary>
        public unsafe void SetAnalysisLength(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;
            double value = Instance.InputDouble(inputlist);

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.SetNumericParameter(pLParams.AnalysisTiming.LengthRequested, value, status);
            }
        }

        /// <summary>Outputs the analysis length</summary>
        public unsafe void QueryAnalysisLength(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputNumericParameter(pLParams.AnalysisTiming.LengthRequested, status, outputlist);
            }
        }

        /// <summary>Sets the auto state of the analysis start</summary>
        public unsafe void SetAnalysisStartAuto(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;
            bool value = Instance.InputBool(inputlist);

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.SetNumericParameterAuto(pLParams.AnalysisTiming.Offset, value, status);
            }
        }

        /// <summary>Outputs the auto state of the analysis start</summary>
        public unsafe void QueryAnalysisStartAuto(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputNumericParameterAuto(pLParams.AnalysisTiming.Offset, status, outputlist);
            }
        }

        /// <summary>Outputs the actual analysis length</summary>
        public unsafe void QueryAnalysisLengthActual(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputNumericParameter(pLParams.AnalysisTiming.LengthActual, status, outputlist);
            }
        }

        /// <summary>Sets the analysis start</summary>
        public unsafe void SetAnalysisStart(CPSrun* cp, DTOListSrun* inputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;
            double value = Instance.InputDouble(inputlist);

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.SetNumericParameter(pLParams.AnalysisTiming.Offset, value, status);
            }
        }

        /// <summary>Outputs the analysis start</summary>
        public unsafe void QueryAnalysisStart(CPSrun* cp, DTOListSrun* inputlist, DTOListSrun* outputlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status)
        {
            ILancerAnalysisParameters pLParams = null;

            pLParams = GetSelectedLancerAnalysisParameters(status);
            if (null != pLParams)
            {
                Instance.OutputNumericParameter(pLParams.AnalysisTiming.Offset, status, outputlist);
            }
        }

        #endregion
        #region Output/Input helper functions

        /// <summary>Outputs a boxed enum using the given mapping</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool OutputEnum(object boxedEnum, EnumMappings mapping, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            string scpiString = null;

            scpiString = GetStringFromEnum(mapping, boxedEnum);
            return OutputEnumDto(scpiString, status, outputlist);
        }

        /// <summary>Outputs the value of a numeric parameter</summary>
        public unsafe void OutputNumericParameter(IReadOnlyNumericSetting num, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            if (OutputDouble(num.Value, status, outputlist))
            {
                CheckCRLF(status);
            }
        }

        /// <summary>Outputs the auto state of a numeric parameter</summary>
        public unsafe void OutputNumericParameterAuto(INumericParameter num, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            if (OutputBool(num.Auto, status, outputlist))
            {
                CheckCRLF(status);
            }
        }

        /// <summary>Outputs the value of an enum parameter using the given mapping</summary>
        public unsafe void OutputEnumParameter(IEnumParameterBase parameter, EnumMappings mapping, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            string scpiString = null;

            // Reverse lookup from the parameter's value string to its SCPI name. With no mapping,
            // nothing is output.
            scpiString = mapping.Map.GetKey(parameter.ValueString, true);
            if (scpiString == null)
            {
                Debug.Assert(false, "Invalid mapping");
            }
            else if (OutputEnumDto(scpiString, status, outputlist))
            {
                CheckCRLF(status);
            }
        }

        /// <summary>Outputs the value of a boolean parameter</summary>
        public unsafe void OutputBooleanParameter(IBooleanParameter parameter, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            if (OutputBool(parameter.Value, status, outputlist))
            {
                CheckCRLF(status);
            }
        }

        /// <summary>Outputs the waveform of a waveform result</summary>
        public unsafe void OutputWaveformResult(IWaveformResult result, WaveformPointProperty which, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            IWaveform wfm = null;

            wfm = result.GetValue();
            OutputWaveform(wfm, status, outputlist, which);
        }

        /// <summary>Outputs the selected point properties of a waveform as a block of floats</summary>
        public unsafe void OutputWaveform(IWaveform wfm, ParseStatusSrun* status, DTOListSrun* outputlist, WaveformPointProperty which)
        {
            int index;
            int i;
            int count = wfm.Count;
            int total = 0;
            bool includeX = false;
            bool includeMax = false;
            bool includeMin = false;
            float* buffer;

            // Each selected property adds one float per point to the total. The flags are tested
            // one by one, so any mix of X, YMaximum and YMinimum can be requested.
            if ((which & WaveformPointProperty.X) == WaveformPointProperty.X)
            {
                total += count;
                includeX = true;
            }
            if ((which & WaveformPointProperty.YMaximum) == WaveformPointProperty.YMaximum)
            {
                total += count;
                includeMax = true;
            }
            if ((which & WaveformPointProperty.YMinimum) == WaveformPointProperty.YMinimum)
            {
                total += count;
                includeMin = true;
            }
            // Each point value takes 4 bytes as a float. Counts up to 0x3FFFFFFF still fit in a
            // uint when multiplied by 4, so larger counts ask for uint.MaxValue instead of a
            // wrapped-around small size. For example, 1000 points with X and YMaximum selected
            // give total 2000 and 8000 bytes.
            uint byteCount = (uint)total <= 0x3FFFFFFFu ? (uint)(total * 4) : uint.MaxValue;
            buffer = (float*)PInvoke.alloc(byteCount);
            index = 0;
            // Values are interleaved per point in the fixed order X, YMaximum, YMinimum. With X
            // and YMaximum the block reads x0, max0, x1, max1 and so on.
            for (i = 0; i < count; i++)
            {
                WaveformPoint point = wfm[i];
                if (includeX)
                {
                    buffer[index++] = (float)point.x;
                }
                if (includeMax)
                {
                    buffer[index++] = point.yMaximum;
                }
                if (includeMin)
                {
                    buffer[index++] = point.yMinimum;
                }
            }
            // The block length is in bytes, matching the allocation. The buffer is freed only
            // after OutputBlock has returned.
            OutputBlock((sbyte*)buffer, total * 4, status, outputlist);
            PInvoke.free(buffer);
        }

        /// <summary>Outputs the maximum Y values of a waveform</summary>
        public unsafe void OutputWaveform(IWaveform wfm, ParseStatusSrun* status, DTOListSrun* outputlist)
        {
            OutputWaveform(wfm, status, outputlist, WaveformPointProperty.YMaximum);
        }

        /// <summary>Reads the first input as a double</summary>
        public unsafe double InputDouble(DTOListSrun* inputlist)
        {
            return InputDouble(inputlist, 0);
        }

        /// <summary>Reads the first input as an integer</summary>
        public unsafe int InputInteger(DTOListSrun* inputlist)
        {
            return InputInteger(inputlist, 0);
        }

        /// <summary>Reads the first input as an enum string</summary>
        public unsafe sbyte* InputEnum(DTOListSrun* inputlist)
        {
            return InputEnum(inputlist, 0);
        }

        /// <summary>Reads the first input as a string</summary>
        public unsafe sbyte* InputString(DTOListSrun* inputlist)
        {
            return InputString(inputlist, 0);
        }

        /// <summary>Reads the first input as a boolean</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool InputBool(DTOListSrun* inputlist)
        {
            return InputBool(inputlist, 0);
        }

        /// <summary>Reads the first input as an integer array</summary>
        public unsafe void InputIntegerArray(DTOListSrun* inputlist, int* buffer, int bufSize, int* arraySize)
        {
            InputIntegerArray(inputlist, buffer, bufSize, arraySize, 0);
        }

        /// <summary>Reads the first input as a block</summary>
        public unsafe void InputBlock(DTOListSrun* inputlist, sbyte* buffer, int bufSize, int* arraySize)
        {
            InputBlock(inputlist, buffer, bufSize, arraySize, 0);
        }

        /// <summary>Sets a numeric parameter</summary>
        public unsafe void SetNumericParameter(INumericParameter parameter, double value, ParseStatusSrun* status)
        {
            TraceCommand("GPIBCMD: " + parameter.LongName + "->" + value.ToString());
            ParameterSetResultHandler(parameter.SetValue(value), status);
        }

        /// <summary>Sets the auto state of a numeric parameter</summary>
        public unsafe void SetNumericParameterAuto(INumericParameter parameter, [MarshalAs(UnmanagedType.U1)] bool value, ParseStatusSrun* status)
        {
            string valueString = value ? "true" : "false";
            TraceCommand("GPIBCMD: " + parameter.LongName + ":Auto->" + valueString);
            ParameterSetResultHandler(parameter.SetAuto(value), status);
        }

        /// <summary>Sets a boolean parameter</summary>
        public unsafe void SetBooleanParameter(IBooleanParameter parameter, [MarshalAs(UnmanagedType.U1)] bool value, ParseStatusSrun* status)
        {
            string valueString = value ? "true" : "false";
            TraceCommand("GPIBCMD: " + parameter.LongName + "->" + valueString);
            ParameterSetResultHandler(parameter.SetValue(value), status);
        }

        /// <summary>Sets a string parameter</summary>
        public unsafe void SetStringParameter(IStringParameter parameter, string value, ParseStatusSrun* status)
        {
            TraceCommand("GPIBCMD: " + parameter.LongName + "->" + value);
            ParameterSetResultHandler(parameter.SetValue(value), status);
        }

        /// <summary>Converts a SCPI string to an enum value using the mapping</summary>
        public object GetEnumFromString(Type enumType, EnumMappings mapping, string scpiString)
        {
            string enumString = null;

            enumString = mapping.Map.GetItem(scpiString);
            // Forward lookup from SCPI name to enum name; Enum.Parse throws if the result is not a
            // member of enumType.
            return Enum.Parse(enumType, enumString);
        }

        /// <summary>Converts a boxed enum value to its SCPI string using the mapping</summary>
        public string GetStringFromEnum(EnumMappings mapping, object boxedEnum)
        {
            string enumString = null;

            enumString = boxedEnum.ToString();
            // The enum's name is looked up in reverse to get its SCPI name.
            return mapping.Map.GetKey(enumString, true);
        }

        #endregion
        #region Overlapped command and wait functions

        /// <summary>Adds an overlapped command and starts waiting for it</summary>
        /// <param name="olc">Overlapped command</param>
        public void AddOLCmd(IOverlappedCommand olc)
        {
            TraceCommand("CABase.AddOLCmd");
            // Any earlier overlapped command is ended before the new one is stored and waited on.
            EndOverlappedWait();
            m_olc = olc;
            m_pOverlappedCmdWaitTarget.StartWait(olc);
        }

        /// <summary>Gets the current overlapped command</summary>
        public IOverlappedCommand GetOverlappedCommandObject()
        {
            return m_olc;
        }

        /// <summary>Resets the system on the client thread</summary>
        public unsafe void SystemReset(ParseStatusSrun* status)
        {
            // Preset runs on the client thread through PIClient.Invoke; the call returns only
            // after it is done.
            ClientInvoke(new VoidVoidDelegate(this.SystemResetInternal), null);
            CheckCRLF(status);
        }

        /// <summary>Waits on the client thread until the producers have stopped</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool WaitForProducersStopped(IAnalysisParameters analysisParameters, int timeout, [MarshalAs(UnmanagedType.U1)] bool runState)
        {
            object[] args = null;

            args = new object[3];
            args[0] = analysisParameters;
            args[1] = timeout;
            args[2] = runState;
            // The invoked delegate returns a bool, boxed as object.
            return (bool)ClientInvoke(new WaitStoppedDelegate(this.WaitForProducersStoppedInternal), args);
        }

        /// <summary>Waits until the system is quiescent</summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool WaitForQuiescentState(IAnalysisParameters parameters, int wait, [MarshalAs(UnmanagedType.U1)] bool runState)
        {
            // Uses the same stop waiter as WaitForProducersStopped.
            return WaitForProducersStopped(parameters, wait, runState);
        }

        /// <summary>Marks the application as shutting down</summary>
        public void AppShuttingDown()
        {
            m_appShuttingDown = true;
        }

        #endregion
        #region Analysis specific event handler functions

        /// <summary>Attaches event handlers to each analysis that is added</summary>
        /// <param name="id">Analysis Identifier</param>
        private void OnAnalysisAdded(Identifier id)
        {
            IAnalysis analysis = null;
            IRSASystem pSystem = null;

            analysis = null;
            AnalysisSpecificStuff aStuff = null;
            pSystem = this.GetSystem();
            if (pSystem != null)
            {
                analysis = pSystem.Analyses.GetAnalysisInstance(id);
                if (analysis != null)
                {
                    // Only one AnalysisSpecificStuff exists per analysis ID; a repeated add only
                    // changes the selection.
                    if (!m_analysisStuff.ContainsKey(id))
                    {
                        aStuff = new AnalysisSpecificStuff(analysis, this);
                        m_analysisStuff.Add(id, aStuff);
                    }
                    // A newly added analysis becomes the selected one.
                    m_pSelectedAnalysis = analysis;
                }
            }
        }

        /// <summary>Executes OnAnalysisAdded(Identifier id) function from inside</summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">EventHandler Arguments that contain Analysis Identifier</param>
        private void OnAnalysisAdded(object sender, EventArgs e)
        {
            ClientNotifyArgs notifyArgs = null;
            notifyArgs = e as ClientNotifyArgs;

            Debug.Assert(notifyArgs != null); //passing analysis id as an argument
            if (notifyArgs == null)
            {
                return;
            }
            Identifier id = notifyArgs.Argument as Identifier;
            OnAnalysisAdded(id);
        }

        /// <summary>Removes events</summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">EventHandler argument that contains analysis identifier</param>
        private void OnAnalysisRemoved(object sender, System.EventArgs e)
        {

            Identifier id;
            ClientNotifyArgs notifyArgs = null;

            id = null;
            AnalysisSpecificStuff aStuff = null;

            notifyArgs = e as ClientNotifyArgs;

            Debug.Assert(notifyArgs != null);   // passing analysis id as the argument
            if (notifyArgs == null)
            {
                // something is horribly wrong, but we'll ride it out
                return;
            }
            id = notifyArgs.Argument as Identifier;
            if (id == null)
            {
                return;
            }

            if (m_analysisStuff.ContainsKey(id))
            {
                aStuff = m_analysisStuff[id];
                if (aStuff != null)
                {
                    // Disposing detaches the status handler so the removed analysis stops
                    // reporting.
                    aStuff.Dispose();
                    // Remove from dictionary just so there are not many zombie (already disposed)
                    // AnalysisSpecificStuff objects laying around
                    m_analysisStuff.Remove(id);
                }
            }
        }
        /// <summary>Passes a changed GPIB primary address on to the GPIB layer</summary>
        /// <param name="sender">Unused</param>
        /// <param name="e">Unused</param>
        private void OnGPIBPrimaryAddressChanged(object sender, EventArgs e)
        {
            IRSASystem pSystem = null;
            ILancerSystem lancerSystem = null;

            pSystem = this.GetSystem();
            if (pSystem != null)
            {
                lancerSystem = pSystem as ILancerSystem;
                int primaryAddress = (int)lancerSystem.GlobalPIParameters.GPIBPrimaryAddress.Value;
                // The address is narrowed to ushort for the GPIB layer.
                PInvoke.gpibSetGPIBPrimaryAddress((ushort)primaryAddress);
            }
        }

        /// <summary>Increments number of messages on each wait</summary>
        /// <param name="sender">0 for no parameter of this particular type</param>
        /// <param name="e">0 for no parameter of this particular type</param>
        private void OnResultsCompleteForUpdateRatio(object sender, EventArgs e)
        {
            m_numOfMessages++;
        }


        /// <summary>Called when status condition is raised.</summary>
        /// <param name="mgr">Status condition manager that raised it</param>
        /// <param name="condition">The status condition that was raised.</param>
        /// <param name="added">True if the condition was added.</param>
        /// <remarks>These functions are the final act during their respective conditions.  This might be overkill
        /// but the status component is incapable of telling us the exact order in which the various conditions were added.
        /// Therefore, the incoming conditions are queued and we use these events to tell when we actually have to pass
        /// them to the PI server.</remarks>
        public void OnStatusCondition(IStatusConditionsManager mgr, IStatusCondition condition, [MarshalAs(UnmanagedType.U1)] bool added)
        {
            // Conditions raised while shutting down are ignored, so nothing is queued for a client
            // that is going away.
            if (m_appShuttingDown)
            {
                return;
            }
            STADelegator delegator = m_delegator;
            if (added)
            {
                //transfer this notification to the client's main thread
                lock (m_addedStatusConditions.SyncRoot)
                {
                    m_addedStatusConditions.Add(new StatusConditionAdded(mgr.AnalysisID, condition));
                }
                // m_delegator is set in SubscribeToEvents; while it is unset the condition stays
                // queued. Posting only needs one drain per batch, because the handler empties the
                // whole list.
                if (delegator != null)
                {
                    delegator.BlindInvoke(m_addErrorsDelegate, null);
                }
            }
            else
            {
                //transfer this notification to the client's main thread
                lock (m_removedStatusConditions.SyncRoot)
                {
                    // Removed conditions use a separate list and handler, so adds and removes are
                    // drained independently.
                    m_removedStatusConditions.Add(new StatusConditionAdded(mgr.AnalysisID, condition));
                }
                if (delegator != null)
                {
                    delegator.BlindInvoke(m_removeErrorsDelegate, null);
                }
            }
        }

        /// <summary>Adds errors to the PI event queue</summary>
        private void OnAddErrors()
        {
            int i;
            StatusConditionAdded sca = null;
            PIErrorInformation info = null;
            string messageView = null;

            // The lock is held for the whole drain, so conditions raised meanwhile wait and land
            // in the next batch rather than being cleared unseen.
            lock (m_addedStatusConditions.SyncRoot)
            {
                for (i = 0; i < m_addedStatusConditions.Count; i++)
                {
                    sca = m_addedStatusConditions[i] as StatusConditionAdded;
                    if (sca != null && sca.Condition != null)
                    {
                        info = sca.Condition.ErrorInformation;
                        if (info != null)
                        {
                            // The measurement identifier is attached only to conditions whose
                            // source is a measurement or measurement unit; all others are reported
                            // without a view.
                            if (sca.Condition.SourceOfCondition == SourceOfStatusCondition.MeasUnit || sca.Condition.SourceOfCondition == SourceOfStatusCondition.Measurement)
                            {
                                // only add the measurement view info when the status
                                // is a measurement status.
                                messageView = sca.Condition.MeasurementIdentifier;
                            }
                            else
                            {
                                messageView = null;
                            }
                            AddErrorToEventQueue(info, messageView);
                        }
                    }
                }
                // Cleared after the loop under the same lock, so every queued condition has been
                // passed on exactly once.
                m_addedStatusConditions.Clear();
            }

        }
        /// <summary>Removes Errors from queue</summary>
        private void OnRemoveErrors()
        {
            int i;
            StatusConditionAdded sca = null;
            PIErrorInformation info = null;

            lock (m_removedStatusConditions.SyncRoot)
            {
                for (i = 0; i < m_removedStatusConditions.Count; i++)
                {
                    sca = m_removedStatusConditions[i] as StatusConditionAdded;
                    if (sca != null && sca.Condition != null)
                    {
                        info = sca.Condition.ErrorInformation;
                        if (info != null)
                        {
                            ClearErrorBit(info);
                        }
                    }
                }
                // Cleared under the lock after each entry has been handled.
                m_removedStatusConditions.Clear();
            }
        }
        #endregion
        #region Measurements /RSA  (Application) related Functions
        /// <summary>Handles status changed event for active analysis</summary>
        /// <param name="sender">0 for nothing of this datatype</param>
        /// <param name="e">0 for nothing of this datatype</param>
        private void OnActiveAnalysisChanged(object sender, EventArgs e)
        {}

        /// <summary>Checks for spectro gram import file extensions</summary>
        /// <param name="subString">substring to be checked for it existance in the fullstring</param>
        /// <param name="fullString">full string</param>
        /// <returns>True if the sub string params exist in the beginning of the full string</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CompareSubstrings(string subString, string fullString)
        {
            // Case-insensitive comparison of the first subString.Length characters.
            if ((0 == string.Compare(subString, 0, fullString, 0, subString.Length, true)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check whether are measurements are open.
        /// </summary>
        /// <param name="pChain"> </param>
        /// <param name="pMeasViewIdentifier"> </param>

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsMeasurementOpen(IAnalysisChainParameter pChain, string pMeasViewIdentifier)
        {
            int i;
            string[] names = null;
            bool foundMeasurement = false;
            if (pChain != null)
            {
                names = pChain.MeasurementViews;
                for (i = 0; i < names.Length; i++)
                {
                    // Exact, case-sensitive match; the whole list is scanned.
                    if (0 == String.Compare(names[i], pMeasViewIdentifier))
                    {
                        foundMeasurement = true;
                    }
                }
            }
            return foundMeasurement;
        }
        /// <summary>
        /// Trace hook for a command message; does nothing.
        /// </summary>
        /// <param name="msg"> message string</param>
        public void TraceCommand(string msg) {; }
        /// <summary>
        /// Trace hook for a command header; does nothing.
        /// </summary>
        /// <param name="header"> header string</param>
        public unsafe void TraceCommand(HeaderSrun* header) {; }
        /// <summary>
        /// Determines if an analysis type is available. 
        /// </summary>
        /// <param name="analysisType"> </param>

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsAnalysisTypeAvailable(string analysisType)
        {
            int i;
            IAnalysisMeasurementsInformation[] availableMeasurements = null;
            IRSASystem pSystem = null;

            availableMeasurements = null;
            pSystem = GetSystem();
            bool foundAnalysis = false;
            if (pSystem != null)
            {
                availableMeasurements = pSystem.Analyses.AvailableAnalyses;
                for (i = 0; i < availableMeasurements.Length; i++)
                {
                    // Exact, case-sensitive match of the analysis type; the whole list is scanned.
                    if (0 == (String.Compare(analysisType, availableMeasurements[i].AnalysisType)))
                    {
                        foundAnalysis = true;
                    }
                }
            }
            return foundAnalysis;
        }

        /// <summary>
        /// Determine whether the source type is available or not.
        /// </summary>
        /// <param name="sourceType">a string with the source type we're looking for</param>
        /// <returns></returns>

        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsSourceTypeAvailable(string sourceType)
        {
            int i;
            IAcquisitionSourceInformation[] availableSources = null;
            IRSASystem pSystem = null;

            availableSources = null;
            pSystem = GetSystem();
            bool foundSource = false;
            if (pSystem != null)
            {
                availableSources = pSystem.Sources.AvailableSources;
                for (i = 0; i < availableSources.Length; i++)
                {
                    if (0 == (String.Compare(sourceType, availableSources[i].SourceType)))
                    {
                        foundSource = true;
                    }
                }
            }
            return foundSource;
        }


        /// <summary>
        /// Wait for analysis deletion
        /// </summary>
        /// <param name="pChains"> </param>
        /// <param name="numMilliseconds"> </param>

        [return: MarshalAs(UnmanagedType.U1)]
        private bool WaitForAnalysisChanges(IAnalysisChainsParameter pChains, int numMilliseconds)
        {
            bool retValue;
            DateTime then = System.DateTime.Now;
            // Waits while the chains have pending changes, up to numMilliseconds.
            while (pChains.PendingChanges)
            {
                if (DoEventsTimeout(then, numMilliseconds))
                {
                    break;
                }
            }
            // True only when no pending change remains, even if the loop ended on its timeout.
            retValue = (!pChains.PendingChanges);
            return retValue;
        }
        private void OnRestoreComplete(object o, EventArgs e)
        {
            m_restoreComplete = true;
        }

        private ResultsCompleteWait SetupForResultsCompleteWait(IAnalysisParameters pParameters)
        {
            ResultsCompleteWait waiter = null;

            // The flag is reset before the waiter starts, so a completion from an earlier wait
            // cannot end this one.
            m_resultsComplete = false;
            waiter = new ResultsCompleteWait(pParameters, this.TraceCommand);

            waiter.WaitComplete += new EventHandler(this.OnResultsComplete);
            // If the wait cannot be started, the waiter is disposed and null is returned;
            // WaitForResultsComplete accepts that null.
            if (!waiter.StartWait())
            {
                IDisposable _disposable = waiter;
                if (_disposable != null) _disposable.Dispose();
                waiter = null;
            }
            return waiter;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool WaitForResultsComplete(IAnalysisParameters pParameters, ResultsCompleteWait waiter)
        {
            DateTime then = System.DateTime.Now;
            while (!m_resultsComplete)
            {
                // 1000*60*60*24*7 is 604800000 ms, one week, and still fits in an int.
                if (DoEventsTimeout(then, 1000 * 60 * 60 * 24 * 7))
                {
                    break;
                }
            }
            IDisposable _disposable = waiter;
            if (_disposable != null) _disposable.Dispose();
            // Returns false only when the week-long limit ran out before OnResultsComplete fired.
            return m_resultsComplete;
        }

        private void OnRunValueChanged(object sender, EventArgs e)
        {
            IBooleanParameter temp = null;
            temp = sender as IBooleanParameter;
            if (temp != null)
            {
                m_running = temp.Value;
            }
        }

        private void EndOverlappedWait()
        {
            if (m_olc != null)
            {
                m_pOverlappedCmdWaitTarget.EndWait(m_olc);
                TraceCommand("CABase.EndOverlappedWait");
                m_olc = null;
            }
        }
        private void OnAnalysisChainEvent(object sender, EventArgs e)
        {
        }
        /// <summary>Handler for measurement status change event</summary>
        /// <param name="sender">0 for nothing of this datatype</param>
        /// <param name="e">0 for nothing of this datatype</param>
        private void OnMeasStatusChanged(object sender, EventArgs e)
        {
        }

        //Used in WaitForMeasurementInternal
        private void OnMeasurementViewAddedRemoved(object sender, EventArgs e)
        {
            IAnalysisChainParameter chainParam = null;
            int i;
            string[] names = null;

            names = null;
            // The flag is cleared first and set again only if the awaited view is still among the
            // chain's views.
            m_measurementIsAvailable = false;
            chainParam = sender as IAnalysisChainParameter;
            if (chainParam != null)
            {
                names = chainParam.MeasurementViews;
                for (i = 0; i < names.Length; i++)
                {
                    // The loop does not stop at the first match; any match leaves the flag true.
                    if (0 == String.Compare(m_waitingForThisMeasurementView, names[i]))
                    {
                        m_measurementIsAvailable = true;
                    }
                }
            }
        }
        //Used in WaitForPrimaryMeasurementChanged
        /// <summary>Handler for changes in primary measurement view type event</summary>
        /// <param name="sender">0 for nothing of this datatype</param>
        /// <param name="e">0 for nothing of this datatype</param>
        private void OnPrimaryMeasurementChanged(object sender, EventArgs e)
        {;}

        private void OnResultsOPCComplete(object sender, EventArgs e)
        {
            m_resultsOPCComplete = true;
            // The OPC waiter is disposed once its completion has been recorded.
            IDisposable _disposable = m_opcwaiter;
            if (_disposable != null) _disposable.Dispose();
        }

        private void OnWaitForAnalysisDeleted(object sender, EventArgs e)
        {
            m_AnalysisWindowRemoved = true;
        }

        #endregion
        #region Client specific handler functions

        /// <summary>
        /// Handler for the results complete event.
        /// </summary>
        private void OnResultsComplete(object sender, EventArgs e)
        {
            m_resultsComplete = true;
        }

        #endregion
        #region functions for internal use
        /// <summary>
        /// Initialize the client context.
        /// </summary>
        private void InitializeClientContext()
        {
            ClientContext.Initialize(RSA.Shared.ClientType.Native);
        }
        #endregion
        #region Delegates of CA-Base clients

        /// <summary>
        /// The method to resetthe global RSA.
        /// This is a client-independent version of the globalreset method used to reset
        /// a global RSA in the old architecture. This one (through Presets()) also resets any analyses which are
        /// open and updates all of hte parameters within them
        /// </summary>
        private void SystemResetInternal()
        {
            IRSASystem pSystem = null;
            pSystem = GetSystem();
            if (pSystem != null)
            {
                pSystem.Preset();
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool WaitForMeasurementInternal(IAnalysisChainParameter pChain, string measViewIdentifier,
            [MarshalAs(UnmanagedType.U1)] bool add)
        {
            EventHandler h = null;
            // Starting at !add makes the loop below wait until the handler reports the requested
            // state. For an add, true is success; for a remove, false is success.
            m_measurementIsAvailable = !add;
            // OnMeasurementViewAddedRemoved compares the chain's views against this identifier.
            m_waitingForThisMeasurementView = measViewIdentifier;

            h = new EventHandler(this.OnMeasurementViewAddedRemoved);
            // The handler is attached before the request, so a change that completes at once is
            // still seen.
            pChain.PendingChangesCompleteChanged += h;
            if (add)
            {
                pChain.RequestAddMeasurementView(measViewIdentifier, false);
            }
            else
            {
                pChain.RequestRemoveMeasurementView(measViewIdentifier, false);
            }


            DateTime then = System.DateTime.Now;
            while (m_measurementIsAvailable != add)
            {
                // Gives up after 60 seconds; the return value then shows the last state the
                // handler saw.
                if (DoEventsTimeout(then, 60 * 1000))
                {
                    break;  //took too long we don't expect to see events
                }
            }
            // Detached on every path so later chain changes do not move the shared flag.
            pChain.PendingChangesCompleteChanged -= h;
            return m_measurementIsAvailable;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool WaitForPrimaryMeasurementChangedInternal(IAnalysisChainParameter pChain, string measViewIdentifier,
            [MarshalAs(UnmanagedType.U1)] bool unused)
        {
            EventHandler h = null;
            h = new EventHandler(this.OnPrimaryMeasurementChanged);
            pChain.PrimaryMeasurementViewChanged += h;

            pChain.RequestSetPrimaryMeasurementView(measViewIdentifier);

            m_measurementIsPrimary = false;

            DateTime then = System.DateTime.Now;
            // Polls the chain's primary view directly, stopping after 10 seconds.
            while (0 != String.Compare(pChain.PrimaryMeasurementView, measViewIdentifier))
            {
                if (DoEventsTimeout(then, 10000))
                {
                    break;  //took too long we don't expect to see events
                }
            }
            pChain.PrimaryMeasurementViewChanged -= h;
            // Compares again after the loop, so a timeout with no change returns false.
            return (0 == String.Compare(pChain.PrimaryMeasurementView, measViewIdentifier));
        }

        /// <summary>Waits until all the system and analysis runs are done</summary>
        /// <param name="analysisParameters">Analysis parameters of the analysis under test</param>
        /// <param name="timeout">Time to wait for before declaring the stop is a failure</param>
        /// <param name="runState">True if the run state has to be waited on, false if the stop state has to be waited for</param>
        /// <returns>True if the system and analysis ran stop, false if it is taking more than the specified wait time</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool WaitForProducersStoppedInternal(IAnalysisParameters analysisParameters, int timeout,
                [MarshalAs(UnmanagedType.U1)] bool runState)
        {
            TraceCommand("WaitForProducersStopped");

            return m_systemStopWaiter.WaitForStop(analysisParameters, timeout, runState);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool WaitForActiveAnalysisChangedInternal(Identifier newActive)
        {
            IAnalysisChainsParameter pAnalysisChains;
            EventHandler h;
            IRSASystem pSystem = null;

            pAnalysisChains = null;
            h = null;

            pSystem = this.GetSystem();
            if (pSystem != null)
            {
                pAnalysisChains = pSystem.AnalysisChains;
                h = new EventHandler(this.OnActiveAnalysisChanged);
                pAnalysisChains.ActiveAnalysisChanged += h;

                DateTime then = System.DateTime.Now;
                // Waits at most 5 seconds for the active analysis to become newActive.
                while (pAnalysisChains.ActiveAnalysis != newActive)
                {
                    if (DoEventsTimeout(then, 5000))//timout after 5 seconds, we don't expect to see events
                    {
                        break;
                    }
                }

                pAnalysisChains.ActiveAnalysisChanged -= h;
                return (pAnalysisChains.ActiveAnalysis == newActive);
            }
            // Without a system there is nothing to wait on, so this counts as failure.
            return false;
        }

        private string RestoreInternal(string fileName, SaveSubset what)
        {
            IRSASystem pSystem = null;
            string retString = null;

            pSystem = null;
            retString = null;
            // The exception message is the return value. Null means the restore ran, or that no
            // system was set.
            try
            {
                pSystem = GetSystem();
                if (pSystem != null)
                {
                    pSystem.Restore(fileName, what, null);
                }
            }
            catch (Exception e)
            {
                // A thrown exception is not passed on; its message goes back to the caller through
                // ClientInvoke.
                retString = e.Message;
            }
            return retString;
        }

        private string RestoreDataInternal(string fileName, [MarshalAs(UnmanagedType.U1)]bool restoreSetup, DataFormat format)
        {
            IRSASystem pSystem = null;
            string retString = null;
            pSystem = null;
            retString = null;

            try
            {
                pSystem = GetSystem();
                if (pSystem != null)
                {
                    pSystem.RestoreData(fileName, restoreSetup, false, format, null, null);
                }
            }
            catch (Exception e)
            {
                retString = e.Message;
            }
            return retString;
        }

        private string SaveInternal(string fileName, SaveSubset what)
        {
            IRSASystem pSystem = null;
            string retString = null;

            pSystem = null;
            retString = null;

            try
            {
                pSystem = GetSystem();
                if (pSystem != null)
                {
                    pSystem.Save(fileName, what, null);
                }
            }
            catch (Exception e)
            {
                // Save errors come back as text; null means no exception was thrown.
                retString = e.Message;
            }
            return retString;
        }

        private string SaveDataInternal(string fileName, [MarshalAs(UnmanagedType.U1)]bool includeSetup, DataFormat format)
        {
            IRSASystem pSystem = null;
            string retString = null;

            pSystem = null;
            retString = null;

            try
            {
                pSystem = GetSystem();
                if (pSystem != null)
                {
                    pSystem.SaveData(fileName, includeSetup, format, null, null);
                }
            }
            catch (Exception e)
            {
                retString = e.Message;
            }
            return retString;
        }

        private string ExportInternal(string fileName, SaveSubset what, ExportFormat format)
        {
            IRSASystem pSystem = null;
            string retString = null;

            pSystem = null;
            retString = null;

            try
            {
                pSystem = GetSystem();
                if (pSystem != null)
                {
                    pSystem.Export(fileName, what, format, null);
                }
            }
            catch (Exception e)
            {
                // Export errors come back as text; null means no exception was thrown.
                retString = e.Message;
            }
            return retString;
        }
        #endregion
    }
}
