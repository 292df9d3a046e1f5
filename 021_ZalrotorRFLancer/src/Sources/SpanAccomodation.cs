using System;
using System.Collections.Specialized;
using System.Collections;
using System.Threading;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// One accomodator exists per analysis id, kept in a static registry. It picks a single
    /// acquisition span that serves every registered measurement proxy, and Commit pushes that span
    /// to the source settings.
    /// </summary>
    public class SpanAccomodation : IDisposable
    {
        /// <summary>
        /// Constructor for SpanAccomodation.
        /// </summary>
        /// <param name="system">RSA protocol object.</param>
        /// <param name="sourceSettings">Source settings object.</param>
        /// <param name="analysisId">The analyses identification object.</param>
        public SpanAccomodation(IRSASystem system, IRFInputSourceSettings sourceSettings, Identifier analysisId)
        {
            m_system = system;
            m_source = sourceSettings;
            // The analysis may not be found. In that case the system parameters stay null, and
            // nothing else in this class depends on them.
            IAnalysis analysis = system.Analyses.GetAnalysisInstance(analysisId);

            if (analysis != null)
            {
                m_systemParameters = analysis.SystemParameters as ILancerAnalysisParameters;
            }
        }

        /// <summary>
        /// Dispose SpanAccomodation
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Add a measurement to the list if it doesn't already exist.
        /// </summary>
        /// <param name="proxy">Source proxy added</param>
        public void AddProxy(SourceProxy proxy)
        {
            // The proxy list is only changed inside an ISDB transaction, so Reevaluate sees a
            // consistent set of parameter values.
            using (m_system.ISDB.BeginTransaction())
            {
                // A duplicate add is ignored and does not trigger a recompute.
                if (!m_proxies.Contains(proxy))
                {
                    m_proxies.Add(proxy);
                    Reevaluate();
                }
            }
        }

        /// <summary>
        /// Remove a measurement from the list.  If the measurement doesn't already exist, take no action.
        /// </summary>
        /// <param name="measurement">The measurement object to remove.</param>
        public void RemoveProxy(IMeasurementInternal measurement)
        {
            using (m_system.ISDB.BeginTransaction())
            {
                SourceProxy proxy = null;

                // The proxy being removed is not clear, couldn't find a better way
                foreach (SourceProxy p in m_proxies)
                {
                    if (p.Measurement == measurement)
                    {
                        proxy = p;
                        break;
                    }
                }

                // The active measurement is cleared even when no proxy matches it. The setter then
                // recomputes, because a null value always forces a Reevaluate.
                if (ActiveMeasurement == measurement)
                {
                    ActiveMeasurement = null;
                }

                if (proxy != null)
                {
                    m_proxies.Remove(proxy);
                    // When the last proxy goes, the previous accomodated span is kept rather than
                    // recomputed. With an empty list the compute would find no span anyway.
                    if (m_proxies.Count > 0)
                    {
                        Reevaluate();
                    }
                }
            }
        }

        /// <summary>
        /// Set the span to the accomodated span.
        /// </summary>
        public void Commit()
        {
            double span;

            // The span is only read inside the transaction. SetValue and the commit callback run
            // outside it.
            using (m_system.ISDB.BeginTransaction())
            {
                span = m_accomodatedSpan;
            }

            // A span of zero or less means no span has been found yet (it starts at -1) or it was
            // made invalid, so nothing is written.
            if (span > 0)
            {
                SetVal result = m_source.Span.SetValue(span);

                // A span that was clamped to range (VALUE_RANGED) counts as a change, just as an
                // accepted new value does.
                m_accomodatedSpanChanged = result == SetVal.VALUE_RANGED ||
                    result == SetVal.OK_VALUE_CHANGED;

                //Update GUI controls (e.g. editNumericSpan)
                if (m_commitOccurred != null)
                {
                    m_commitOccurred(span);
                }
            }
        }

        /// <summary>
        /// Re-evaluates the accomodated span from the active measurement and the proxies.
        /// </summary>
        public void Reevaluate()
        {  
            if (!m_disableComputeAccomodatedSpan)
            {
                ComputeAccomodatedSpan();
            }
        }

        #region STATIC METHODS
        /// <summary>
        /// Static function for creating a SpanAccomodation instance based on a sourcesettings object, if that source
        /// settings uses an ICFsettings object.
        /// </summary>
        /// <param name="sys">An Irsa object.</param>
        /// <param name="settings">An ISourceSettings object.</param>
        /// <param name="analysisId">An Identifier.</param>
        public static void Create(IRSASystem sys, ISourceSettings settings, Identifier analysisId)
        {
            IRFInputSourceSettings source = settings as IRFInputSourceSettings;

            if (source != null)
            {
                SpanAccomodation existing = GetAccomodator(analysisId);
                // Only a change of source replaces the entry. The same source for an already
                // registered id keeps the existing instance.
                if (existing != null && existing.Source != source)
                {
                    /// the analysis is already registered but the source has changed - so dispose
                    /// the one for the original source and create a new one for this source
                    existing.Dispose();

                    /// remove the entry for this analysis id so that it can be reregistered even if 
                    /// something else didn't call dispose first
                    lock (s_instances.SyncRoot)
                    {
                        s_instances.Remove(analysisId);
                    }
                }

                // The check and the add share one lock, so two concurrent Create calls for one id
                // register only one instance.
                lock (s_instances.SyncRoot)
                {
                    if (!s_instances.Contains(analysisId))
                    {
                        SpanAccomodation sa = new SpanAccomodation(sys, source, analysisId);
                        s_instances.Add(analysisId, sa);
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve a SpanAccomodation instance for a specified analysis id.
        /// </summary>
        /// <param name="analysisId"></param>
        /// <returns></returns>
        public static SpanAccomodation GetAccomodator(Identifier analysisId)
        {
            SpanAccomodation sa;

            lock (s_instances.SyncRoot)
            {
                if (s_instances.Contains(analysisId))
                {
                    sa = s_instances[analysisId] as SpanAccomodation;
                }
                else
                {
                    sa = null;
                }
            }
            return sa;
        }

        /// <summary>
        /// Set the active measurement of an accomodator.
        /// </summary>
        /// <param name="analysisId">An Identifier.</param>
        /// <param name="active">An IMeasurementInternal object.</param>
        public static void SetActiveMeasurement(Identifier analysisId, IMeasurementInternal active)
        {
            SpanAccomodation sa = GetAccomodator(analysisId);
            if (sa != null)
            {
                sa.ActiveMeasurement = active;
            }
        }

        /// <summary>
        /// Call commit on the accomodator.
        /// </summary>
        /// <param name="analysisId"></param>
        public static void Commit(Identifier analysisId)
        {
            SpanAccomodation sa = GetAccomodator(analysisId);
            if (sa != null)
            {
                sa.Commit();
            }
        }

        /// <summary>
        /// Dispose of an accomodator.
        /// </summary>
        /// <param name="analysisId">An Identifier.</param>
        public static void Dispose(Identifier analysisId)
        {
            SpanAccomodation sa = GetAccomodator(analysisId);

            if (sa != null)
            {
                sa.Dispose();

                // This locks SyncRoot, like the other registry methods.
                lock (s_instances.SyncRoot)
                {
                    s_instances.Remove(analysisId);
                }
            }
        }

        /// <summary>
        /// Test whether the max realtime span has changed.
        /// </summary>
        /// <param name="analysisId">An Identifier.</param>
        /// <returns>A bool.</returns>
        public static bool HasMaxRealtimeSpanChanged(Identifier analysisId)
        {
            SpanAccomodation sa = GetAccomodator(analysisId);

            // Reading the property clears the flag, so only the first caller after a change sees
            // true.
            return sa == null ? false : sa.MaxRealtimeSpanChanged;
        }

        #endregion

        public IMeasurementInternal ActiveMeasurement
        {
            get
            {
                return GetActive();
            }
            set
            {
                IMeasurementInternal oldActive = GetActive();
                SetActive(value);

                // A recompute runs on any change of active measurement, and also whenever it is
                // set to null, even if it was already null.
                if ((oldActive != value) || (value == null))
                {
                    //Each time we change a measurement (proxy), we have to recompute the accomodated span
                    Reevaluate();
                }
            }
        }

        public double AccomodatedSpan
        {
            get
            {
                return m_accomodatedSpan;
            }
        }

        /// <summary>
        /// Setting seems to indicate that the span is not valid (problem when sweeping such as with SA45).  Spectrogram
        /// overview shows a yellow screen instead of the preceeding color with the fast switching between spans, when
        /// on a tab within a spectrogram measurement.
        /// </summary>
        public void MakeAccomodatedSpanInvalid()
        {
            IMeasurementInternal m = GetActive();
            SourceProxy proxy = FindProxyForMeasurement(m);
            if (proxy != null)
            {
                proxy.SpanValid = false;

                // Zero makes Commit skip setting the span until a later recompute produces a
                // positive span.
                m_accomodatedSpan = 0;

                Disabled = false;
            }
        }

        /// <summary>
        /// Disables the computation of accomodated spans.
        /// </summary>
        public bool Disabled
        {
            set
            {
                using (m_system.ISDB.BeginTransaction())
                {
                    m_disableComputeAccomodatedSpan = value;
                }
            }
        }

        public IRFInputSourceSettings Source
        {
            get
            {
                return m_source;
            }
        }

        public bool MaxRealtimeSpanChanged
        {
            get
            {
                // Read-and-clear: each change is reported once. The pair of steps is not atomic.
                bool temp = m_maxRealtimeSpanChanged;
                m_maxRealtimeSpanChanged = false;
                return temp;
            }
        }

        public bool AccomodatedSpanChanged
        {
            get
            {
                bool temp = m_accomodatedSpanChanged;
                m_accomodatedSpanChanged = false;
                return temp;
            }
        }

        #region Private Methods

        private IMeasurementInternal GetActive()
        {
            // intentionally create and destroy a read modify write to cause an smp_mb
            return Interlocked.CompareExchange(ref m_active, null, null) as IMeasurementInternal;
        }

        private void SetActive(IMeasurementInternal newActive)
        {
            // a read modify write to causes an smp_mb
            Interlocked.Exchange(ref m_active,newActive);
        }

        private void OnNewActiveMeasurement(IMeasurementInternal active)
        {
            ActiveMeasurement = active;
        }

        /// <summary>
        /// Runs the algorithm to come up with an accomodated span based on all the measurement proxies.
        /// It also sets the max realtime span for the system.
        /// </summary>
        /// <returns>Whether an accomodated span was found.</returns>
        private bool ComputeAccomodatedSpan()
        {
            bool success = false;

            // Everything is computed inside one transaction so that proxy spans and source values
            // are read together.
            using (m_system.ISDB.BeginTransaction())
            {

                success = false;

                double span = -1;

                IMeasurementInternal activeMeasurement = GetActive();

                SourceProxy activeProxy = FindProxyForMeasurement(activeMeasurement);

                double activeSpan;
                double activeCf;
                // An overview that is active does not constrain the span. In that case the active
                // span is unbounded and the source centre frequency is used.
                if (activeProxy != null && !activeProxy.Measurement.IsOverview)
                {
                    if (activeProxy.SpanValid == false)
                    {
                        // Active measurement is not ready.  Stop here.
                        return success;
                    }

                    activeSpan = activeProxy.Span.Value;
                    activeCf = activeProxy.CenterFrequency.Value;
                }
                else
                {
                    activeSpan = Double.MaxValue;
                    activeCf = m_source.CenterFrequency.Value;
                }

                double sampleFreq;
                double span250POS;
                double span160POS;

                // Inherit "global" max realtime span, from UI control "Max Real-Time Span".
                m_source.GetSampleFreqAndSpanLimit(activeSpan, activeCf,
                    out sampleFreq, out span250POS, out span160POS);
                // A span reaching below 0 Hz around the active center frequency is not real time
                // either, so a span left from an earlier, higher center is skipped.
                span160POS = Math.Min(span160POS, 2 * activeCf);

                // Only the 160 limit is used as the real-time cap. The other two outputs are not
                // used here.
                if (m_maxRealtimeSpan != span160POS)
                {
                    m_maxRealtimeSpanChanged = true;
                    m_maxRealtimeSpan = span160POS;
                }

                // NOTE: The idea is that the span should never be set from the active overview both because you would
                // never want that, possibly because it is out of the realtime span and possibly because the history 
                // analysis board complains.

                foreach (SourceProxy proxy in m_proxies)
                {
                    double proposedSpan = proxy.Span.Value;
                    IMeasurementInternal meas = proxy.Measurement;

                    // A primary measurement that needs several acquisitions determines
                    // the accomodated span by itself.
                    if (meas.NumberAcquisitionsNeeded > 1)
                    {
                        if (!meas.Primary || meas.IsOverview)
                            continue;
                        
                        span = proposedSpan;
                        success = true;
                        break;
                    }

                    // Don't let the overview affect the accomodated span, and skip spans
                    // above the realtime span.
                    if (!meas.IsOverview && proposedSpan <= m_maxRealtimeSpan)
                    {
                        span = Math.Max(span, proposedSpan);
                        success = true;
                    }
                }

                // If no measurement proposed a span but there are measurements in the proxy list,
                // use the max realtime span.
                if (success == false && m_proxies.Count > 0)
                {
                    span = m_maxRealtimeSpan;
                    success = true;
                }

                if (success)
                {
                    m_accomodatedSpan = span;
                }
            }

            return success;
        }

        /// <summary>
        /// Matching is by reference. A null measurement returns null.
        /// </summary>
        private SourceProxy FindProxyForMeasurement(IMeasurement measurement)
        {
            SourceProxy activeProxy = null;

            if (measurement != null)
            {
                // Find the active measurement in the proxy list
                foreach (SourceProxy p in m_proxies)
                {
                    if (p.Measurement == measurement)
                    {
                        activeProxy = p;
                        break;
                    }
                }
            }

            return activeProxy;
        }

        #endregion

        private static ListDictionary s_instances = new ListDictionary();

        #region Private Members

        //Delegates
        public delegate void VoidDelegate();
        public delegate void DoubleDelegate(double d);

        private DoubleDelegate m_commitOccurred;

        private ArrayList m_proxies = new ArrayList();
        private IRSASystem m_system;
        private double m_accomodatedSpan = -1;
        private double m_maxRealtimeSpan = -1;

        private object m_active;

        private IRFInputSourceSettings m_source;
        
        private bool m_maxRealtimeSpanChanged;
        private bool m_accomodatedSpanChanged;

        private ILancerAnalysisParameters m_systemParameters;

        private bool m_disableComputeAccomodatedSpan = false;

        #endregion

        public event DoubleDelegate CommitOccurred
        {
            // Synchronized makes add and remove lock on the instance, so concurrent subscribers
            // are not lost.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                m_commitOccurred += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                m_commitOccurred -= value;
            }
        }
    }
}
