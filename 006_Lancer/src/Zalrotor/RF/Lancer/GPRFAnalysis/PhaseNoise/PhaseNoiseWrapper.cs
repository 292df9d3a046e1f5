using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Wraps the native phase noise measurement: the carrier search, the plan of offset bands, the
    /// single-sideband noise trace (dBc/Hz against offset) and the integrated results.
    /// </summary>
    public unsafe class PhaseNoiseWrapper : IDisposable
    {
        private DspLibrary.PhaseNoise* pDSP;
        private DspLibrary.VecCplx32* vecCplx32;
        private DspLibrary.VecReal32* vecReal32;
        private bool carrierTracking;
        private bool disposed;

        public PhaseNoiseWrapper()
        {
            pDSP = DspLibrary.PhaseNoise.Create();
            vecCplx32 = DspLibrary.VecCplx32_New(0);
            vecReal32 = DspLibrary.VecReal32_New(0);
        }

        public void SetAverageCount(int count)
        {
            DspLibrary.PhaseNoise.SetAverageCount(pDSP, count);
        }

        /// <summary>The offsets (Hz from the carrier) the trace covers.</summary>
        public void SetTraceBandwidth(double start, double stop)
        {
            try
            {
                DspLibrary.PhaseNoise.SetTraceBandwidth(pDSP, start, stop);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>The offsets (Hz from the carrier) the results integrate over.</summary>
        public void SetIntegrationBandwidth(double start, double stop)
        {
            DspLibrary.PhaseNoise.SetIntegrationBandwidth(pDSP, start, stop);
        }

        /// <summary>
        /// With tracking the measurement retunes to the carrier found by each search; the bands are
        /// offsets from the carrier either way.
        /// </summary>
        public void SetCarrierTracking([MarshalAs(UnmanagedType.U1)] bool enabled)
        {
            carrierTracking = enabled;
        }

        public void SetTracePointsPerDecade(int points)
        {
            DspLibrary.PhaseNoise.SetTracePointsPerDecade(pDSP, points);
        }

        /// <summary>
        /// Plans one group of one acquisition per band of the signal path's requirements, each
        /// with the samples its lowest offset needs and its share of the trace points.
        /// </summary>
        public TraceGroup[] CreateMeasurementPlan(PhaseNoiseBandRequirements[] bands, IRFInputSourceSettings rfSettings, double carrierFrequency)
        {
            TraceGroup[] groups = new TraceGroup[bands.Length];
            try
            {
                DspLibrary.PhaseNoise.ClearBands(pDSP);
                for (int i = 0; i < bands.Length; i++)
                {
                    PhaseNoiseBandRequirements b = bands[i];
                    TraceSegment segment = new TraceSegment();
                    int points;
                    segment.GroupIndex = DspLibrary.PhaseNoise.AddBand(pDSP, b.Start, b.Stop, b.Span, b.SamplingFrequency, b.TunedAtCarrier,
                        i == bands.Length - 1, out segment.Offset, out segment.Samples, out segment.TraceOffset, out points,
                        out segment.TraceStart, out segment.TraceStop);
                    segment.Span = b.Span;
                    groups[i] = new TraceGroup(new TraceSegment[] { segment });
                }
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            return groups;
        }

        /// <summary>Sets up the carrier search; returns the IQ samples it needs.</summary>
        public int SetCarrierMeasurementParameters(double carrierFrequency, double samplingFrequency, float thresholddBm)
        {
            return DspLibrary.PhaseNoise.SetCarrier(pDSP, carrierFrequency, samplingFrequency, thresholddBm);
        }

        /// <summary>
        /// Finds the carrier in IQ tuned at its nominal frequency: its offset from there (Hz) and
        /// power (W); false when it is below the threshold (dBm).
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool MeasureCarrier(IQArray iq, double samplingFrequency, out double frequencyError, out float carrierPower)
        {
            Helper.CopyIQ32(iq, vecCplx32);
            double power;
            bool found;
            try
            {
                found = DspLibrary.PhaseNoise.MeasureCarrier(pDSP, vecCplx32, samplingFrequency, out frequencyError, out power);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            carrierPower = (float) power;
            return found;
        }

        public void BeginSweep()
        {
            DspLibrary.PhaseNoise.BeginSweep(pDSP);
        }

        /// <summary>Adds one acquisition of the band (group) to its average.</summary>
        public void AddData(IQArray iq, double samplingFrequency, int groupIndex, int acqIndex)
        {
            Helper.CopyIQ32(iq, vecCplx32);
            try
            {
                DspLibrary.PhaseNoise.AddData(pDSP, vecCplx32, samplingFrequency, groupIndex);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>The band's trace points in dBc/Hz with the detector (peak, or average of its offsets).</summary>
        public void GetTuningTrace(FloatArray spectrum, int groupIndex, int acqIndex, DetectorType detector)
        {
            try
            {
                DspLibrary.PhaseNoise.GetBandTrace(pDSP, groupIndex, (DspLibrary.DetectorType) detector, vecReal32);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            Helper.CopyFloat(vecReal32, spectrum);
        }

        /// <summary>Integrates the sweep's trace into the results.</summary>
        public void EndSweep()
        {
            DspLibrary.PhaseNoise.EndSweep(pDSP);
        }

        /// <summary>RMS phase noise over the integration band, in degrees.</summary>
        public float GetPhaseNoise()
        {
            double pn, tj, rj, fm;
            DspLibrary.PhaseNoise.GetResults(pDSP, out pn, out tj, out rj, out fm);
            return (float) pn;
        }

        /// <summary>RMS jitter of the whole phase noise, in seconds.</summary>
        public float GetTotalJitter()
        {
            double pn, tj, rj, fm;
            DspLibrary.PhaseNoise.GetResults(pDSP, out pn, out tj, out rj, out fm);
            return (float) tj;
        }

        /// <summary>RMS jitter of the noise without its spurs, in seconds.</summary>
        public float GetRandomJitter()
        {
            double pn, tj, rj, fm;
            DspLibrary.PhaseNoise.GetResults(pDSP, out pn, out tj, out rj, out fm);
            return (float) rj;
        }

        /// <summary>RMS frequency deviation over the integration band, in Hz.</summary>
        public float GetResidualFM()
        {
            double pn, tj, rj, fm;
            DspLibrary.PhaseNoise.GetResults(pDSP, out pn, out tj, out rj, out fm);
            return (float) fm;
        }

        public void ResetAveraging()
        {
            DspLibrary.PhaseNoise.ResetAveraging(pDSP);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && !disposed)
            {
                DspLibrary.PhaseNoise.Destroy(pDSP);
                DspLibrary.VecCplx32_Delete(vecCplx32);
                DspLibrary.VecReal32_Delete(vecReal32);
                pDSP = null;
                vecCplx32 = null;
                vecReal32 = null;
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
