using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

#pragma warning disable 693

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   The main class - this wraps the GPDemodInterface object. Manages input and output memory, and dll interface produces wrappers for return values.
    /// </summary>
    public partial class GPDemodulation : IGPDemodResults, IDisposable
    {
        #region Private Member Variables and Data Members

        private bool m_disposed;            /// Dispose flag       

        /*
         * C++ Objects
         */
        private unsafe DspLibrary.GPDemodInterface* m_pDemod;      // Pointer to the Cpp demodulation class
        private unsafe DspLibrary.GPDemodResults* m_pResults;       /// Pointer to the interface results class


        private unsafe DspLibrary.VecReal32* m_vectorOne;       /// Output vector for frequency error(hz)
        private unsafe DspLibrary.VecReal32* m_vectorTwo;       /// Output vector for offset (degree)
        private unsafe DspLibrary.VecCplx32* m_cplxVector;     /// Output vector for offset mag (unitless)
        private unsafe DspLibrary.VecInt16* m_intVector;         /// Output vector for points majorized (pts)
        private double m_symbolRateTemp;                    // needed for DLL to avoid passing float
        private int m_samplesPerSymbol;                      // passed upon initialization
        private double m_samplingInterval;                   // Time difference between samples
        private int m_analysisWindowStart;               // Where we start looking - to calculate time _offset
        private int m_syncWordLength;

        #endregion

        #region Public Interface Methods

        #region InstrumentGlue

        /// <summary>
        /// The default constructor instantiates a new object of type 
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.GPDemodulation">GPDemodulation</see>.
        /// </summary>
        public unsafe GPDemodulation()
        {
            // Pointers start null so cleanup can tell what was never allocated.
            m_disposed = false;
            m_pDemod = null;
            m_pResults = null;
            m_vectorOne = null;
            m_vectorTwo = null;
            m_cplxVector = null;
            m_syncWordLength = 0;
        }


        /// <summary>
        /// Retrieve scalar results from the last demodulation call.
        ///</summary>
        ///<param name="scalarResults">scalar results: see GPDemodScalarResults</param>
        public virtual unsafe void GetScalarResults(GPDemodScalarResults scalarResults)
        {
            DspLibrary.GPDemodResults* results;

            if (scalarResults == null)
            {
                Debug.Assert(false);
                throw new System.ArgumentNullException();
            }

            // Every getter below reads the native results of the most recent demodulation.
            results = this.GetResults();        // put native resulst into managed results

            scalarResults.FrequencyError = results->m_frequencyOffsetInHertz;
            scalarResults.PhaseOffset = results->m_phaseOffsetInDegrees;
            scalarResults.SymbolAmplitude = results->m_symbolOriginMagnitude;
            // The symbol rate is kept as a double for the native call and narrowed to float here.
            scalarResults.SymbolFrequency = (float)m_symbolRateTemp;
            scalarResults.DataLength = results->m_dataLength;
            scalarResults.OriginOffsetI = results->m_originOffsetIAmplitude;
            scalarResults.OriginOffsetQ = results->m_originOffsetQAmplitude;
            scalarResults.OriginOffsetIndB = results->m_originOffsetIndB;
            scalarResults.IQGainImbalance = results->m_iQGainImbalance;
            scalarResults.IQQuadratureError = results->m_iQQuadratureError;
            scalarResults.RmsEVM = results->m_RMSEVMInPercent;
            scalarResults.PeakEVM = results->m_peakEVMInPercent;
            scalarResults.PeakEVMIndex = results->m_peakEVMIndex;
            scalarResults.RmsMag = results->m_magErrorRMSInPercent;
            scalarResults.PeakMag = results->m_magErrorPeakInPercent;
            scalarResults.PeakMagIndex = results->m_peakMagErrorPointIndex;
            scalarResults.RmsPhase = results->m_phaseErrorRMS;
            scalarResults.PeakPhase = results->m_phaseOffsetPeakInDegrees;
            scalarResults.PeakPhaseIndex = results->m_peakPhaseErrorPointIndex;
            scalarResults.Rho = results->m_correlationCoefficient;
            scalarResults.RmsMER = results->m_modulationErrorRatioInDB;
            scalarResults.SyncPosition = results->m_loStartAt;
            // SyncLength and PointsPerSymbol come from values this wrapper stored, not from the
            // native results.
            scalarResults.SyncLength = m_syncWordLength;
            scalarResults.SyncAngle = results->m_syncAngle;
            scalarResults.PointsPerSymbol = m_samplesPerSymbol;

        }

        /// <summary>
        /// Retrieve the ideal constellation at the measured results from the symbols.
        /// In other words get the reference signal.
        ///</summary>
        ///<param name="iqOut">IQ array of snapped results</param>
        public virtual unsafe void GetIQAtResultPoints(IQArray iqOut)
        {
            DspLibrary.GPDemodResults* results = this.GetResults();

            // The copy length follows the native vector, so iqOut is sized by Helper.CopyIQ32.
            Helper.CopyIQ32(&(results->m_iq), iqOut);
        }

        /// <summary>
        /// Retrieve the Reference signal IQ values
        ///</summary>
        ///<param name="iqOut">IQ array of reference signal</param>
        public virtual unsafe void GetRefIQAtResultPoints(IQArray iqOut)
        {
            DspLibrary.GPDemodResults* results = this.GetResults();

            Helper.CopyIQ32(&(results->m_inputIqWithOffsetsRemoved), iqOut);
        }

        /// <summary>
        /// Retrieve the error vector magnitude at each sample
        ///</summary>
        ///<param name="out">error vector magnitude array</param>
        public virtual unsafe void GetEVMAtSamples(FloatArray @out)
        {
            DspLibrary.GPDemodResults* results = this.GetResults();

            Helper.CopyFloat(&(results->m_EVMSamples), @out);
        }

        /// <summary>
        /// Retrieve the magnitude error at each sample
        ///</summary>
        ///<param name="out">magnitude error array</param>
        public virtual unsafe void GetMagErrorAtSamples(FloatArray @out)
        {
            DspLibrary.GPDemodResults* results = this.GetResults();

            Helper.CopyFloat(&(results->m_magErrorAtSamples), @out);
        }

        /// <summary>
        /// Retrieve the phase error at each sample
        ///</summary>
        ///<param name="out">phase error</param>
        public virtual unsafe void GetPhaseErrorAtSamples(FloatArray @out)
        {
            DspLibrary.GPDemodResults* results = this.GetResults();

            Helper.CopyFloat(&(results->m_phaseErrorSamples), @out);
        }

        /// <summary>
        /// Retrieve the decoded symbols
        /// </summary>
        /// <param name="symbolsOut">Vector - should have a length of at least GetResultLength() </param>
        public virtual unsafe void GetDecodedSymbols(ShortArray symbolsOut)
        {
            DspLibrary.GPDemodResults* results = this.GetResults();

            // symbolsOut should hold at least GetResultLength() elements.
            Helper.CopyShort(&(results->m_decodedSymbols), symbolsOut);
        }

        /// <summary>
        /// Calculates time (seconds) offset relative to the start of the measured signal.
        /// </summary>
        /// <returns>Time offset in seconds.  Negative means the start comes FIRST, relative to meas length.</returns>
        public virtual unsafe double GetTimeOffsetSeconds()
        {
            double result, measStart;
            DspLibrary.GPDemodResults* results = this.GetResults();

            // The native offset of the result, taken here as seconds.
            double startTime = (double)(results->m_sampleTimeOffsetAtResult);

            // Window start in seconds, as sample index times interval. For example, a start at
            // sample 100 with a 1e-6 s interval gives 1e-4 s.
            measStart = (double)m_analysisWindowStart * this.m_samplingInterval;

            // The result is negative when the result time lies before the analysis window start.
            result = startTime - measStart;

            return result;
        }

        #endregion

        #endregion

        #region Private Methods

        private void DebugTrace(string s)
        {
            System.Diagnostics.Debug.WriteLine(s);
        }
        #endregion

        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.CleanUpCpp();
            }
        }
        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.GPDemodulation">GPDemodulation</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion


    }
}
