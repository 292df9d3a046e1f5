// Stand-in for the maker's native DSP library (DspLibrary / DSPL): wideband ping-pong
// normalization. The response averaged over the two ping-pong channels is equalized by an FIR
// designed like the IF normalization's; a channel response can be saved and loaded back.
using System;

public unsafe partial class DspLibrary
{
    public struct WidebandPingPongNormalization
    {
        internal int m_handle;

        internal static PingPongEngine Engine(WidebandPingPongNormalization* p)
        {
            return Handles.Get<PingPongEngine>(p->m_handle);
        }

        public static void Destroy(WidebandPingPongNormalization* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>
        /// Designs the equalizer of taps coefficients (signed dataBits integers) for the averaged
        /// response (freq Hz, mag dB, pha degrees); magOffset dB is added and delay seconds taken out.
        /// </summary>
        public static void Design(WidebandPingPongNormalization* p, VecUInt32* coeff, int dataBits, int taps, VecReal64* freq, VecReal64* mag, VecReal64* pha, double magOffset, double delay)
        {
            PingPongEngine e = Engine(p);
            IFNormalizationEngine.Response r = IFNormalizationEngine.Response.From(freq, mag, pha, magOffset, delay);
            double scaling;
            int[] c = e.Design(dataBits, taps, 0.0, r.Freq, r.Mag, r.Pha, 0.0, -1, out scaling);
            VecUInt32_Zero(coeff, c.Length);
            for (int i = 0; i < c.Length; i++)
            {
                coeff->m_data[i] = unchecked((uint)c[i]);
            }
        }
    }
}

internal class PingPongEngine : IFNormalizationEngine
{
    public double[] ChannelFreq = new double[0], ChannelMag = new double[0], ChannelPha = new double[0];
    public double[] SavedFreq, SavedMag, SavedPha;

    public PingPongEngine(double sampleRate)
        : base(sampleRate)
    {
    }
}

/// <summary>The DSP library's module-level functions.</summary>
public static unsafe class NativeModule
{
    /// <summary>Keeps a copy of the normalization's current channel response.</summary>
    public static void SaveChannelResponse(DspLibrary.WidebandPingPongNormalization* p)
    {
        PingPongEngine e = DspLibrary.WidebandPingPongNormalization.Engine(p);
        e.SavedFreq = (double[])e.ChannelFreq.Clone();
        e.SavedMag = (double[])e.ChannelMag.Clone();
        e.SavedPha = (double[])e.ChannelPha.Clone();
    }

    /// <summary>Puts the saved channel response back.</summary>
    public static void LoadChannelResponse(DspLibrary.WidebandPingPongNormalization* p)
    {
        PingPongEngine e = DspLibrary.WidebandPingPongNormalization.Engine(p);
        if (e.SavedFreq == null)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No channel response saved");
        }
        e.ChannelFreq = (double[])e.SavedFreq.Clone();
        e.ChannelMag = (double[])e.SavedMag.Clone();
        e.ChannelPha = (double[])e.SavedPha.Clone();
    }
}
