using System;
using Stinger.Tests.Rig;
using Zalrotor.RF.Lancer.GPRFAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// The GPRF plug-in as an analysis holds it (AnalysisRig): measurements set up as the analysis
    /// does and fed acquisitions: each record is acquired at the centre frequency and span the
    /// measurement set on the source settings, handed over through ProcessRecord in a new time
    /// context, and followed by SetupForNextMultiAcquisition while the measurement asks for more
    /// acquisitions.
    /// </summary>
    sealed class GPRFRig : AnalysisRig<MeasurementsFactory>
    {
        public GPRFRig()
            : base(true, false)
        {
            Source.Settings.SignalPaths = type => type == SignalPathType.PhaseNoise ? new PhaseNoisePath() : null;
        }

        /// <summary>
        /// Sets the measurement up and acquires until it has all the acquisitions it asked for
        /// (at least 'acquisitions'); returns the last result.
        /// </summary>
        public ProcessDataResult Run(MeasurementBase measurement, Signal signal, int acquisitions = 1)
        {
            measurement.Setup();
            measurement.SetupComplete();
            ProcessDataResult result = ProcessDataResult.NoResults;
            int count = Math.Max(acquisitions, measurement.NumberAcquisitionsNeeded);
            for (int i = 0; i < count; i++)
            {
                if (i > 0)
                {
                    measurement.SetupForNextMultiAcquisition();
                }
                Chain.NextContext();
                Record record = Source.Acquire(signal, measurement.AnalysisLength + measurement.MinimumAnalysisOffset, i);
                Chain.DataReady(record);
                bool last;
                result = measurement.ProcessRecord("RF", 0, record, record, false, out last);
            }
            return result;
        }

        /// <summary>
        /// The phase noise signal path: one band of offsets up to 500 kHz, acquired tuned at the
        /// carrier in a 1 MHz span (sampled at 1.25 times it, as the source does); the carrier is
        /// searched in 1 MHz.
        /// </summary>
        sealed class PhaseNoisePath : IPhaseNoiseSignalPath
        {
            public SignalPathAlgorithm SignalPathAlgorithm { get; set; }
            public double MeasurementBandwidth { get; set; }
            public string Type { get { return "PhaseNoise"; } }
            public double MaximumRealtimeSpan { get { return MaxSpan; } }
            public double Offset { set { } }
            public bool OptimizeDynamicRange { set { } }
            public PhaseNoiseTuningRequirement[] TuningRequirements { get { return new[] { new PhaseNoiseTuningRequirement(0, 500e3, 1e6f, 1.25e6f, true) }; } }
            public double CarrierSearchBandwidth { get { return 1e6; } }
        }
    }
}
