using System;
using Stinger.Tests.Rig;
using Zalrotor.RF.Lancer.Measurements;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The measurements plug-in as an analysis holds it (AnalysisRig, with the analysis' span
    /// controls): measurements fed acquisitions made at the centre frequency and span the
    /// measurement set on the source settings, each handed over through ProcessRecord in a new
    /// time context.
    /// </summary>
    sealed class MeasurementsRig : AnalysisRig<MeasurementsFactory>
    {
        public MeasurementsRig()
            : base(true, true)
        {
        }

        /// <summary>
        /// Starts the run (the measurement leaves the stopped state) and, per acquisition, sets the
        /// measurement up and hands it the record; returns the last result.
        /// </summary>
        public ProcessDataResult Run(MeasurementBase measurement, Signal signal, int acquisitions = 1)
        {
            return Run(measurement, i =>
            {
                double length = Math.Max(measurement.AnalysisLength, Chain.Timing.LengthRequested.Value);
                return Source.Acquire(signal, length + measurement.MinimumAnalysisOffset, i);
            }, acquisitions);
        }

        /// <summary>The same with the records a source makes (acquire(i) is the i-th).</summary>
        public ProcessDataResult Run<R>(MeasurementBase measurement, Func<int, R> acquire, int acquisitions = 1)
            where R : IRecord, IRecordSetCollection, IRecordInformation
        {
            ProcessDataResult result = ProcessDataResult.NoResults;
            measurement.LeavingStoppedState(false);
            for (int i = 0; i < acquisitions; i++)
            {
                measurement.Setup();
                measurement.SetupComplete();
                Chain.NextContext();
                R record = acquire(i);
                Chain.DataReady(record);
                bool last;
                result = measurement.ProcessRecord("IQ", 0, record, record, false, out last);
            }
            return result;
        }
    }
}
