using System;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;


namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>Instantiates a provider that presents a view of an IRFInputDataSource
    /// instance tailored for a given measurement.</summary>
    public class RFInputSourceProxyManager : IDisposable
    {
        private static ListDictionary s_instances = new ListDictionary();
        private static int s_nextUniqueId;

        private ArrayList proxies = new ArrayList();
        private ArrayList recordSetProxies = new ArrayList();
        private IRSASystem system;
        private string active;

        /// <summary>Active measurement</summary>
        private IMeasurement activeMeasurement;

        /// <summary>The source settings.</summary>
        private IRFInputSourceSettings source;

        /// <summary>IFastFrame</summary>
        private IFastFrame fastFrame;

        /// <summary>The digital source.</summary>
        private DigitalSourceMCpp digitalSource;

        /// <summary>Acquired IQ.</summary>
        private IQArray acqIQ;

        /// <summary>The span accomodator.</summary>
        private SpanAccomodation m_spanAccomodator;

        /// <summary>The source input identifier.</summary>
        private Identifier sourceId = Identifier.Empty;

        /// <summary>The status manager.</summary>
        private IStatusConditionsManager statusManager;

        /// <summary>Identifier for the reanalysis record set.</summary>
        private int m_reanalysisRecordsetId = -1;

        /// <summary>Identifier for the reanalysis record.</summary>
        private int m_reanalysisRecordId = -1;

        /// <summary>Identifier for the unique.</summary>
        private int m_aUniqueId = 0;

        /// <summary>Initializes a new instance of the
        /// <see cref="Zalrotor.RF.Lancer.Sources.RFInputSourceProxyManager"/> class.</summary>
        /// <param name="system">The system.</param>
        /// <param name="source">Source for the.</param>
        /// <param name="analysis">The analysis.</param>
        public RFInputSourceProxyManager(IRSASystem system, IRFInputSourceSettings source, IAnalysis analysis)
        {
            digitalSource = new DigitalSourceMCpp();
            digitalSource.Initialize();
            acqIQ = new IQArray(0);
            this.system = system;
            this.source = source;
            this.fastFrame = source as IFastFrame;
            
            m_aUniqueId = s_nextUniqueId++;

            statusManager = analysis.SystemParameters.StatusManager;
        }

        /// <summary>Allocate proxy into this object instance.</summary>
        /// <param name="system">The system.</param>
        /// <param name="settings">Options for controlling the operation.</param>
        ///  <returns>Information about the result.</returns>
        public RFInputSourceProxy AllocateProxy(IRSASystem system, ISourceSettings settings)
        {
            RFInputSourceProxy proxy;
            using (ITransaction transaction = system.ISDB.BeginTransaction())
            {
                // The proxy type follows the measurement's settings and not the shared source, so
                // a fast-frame proxy can exist even when the source has no fast-frame support.
                if (settings is IFastFrame)
                {
                    proxy = new RFInputSourceProxyWithFastFrame(this, system);
                }
                else
                {
                    proxy = new RFInputSourceProxy(this, system);
                }
                proxies.Add(proxy);
            }
            return proxy;
        }

        /// <summary>Removes the proxy described by proxy.</summary>
        /// <param name="proxy">The proxy.</param>
        public void RemoveProxy(RFInputSourceProxy proxy)
        {
            if (proxy != null)
            {
                using (system.ISDB.BeginTransaction())
                {
                    if (proxies.Contains(proxy))
                    {
                        proxies.Remove(proxy);
                        // If the removed proxy belonged to the active measurement, the active
                        // measurement is cleared without calling DeactivateMeasurement.
                        if (active == proxy.Measurement.Type.MeasurementIdentifier)
                        {
                            active = null;
                            activeMeasurement = null;
                        }
                    }
                    // The proxy is disposed even when it was not in this manager's list.
                    proxy.Dispose();
                }
            }
        }

        /// <summary>Removes the proxy described by measurement.</summary>
        /// <param name="measurement">The measurement.</param>
        public void RemoveProxy(IMeasurement measurement)
        {
            RemoveProxy(FindProxyForMeasurement(measurement.Type.MeasurementIdentifier));
        }

        /// <summary>Allocate record set proxy into this object instance.</summary>
        /// <param name="system">The system.</param>
        ///  <returns>Information about the result.</returns>
        public RFRecordSetCollectionProxy AllocateRecordSetProxy(IRSASystem system)
        {
            RFRecordSetCollectionProxy proxy;
            using (system.ISDB.BeginTransaction())
            {
                proxy = new RFRecordSetCollectionProxy(this);
                recordSetProxies.Add(proxy);
            }
            return proxy;
        }

        /// <summary>Removes the proxy described by proxy.</summary>
        /// <param name="proxy">The proxy.</param>
        public void RemoveProxy(RFRecordSetCollectionProxy proxy)
        {
            if (proxy != null)
            {
                using (system.ISDB.BeginTransaction())
                {
                    if (recordSetProxies.Contains(proxy))
                    {
                        recordSetProxies.Remove(proxy);
                    }
                    proxy.Dispose();
                }
            }
        }

        /// <summary>Gets or sets the active measurement.</summary>
        /// <value>The active measurement.</value>
        public IMeasurement ActiveMeasurement
        {
            get 
            {
                // The active measurement is reported only while its identifier is set, which keeps
                // the two fields consistent.
                return active != null ? activeMeasurement : null;
            }
            // Setting null, or the measurement that is already active, does nothing. A measurement
            // without a proxy ends up deactivating the old one and leaving nothing active.
            set
            {
                if (value == null || (active != null && active == value.Type.MeasurementIdentifier))
                {
                    return;
                }

                // The new proxy is looked up before the old state is cleared, and the old
                // measurement is deactivated before the new one is activated.
                RFInputSourceProxy newProxy = FindProxyForMeasurement(value.Type.MeasurementIdentifier);
                // Deactivate the old measurement.
                if (active != null)
                {
                    RFInputSourceProxy oldProxy = FindProxyForMeasurement(active);
                    if (oldProxy != null)
                    {
                        oldProxy.DeactivateMeasurement();
                    }
                    activeMeasurement = null;
                    active = null;
                }
                if (newProxy != null)
                {
                    activeMeasurement = newProxy.Measurement;
                    active = activeMeasurement.Type.MeasurementIdentifier;
                    newProxy.ActivateMeasurement();
                }
            }
        }

        /// <summary>Gets the source.</summary>
        /// <value>The source.</value>
        public IRFInputSourceSettings Source
        {
            get { return source; }
        }

        /// <summary>Gets the fast frame.</summary>
        /// <value>The fast frame.</value>
        public IFastFrame FastFrame
        {
            get { return fastFrame; }
        }

        /// <summary>Gets or sets the span accomodator.</summary>
        /// <value>The span accomodator.</value>
        public SpanAccomodation SpanAccomodator
        {
            get
            {
                return m_spanAccomodator;
            }
            set
            {
                m_spanAccomodator = value;
                // Each assignment adds another handler, and the old accommodator's handler is
                // never detached, so repeated assignment calls CommitSpanChanges more than once.
                m_spanAccomodator.CommitOccurred += new SpanAccomodation.DoubleDelegate(this.CommitSpanChanges);
            }
        }

        /// <summary>Gets or sets the source input identifier.</summary>
        /// <value>The source input identifier.</value>
        public Identifier SourceId
        {
            get { return sourceId; }
            set { sourceId = value; }
        }

        /// <summary>Searches for the first proxy for measurement.</summary>
        /// <param name="measurementId">Identifier for the measurement.</param>
        /// <returns>The found proxy for measurement.</returns>
        public RFInputSourceProxy FindProxyForMeasurement(string measurementId)
        {
            RFInputSourceProxy proxy = null;
            if (measurementId != null)
            {
                using (system.ISDB.BeginTransaction())
                {
                    foreach (RFInputSourceProxy info in proxies)
                    {
                        if (info.Measurement.Type.MeasurementIdentifier == measurementId)
                        {
                            proxy = info;
                            break;
                        }
                    }
                }
            }
            return proxy;
        }

        /// <summary>Sets a reanalysis record information.</summary>
        /// <param name="recordSetId">Identifier for the record set.</param>
        /// <param name="recordId">Identifier for the record.</param>
        public void SetReanalysisRecordInformation(int recordSetId, int recordId)
        {
            m_reanalysisRecordsetId = recordSetId;
            m_reanalysisRecordId = recordId;
        }

        /// <summary>Creates/recycles an instance.</summary>
        /// <param name="sys">The sys.</param>
        /// <param name="settings">Options for controlling the operation.</param>
        /// <param name="analysis">The analysis.</param>
        /// <returns>The new instance.</returns>
        public static RFInputSourceProxyManager Create(IRSASystem sys, IRFInputSourceSettings settings, IAnalysisInternal analysis)
        {
            RFInputSourceProxyManager manager = null;
            // Both the lookup and the insert happen under the same lock. GetInstance takes the
            // lock again, which is allowed because the lock is re-entrant.
            lock (s_instances.SyncRoot)
            {
                manager = GetInstance(analysis.ID);
                if (manager == null)
                {
                    manager = new RFInputSourceProxyManager(sys, settings, analysis);
                    s_instances.Add(analysis.ID, manager);
                    manager.SpanAccomodator = SpanAccomodation.GetAccomodator(analysis.ID);
                }
                else
                {
                    manager = s_instances[analysis.ID] as RFInputSourceProxyManager;
                    if (manager.source != settings)
                    {
                        manager.Dispose();
                        manager = new RFInputSourceProxyManager(sys, settings, analysis);
                        s_instances[analysis.ID] = manager;
                        manager.SpanAccomodator = SpanAccomodation.GetAccomodator(analysis.ID);
                    }
                }
            }
            return manager;
        }

        /// <summary>Sets an active measurement.</summary>
        /// <param name="analysisId">Identifier for the analysis.</param>
        /// <param name="measurement">The measurement.</param>
        public static void SetActiveMeasurement(Identifier analysisId, IMeasurementInternal measurement)
        {
            RFInputSourceProxyManager manager = GetInstance(analysisId);
            if (manager != null)
            {
                manager.ActiveMeasurement = measurement;
            }
        }

        /// <summary>Disposes the given analysis.</summary>
        /// <param name="analysisId">Identifier for the analysis.</param>
        public static void Dispose(Identifier analysisId)
        {
            RFInputSourceProxyManager manager = GetInstance(analysisId);
            if (manager != null)
            {
                manager.Dispose();
                lock (s_instances.SyncRoot)
                {
                    s_instances.Remove(analysisId);
                }
            }
        }

        /// <summary>Gets the sampling info.</summary>
        /// <param name="p">Input to compute the value for.</param>
        /// <param name="span">The span.</param>
        /// <param name="maxBoardSampleFreq">Frequency of the maximum sample.</param>
        /// <param name="maxBoardSpan">The maximum span.</param>
        public void GetBoardSamplingInfo(RFInputSourceProxy p, double span, out double maxBoardSampleFreq, out double maxBoardSpan)
        {
            this.source.GetBoardSamplingInfo(span, out maxBoardSampleFreq, out maxBoardSpan);
        }

        /// <summary>Gets the sample frequency from span limit.</summary>
        /// <param name="p">Input to compute the value for.</param>
        /// <param name="desiredSpan">The desired span.</param>
        /// <param name="desiredCenterFreq">The desired center frequency.</param>
        /// <param name="sampleFreq">The sample frequency.</param>
        /// <param name="maxSpan">The maximum span.</param>
        /// <param name="maxBoardSpan">The maximum board span.</param>
        public void GetSampleFreqAndSpanLimit(RFInputSourceProxy p, double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan)
        {
            double buildingSpan;
            if (Source.Reanalysis == ReanalysisState.InProgress)
            {
                // During reanalysis the span comes from the first data source instance (0) of this
                // measurement's record set.
                buildingSpan = GetAcquisitionSpanForReanalysis(p, 0);
            }
            else
            {
                buildingSpan = m_spanAccomodator.AccomodatedSpan;
            }

            double dummy1, dummy2, maxspan;
            // A known acquisition span caps the desired span at what the hardware allows for that
            // span and centre. A non-positive span skips the cap.
            if (buildingSpan > 0)
            {
                source.GetSampleFreqAndSpanLimit(buildingSpan, desiredCenterFreq, out dummy1, out dummy2, out maxspan);
                desiredSpan = Math.Min(maxspan, desiredSpan);
            }
            // The acquisition must be at least as wide as this measurement's span.
            if (desiredSpan > buildingSpan)
            {
                buildingSpan = desiredSpan;
            }

            double interFs;
            double interSpan;
            double boardSpan;
            source.GetSampleFreqAndSpanLimit(buildingSpan, desiredCenterFreq, out interFs, out interSpan, out boardSpan);
            // This result depends on the current state of the shared digital source, and it also
            // leaves that state behind for whoever uses the source next.
            digitalSource.SetSource(desiredCenterFreq, interSpan, interFs);
            digitalSource.SetParameters(desiredCenterFreq, desiredSpan);
            int numSamples;

            digitalSource.GetOutputParameters(0, out sampleFreq, out numSamples);

            maxSpan = digitalSource.GetMaxspan(sampleFreq);

            maxBoardSpan = boardSpan;
        }

        /// <summary>Gets the record set.</summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="recordSetNumber">The record set number.</param>
        /// <returns>The record set.</returns>
        public IRecordSet GetRecordSet(RFRecordSetCollectionProxy proxy, int recordSetNumber)
        {
            IRecordSet recordSet = (proxy.SourceRecordSets.GetRecordSet(recordSetNumber));
            if (recordSet != null)
            {
                return new RecordSetProxy(proxy, this, recordSet);
            }
            return null;
        }

        /// <summary>Gets a record.</summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="recordSet">Set the record belongs to</param>
        /// <param name="recordNumber">The record number.</param>
        /// <returns>The record.</returns>
        public IIQData GetRecord(RFRecordSetCollectionProxy proxy, IRecordSet recordSet, int recordNumber)
        {
            IIQData data = recordSet.GetRecord(recordNumber) as IIQData;
            if (data != null)
            {
                return new IQData(proxy, this, data);
            }
            return null;
        }

        /// <summary>Gets a data settings object.</summary>
        /// <param name="proxyData">Source data for the proxy.</param>
        /// <returns>The data settings object.</returns>
        public bool GetDataSettingsObject(IQData proxyData)
        {
            if (proxyData.ProxyDataSettings != null)
            {
                SetupDataSettings(proxyData);
            }
            return proxyData.ValidSettings;
        }

        /// <summary>Gets a data double.</summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="recordNumber">The record number.</param>
        /// <param name="startIndex">Zero-based index of the start.</param>
        /// <param name="count">Number of.</param>
        /// <param name="array">The array.</param>
        /// <param name="dataSettings">Options for controlling the data.</param>
        /// <returns>The data double.</returns>
        public bool GetDataDouble(RFInputSourceProxy proxy, int recordNumber, ref int startIndex, ref int count, IQDoubleArray array, RFInputDataSettings dataSettings)
        {
            return false;
        }

        /// <summary>Gets a data single.</summary>
        /// <param name="proxyData">Source data for the proxy.</param>
        /// <param name="startIndex">Zero-based index of the start.</param>
        /// <param name="count">Number of.</param>
        /// <param name="array">The array.</param>
        /// <returns>The data single.</returns>
        public bool GetDataSingle(IQData proxyData, int startIndex, int count, IQArray array)
        {
            if (proxyData != null)
            {
                return GetProxyDataSingle(proxyData, startIndex, count, array);
            }
            return false;
        }

        /// <summary>Values that represent reqested change.</summary>
        public enum RequestedChange
        {
            /// <summary>An enum constant representing the center frequency option.</summary>
            CenterFrequency = 0,
            /// <summary>An enum constant representing the next center frequency hint option.</summary>
            NextCenterFrequencyHint,
            /// <summary>An enum constant representing the span option.</summary>
            Span,
            /// <summary>An enum constant representing the reference level option.</summary>
            ReferenceLevel,
            /// <summary>An enum constant representing the multiple acquisitions option.</summary>
            MultipleAcquisitions,
            /// <summary>An enum constant representing the dither control option.</summary>
            DitherControl,
            /// <summary>An enum constant representing the signal path object option.</summary>
            SignalPathObject,
            /// <summary>An enum constant representing the trigger free run option.</summary>
            TriggerFreeRun,
            /// <summary>An enum constant representing the fast frame enable option.</summary>
            FastFrameEnable,
            /// <summary>An enum constant representing the fast frame requested frames option.</summary>
            FastFrameRequestedFrames,
            /// <summary>An enum constant representing the fast frame interval option.</summary>
            FastFrameInterval
        }

        /// <summary>Requests a change.</summary>
        /// <param name="what">The change.</param>
        /// <param name="p">Input to compute the value for.</param>
        public void RequestChange(RequestedChange what, RFInputSourceProxy p)
        {
            if (what == RequestedChange.Span || what == RequestedChange.MultipleAcquisitions)
            {
                SpanAccomodator.Reevaluate();
            }

            // Span and multiple-acquisition changes re-evaluate the shared span for every proxy.
            // Other settings reach the hardware only from the active measurement's proxy, or from
            // any proxy when none is active. Span acts through the accommodator; a measurement
            // that needs several acquisitions commits it at once, as it changes between them.
            if (p == FindProxyForMeasurement(active) || active == null)
            {
                switch (what)
                {
                    case RequestedChange.Span:
                        if (p.Measurement.NumberAcquisitionsNeeded > 1)
                            SpanAccomodator.Commit();
                        break;
                    case RequestedChange.CenterFrequency:
                        RequestCenterFrequency(p);
                        break;
                    case RequestedChange.NextCenterFrequencyHint:
                        RequestNextCenterFrequencyHint(p);
                        break;
                    case RequestedChange.ReferenceLevel:
                        RequestReferenceLevel(p);
                        break;
                    case RequestedChange.MultipleAcquisitions:
                        RequestMultipleAcquisitions(p);
                        break;
                    case RequestedChange.SignalPathObject:
                        RequestSignalPathObject(p);
                        break;
                    case RequestedChange.DitherControl:
                        RequestDitherControl(p);
                        break;
                    case RequestedChange.TriggerFreeRun:
                        RequestTriggerFreeRun(p);
                        break;
                    case RequestedChange.FastFrameEnable:
                        RequestFastFrameEnable(p);
                        break;
                    case RequestedChange.FastFrameInterval:
                        RequestFastFrameInterval(p);
                        break;
                    case RequestedChange.FastFrameRequestedFrames:
                        RequestFastFrameRequestedFrames(p);
                        break;
                }
            }
        }
        
        /// <summary>Gets or sets the reanalysis.</summary>
        /// <value>The reanalysis.</value>
        public ReanalysisState Reanalysis
        {
            get { return Source.Reanalysis; }
            set { Source.Reanalysis = value; }
        }

        /// <summary>Request update.</summary>
        /// <param name="proxy">The proxy.</param>
        /// <returns>The result of the settings update.</returns>
        public int RequestUpdate(RFInputSourceProxy proxy)
        {
            return this.Source.UpdateSettings();
        }

        /// <summary>Searches for the first RF record set proxy for measurement.</summary>
        /// <param name="measurement">The measurement.</param>
        /// <param name="instance">The instance.</param>
        /// <returns>The found RF record set proxy for measurement.</returns>
        private RFRecordSetCollectionProxy FindRecordSetProxyForMeasurement(IMeasurementInternal measurement, int instance)
        {
            RFRecordSetCollectionProxy recordSetProxy = null;
            foreach (RFRecordSetCollectionProxy proxy in recordSetProxies)
            {
                if (proxy.RFProxy.Measurement == measurement && proxy.RFDataSourceInstance == instance)
                {
                    recordSetProxy = proxy;
                    break;
                }
            }
            return recordSetProxy;
        }

        /// <summary>Gets the existing instance.</summary>
        /// <param name="analysisId">Identifier for the analysis.</param>
        /// <returns>The instance.</returns>
        private static RFInputSourceProxyManager GetInstance(Identifier analysisId)
        {
            lock (s_instances.SyncRoot)
            {
                return s_instances.Contains(analysisId) ? s_instances[analysisId] as RFInputSourceProxyManager : null;
            }
        }

        /// <summary>Sets up the data settings.</summary>
        /// <param name="proxyData">Source data for the proxy.</param>
        private void SetupDataSettings(IQData proxyData)
        {
            if (proxyData != null)
            {
                IRFInputDataSettings source = proxyData.SourceData.GetDataSettingsObject() as IRFInputDataSettings;

                IMeasurement meas = proxyData.Proxy.RFProxy.Measurement;
                bool isOverview = meas != null && meas.IsOverview;
                IAcceptLowerSpan acceptLowerSpan = meas as IAcceptLowerSpan;
                bool acceptLowerSpanEnabled = acceptLowerSpan != null && acceptLowerSpan.Enabled;
                IUseAcquisitionSpan useAcqSpan = meas as IUseAcquisitionSpan;
                bool useAcqSpanEnabled = useAcqSpan != null && useAcqSpan.Enabled;

                double requestedCF = proxyData.Proxy.RFProxy.CenterFrequency.Value;
                double requestedSpan = proxyData.Proxy.RFProxy.Span.Value;

                // Overview measurements, measurements that opt into the acquisition span, and
                // measurements that accept a narrower acquisition at the same centre all use the
                // raw acquisition unchanged. So does a request that exactly equals the
                // acquisition.
                if (isOverview ||
                    useAcqSpanEnabled ||
                    ((acceptLowerSpanEnabled && AcqSpanLower(requestedCF, requestedSpan, source) || RequestedSameAsAcquisition(requestedCF, requestedSpan, source))))
                {
                    SetDataSettings(source, proxyData.ProxyDataSettings, true);
                    proxyData.UseAcqSettings = true;
                }
                else
                {
                    bool validSettings = false;
                    try
                    {
                        // The digital source must describe the acquired band before a narrower
                        // band can be requested from it.
                        digitalSource.SetSource(source.CenterFrequency, source.Span, source.SamplingFrequency);
                        // A requested band that reaches outside the acquired band cannot be
                        // produced by filtering, so it falls through to invalid settings.
                        if (ConstrainRequestedFrequencyRange(source, requestedCF, requestedSpan, proxyData))
                        {
                            digitalSource.SetParameters(requestedCF, requestedSpan);
                            int preZeros = 0;
                            int acqSamples = (int)source.AcquisitionSamples;
                            int preSamples = (int)source.PreAcquisitionSamples;
                            int postSamples = (int)source.PostAcquisitionSamples;
                            int analysisStart;
                            int analysisEnd;

                            double outputSampleRate;
                            int outputSamples;
                            digitalSource.GetOutputParameters(acqSamples, out outputSampleRate, out outputSamples);
                            int outputLength = Math.Max(0, outputSamples);

                            // ComputeInputIndices may shorten outputLength and record a shift in
                            // preZeros when the capture lacks enough pre-acquisition data. That
                            // shift is then reported as equal pre and post padding on the output.
                            ComputeInputIndices(acqSamples, preSamples, postSamples, ref preZeros, ref outputLength, out analysisStart, out analysisEnd);
                            int requestedPreSamples = 0;
                            int requestedPostSamples = 0;

                            if (preZeros > 0)
                            {
                                requestedPreSamples = (int)preZeros;
                                requestedPostSamples = (int)preZeros;
                            }

                            // The reported sample count includes that padding. For example, 800
                            // output samples with a shift of 5 report 810 in total, with 5 pre and
                            // 5 post.
                            int numberSamples = outputLength + requestedPreSamples + requestedPostSamples;
                            SetDataSettings(source, requestedCF, requestedSpan, (uint)numberSamples, (uint)requestedPreSamples, (uint)requestedPostSamples, outputSampleRate, source.MaxBoardSamplingFrequency, source.MaxBoardSpan,
                                true, proxyData.ProxyDataSettings);
                            proxyData.UseAcqSettings = RequestedSameAsAcquisition(requestedCF, requestedSpan, source);
                            validSettings = true;
                        }
                    }
                    catch (Exception e)
                    {
                        if (e is OutOfMemoryException)
                        {
                            throw;
                        }
                        string err = e.Message;
                    }

                    if (!validSettings)
                    {
                        proxyData.ValidSettings = false;
                    }
                }
                // Invalid settings still receive the acquisition's own values, so that consumers
                // reading them get consistent numbers even though they are flagged invalid.
                if (!proxyData.ValidSettings)
                {
                    SetDataSettings(source, source.CenterFrequency, source.Span,
                        source.AcquisitionSamples, 0, 0, source.SamplingFrequency, source.MaxBoardSamplingFrequency, source.MaxBoardSpan,
                        false, proxyData.ProxyDataSettings);
                }
                // The acquisition copy is always refreshed with pre and post kept, and
                // GetProxyDataSingle relies on that.
                SetDataSettings(source, proxyData.AcqDataSettings, false);
            }
        }

        /// <summary>Sets a data settings.</summary>
        /// <param name="s">The IRFInputDataSettings to process.</param>
        /// <param name="centerFreq">The center frequency.</param>
        /// <param name="span">The span.</param>
        /// <param name="numSamples">Number of samples.</param>
        /// <param name="preSamples">The pre samples.</param>
        /// <param name="postSamples">The post samples.</param>
        /// <param name="samplingFreq">The sampling frequency.</param>
        /// <param name="sampleClock">The sample clock.</param>
        /// <param name="maxSpan">The maximum span.</param>
        /// <param name="valid">True to valid.</param>
        /// <param name="settingsOut">The settings out.</param>
        private void SetDataSettings(
            IRFInputDataSettings s,
            double centerFreq,
            double span,
            uint numSamples, uint preSamples, uint postSamples,
            double samplingFreq,
            double sampleClock,
            double maxSpan,
            bool valid,
            RFInputDataSettings settingsOut)
        {
            settingsOut.SetValues(
                centerFreq,
                s.AcquisitionCenterFrequency,
                s.ReferenceLevel,
                span,
                s.AcquisitionBandwidth,
                numSamples, preSamples, postSamples,
                samplingFreq,
                sampleClock,
                maxSpan);
            settingsOut.SetValid(valid);
        }

        /// <summary>Sets a data settings.</summary>
        /// <param name="s">The IRFInputDataSettings to process.</param>
        /// <param name="settingsOut">The settings out.</param>
        /// <param name="proxySettings">True to proxy settings.</param>
        private void SetDataSettings(IRFInputDataSettings s, RFInputDataSettings settingsOut, bool proxySettings)
        {
            uint num = s.AcquisitionSamples;
            uint pre = s.PreAcquisitionSamples;
            uint post = s.PostAcquisitionSamples;

            // For the proxy view, pre and post samples are cut out of the count and zeroed, so the
            // view starts at the first analysis sample. For example, 1000 acquired samples with
            // 100 pre and 100 post give 800.
            if (proxySettings)
            {
                // The subtraction is on unsigned values, so pre plus post larger than the
                // acquisition count wraps around rather than going negative.
                num -= (pre + post);
                Math.Max(0u, num);
                pre = 0;
                post = 0;
            }

            SetDataSettings(
                s,
                s.CenterFrequency,
                s.Span,
                num,
                pre,
                post,
                s.SamplingFrequency,
                s.MaxBoardSamplingFrequency,
                s.MaxBoardSpan,
                true,
                settingsOut);
        }

        /// <summary>Gets a proxy data single.</summary>
        /// <param name="proxyData">Source data for the proxy.</param>
        /// <param name="reqStartIndex">Zero-based index of the request start.</param>
        /// <param name="reqCount">Number of requests.</param>
        /// <param name="reqArray">The request array.</param>
        /// <returns>The proxy data single.</returns>
        private bool GetProxyDataSingle(IQData proxyData, int reqStartIndex, int reqCount, IQArray reqArray)
        {
            bool retVal = false;
            reqArray.Count = 0;
            try
            {
                // This flag is reused to mean "the data came back short". A negative start or a
                // count of zero or less counts as short from the outset.
                bool condition = reqStartIndex < 0 || reqCount <= 0;
                if (!condition && proxyData != null && proxyData.ValidSettings)
                {
                    // Here the proxy view matches the acquisition, so samples are read directly.
                    // They are offset past the pre-acquisition samples and limited to end before
                    // the post-acquisition ones.
                    if (proxyData.UseAcqSettings || proxyData.Proxy.RFProxy.Measurement.IsOverview)
                    {
                        int start = reqStartIndex + (int)proxyData.AcqDataSettings.PreAcquisitionSamples;
                        int end = (int)(proxyData.AcqDataSettings.AcquisitionSamples - proxyData.AcqDataSettings.PostAcquisitionSamples);
                        // For example, with 1000 acquired samples, 100 pre and 100 post, usable
                        // indices run from 100 up to 900. A request for 50 samples starting at 880
                        // is cut to 20, and the short-data flag is set.
                        if (start + reqCount > end)
                        {
                            int newCount = end - start;
                            condition = newCount < reqCount;
                            reqCount = newCount;
                        }
                        if (reqCount > 0)
                        {
                            retVal = proxyData.SourceData.GetData(start, reqCount, reqArray);
                        }
                    }
                    else
                    {
                        // Otherwise the stored acquisition is filtered down to the measurement's
                        // own centre frequency and span. The source and parameters must be set
                        // before ComputeInputIndices, because that method queries the digital
                        // source for its lengths.
                        double interFs, interSpan, boardSpan;
                        Source.GetSampleFreqAndSpanLimit(
                            proxyData.AcqDataSettings.Span, proxyData.AcqDataSettings.CenterFrequency,
                            out interFs, out interSpan, out boardSpan);

                        digitalSource.SetSource(proxyData.AcqDataSettings.CenterFrequency, interSpan, proxyData.AcqDataSettings.SamplingFrequency);
                        digitalSource.SetParameters(proxyData.ProxyDataSettings.CenterFrequency, proxyData.ProxyDataSettings.Span);
                        // The sample count is taken from the unmodified record, while pre and post
                        // come from the acquisition copy built by SetDataSettings. That copy is
                        // taken with proxySettings false, so it keeps the full pre and post
                        // counts.
                        IRFInputDataSettings acqSettings = proxyData.SourceData.GetDataSettingsObject() as IRFInputDataSettings;
                        int analysisStart;
                        int analysisEnd;
                        ComputeInputIndices(
                            (int)acqSettings.AcquisitionSamples,
                            (int)proxyData.AcqDataSettings.PreAcquisitionSamples,
                            (int)proxyData.AcqDataSettings.PostAcquisitionSamples,
                            ref reqStartIndex,
                            ref reqCount,
                            out analysisStart,
                            out analysisEnd);
                        retVal = false;

                        int analysisLength = analysisEnd - analysisStart;
                        condition = analysisLength <= 0 || analysisStart < 0;
                        if (reqCount > 0 && !condition)
                        {
                            // acqIQ is a single buffer shared by every proxy of this manager, so
                            // this path is not re-entrant across measurements.
                            retVal = proxyData.SourceData.GetData(analysisStart, analysisLength, acqIQ);
                            if (retVal)
                            {
                                digitalSource.Apply(acqIQ, reqArray, 0, analysisLength);
                                if (reqArray.Count == 0)
                                {
                                    retVal = false;
                                }
                            }
                        }
                    }
                }
                // If no earlier step marked the data as short, returning fewer samples than
                // requested raises the status too.
                if (!condition)
                {
                    condition = reqArray.Count < reqCount;
                }
                // Status condition 129 is raised or cleared on the measurement on every call, so a
                // short read later followed by a full read clears it again.
                proxyData.Proxy.RFProxy.StatusCondition(129, condition, string.Empty);
                return retVal;
            }
            catch (Exception e)
            {
                // Out-of-memory is rethrown. Every other error simply shows up to the caller as a
                // false return.
                if (e is OutOfMemoryException)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>Computes the input indices.</summary>
        /// <param name="acqSamples">The acq samples.</param>
        /// <param name="preAcqSamples">The pre acq samples.</param>
        /// <param name="postAcqSamples">The post acq samples.</param>
        /// <param name="reqAnalysisStart">[in,out] The req analysis start.</param>
        /// <param name="reqAnalysisLength">[in,out] Length of the req analysis.</param>
        /// <param name="acqStartIndex">Zero-based index of the acq start.</param>
        /// <param name="acqEndIndex">Zero-based index of the acq end.</param>
        /// <returns>True if the requested range was changed, false if not.</returns>
        private bool ComputeInputIndices(int acqSamples, int preAcqSamples, int postAcqSamples, ref int reqAnalysisStart, ref int reqAnalysisLength, out int acqStartIndex, out int acqEndIndex)
        {
            // GetRequiredOrigDataLen(0) is the input length needed before any output exists, which
            // is the filter settling length. GetPreChargeSamples is the part of it that lies
            // before the first output sample.
            bool changes = false;
            int preCharge = digitalSource.GetRequiredOrigDataLen(0);
            int maxVb = digitalSource.GetPreChargeSamples();
            // The settling length minus the pre-charge part is the tail of input the filter still
            // needs after the analysis window ends.
            int analysisLength = preCharge - maxVb;
            // Pre-acquisition samples are extra input captured ahead of the analysis start. For
            // example, with 100 pre samples and a pre-charge of 40, the filter's input starts at
            // index 60 when the requested start is 0.
            int firstAnalysis = preAcqSamples - maxVb;
            // This is how much further into the input a non-zero output start lands, measured
            // against the settling length so that a start of 0 gives an offset of 0.
            int deltaOffset = digitalSource.GetRequiredOrigDataLen(reqAnalysisStart) - preCharge;
            acqStartIndex = firstAnalysis + deltaOffset;
            int analysisOffset;
            double analysisRate;
            // If there is not enough pre-acquisition data for the filter to settle at the
            // requested start, the input is clamped to index 0. The requested output start is then
            // pushed later by the number of outputs those missing samples would have produced,
            // plus one.
            if (acqStartIndex < 0)
            {
                digitalSource.GetOutputParameters(-acqStartIndex + preCharge, out analysisRate, out analysisOffset);
                acqStartIndex = 0;
                reqAnalysisStart = reqAnalysisStart + (int)analysisOffset + 1;
                changes = true;
            }
            int requiredSamples = digitalSource.GetRequiredOrigDataLen(reqAnalysisLength);
            acqEndIndex = acqStartIndex + requiredSamples;
            // The input may run into the post-acquisition region only as far as the filter tail
            // needs, and it can never go past the end of the capture.
            int last = acqSamples - postAcqSamples + analysisLength;
            last = Math.Min(last, acqSamples);
            // If the request needs more input than is left, the input end is clamped and the
            // output length is recomputed from the shortened input. The length is floored at 0
            // because the digital source may report a negative count.
            if (acqEndIndex > last)
            {
                acqEndIndex = last;
                double analysisRateReq;
                int newAcqLength = acqEndIndex - acqStartIndex;
                digitalSource.GetOutputParameters(
                    newAcqLength,
                    out analysisRateReq,
                    out reqAnalysisLength);
                reqAnalysisLength = Math.Max(0, reqAnalysisLength);
                // An input shorter than the settling length gives no valid output, so the range
                // collapses to empty (end equals start). Callers treat an empty or negative length
                // as nothing to fetch.
                if (acqEndIndex - acqStartIndex < preCharge)
                {
                    acqEndIndex = acqStartIndex;
                }
                changes = true;
            }
            return changes;
        }

        /// <summary>Query if the requested frequency range lies within the acquired range.</summary>
        /// <param name="acqDataSettings">The acq data settings.</param>
        /// <param name="reqCF">The requested CF.</param>
        /// <param name="reqSpan">The requested span.</param>
        /// <param name="proxyData">Source data for the proxy.</param>
        /// <returns>True if the requested range lies within the acquired range, false if not.</returns>
        private bool ConstrainRequestedFrequencyRange(IRFInputDataSettings acqDataSettings, double reqCF, double reqSpan, IQData proxyData)
        {
            double startAcq = RSAMath.Round(acqDataSettings.CenterFrequency - (acqDataSettings.Span / 2), 2);
            double endAcq = RSAMath.Round(startAcq + acqDataSettings.Span, 2);
            double startReq = RSAMath.Round(reqCF - (reqSpan / 2), 2);
            double endReq = RSAMath.Round(reqCF + (reqSpan / 2), 2);
            return startReq >= startAcq && endReq <= endAcq;
        }

        /// <summary>Query if this object is requested same as acquisition.</summary>
        /// <param name="reqCF">The requested CF.</param>
        /// <param name="reqSpan">The requested span.</param>
        /// <param name="acqDataSettings">The acq data settings.</param>
        /// <returns>True if requested same as acquisition, false if not.</returns>
        private bool RequestedSameAsAcquisition(double reqCF, double reqSpan, IRFInputDataSettings acqDataSettings)
        {
            return reqCF == acqDataSettings.CenterFrequency && RSAMath.Round(reqSpan) == RSAMath.Round(acqDataSettings.Span);
        }

        /// <summary>Acq span lower.</summary>
        /// <param name="requestedCF">The requested CF.</param>
        /// <param name="requestedSpan">The requested span.</param>
        /// <param name="acqDataSettings">The acq data settings.</param>
        /// <returns>True if it succeeds, false if it fails.</returns>
        private bool AcqSpanLower(double requestedCF, double requestedSpan, IRFInputDataSettings acqDataSettings)
        {
            return RSAMath.Round(requestedCF) == RSAMath.Round(acqDataSettings.CenterFrequency) && RSAMath.Round(acqDataSettings.Span) < RSAMath.Round(requestedSpan);
        }

        /// <summary>Request center frequency.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestCenterFrequency(RFInputSourceProxy p)
        {
            // Setting the centre frequency also moves the next-centre hint to match, so no hint
            // pointing at another centre is left pending.
            source.CenterFrequency.Value = p.CenterFrequency.Value;
            source.NextCenterFrequencyHint.Value = p.CenterFrequency.Value;
        }

        /// <summary>Request next center frequency hint.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestNextCenterFrequencyHint(RFInputSourceProxy p)
        {
            source.NextCenterFrequencyHint.Value = p.NextCenterFrequencyHint.Value;
        }

        /// <summary>Request dither control.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestDitherControl(RFInputSourceProxy p)
        {
            source.DitherControl.Value = p.DitherControl.Value;
        }

        /// <summary>Request trigger free run.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestTriggerFreeRun(RFInputSourceProxy p)
        {
            source.TriggerSettings.FreeRunModeSetting.Value = p.TriggerSettings.FreeRunModeSetting.Value;
        }

        /// <summary>Request reference level.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestReferenceLevel(RFInputSourceProxy p)
        {
            source.ReferenceLevel.Value = p.ReferenceLevel.Value;
        }

        /// <summary>Request multiple acquisitions.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestMultipleAcquisitions(RFInputSourceProxy p)
        {
            source.MultipleAcquisitions.Value = p.MultipleAcquisitions.Value;
        }

        /// <summary>Request signal path object.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestSignalPathObject(RFInputSourceProxy p)
        {
            source.SetSignalPathObject(p.SignalPathInternalObject);
            // The signal path changes the limits on span, so the shared span is worked out again.
            SpanAccomodator.Reevaluate();
        }

        /// <summary>Request fast frame enable.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestFastFrameEnable(RFInputSourceProxy p)
        {
            if (fastFrame != null)
            {
                fastFrame.Enable.Value = p.Enable.Value;
            }
        }

        /// <summary>Request fast frame requested frames.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestFastFrameRequestedFrames(RFInputSourceProxy p)
        {
            if (fastFrame != null)
            {
                fastFrame.RequestedFastFrames.Value = p.RequestedFastFrames.Value;
            }
        }

        /// <summary>Request fast frame interval.</summary>
        /// <param name="p">Input to compute the value for.</param>
        private void RequestFastFrameInterval(RFInputSourceProxy p)
        {
            if (fastFrame != null)
            {
                fastFrame.FastFrameInterval.Value = p.FastFrameInterval.Value;
            }
        }

        /// <summary>Gets the acquisition span for reanalysis.</summary>
        /// <param name="p">Input to compute the value for.</param>
        /// <param name="rfDataSourceInstance">Source instance for the RF data.</param>
        /// <returns>The acquisition span for reanalysis.</returns>
        private double GetAcquisitionSpanForReanalysis(RFInputSourceProxy p, int rfDataSourceInstance)
        {
            double span = 0;
            RFRecordSetCollectionProxy reset = FindRecordSetProxyForMeasurement(p.Measurement, rfDataSourceInstance);
            if (reset != null)
            {
                IRecord r = reset.GetReanalysisRecord();
                if (r != null)
                {
                    IRFInputDataSettings settings = r.GetDataSettingsObject() as IRFInputDataSettings;
                    if (settings != null)
                    {
                        span = settings.Span;
                    }
                }
            }
            return span;
        }

        /// <summary>Computes a prefilter.</summary>
        /// <param name="accomodatedSpan">The accomodated span.</param>
        /// <param name="preAcq">The pre acq.</param>
        /// <param name="postAcq">The post acq.</param>
        private void ComputePrefilter(double accomodatedSpan, out double preAcq, out double postAcq)
        {
            int maxVb = 0;
            int maxA = 0;
            preAcq = 0;
            postAcq = 0;

            double cf = source.CenterFrequency.Value;
            double interFs;
            double interSpan;
            double boardSpan;
            source.GetSampleFreqAndSpanLimit(accomodatedSpan, cf, out interFs, out interSpan, out boardSpan);
            try
            {
                // The source may acquire a wider band than the span asked for, up to what its
                // sampling rate holds (a band near 0 Hz is moved up), so the proxies' filters are
                // sized against that band.
                digitalSource.SetSource(cf, digitalSource.GetMaxspan(interFs), interFs);
            }
            catch
            {
                return;
            }
            foreach (RFInputSourceProxy proxy in proxies)
            {
                IMeasurementInternal measurement = proxy.Measurement;
                // A primary measurement that is not an overview and needs several acquisitions
                // turns off pre and post capture for everyone. The reset and break make it win
                // even over proxies that were already counted. Non-primary or overview
                // measurements of that kind are just skipped.
                if (measurement.NumberAcquisitionsNeeded > 1)
                {
                    if (!measurement.Primary || measurement.IsOverview)
                    {
                        continue;
                    }
                    maxVb = 0;
                    maxA = 0;
                    break;
                }
                if (!proxy.Measurement.IsOverview)
                {
                    digitalSource.SetParameters(proxy.CenterFrequency.Value, proxy.Span.Value);
                    int localA = digitalSource.GetRequiredOrigDataLen(0);
                    int localV = digitalSource.GetPreChargeSamples();
                    maxVb = Math.Max(maxVb, localV);
                    maxA = Math.Max(maxA, localA - localV);
                }
            }
            // Sample counts are turned into seconds at the intermediate rate. For example, 200
            // samples at 50e6 samples per second give 4 microseconds.
            preAcq = maxVb / interFs;
            postAcq = maxA / interFs;
        }

        /// <summary>Commits the span changes.</summary>
        /// <param name="accomodatedSpan">The accomodated span.</param>
        public void CommitSpanChanges(double accomodatedSpan)
        {
            double preAcq, postAcq;
            using (ITransaction transaction = system.ISDB.BeginTransaction())
            {
                ComputePrefilter(accomodatedSpan, out preAcq, out postAcq);
                Source.PreAcquisitionLength = preAcq;
                Source.PostAcquisitionLength = postAcq;
            }
        }

        #region IDisposable Members

        /// <summary>Releases the unmanaged resources used by the
        /// Zalrotor.RF.Lancer.Sources.RFInputSourceProxyManager and optionally releases the
        /// managed resources.</summary>
        public void Dispose()
        {
            // RemoveProxy removes the entry from the list before disposing it, so the loop shrinks
            // the list on each pass and ends once every proxy is gone. The loop relies on that
            // removal, and a proxy that could not be removed would keep it spinning forever.
            while (proxies.Count > 0)
            {
                // Going through RemoveProxy rather than disposing directly also clears the active
                // measurement when its proxy is removed. Record set proxies are not released here.
                RemoveProxy(proxies[0] as RFInputSourceProxy);
            }
        }

        #endregion

        #region Nested Types 
        /// <summary>IQ data.</summary>
        public class IQData : IIQData, IRecord, IDisposable, IUnsynchronizedTrigger
        {
            /// <summary>Source information.</summary>
            private RFRecordSetCollectionProxy m_proxy;

            /// <summary>Manager for proxy.</summary>
            private RFInputSourceProxyManager m_proxyManager;

            /// <summary>Information describing the data.</summary>
            private RFInputDataSettings m_dataSettings;

            /// <summary>Information describing the IQ.</summary>
            private IIQData m_iqData;

            /// <summary>Information describing the acq.</summary>
            private RFInputDataSettings m_acqSettings;

            /// <summary>True to use acquisition settings.</summary>
            private bool m_useAcqSettings;

            /// <summary>True to valid settings.</summary>
            private bool m_validSettings;

            /// <summary>True to trigger position valid.</summary>
            private bool m_triggerPositionValid;

            /// <summary>The trigger position subsample remainder.</summary>
            private decimal m_triggerPositionSubsampleRemainder;

            /// <summary>The trigger position nearest sample.</summary>
            private decimal m_triggerPositionNearestSample = -1;


            /// <summary>Initializes a new instance of the
            /// <see cref="Zalrotor.RF.Lancer.Sources.RFInputSourceProxyManager.IQData"/> class.</summary>
            /// <param name="proxy">The proxy.</param>
            /// <param name="manager">The manager.</param>
            /// <param name="data">The data.</param>
            public IQData(RFRecordSetCollectionProxy proxy, RFInputSourceProxyManager manager, IIQData data)
            {
                m_proxy = proxy;
                m_proxyManager = manager;
                m_iqData = data;
                m_validSettings = true;
                m_acqSettings = new RFInputDataSettings();
            }

            /// <summary>Gets the data.</summary>
            /// <param name="StartIndex">Start index of the.</param>
            /// <param name="Count">Number of.</param>
            /// <param name="array">The array.</param>
            /// <returns>True if it succeeds, false if it fails.</returns>
            public bool GetData(int StartIndex, int Count, IQArray array)
            {
                // Settings are rebuilt lazily when they are missing, or every time they are marked
                // invalid.
                if (m_dataSettings == null || !m_validSettings)
                {
                    GetDataSettings();
                }
                return m_proxyManager.GetDataSingle(this, StartIndex, Count, array);
            }

            /// <summary>Gets the data 2.</summary>
            /// <param name="StartIndex">Start index of the.</param>
            /// <param name="Count">Number of.</param>
            /// <param name="array">[out] The array.</param>
            /// <returns>True if it succeeds, false if it fails.</returns>
            public bool GetData2(int StartIndex, int Count, out IQArray array)
            {
                array = new IQArray();
                return GetData(StartIndex, Count, array);
            }

            /// <summary>Gets the data in double precision, through the manager like GetData.</summary>
            public bool GetDoubleData(int StartIndex, int Count, IQDoubleArray array)
            {
                if (m_dataSettings == null || !m_validSettings)
                {
                    GetDataSettings();
                }
                return m_proxyManager.GetDataDouble(m_proxy.RFProxy, RecordNumber, ref StartIndex, ref Count, array, m_dataSettings);
            }

            /// <summary>Gets the data in double precision into a new array.</summary>
            public bool GetDoubleData2(int StartIndex, int Count, out IQDoubleArray array)
            {
                array = new IQDoubleArray();
                return GetDoubleData(StartIndex, Count, array);
            }

            /// <summary>Releases the unmanaged resources used by the Zalrotor.RF.Lancer.Sources.RFInputSourceProxyManager.IQData and optionally releases the managed resources.</summary>
            public void Dispose()
            { }

            /// <summary>Gets a value indicating whether the real time.</summary>
            /// <value>True if real time, false if not.</value>
            public bool RealTime
            {
                get { return m_iqData.RealTime; }
            }

            /// <summary>Gets the record group.</summary>
            /// <value>The record group.</value>
            public int RecordGroup
            {
                get { return m_iqData.RecordGroup; }
            }

            /// <summary>Gets a data settings object.</summary>
            /// <returns>The data settings object.</returns>
            public object GetDataSettingsObject()
            {
                if (m_dataSettings == null || !m_validSettings)
                {
                    GetDataSettings();
                }
                return m_dataSettings;
            }

            /// <summary>Gets or sets the identifier.</summary>
            /// <value>The record identifier.</value>
            public int ID
            {
                get { return m_iqData.ID; }
                set { }
            }

            /// <summary>Gets or sets the record set - Set the record was read
            /// from</summary>
            /// <value>The record set ID.</value>
            public int RecordSetID
            {
                get { return m_iqData.RecordSetID; }
                set { }
            }

            /// <summary>Gets set of status conditions set for this record</summary>
            /// <value>The status conditions array.</value>
            public IStatusCondition[] StatusConditions
            {
                get { return m_iqData.StatusConditions; }
            }

            /// <summary>Gets the length of the record in second</summary>
            /// <value>The length.</value>
            public double Length
            {
                get
                {
                    GetDataSettingsObject();
                    if (m_dataSettings == null || m_dataSettings.SamplingFrequency == 0)
                    {
                        return 0;
                    }
                    return m_dataSettings.AcquisitionSamples / m_dataSettings.SamplingFrequency;
                }
            }

            /// <summary>Gets the length of the pre acquisition in second</summary>
            /// <value>The length of the pre acquisition.</value>
            public double PreAcquisitionLength
            {
                get
                {
                    GetDataSettingsObject();
                    if (m_validSettings && m_dataSettings != null && m_dataSettings.SamplingFrequency != 0)
                    {
                        return m_dataSettings.PreAcquisitionSamples / m_dataSettings.SamplingFrequency;
                    }
                    return 0;
                }
            }

            /// <summary>Gets the length of the post acquisition in second</summary>
            /// <value>The length of the post acquisition.</value>
            public double PostAcquisitionLength
            {
                get
                {
                    GetDataSettingsObject();
                    if (m_validSettings && m_dataSettings != null && m_dataSettings.SamplingFrequency != 0)
                    {
                        return m_dataSettings.PostAcquisitionSamples / m_dataSettings.SamplingFrequency;
                    }
                    return 0;
                }
            }


            /// <summary>Gets the trigger position.</summary>
            /// <value>The trigger position.</value>
            public decimal TriggerPosition
            {
                get
                {
                    ComputeTriggerPositions();
                    // The trigger time is snapped to the nearest sample at the source rate and
                    // then measured from the source's pre-acquisition length.
                    return m_triggerPositionNearestSample - RSAMath.SafeConvert(m_iqData.PreAcquisitionLength);
                }
            }

            /// <summary>Gets the timestamp.</summary>
            /// <value>The record timestamp.</value>
            public TimeStamp Timestamp
            {
                get { return m_iqData.Timestamp; }
            }

            /// <summary>Gets Fast Frame ID</summary>
            /// <value>The fast frame.</value>
            public int FastFrameID
            {
                get { return m_iqData.FastFrameID; }
            }

            /// <summary>Gets the fast frame record count</summary>
            /// <value>The number records in fast frame.</value>
            public int NumberRecordsInFastFrame
            {
                get { return m_iqData.NumberRecordsInFastFrame; }
            }

            /// <summary>Gets the fast frame record number</summary>
            /// <value>Identifier for the fast frame record.</value>
            public int FastFrameRecordID
            {
                get { return m_iqData.FastFrameRecordID; }
            }


            /// <summary>Doing it this way to prevent calculating it if it's not needed</summary>
            /// <value>The trigger position subsample remainder.</value>
            public decimal TriggerPositionSubsampleRemainder
            {
                get
                {
                    ComputeTriggerPositions();
                    return m_triggerPositionSubsampleRemainder;
                }
            }

            #region Internal Members

            /// <summary>The proxy.</summary>
            internal RFRecordSetCollectionProxy Proxy
            {
                get { return m_proxy; }
            }


            /// <summary>Gets the acq data settings.</summary>
            /// <value>The acq data settings.</value>
            internal RFInputDataSettings AcqDataSettings
            {
                get { return m_acqSettings; }
            }

            /// <summary>Gets the proxy data settings.</summary>
            /// <value>The proxy data settings.</value>
            internal RFInputDataSettings ProxyDataSettings
            {
                get { return m_dataSettings; }
            }

            /// <summary>Gets the record number.</summary>
            /// <value>The record number.</value>
            internal int RecordNumber
            {
                get { return m_iqData.ID; }
            }

            /// <summary>Gets the source data.</summary>
            /// <value>Information describing the source.</value>
            internal IIQData SourceData
            {
                get { return m_iqData; }
            }

            /// <summary>Gets or sets a value indicating whether the use acq settings.</summary>
            /// <value>True if use acq settings, false if not.</value>
            internal bool UseAcqSettings
            {
                get { return m_useAcqSettings; }
                // Setting this also marks the settings valid, so the order of assignments in
                // SetupDataSettings matters.
                set 
                {
                    m_useAcqSettings = value;
                    m_validSettings = true;
                }
            }

            /// <summary>Gets or sets a value indicating whether the valid settings.</summary>
            /// <value>True if valid settings, false if not.</value>
            internal bool ValidSettings
            {
                get { return m_validSettings; }
                // Marking the settings invalid also stops direct use of the acquisition.
                set 
                {
                    m_validSettings = value;
                    if (!m_validSettings)
                    {
                        m_useAcqSettings = false;
                    }
                }
            }

            /// <summary>Computes the trigger positions.</summary>
            private void ComputeTriggerPositions()
            {
                if (!m_triggerPositionValid)
                {
                    // This is cached after the first call and never recomputed, even if the source
                    // settings change later.
                    IRFInputDataSettings settings = m_iqData.GetDataSettingsObject() as IRFInputDataSettings;

                    decimal fs = RSAMath.SafeConvert(settings.SamplingFrequency);
                    // For example, a trigger at 1.00000003 s with a sampling frequency of 1e8
                    // rounds to 100000003 samples. The nearest sample is then 1.00000003 s and the
                    // remainder is 0.
                    int numberOfPreTriggerSamples = RSAMath.RoundInt(m_iqData.TriggerPosition * fs);
                    m_triggerPositionNearestSample = (decimal)numberOfPreTriggerSamples / fs;
                    m_triggerPositionSubsampleRemainder = m_iqData.TriggerPosition - m_triggerPositionNearestSample;
                    m_triggerPositionValid = true;
                }
            }
            #endregion

            /// <summary>Gets the data settings.</summary>
            /// <returns>True if it succeeds, false if it fails.</returns>
            private bool GetDataSettings()
            {
                // New settings are allocated before the manager fills them, because the manager
                // fills them only when they are not null.
                m_dataSettings = new RFInputDataSettings();
                return m_proxyManager.GetDataSettingsObject(this);
            }
        }

        /// <summary>Record set proxy.</summary>
        private class RecordSetProxy : IRecordSet, IDisposable
        {
            /// <summary>The record set collection proxy.</summary>
            private RFRecordSetCollectionProxy m_proxy;

            /// <summary>Manager for proxy.</summary>
            private RFInputSourceProxyManager m_manager;

            /// <summary>Set the record.</summary>
            private IRecordSet m_recordSet;


            /// <summary>Initializes a new instance of the
            /// <see cref="Zalrotor.RF.Lancer.Sources.RFInputSourceProxyManager.RecordSetProxy"/>
            /// class.</summary>
            /// <param name="proxy">The proxy.</param>
            /// <param name="manager">The manager.</param>
            /// <param name="sourceRecordSet">Set the source record.</param>
            public RecordSetProxy(RFRecordSetCollectionProxy proxy, RFInputSourceProxyManager manager, IRecordSet sourceRecordSet)
            {
                m_proxy = proxy;
                m_manager = manager;
                m_recordSet = sourceRecordSet;
            }

            /// <summary>Gets the size.</summary>
            /// <value>The size.</value>
            public int Size
            {
                get { return m_recordSet.Size; }
            }

            /// <summary>Gets the records.</summary>
            /// <value>The records.</value>
            public int NumRecords
            {
                get { return m_recordSet.NumRecords; }
            }

            /// <summary>Gets a record.</summary>
            /// <param name="recordNumber">The record number.</param>
            /// <returns>The record.</returns>
            public IRecord GetRecord(int recordNumber)
            {
                return m_manager.GetRecord(m_proxy, m_recordSet, recordNumber);
            }

            /// <summary>Gets the latest record.</summary>
            /// <returns>The latest record.</returns>
            public IRecord GetLatestRecord()
            {
                // On an empty set this asks for record -1, and what that returns depends on the
                // underlying record set.
                return m_manager.GetRecord(m_proxy, m_recordSet, m_recordSet.NumRecords - 1);
            }

            /// <summary>Gets the identifier.</summary>
            /// <value>The record set identifier.</value>
            public int ID
            {
                get { return m_recordSet.ID; }
            }

            /// <summary>Gets the identifier of the measurement.</summary>
            /// <value>Identifier for the measurement.</value>
            public string MeasurementId
            {
                get { return m_recordSet.MeasurementId; }
            }

            /// <summary>Releases the unmanaged resources used by the Zalrotor.RF.Lancer.Sources.RFInputSourceProxyManager.RecordSetProxy and optionally releases the managed resources.</summary>
            public void Dispose()
            { }
        }
        #endregion
    }
}
