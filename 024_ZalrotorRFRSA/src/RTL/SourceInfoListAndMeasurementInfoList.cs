/*
 * Holder classes carry the bookkeeping for acquisition sources and measurements: a source with its
 * settings and run/stop flags, a measurement with its identifier, activation flags and
 * status-conditions interface, and a pending removal that pairs a measurement record with a
 * removal delegate. Only the activation-complete flag uses interlocked access; every other field
 * is a plain field.
 */
using System;
using System.Threading;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    public class SourceInfo
    {
        public IAcquisitionSourceInternal AcqSource;
        public ISourceSettings Settings;
        internal int SettingsVersion;
        internal bool Running;
        internal bool ToldToStop;
        internal bool ToldToRun;
        public bool OtherSource;

        public SourceInfo(IAcquisitionSourceInternal acqSource, ISourceSettings settings, bool otherSource)
        {
            AcqSource = acqSource;
            Settings = settings;
            SettingsVersion = 0;
            Running = false;
            ToldToStop = false;
            ToldToRun = false;
            OtherSource = otherSource;
        }
    }

    public class MeasurementInfo
    {
        public IMeasurementInternal Measurement;
        public string MeasurementId;
        public bool MeasurementActivated;
        public IStatusConditions MeasStatusConditions;
        /// <summary>
        /// Backing store for MeasurementActivationComplete: 0 means false, nonzero true, held as
        /// Int32 because Interlocked has no bool overloads.
        /// </summary>
        private Int32 measActivationComplete;

        public MeasurementInfo(IMeasurementInternal measurement)
        {
            Measurement = measurement;
            // A null measurement throws NullReferenceException here, before the status interface
            // is fetched.
            MeasurementId = measurement.Type.MeasurementIdentifier;

            MeasurementActivated = false;
            MeasurementActivationComplete = false;

            MeasStatusConditions = measurement.Analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(MeasurementId);
        }

        public bool MeasurementActivationComplete
        {
            get
            {
                // Comparing with 0 and swapping in 0 leaves the value unchanged, so this is an
                // atomic read of the flag.
                if (0 == Interlocked.CompareExchange(ref measActivationComplete, 0, 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                // Stores 1 for true and 0 for false.
                Interlocked.Exchange(ref measActivationComplete, value ? 1 : 0);
            }
        }
    }

    internal class MeasurementToBeRemoved
    {
        public MeasurementInfo MeasInfo;
        public AddRemoveMeasurement RemoveDelegate;
        public bool Defaulting;

        public MeasurementToBeRemoved(MeasurementInfo measInfo, AddRemoveMeasurement removeDelegate, bool defaulting)
        {
            MeasInfo = measInfo;
            RemoveDelegate = removeDelegate;
            Defaulting = defaulting;
        }
    }
}
