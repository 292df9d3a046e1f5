/*
 * Gives each measurement that has an RF input proxy its own record set proxy over the data
 * source's record sets. A proxy is made when its measurement is added and is bound to the current
 * source's record sets and this machine's Index. Proxies are bound again whenever a source
 * connects and are returned to the manager when their measurement is removed. GetRecordSets
 * returns a measurement's proxy only while the proxy has source record sets, and the base record
 * sets otherwise. Every access to the proxy map is locked.
 */
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.RTL;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Data state machine that hands each measurement on an RF input source the source's record
    /// sets through the measurement's own record set proxy, so every measurement reads its own
    /// span out of the one acquisition. Measurements without an RF proxy read the source's record
    /// sets directly.
    /// </summary>
    public class AnalysisDataStateMachineWithProxies : AnalysisDataStateMachine
    {
        private AnalysisControlStateMachineWithProxies m_parent;
        private IRecordSetCollection m_sourceRecordSets;
        private Dictionary<IMeasurementInternal, RFRecordSetCollectionProxy> m_recordSetProxies =
            new Dictionary<IMeasurementInternal, RFRecordSetCollectionProxy>();

        public AnalysisDataStateMachineWithProxies(IStateDatabase db, AnalysisControlStateMachineWithProxies parent)
            : base(db, parent)
        {
            m_parent = parent;
        }

        protected override void ConnectingToDataSource(InternalDataSourceInfo srcInfo)
        {
            base.ConnectingToDataSource(srcInfo);
            // Stored so that measurements added while connected bind their proxies at once.
            m_sourceRecordSets = srcInfo.DataSource.GetDataSetObject();
            lock (m_recordSetProxies)
            {
                foreach (KeyValuePair<IMeasurementInternal, RFRecordSetCollectionProxy> entry in m_recordSetProxies)
                {
                    // Binds again the proxies made before this connection, each keeping its own RF
                    // proxy.
                    entry.Value.Initialize(m_sourceRecordSets, Index, entry.Value.RFProxy);
                }
            }
        }

        protected override void DisconnectingFromDataSource(InternalDataSourceInfo srcInfo)
        {
            base.DisconnectingFromDataSource(srcInfo);
            // Measurements added while disconnected have their proxies initialized with null until
            // the next connection binds them again.
            m_sourceRecordSets = null;
        }

        protected override void AddingMeasurement(IMeasurementInternal measurement)
        {
            base.AddingMeasurement(measurement);

            RFInputSourceProxyManager manager = m_parent.RFProxyManager;
            // Without a manager, or without a matching RF proxy, a measurement gets no record set
            // proxy and reads through the base.
            if (manager == null || measurement == null)
            {
                return;
            }

            RFInputSourceProxy proxy = manager.FindProxyForMeasurement(measurement.Type.MeasurementIdentifier);
            if (proxy != null)
            {
                RFRecordSetCollectionProxy recordSetProxy = manager.AllocateRecordSetProxy(RSASystem.System);
                recordSetProxy.Initialize(m_sourceRecordSets, Index, proxy);
                lock (m_recordSetProxies)
                {
                    m_recordSetProxies[measurement] = recordSetProxy;
                }
            }
        }

        protected override void RemovingMeasurement(IMeasurementInternal measurement)
        {
            RFRecordSetCollectionProxy recordSetProxy = null;
            lock (m_recordSetProxies)
            {
                if (measurement != null && m_recordSetProxies.TryGetValue(measurement, out recordSetProxy))
                {
                    m_recordSetProxies.Remove(measurement);
                }
            }

            // The proxy goes back to the manager outside the lock and before the base removes the
            // measurement.
            if (recordSetProxy != null && m_parent.RFProxyManager != null)
            {
                m_parent.RFProxyManager.RemoveProxy(recordSetProxy);
            }

            base.RemovingMeasurement(measurement);
        }

        protected override IRecordSetCollection GetRecordSets(IMeasurementInternal measurement)
        {
            RFRecordSetCollectionProxy recordSetProxy = null;
            lock (m_recordSetProxies)
            {
                if (measurement != null)
                {
                    m_recordSetProxies.TryGetValue(measurement, out recordSetProxy);
                }
            }

            // A proxy without source record sets is passed over, so the measurement reads the base
            // record sets.
            if (recordSetProxy != null && recordSetProxy.SourceRecordSets != null)
            {
                return recordSetProxy;
            }
            return base.GetRecordSets(measurement);
        }

        /// <summary>
        /// The proxies learn the last record set of a reanalysis too, so they can tell the span
        /// it was acquired with.
        /// </summary>
        public override bool SetReanalysisRecordSetInformation(int startRecordSetId, int endRecordSetId)
        {
            lock (m_recordSetProxies)
            {
                foreach (RFRecordSetCollectionProxy recordSetProxy in m_recordSetProxies.Values)
                {
                    // Only the end id goes to the proxies; the base gets both ids.
                    recordSetProxy.SetReanalysisRecordSetInformation(endRecordSetId);
                }
            }
            return base.SetReanalysisRecordSetInformation(startRecordSetId, endRecordSetId);
        }
    }
}
