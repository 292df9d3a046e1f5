/*
 * Keeps one proxy manager per analysis in a static table, so several CTSourceProxy objects, each
 * tied to a measurement, share one set of CT source settings. Create returns the stored manager
 * for an analysis id. If the settings passed in are a different object, it disposes that manager
 * and stores a new one. SetActiveMeasurement and the static Dispose also find managers by analysis
 * id. Only one measurement is active at a time: switching deactivates the previous proxy and then
 * activates the new one. RequestChange copies one changed value from a proxy into the shared
 * settings, and RequestUpdate reads update flags from those settings.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// A manager class used to manage multiple CTSourceProxies per instance of CT.
    /// </summary>
    public class CTSourceProxyManager : IDisposable
    {
        /// <summary>
        /// Measurement of the active proxy, or null when none is active; it is cleared when that
        /// proxy is removed through the list.
        /// </summary>
        private IMeasurement active;

        private ICTSourceSettings source;

        /// <summary>
        /// Proxies allocated by this manager, in allocation order. The first is used as a fallback
        /// when nothing is active.
        /// </summary>
        private ArrayList proxies = new ArrayList();

        private Identifier sourceId = Identifier.Empty;

        /// <summary>
        /// Static map from analysis id to manager; lookups and changes lock its SyncRoot.
        /// </summary>
        private static ListDictionary s_instances = new ListDictionary();

        /// <summary>
        /// This constructor initializes the manager with the given source settings.
        /// </summary>
        public CTSourceProxyManager( ICTSourceSettings settings )
        {
            source = settings;
        }

        /// <summary>
        /// Initializes the settings
        /// </summary>
        public void Initialize( ICTSourceSettings settings )
        {
            source = settings;
        }

        /// <summary>
        /// Gets the CT plugin source settings associated with this SourceProxy Manager
        /// instance.   CTPSettings is the CT source settings.
        /// </summary>
        public ICTSourceSettings CTPSettings
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        /// <summary>
        /// Gets and sets the Source Identifier
        /// </summary>
        public Identifier SourceId
        {
            get { return sourceId; }
            set { sourceId = value; }
        }

        /// <summary>
        /// This method get a new Source Proxy
        /// </summary>
        public CTSourceProxy AllocateProxy( IRSASystem system )
        {
            // The new proxy is given this manager and kept in the list until RemoveProxy or
            // Dispose.
            CTSourceProxy newProxy = new CTSourceProxy( this, system );
            proxies.Add( newProxy );
            return newProxy;
        }

        /// <summary>
        /// This method removes a Source Proxy.
        /// </summary>
        public void RemoveProxy( CTSourceProxy proxy )
        {
            // Null is ignored. A proxy that is not in the list is still disposed, but only a
            // listed proxy can clear the active measurement.
            if ( proxy != null )
            {
                if ( proxies.Contains( proxy ) )
                {
                    proxies.Remove( proxy );
                    if ( active == proxy.Measurement )
                    {
                        active = null;
                    }
                }
                proxy.Dispose();
            }
        }

        /// <summary>
        /// This method removes the Source Proxy for the specified measurement.
        /// </summary>
        public void RemoveProxy( IMeasurement measurement )
        {
            // A measurement with no proxy resolves to null, so nothing happens.
            RemoveProxy( FindProxyForMeasurement( measurement ) );
        }

        /// <summary>
        /// This method sets the Active Measurement.
        /// </summary>
        public IMeasurement ActiveMeasurement
        {
            get { return active; }
            set
            {
                // Setting the measurement that is already active does nothing.
                if ( active != null && active == value )
                {
                    return;
                }

                CTSourceProxy newProxy = FindProxyForMeasurement( value );
                // If no proxy matches and nothing is active, the first allocated proxy is used
                // instead. For example, with proxies A and B and nothing active, setting null
                // activates A's measurement.
                if ( newProxy == null && active == null && proxies.Count > 0 )
                {
                    newProxy = proxies[0] as CTSourceProxy;
                }

                // With no proxy found, the active measurement stays as it was.
                if ( newProxy == null )
                {
                    return;
                }
                if ( newProxy == active )
                {
                    // New measurement already active
                    return;
                }

                // The previous proxy is deactivated and active cleared before the new proxy is
                // activated.
                if ( active != null )
                {
                    CTSourceProxy prev = FindProxyForMeasurement( active );
                    if ( prev != null )
                    {
                        prev.DeactivateMeasurement();
                    }
                    active = null;
                }

                if ( newProxy != null )
                {
                    active = newProxy.Measurement;
                    newProxy.ActivateMeasurement();
                }
            }
        }

        /// <summary>
        /// Create a new CTSourceProxyManager.
        /// </summary>
        public static CTSourceProxyManager Create( IRSASystem sys,
                                                   ICTSourceSettings settings,
                                                   IAnalysisInternal analysis )
        {
            CTSourceProxyManager inst = null;
            lock ( s_instances.SyncRoot )
            {
                // The lookup and any add or replace happen under one lock; GetInstance takes the
                // same lock again, which the reentrant monitor allows.
                inst = GetInstance( analysis.ID );
                if ( inst == null )
                {
                    inst = new CTSourceProxyManager( settings );
                    s_instances.Add( analysis.ID, inst );
                }
                else
                {
                    inst = s_instances[analysis.ID] as CTSourceProxyManager;
                    // Settings are compared by reference. A different settings object disposes the
                    // old manager's proxies and puts a fresh manager under the same id.
                    if ( inst.source != settings )
                    {
                        inst.Dispose();
                        inst = new CTSourceProxyManager( settings );
                        s_instances[analysis.ID] = inst;
                    }
                }
            }
            return inst;
        }

        /// <summary>
        /// Set the active CTSourceProxyManager measurement for a certain analysis.
        /// </summary>
        public static void SetActiveMeasurement( Identifier analysisId, IMeasurementInternal measurement )
        {
            CTSourceProxyManager proxyMgr = GetInstance( analysisId );
            if ( proxyMgr != null )
            {
                proxyMgr.ActiveMeasurement = measurement;
            }
        }

        /// <summary>
        /// Remove a CTSourceProxyManager instance.
        /// </summary>
        public static void Dispose( Identifier analysisId )
        {
            // The manager's proxies are disposed first, and only then is its entry removed under
            // the lock.
            CTSourceProxyManager mgr = GetInstance( analysisId );
            if ( mgr != null )
            {
                mgr.Dispose();
                lock ( s_instances.SyncRoot )
                {
                    s_instances.Remove( analysisId );
                }
            }
        }

        /// <summary>
        /// Requests a change.    This occurs when a (front panel) setting in CT plugin is changed.
        /// The source proxy being changed for the active measurement.
        /// </summary>
        public void RequestChange( RequestedChange what, CTSourceProxy p )
        {
            // Every RequestedChange member has a case. Each one copies the proxy's current value
            // into the matching field of the shared settings, except ResetAllTraces, which resets
            // the traces directly.
            switch ( what )
            {
                case RequestedChange.CenterFrequency:
                    RequestCenterFrequency( p );
                    break;
                case RequestedChange.Span:
                    RequestSpan( p );
                    break;
                case RequestedChange.ReferenceLevel:
                    RequestReferenceLevel( p );
                    break;
                case RequestedChange.DecayTime:
                    RequestDecayTime( p );
                    break;
                case RequestedChange.DPScale:
                    RequestDPScale( p );
                    break;
                case RequestedChange.ResBW:
                    RequestResBW( p );
                    break;
                case RequestedChange.VerticalOffset:
                    RequestVerticalOffset( p );
                    break;
                case RequestedChange.VerticalScale:
                    RequestVerticalScale( p );
                    break;
                case RequestedChange.CTMode:
                    RequestCTMode( p );
                    break;
                case RequestedChange.BitMapPowerUnits:
                    RequestBitMapPowerUnits( p );
                    break;
                case RequestedChange.RBWComplaintDisable:
                    RequestRBWComplaintDisable( p );
                    break;
                case RequestedChange.MinMaxTraceAutoReset:
                    RequestMinMaxTraceAutoReset( p );
                    break;
                case RequestedChange.ResetAllTraces:
                    RequestResetAllTraces( p );
                    break;
            }
        }

        /// <summary>
        /// This method gets the flags for update requests.
        /// </summary>
        public int RequestUpdate( CTSourceProxy proxy )
        {
            // The proxy argument is not used; the flags come only from the shared settings.
            return source.UpdateSettings();
        }

        /// <summary>
        /// Gets or sets the reanalysis flag of the associated CTSai.
        /// </summary>
        public ReanalysisState Reanalysis
        {
            get
            { return source.Reanalysis; }
            set
            { source.Reanalysis = value; }
        }

        /// <summary>
        /// Gets an instance (having one for each analysis instance).
        /// </summary>
        private static CTSourceProxyManager GetInstance( Identifier analysisId )
        {
            CTSourceProxyManager inst = null;
            lock ( s_instances.SyncRoot )
            {
                // An id that is not in the table gives null.
                if ( s_instances.Contains( analysisId ) )
                {
                    inst = s_instances[analysisId] as CTSourceProxyManager;
                }
            }
            return inst;
        }

        /// <summary>
        /// This method returns a Source Proxy for a specified measurement.
        /// </summary>
        private CTSourceProxy FindProxyForMeasurement( IMeasurement measurement )
        {
            CTSourceProxy found = null;
            if ( measurement != null )
            {
                // Returns the first proxy whose measurement is equal by ==. A null or unmatched
                // measurement gives null.
                foreach ( CTSourceProxy p in proxies )
                {
                    if ( p.Measurement == measurement )
                    {
                        found = p;
                        break;
                    }
                }
            }
            return found;
        }

        private void RequestCenterFrequency( CTSourceProxy p )
        {
            // Writes into the settings object shared by every proxy this manager allocated.
            source.FrequencyDPSA.CenterFrequency.Value = p.CenterFrequency.Value;
        }

        private void RequestSpan( CTSourceProxy p )
        {
            source.FrequencyDPSA.Span.Value = p.Span.Value;
        }

        private void RequestReferenceLevel( CTSourceProxy p )
        {
            source.FrequencyDPSA.ReferenceLevel.Value = p.ReferenceLevel.Value;
        }

        private void RequestDecayTime( CTSourceProxy p )
        {
            source.FrequencyDPSA.DecayTime.Value = p.DecayTime.Value;
        }

        private void RequestDPScale( CTSourceProxy p )
        {
            source.FrequencyDPSA.DPScale.Value = p.DPScale.Value;
        }

        private void RequestResBW( CTSourceProxy p )
        {
            source.FrequencyDPSA.ResolutionBandwidth.Value = p.ResolutionBandwidth.Value;
        }

        private void RequestVerticalOffset( CTSourceProxy p )
        {
            source.FrequencyDPSA.VerticalOffset.Value = p.VerticalOffset.Value;
        }

        private void RequestVerticalScale( CTSourceProxy p )
        {
            source.FrequencyDPSA.VerticalScale.Value = p.VerticalScale.Value;
        }

        private void RequestCTMode( CTSourceProxy p )
        {
            source.Mode.Value = p.Mode.Value;
        }

        private void RequestBitMapPowerUnits( CTSourceProxy p )
        {
            source.FrequencyDPSA.BitMapPowerUnits.Value = p.BitMapPowerUnits.Value;
        }

        private void RequestRBWComplaintDisable( CTSourceProxy p )
        {
            source.FrequencyDPSA.ResolutionBandwidthComplaintDisable.Value = p.ResolutionBandwidthComplaintDisable.Value;
        }

        private void RequestMinMaxTraceAutoReset( CTSourceProxy p )
        {
            source.FrequencyDPSA.AutoResetMinMaxTrace.Value = p.AutoResetMinMaxTrace.Value;
        }

        private void RequestResetAllTraces( CTSourceProxy p )
        {
            // No value is copied from the proxy; the shared settings reset all traces.
            source.FrequencyDPSA.ResetAllTraces();
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public void Dispose()
        {
            // remove all
            while ( proxies.Count > 0 )
            {
                // Each pass removes and disposes the first entry, so the loop ends once the list
                // is empty. The manager's entry in the static table is left in place.
                RemoveProxy( proxies[0] as CTSourceProxy );
            }
        }

        /// <summary>
        /// Request change Enumeration.
        /// </summary>
        public enum RequestedChange
        {
            CenterFrequency,
            Span,
            ReferenceLevel,
            DecayTime,
            DPScale,
            ResBW,
            VerticalOffset,
            VerticalScale,
            CTMode,
            BitMapPowerUnits,
            RBWComplaintDisable,
            MinMaxTraceAutoReset,
            ResetAllTraces
        };
    }
}
