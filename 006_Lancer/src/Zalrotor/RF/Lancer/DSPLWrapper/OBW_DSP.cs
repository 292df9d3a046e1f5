using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Wraps the native occupied bandwidth measurement: windowed spectra of the IQ, averaged or
    /// max-held over records, and from them the occupied bandwidth, the x dB bandwidth and the
    /// frequency error.
    /// </summary>
    public unsafe class OBW_DSP : IDisposable
    {
        private DspLibrary.OBW* pDSP;
        private DspLibrary.VecCplx32* vecCplx32;
        private DspLibrary.VecReal32* vecReal32;
        private bool disposed;

        public OBW_DSP()
        {
            pDSP = DspLibrary.OBW.Create();
            vecCplx32 = DspLibrary.VecCplx32_New(0);
            vecReal32 = DspLibrary.VecReal32_New(0);
        }

        /// <summary>
        /// Sets up the measurement and clears the history; windowLength receives the IQ samples
        /// each AddData takes, actualRBW the RBW that window gives.
        /// </summary>
        public void Init(out int windowLength, out double actualRBW, double centerFreq, double sampleRate, double measBW, double acqSpan,
            double rbw, [MarshalAs(UnmanagedType.U1)] bool vbwEnabled, double vbw, float percentile, float xdBLevel,
            [MarshalAs(UnmanagedType.U1)] bool averaging, int numAverages, [MarshalAs(UnmanagedType.U1)] bool maxHold)
        {
            try
            {
                windowLength = DspLibrary.OBW.Init(pDSP, centerFreq, sampleRate, measBW, acqSpan, rbw, vbwEnabled, vbw, percentile, xdBLevel,
                    averaging, numAverages, maxHold, out actualRBW);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>Forgets the averaged or max-held spectra.</summary>
        public void ClearHistory()
        {
            DspLibrary.OBW.ClearHistory(pDSP);
        }

        /// <summary>Adds one window of IQ to the current record.</summary>
        public void AddData(IQArray iq)
        {
            Helper.CopyIQ32(iq, vecCplx32);
            try
            {
                DspLibrary.OBW.AddData(pDSP, vecCplx32);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>
        /// Ends the record and computes the results; XDB_LEVEL or XDB_TOOMANY_CROSSINGS when the
        /// x dB edges were not found within the measurement bandwidth.
        /// </summary>
        public DSPLErrorCode AddDataEnd()
        {
            try
            {
                return (DSPLErrorCode) DspLibrary.OBW.AddDataEnd(pDSP);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>The spectrum over the acquired span, one point per bin, in dBm.</summary>
        public void GetSpectrum(FloatArray spectrum)
        {
            try
            {
                DspLibrary.OBW.GetSpectrum(pDSP, vecReal32);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            Helper.CopyFloat(vecReal32, spectrum);
        }

        /// <summary>Occupied bandwidth (Hz), total power (dBm), and each edge's frequency (Hz) and level (dBm).</summary>
        public void GetOBWResults(out float bandwidth, out float power, out float leftFreq, out float leftPower, out float rightFreq, out float rightPower)
        {
            DspLibrary.OBW.GetOBWResults(pDSP, out bandwidth, out power, out leftFreq, out leftPower, out rightFreq, out rightPower);
        }

        /// <summary>x dB bandwidth (Hz), peak level (dBm) and the edge frequencies (Hz).</summary>
        public void GetXdBBWResults(out float bandwidth, out float peakPower, out float leftFreq, out float rightFreq)
        {
            DspLibrary.OBW.GetXdBBWResults(pDSP, out bandwidth, out peakPower, out leftFreq, out rightFreq);
        }

        /// <summary>Offset of the occupied band's centre from the centre frequency (Hz).</summary>
        public void GetFrequencyErrorResult(out float freqError)
        {
            freqError = DspLibrary.OBW.GetFrequencyError(pDSP);
        }

        /// <summary>Spectra in the average (or max hold) so far.</summary>
        public int GetAverageCount()
        {
            return DspLibrary.OBW.GetAverageCount(pDSP);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing && !disposed)
            {
                DspLibrary.OBW.Destroy(pDSP);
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
