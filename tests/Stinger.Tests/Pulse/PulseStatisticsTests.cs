using System;
using System.Collections.Generic;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PulseAnalysis;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// Pulse statistics (trend: minimum/maximum/average over the train; FFT of the pulse-to-pulse
    /// sequence) as PulseMeasurement.FinishAnalysis publishes them through
    /// Pls_Demodulation.SetTrainPulseResults. The train results cell (016 PulseTrainResultsCell)
    /// waits for the core's result cells, so a recording sink takes its place.
    /// </summary>
    public class PulseStatisticsTests
    {
        class Scalar : IScalarResult
        {
            public double Value { get; private set; }
            public UnitsType BaseUnits { get; private set; }
            public ResultStatus Status { get; private set; }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan) { return SetValue(val, timeSpan, BaseUnits); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units) { Value = val; BaseUnits = units; Status = ResultStatus.Normal; return SetVal.OK; }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults) { return SetValue(val, timeSpan); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults) { return SetValue(val, timeSpan, units); }
            public double GetValue(UnitsType units) { return Value; }
            public void Invalidate() { Status = ResultStatus.INVALID; }
            public string[] ToStrings() { throw new NotSupportedException(); }
            public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits) { throw new NotSupportedException(); }
            public string[] ToStrings(RoundMode mode, int numDigits) { throw new NotSupportedException(); }
            public double Convert(double val, UnitsType fromUnits, UnitsType toUnits) { throw new NotSupportedException(); }
            public ResultLimitInformation ResultInformation { get { return null; } }
            public AcquisitionTimeSpan TimeSpan { get { return AcquisitionTimeSpan.InvalidTimeSpan; } }
            public ulong NewValueCount { get { return 0; } }
            public bool Disposed { get { return false; } }
            public event EventHandler ValueChanged { add { } remove { } }
            public event EventHandler BaseUnitsChanged { add { } remove { } }
            public event EventHandler TimeSpanChanged { add { } remove { } }
            public event EventHandler StatusChanged { add { } remove { } }
            public event EventHandler Disposed2 { add { } remove { } }
        }

        class Train : IPulseTrainResultsInternal
        {
            public readonly Dictionary<string, Scalar> Scalars = new Dictionary<string, Scalar>();
            public readonly Dictionary<PulseResultType, FloatArray> Arrays = new Dictionary<PulseResultType, FloatArray>();
            public readonly Dictionary<PulseResultType, float> XScale = new Dictionary<PulseResultType, float>();
            public float FullScale;
            Scalar Get(string key)
            {
                Scalar s;
                if (!Scalars.TryGetValue(key, out s)) Scalars[key] = s = new Scalar();
                return s;
            }
            public IScalarResult GetResult(PulseResultType resultType, StatisticsType statisticsType) { return Get(resultType + "." + statisticsType); }
            public FFTTraceResultStatus GetFFTTraceResult(PulseResultType resultType, ImplicitXWaveform waveform, out double xStart, out double xLength) { throw new NotSupportedException(); }
            public IScalarResult FrequencyError { get { return Get("FrequencyError"); } }
            public IScalarResult CumulativeNofPulses { get { return Get("CumulativeNofPulses"); } }
            public IScalarResult OnThreshold { get { return Get("OnThreshold"); } }
            public bool AverageTxInvalid(PulseResultType resultType) { return false; }
            public FloatArray GetArrayResult(PulseResultType resultType)
            {
                FloatArray a;
                if (!Arrays.TryGetValue(resultType, out a)) Arrays[resultType] = a = new FloatArray();
                return a;
            }
            public FloatArray GetArrayResultRipple(UnitsType powerUnits) { return new FloatArray(); }
            public void SetArrayResultXScaling(PulseResultType resultType, float xScale) { XScale[resultType] = xScale; }
            public void SetArrayResultXScalingRipple(UnitsType units, float xScale) { }
            public void SetArrayResultFullScale(float fullScale) { FullScale = fullScale; }
            public IScalarResult GetResultRipple(StatisticsType statisticsType, UnitsType powerUnits) { return Get("Ripple." + statisticsType + powerUnits); }
            public void InvalidateAll() { }
        }

        [Fact]
        public void TrendAndSpectrumOfTheTrain()
        {
            // 16 pulses whose width alternates 1.0 / 1.2 µs: a trend with its spectral line at half
            // the repetition rate
            const int n = 16;
            IQArray iq = PulseTrainSignal.Make(n, p => p % 2 == 1 ? 200e-9 : 0);
            Train train = new Train();
            using (Pls_Demodulation d = PulseResultsTableTests.Analyze(iq))
            {
                Assert.Equal(n, d.CumulativeNumberOfPulses);
                d.SetTrainPulseResults(train, AcquisitionTimeSpan.InvalidTimeSpan);
            }
            Assert.Equal(n, train.CumulativeNofPulses.Value);
            Assert.Equal(1.0e-6, train.GetResult(PulseResultType.Width, StatisticsType.Min).Value, 8);
            Assert.Equal(1.2e-6, train.GetResult(PulseResultType.Width, StatisticsType.Max).Value, 8);
            Assert.Equal(1.1e-6, train.GetResult(PulseResultType.Width, StatisticsType.Avg).Value, 8);
            Assert.Equal(PulseTrainSignal.Period, train.GetResult(PulseResultType.RepInt, StatisticsType.Avg).Value, 9);
            Assert.InRange(train.FrequencyError.Value, PulseTrainSignal.Carrier - 100, PulseTrainSignal.Carrier + 100);

            // FFT: bins spaced by the repetition rate over the transform length; the width's
            // alternation is the strongest line, at half the repetition rate
            FloatArray fft = train.GetArrayResult(PulseResultType.Width);
            float spacing = train.XScale[PulseResultType.Width];
            Assert.InRange(spacing, 12500 - 1, 12500 + 1);
            int peak = 0;
            for (int k = 1; k < fft.Count; k++)
            {
                if (fft[k] > fft[peak]) peak = k;
            }
            Assert.InRange(peak * spacing, 100000 - 10, 100000 + 10);
            Assert.Equal(0.1e-6, fft[peak], 8);
            Assert.InRange(train.FullScale, 100000 - 10, 100000 + 10);
        }
    }
}
