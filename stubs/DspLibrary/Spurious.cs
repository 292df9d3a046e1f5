// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the spurious search engine.
// Each frequency range is planned as a stepped spectrum (tunings no wider than the acquisition
// span, the range's trace points split between them); each chunk of a tuning's IQ gives a detected
// spectrum, and a trace combines the chunks of one video average with the range's detector. On the
// reference range the carrier power is integrated over its bandwidth around the carrier frequency.
using System;
using System.Collections.Generic;

public unsafe partial class DspLibrary
{
    public const int ErrorSpuriousCarrierDetection = 8040;

    public struct Spurious
    {
        internal int m_handle;

        private static SpuriousEngine Engine(Spurious* p)
        {
            return Handles.Get<SpuriousEngine>(p->m_handle);
        }

        public static Spurious* Create()
        {
            Spurious* p = (Spurious*)malloc((uint)sizeof(Spurious));
            p->m_handle = Handles.Add(new SpuriousEngine());
            return p;
        }

        public static void Destroy(Spurious* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>
        /// Plans every range into plans[0..n-1] and keeps the reference settings: a manual reference
        /// power (watts), or the carrier found above the threshold (dBm) and integrated from
        /// intStart to intStop.
        /// </summary>
        public static void Plan(Spurious* p, RangeSettingTag* settings, int n, RangeTuningInfoTag* plans, bool smartMixerOnLastRange,
            bool referenceManual, double manualPower, double threshold, double intStart, double intStop)
        {
            SpuriousEngine e = Engine(p);
            e.Ranges = new SpuriousEngine.Range[n];
            e.ReferenceManual = referenceManual;
            e.ManualPower = manualPower;
            e.Threshold = threshold;
            e.IntegrationStart = intStart;
            e.IntegrationStop = intStop;
            for (int r = 0; r < n; r++)
            {
                RangeSettingTag* s = settings + r;
                RangeTuningInfoTag* plan = plans + r;
                SpuriousEngine.Range range = e.Plan(r, s);
                SteppedSpectrumEngine.Segment[] segs = range.Spectrum.Segments;
                VecReal64_Zero(&plan->TuningFrequency, segs.Length);
                VecInt32_Zero(&plan->Points, segs.Length);
                VecReal64_Zero(&plan->TuningSpan, segs.Length);
                VecInt32_Zero(&plan->Samples, segs.Length);
                VecReal64_Zero(&plan->TraceStartFrequency, segs.Length);
                VecReal64_Zero(&plan->TraceStopFrequency, segs.Length);
                double spacing = (s->StopFrequency - s->StartFrequency) / (s->TracePoints - 1);
                for (int t = 0; t < segs.Length; t++)
                {
                    plan->TuningFrequency.m_data[t] = segs[t].Center;
                    plan->Points.m_data[t] = segs[t].Points;
                    plan->TuningSpan.m_data[t] = segs[t].Span;
                    plan->Samples.m_data[t] = segs[t].Samples;
                    plan->TraceStartFrequency.m_data[t] = s->StartFrequency + segs[t].Offset * spacing;
                    plan->TraceStopFrequency.m_data[t] = s->StartFrequency + (segs[t].Offset + segs[t].Points - 1) * spacing;
                }
                plan->SamplingRate = s->AcqSamplingFrequency;
                plan->ActualRBW = range.ActualRBW;
                // a CISPR detector observes for its time constant; the others for one record
                plan->T2 = segs.Length > 0 ? segs[0].Samples / s->AcqSamplingFrequency : 0;
                plan->NumberOfPieces = 1;
            }
        }

        public static void Init(Spurious* p, int range, int dataSets)
        {
            Engine(p).RangeAt(range).DataSets = Math.Max(1, dataSets);
        }

        /// <summary>Adds one chunk of a tuning; returns 0 or ErrorSpuriousCarrierDetection.</summary>
        public static int SetData(Spurious* p, VecCplx32* iq, int dataSet, int tuning, int range)
        {
            return Engine(p).SetData(DspMath.ReadCplx32(iq), dataSet, tuning, range);
        }

        /// <summary>The tuning's trace (dBm) combining its last traceOffset + 1 chunks.</summary>
        public static void GetTrace(Spurious* p, int range, int tuning, int traceOffset, DetectorType detector, VecReal32* output)
        {
            double[] t = Engine(p).Trace(range, tuning, traceOffset, detector);
            DspMath.WriteReal32(output, t, t.Length);
        }

        /// <summary>The reference power of a range (watts).</summary>
        public static double GetCarrierPower(Spurious* p, int range)
        {
            SpuriousEngine e = Engine(p);
            return e.ReferenceManual ? e.ManualPower : e.RangeAt(range).CarrierPower;
        }
    }
}

internal class SpuriousEngine
{
    public class Range
    {
        public SteppedSpectrumEngine Spectrum = new SteppedSpectrumEngine();
        public DspLibrary.RangeType Type;
        public DspLibrary.DetectorType Detector;
        public double ActualRBW;
        public int DataSets = 1;
        public double CarrierPower = double.NaN;
        public Dictionary<int, List<double[]>> Chunks = new Dictionary<int, List<double[]>>();
    }

