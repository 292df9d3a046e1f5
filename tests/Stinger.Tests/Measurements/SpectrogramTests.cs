using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.Measurements;

namespace Stinger.Tests.Measurements
{
    /// <summary>
    /// The spectrogram's line path (010 SpectrogramMeasurement: each record's analysis window made
    /// into a line by UnbackedSpectrogramLines with the spectrum settings), driven through the line
    /// collection because the measurement's base classes are not built yet.
    /// </summary>
    public class SpectrogramTests
    {
        const double Center = 1e9, Fs = 1e6;
        const int Samples = 4096;

        /// <summary>One acquisition record: a 0.1 V tone at offset Hz from the center.</summary>
        class ToneRecord : IIQData
        {
            private readonly IQArray m_data = new IQArray(Samples);

            public ToneRecord(double offset, int id, TimeStamp timestamp)
            {
                m_data.Count = Samples;
                for (int i = 0; i < Samples; i++)
                {
                    double ph = 2 * Math.PI * offset * i / Fs;
                    m_data[i] = new IQ { I = (float)(0.1 * Math.Cos(ph)), Q = (float)(0.1 * Math.Sin(ph)) };
                }
                RecordSetID = id;
                Timestamp = timestamp;
            }

            public bool GetData(int start, int count, IQArray array)
            {
                if (start < 0 || start + count > m_data.Count)
                    return false;
                array.Count = count;
                for (int i = 0; i < count; i++)
                    array[i] = m_data[start + i];
                return true;
            }

            public bool GetData2(int start, int count, out IQArray array) { array = new IQArray(count); return GetData(start, count, array); }
            public bool GetDoubleData(int start, int count, IQDoubleArray array) { return false; }
            public bool GetDoubleData2(int start, int count, out IQDoubleArray array) { array = null; return false; }
            public int ID { get; set; }
            public int RecordSetID { get; set; }
            public IStatusCondition[] StatusConditions { get { return new IStatusCondition[0]; } }
            public object GetDataSettingsObject() { return null; }
            public double Length { get { return Samples / Fs; } }
            public double PreAcquisitionLength { get { return 0; } }
            public double PostAcquisitionLength { get { return 0; } }
            public decimal TriggerPosition { get { return 0; } }
            public TimeStamp Timestamp { get; private set; }
            public int RecordGroup { get { return 0; } }
            public int FastFrameID { get { return 0; } }
            public int NumberRecordsInFastFrame { get { return 1; } }
            public int FastFrameRecordID { get { return 0; } }
            public bool RealTime { get { return true; } }
            public void Dispose() { }
        }

        [Fact]
        public void ChirpLineMovesInFrequency()
        {
            SteppedSpectrumMCpp settings = new SteppedSpectrumMCpp();
            Assert.Single(settings.Initialize(Center, 1e6, 5e3, WindowType.Kaiser, SpectrogramLine.Length, 1e6, Fs));
            using (UnbackedSpectrogramLines lines = new UnbackedSpectrogramLines())
            {
                lines.SpectrumDSP = new SteppedSpectrumMCpp();
                lines.DSPForSettings = settings;
                lines.SamplingFrequency = Fs;
                lines.FrameLength = Samples;
                lines.MultiAcq = true;

                // five records stepping the tone from -300 kHz to +300 kHz
                TimeStamp start = new TimeStamp(new DateTime(2026, 1, 1), 0);
                for (int r = 0; r < 5; r++)
                {
                    double offset = -300e3 + r * 150e3;
                    lines.SetAnalysisWindow(0, Samples);
                    int newLines, analysed;
                    Assert.Equal(LinesStatus.Success, lines.NewRecord(new ToneRecord(offset, r, new TimeStamp(start, r * 0.01m)), 0, true, 0, 1, out newLines, out analysed));
                    Assert.Equal(1, newLines);
                    Assert.Equal(Samples, analysed);

                    // line 0 is the latest: its peak is at the tone (within half the 5 kHz RBW), at -10 dBm
                    // within the window's scalloping
                    SpectrogramLine line;
                    Assert.Equal(LinesStatus.Success, lines.GetLine(0, out line));
                    int peak = 0;
                    for (int k = 1; k < line.Count; k++)
                        if (line[k] > line[peak]) peak = k;
                    Assert.Equal(Center + offset, line.XValue(peak), 2500.0);
                    Assert.Equal(-10.0, line[peak], 1.0);
                }
                Assert.Equal(5, lines.Count);
                SpectrogramLine oldest;
                lines.GetLine(4, out oldest);
                Assert.True(oldest.Timestamp.Seconds < lines.LatestTimestamp.Seconds);
            }
        }
    }
}
