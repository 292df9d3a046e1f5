/*
 * Extends the analysis control state machine so that a measurement on an RF input source is
 * connected to its own proxy of the source settings rather than to the shared settings. On
 * connecting to a source, a span accommodator is created for the analysis ID and, for the first RF
 * input source, a proxy manager. Each measurement then gets a proxy from that manager, registered
 * with the accommodator and handed to the base class in place of the real settings. Disconnection
 * runs these steps in reverse, base class first. Measurement setup pushes the analysis reference
 * level into the source and brackets the base setup with invalidating and committing the
 * accommodator.
 */
using System.Collections;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class AnalysisControlStateMachineWithProxies : AnalysisControlStateMachine
    {
        /// <summary>
        /// Used to reach the instrument state database and passed to the span accommodator and
        /// proxy factories.
        /// </summary>
        private IRSASystem m_system;
        /// <summary>
        /// Proxy manager for the RF input source this analysis is connected to; null until such a
        /// source connects and again after it disconnects. Its SourceId decides which source's
        /// disconnection removes it.
        /// </summary>
        private RFInputSourceProxyManager   m_rfSSProxyManager;
        private ArrayList m_delegates = new ArrayList();
        /// <summary>
        /// Set in Initialize by cast; if the system parameters are not of this type it is null, and
        /// setting up the source's reference level is skipped.
        /// </summary>
        private ILancerAnalysisParameters m_systemParameters;
        /// <summary>
        /// Ties the source reference level to the analysis reference level; created on the first
        /// setup that finds a source, disposed together with the proxy manager.
        /// </summary>
        private LinkCell m_refLevelLink;        

        public AnalysisControlStateMachineWithProxies(IRSASystem system)
        {
            m_system = system;
        }

        public override bool Initialize(IAnalysisInternal parent, int index, IAnalysisConfiguration analysisConfig)
        {
            // The base result is returned unchanged even when the cast below yields null.
            bool ret = base.Initialize(parent, index, analysisConfig);
            m_systemParameters = Analysis.SystemParameters as ILancerAnalysisParameters;
            return ret;
        }

        protected override void ConnectingToSource(SourceInfo srcInfo)
        {
            // The accommodator is created before the base class connects, so
            // ConnectProxyToSpanAccomodator can find it by analysis ID when measurements receive
            // their proxies.
            SpanAccomodation.Create(m_system, srcInfo.Settings, Analysis.ID);
            CreateProxyManager(srcInfo);
            ConnectSourceEvents(srcInfo);
            base.ConnectingToSource(srcInfo);
        }

        protected override void DisconnectingFromSource(SourceInfo srcInfo)
        {
            // Reverse of ConnectingToSource: base disconnection first, then events, then the proxy
            // manager.
            base.DisconnectingFromSource(srcInfo);
            DisconnectSourceEvents(srcInfo);
            RemoveProxyManager(srcInfo);
        }
            
        protected override void ConnectAcqSourceToMeasurement(
            MeasurementInfo measInfo, SourceInfo srcInfo, ISourceSettings settings) 
        {
            // settings is passed by reference: for an RF input source with a proxy manager it is
            // replaced by the measurement's own proxy, so the base class connects the measurement
            // to the proxy; otherwise it passes through unchanged.
            CreateSourceProxy(measInfo, srcInfo, ref settings);
            base.ConnectAcqSourceToMeasurement(measInfo, srcInfo, settings);            
        }

        protected override void DisconnectAcqSourceFromMeasurement(MeasurementInfo measInfo, SourceInfo srcInfo)
        {
            // Mirrors ConnectAcqSourceToMeasurement in reverse order: base class first, then the
            // proxy is removed.
            base.DisconnectAcqSourceFromMeasurement(measInfo, srcInfo);
            DisconnectSourceProxy(measInfo, srcInfo);            
        }

        /// <summary>
        /// The base implementation is not called; the new primary is only passed on to the proxy
        /// manager and to the span accommodator for this analysis.
        /// </summary>
        protected override void SetPrimaryMeas(IMeasurementInternal measurement)
        {
            if (m_rfSSProxyManager != null)
            {
                m_rfSSProxyManager.ActiveMeasurement = measurement;
            }
            if (Analysis != null)
            {
                SpanAccomodation.SetActiveMeasurement(Analysis.ID, measurement);
            }
        }

        protected override void MeasurementsSetup()
        {            
            // The accommodated span is marked invalid before the base setup and committed after
            // it. Invalidation needs a primary measurement, but Commit runs whenever an
            // accommodator exists for this analysis.
            SpanAccomodation accomodator = InvalidateSpanAccomodator();
            // The analysis reference level reaches the source before the measurements are set up.
            SetupGlobalSourceSettings();

            base.MeasurementsSetup();

            if (accomodator != null)
            {
                accomodator.Commit();
            }

            // A primary measurement that needs several acquisitions retunes the source between them:
            // its tunes are its own, and do not become the analysis frequency and span.
            AnalysisCells analysisCells = m_systemParameters as AnalysisCells;
            // Tracking stays on when there is no primary or it needs at most one acquisition; a
            // primary needing 3 acquisitions turns it off.
            IMeasurementInternal primary = PrimaryMeasurement as IMeasurementInternal;
            if (analysisCells != null)
                analysisCells.TrackSourceValues(primary == null || primary.NumberAcquisitionsNeeded <= 1);
        }

        protected override bool MultiAcqReanalysisDisable(MeasurementInfo measInfo)
        {
            // The base decision is mirrored in the measurement's status: true adds the
            // configuration-changed condition, false clears it. Measurements without status
            // conditions only get the result.
            bool ret = base.MultiAcqReanalysisDisable(measInfo);
            if (measInfo.MeasStatusConditions != null)
            {
                if (ret)
                {
                    measInfo.MeasStatusConditions.AddStatusCondition(StatusBit.cfgHasChanged);
                }
                else
                {
                    measInfo.MeasStatusConditions.RemoveStatusCondition(StatusBit.cfgHasChanged);
                }
            }
            return ret;
        }

        protected override AnalysisDataStateMachine CreateDataMachine(
            IDataSource dataSource, ISourceSettings settings, int dataSourceIndex, 
            IResultsCollectionParameter resultsParameter) 
        {
            AnalysisDataStateMachineWithProxies machine =
                new AnalysisDataStateMachineWithProxies(ISDB, this);
            machine.Initialize(dataSource, settings, Analysis, dataSourceIndex, resultsParameter);
            return machine;
        }

        protected override void Disposing()
        {
            // The accommodator and proxy manager for this analysis are released by analysis ID
            // before the base class disposes.
            SpanAccomodation.Dispose(Analysis.ID);
            RFInputSourceProxyManager.Dispose(Analysis.ID);
            base.Disposing();
        }

        internal RFInputSourceProxyManager RFProxyManager
        {
            get { return m_rfSSProxyManager; }
        }

        private void CreateProxyManager(SourceInfo srcInfo)
        {
            ISourceSettings settings = srcInfo.Settings;
            // A manager is made only for RF input settings and only if none exists, so a second RF
            // input source does not replace the first source's manager.
            if (settings is IRFInputSourceSettings && m_rfSSProxyManager == null)
            {
                CreateRFInputProxyManager(srcInfo.AcqSource.ID, settings as IRFInputSourceSettings);
            }
        }

        private void RemoveProxyManager(SourceInfo srcInfo)
        {
            ISourceSettings settings = srcInfo.Settings;
            // Only the source the manager was created for can remove it. The reference level link
            // points at the manager's source, so it is disposed and cleared with the manager.
            if (settings is IRFInputSourceSettings && m_rfSSProxyManager != null && m_rfSSProxyManager.SourceId == srcInfo.AcqSource.ID)
            {
                if (m_refLevelLink != null)
                {
                    m_refLevelLink.Dispose();
                }
                if (m_rfSSProxyManager != null)
                {
                    m_rfSSProxyManager.Dispose();
                }
                m_refLevelLink = null;
                m_rfSSProxyManager = null;
            }
        }

        private void CreateSourceProxy(
            MeasurementInfo measInfo, SourceInfo srcInfo, ref ISourceSettings settings) 
        {
            ISourceSettings analysisSourceSettings = srcInfo.Settings;
            if (analysisSourceSettings is IRFInputSourceSettings && m_rfSSProxyManager != null)
            {
                // Each measurement gets a separate proxy allocated from the analysis source
                // settings and bound to that measurement; the proxy is then added to the
                // accommodator.
                RFInputSourceProxy prox = m_rfSSProxyManager.AllocateProxy(m_system, analysisSourceSettings);                
                prox.Measurement = measInfo.Measurement;
                settings = prox as ISourceSettings;
                ConnectProxyToSpanAccomodator(Analysis.ID, prox);
                m_rfSSProxyManager.ActiveMeasurement = PrimaryMeasurement;
            }
        }

        private void DisconnectSourceProxy(MeasurementInfo measInfo, SourceInfo srcInfo)
        {
            if (srcInfo.Settings is IRFInputSourceSettings && m_rfSSProxyManager != null)
            {
                // Proxies are keyed by measurement, both in the manager and in the accommodator.
                m_rfSSProxyManager.RemoveProxy(measInfo.Measurement);
                DisconnectProxyFromSpanAccomodator(Analysis.ID, measInfo, srcInfo);
            }
        }

        private void CreateRFInputProxyManager(Identifier sourceId, IRFInputSourceSettings settings)
        {
            if (settings != null)
            {
                // SourceId is recorded so RemoveProxyManager can match the disconnecting source.
                m_rfSSProxyManager = RFInputSourceProxyManager.Create(m_system, settings, Analysis);
                m_rfSSProxyManager.SourceId = sourceId;
            }
        }

        private SpanAccomodation InvalidateSpanAccomodator()
        {
            SpanAccomodation ret = SpanAccomodation.GetAccomodator(Analysis.ID);
            if ((ret != null) && (PrimaryMeasurement != null))
            {
                ret.MakeAccomodatedSpanInvalid();
            }
            return ret;
        }

        private void SetupGlobalSourceSettings()
        {
            // Nothing is written unless there are analysis parameters and a proxy manager with a
            // source.
            if (m_systemParameters != null)
            {
                // The source's reference level, and the link back from it, are in dBm.
                double rfRefLvlDBm = m_systemParameters.RFReferenceLevel.GetValue(UnitsType.dBm);
                double freq = m_systemParameters.MeasurementFrequency.Value;

                if (m_rfSSProxyManager != null)
                {
                    IRFInputSourceSettings source = m_rfSSProxyManager.Source;
                    if (source != null)
                    {
                        source.ReferenceLevel.Value = rfRefLvlDBm;
                        // Created once; later calls keep the existing link until
                        // RemoveProxyManager clears it, after which the next setup links the new
                        // manager's source.
                        SetupRefLevelLink();
                    }
                }
            }
        }

        private void ConnectSourceEvents(SourceInfo srcInfo)
        {
        }

        private void DisconnectSourceEvents(SourceInfo srcInfo)
        {
        }

        private static void ConnectProxyToSpanAccomodator(
            Identifier analysisId, SourceProxy proxy)
        {
            if (proxy != null)
            {
                SpanAccomodation accomodator = SpanAccomodation.GetAccomodator(analysisId);
                if (accomodator != null)
                {
                    accomodator.AddProxy(proxy); 
                }
            }
        }

        private static void DisconnectProxyFromSpanAccomodator(
            Identifier analysisId, MeasurementInfo measInfo, SourceInfo srcInfo) 
        {
            if (measInfo.Measurement != null)
            {
                SpanAccomodation accomodator = SpanAccomodation.GetAccomodator(analysisId);
                if (accomodator != null)
                {
                    accomodator.RemoveProxy(measInfo.Measurement);
                }
            }
        }

        private void SetupRefLevelLink()
        {
            if (m_refLevelLink == null)
            {
                m_refLevelLink = new LinkCell(m_system.ISDB as InstrumentStateDatabase, "refLvlLink", m_systemParameters.RFReferenceLevel,
                    m_rfSSProxyManager.Source.ReferenceLevel, LinkCell.TrackWhat.FromASetting);
            }
        }
    }
}