    public Range[] Ranges = new Range[0];
    public bool ReferenceManual;
    public double ManualPower, Threshold, IntegrationStart, IntegrationStop;

    public unsafe Range Plan(int index, DspLibrary.RangeSettingTag* s)
    {
        Range r = new Range { Type = s->RangeType, Detector = s->Detector };
        double span = s->StopFrequency - s->StartFrequency;
        double acqSpan = s->AcqSpan > 0 ? s->AcqSpan : s->AcqSamplingFrequency / DspMath.SpanFactor;
        r.Spectrum.Plan((s->StartFrequency + s->StopFrequency) / 2, span, s->ResolutionBandwidth, s->RBWFilterType, s->TracePoints,
            acqSpan, s->AcqSamplingFrequency, s->Detector, 0, 0, s->VideoBandwidth > 0, s->VideoBandwidth, out r.ActualRBW);
        Ranges[index] = r;
        return r;
    }

    public Range RangeAt(int index)
    {
        if (index < 0 || index >= Ranges.Length || Ranges[index] == null)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Range index out of range");
        }
        return Ranges[index];
    }

    /// <summary>Detector that reduces bins to trace points: peak for the peak detectors, else RMS.</summary>
    private static DspLibrary.DetectorType PointDetector(DspLibrary.DetectorType d)
    {
        return d == DspLibrary.DetectorType.Max || d == DspLibrary.DetectorType.CISPRPk || d == DspLibrary.DetectorType.CISPRQPk
            ? DspLibrary.DetectorType.Max : d == DspLibrary.DetectorType.Average || d == DspLibrary.DetectorType.CISPRAvg
            ? DspLibrary.DetectorType.Average : DspLibrary.DetectorType.RMS;
    }

    public int SetData(System.Numerics.Complex[] iq, int dataSet, int tuning, int range)
    {
        Range r = RangeAt(range);
        double rbw;
        r.Spectrum.ComputeView(tuning, dataSet, iq, out rbw);
        double[] points = r.Spectrum.Detect(tuning, PointDetector(r.Detector));
        List<double[]> list;
        if (!r.Chunks.TryGetValue(tuning, out list))
        {
            list = new List<double[]>();
            r.Chunks[tuning] = list;
        }
        list.Add(points);

        if (r.Type == DspLibrary.RangeType.Reference && !ReferenceManual)
        {
            double power, peak;
            r.Spectrum.BandPower(IntegrationStart, IntegrationStop, out power, out peak);
            if (DspMath.WattsTodBm(peak) < Threshold)
            {
                r.CarrierPower = double.NaN;
                return DspLibrary.ErrorSpuriousCarrierDetection;
            }
            r.CarrierPower = power;
        }
        return 0;
    }

    public double[] Trace(int range, int tuning, int traceOffset, DspLibrary.DetectorType detector)
    {
        Range r = RangeAt(range);
        List<double[]> list;
        if (!r.Chunks.TryGetValue(tuning, out list) || list.Count == 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No data for this tuning");
        }
        // the last traceOffset + 1 chunks make the trace; older ones belong to an earlier average
        int n = Math.Max(1, Math.Min(traceOffset + 1, list.Count));
        list.RemoveRange(0, list.Count - n);
        DspLibrary.DetectorType d = PointDetector(detector);
        double[] result = new double[list[0].Length];
        for (int i = 0; i < result.Length; i++)
        {
            double v = d == DspLibrary.DetectorType.Max ? double.MinValue : 0;
            foreach (double[] c in list)
            {
                v = d == DspLibrary.DetectorType.Max ? Math.Max(v, c[i]) : v + c[i] / n;
            }
            result[i] = DspMath.WattsTodBm(v);
        }
        return result;
    }
}
