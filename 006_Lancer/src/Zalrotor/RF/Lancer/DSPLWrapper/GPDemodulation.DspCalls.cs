/*
 * Configures and runs the native general purpose demodulator. The Set methods only record values,
 * most in the m_setup structure and some also in fields; nothing reaches the native side until
 * Analyze. Analyze copies the IQ and the sync word into reusable native vectors and passes the
 * whole setup. Results land in one natively allocated block that GetResults exposes until the next
 * Analyze. The window and rate queries call the native library directly, some using the current
 * setup. CleanUpCpp frees the demodulator, the results block with its vectors, and the buffers,
 * once.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class GPDemodulation
    {
        /// <summary>
        /// A value type, pinned in Analyze. Every setting stays in it between runs, so a setting
        /// that isn't changed keeps its last value.
        /// </summary>
        private DspLibrary.GPDemodSetup m_setup;
        /// <summary>
        /// Held by reference and copied to the native side only when Analyze runs, so changes to
        /// the array made before that call are seen.
        /// </summary>
        private ShortArray m_syncWord;

        /// <summary>
        /// The native demodulator, created on first use.
        /// </summary>
        private unsafe DspLibrary.GPDemodInterface* Demod()
        {
            // Created on first need, whether by Analyze, AbortAnalyze or Dump.
            if (m_pDemod == null)
            {
                m_pDemod = DspLibrary.GPDemodInterface.Create();
            }
            return m_pDemod;
        }

        public void SetSamplingInterval(double samplingInterval)
        {
            m_samplingInterval = samplingInterval;
            m_setup.SamplingInterval = samplingInterval;
        }

        public void SetSymbolRate(double symbolRate)
        {
            m_symbolRateTemp = symbolRate;
            m_setup.SymbolRate = symbolRate;
        }

        public void SetModulationType(GPModulationType modulationType)
        {
            // The native setup receives the enum's integer value unchanged.
            m_setup.Modulation = (int)modulationType;
        }

        /// <summary>
        /// Sets the sync word to search for; null searches for none.
        /// </summary>
        public void SetSyncWord(ShortArray syncWord)
        {
            m_syncWord = syncWord;
            // Null gives length 0, and Analyze then sends no sync word.
            m_syncWordLength = syncWord == null ? 0 : syncWord.Count;
        }

        public void SetDifferentialCoding(bool differential)
        {
            m_setup.Differential = differential ? 1 : 0;
        }

        public void SetSamplesPerSymbol(int samplesPerSymbol)
        {
            m_samplesPerSymbol = samplesPerSymbol;
            m_setup.PointsPerSymbol = samplesPerSymbol;
        }

        public void SetFrequencyError(GPFrequencyErrorType type, double frequencyError, double samplingFrequency)
        {
            // Manual selects mode 1 with the given error; every other type gives mode 0.
            m_setup.FrequencyErrorMode = type == GPFrequencyErrorType.Manual ? 1 : 0;
            m_setup.FrequencyError = frequencyError;
        }

        public void SetBurstDetectionThreshold(float threshold)
        {
            m_setup.BurstThreshold = threshold;
        }

        public void SetBurstDetectionMode(GPBurstMode mode)
        {
            m_setup.BurstMode = (int)mode;
        }

        public void SetIQSwap(bool swap)
        {
            m_setup.SwapIQ = swap ? 1 : 0;
        }

        public void SetEVMReferenceType(GPEVMNormalization normalization)
        {
            m_setup.EVMReference = (int)normalization;
        }

        public void SetMeasurementFilter(GPFilterType filter, float filterParameter)
        {
            m_setup.MeasurementFilter = (int)filter;
            // FilterParameter is shared with SetReferenceFilter, so it holds the value from
            // whichever of the two was called last.
            m_setup.FilterParameter = filterParameter;
        }

        public void SetReferenceFilter(GPFilterType filter, float filterParameter)
        {
            m_setup.ReferenceFilter = (int)filter;
            m_setup.FilterParameter = filterParameter;
        }

        public void SetChannelFilter(bool enable, double bandwidth)
        {
            m_setup.ChannelFilter = enable ? 1 : 0;
            m_setup.ChannelBandwidth = bandwidth;
        }

        public void SetNofAnalysisSymbols(int symbols)
        {
            m_setup.Symbols = symbols;
        }

        public void SetAnalysisWindow(int start, int length)
        {
            m_analysisWindowStart = start;
            // The start is also kept in m_analysisWindowStart; start and length go to the native
            // setup unchanged.
            m_setup.AnalysisStart = start;
            m_setup.AnalysisLength = length;
        }

        public void SetIQAutoDumpEnable(bool enable)
        {
            m_setup.AutoDump = enable ? 1 : 0;
        }

        /// <summary>
        /// Demodulates the IQ with the settings made; the results stay until the next call.
        /// </summary>
        public unsafe GPDDErrorCode Analyze(IQArray iq)
        {
            try
            {
                if (m_cplxVector == null)
                {
                    m_cplxVector = DspLibrary.VecCplx32_New(0);
                    m_intVector = DspLibrary.VecInt16_New(0);
                }
                if (m_pResults == null)
                {
                    // Allocated once and reused, so each Analyze overwrites the previous results
                    // in place.
                    m_pResults = (DspLibrary.GPDemodResults*)DspLibrary.malloc((uint)sizeof(DspLibrary.GPDemodResults));
                }
                Helper.CopyIQ32(iq, m_cplxVector);
                // Reset before the optional copy, so a sync word from an earlier call isn't sent
                // once m_syncWord is null.
                DspLibrary.VecInt16_Zero(m_intVector, 0);
                if (m_syncWord != null)
                {
                    Helper.CopyShort(m_syncWord, m_intVector);
                }
                // Pinned so the native call gets a fixed address for the setup. The native return
                // value is cast to the error code returned here.
                fixed (DspLibrary.GPDemodSetup* setup = &m_setup)
                {
                    return (GPDDErrorCode)DspLibrary.GPDemodInterface.Analyze(Demod(), setup, m_cplxVector, m_intVector, m_pResults);
                }
            }
            catch (DspLibrary.Error e)
            {
                // Only DspLibrary.Error is wrapped; other exception types pass through as they
                // are.
                throw DSPLException.Wrap(e);
            }
        }

        public unsafe void AbortAnalyze()
        {
            DspLibrary.GPDemodInterface.Abort(Demod());
        }

        public unsafe void Dump()
        {
            DspLibrary.GPDemodInterface.Dump(Demod());
        }

        public int GetMinimumAnalysisWindowStart(double samplingInterval)
        {
            // Uses the symbol rate, measurement filter and filter parameter last set, so call it
            // after those setters.
            return GetMinimumAnalysisWindowStart(samplingInterval, m_setup.SymbolRate, (GPFilterType)m_setup.MeasurementFilter, m_setup.FilterParameter);
        }

        public int GetMinimumAnalysisWindowStart(double samplingInterval, double symbolRate, GPFilterType filter, float filterParameter)
        {
            return DspLibrary.GPDemodInterface.MinimumWindowStart(samplingInterval, symbolRate, (int)filter, filterParameter);
        }

        public int GetMaximumAnalysisWindowLength(double samplingInterval)
        {
            // The maximum length depends on the minimum start computed from the current setup.
            return DspLibrary.GPDemodInterface.MaximumWindowLength(samplingInterval, m_setup.SymbolRate, GetMinimumAnalysisWindowStart(samplingInterval));
        }

        public int GetDefaultAnalysisWindowLength(double samplingInterval, double symbolRate, GPModulationType modulationType)
        {
            return DspLibrary.GPDemodInterface.DefaultWindowLength(samplingInterval, symbolRate);
        }

        public double GetMaxSymbolRate(GPModulationType modulationType, double samplingInterval, GPFilterType filter, float filterParameter)
        {
            return DspLibrary.GPDemodInterface.MaxSymbolRate(samplingInterval, (int)filter, filterParameter);
        }

        public double GetRecommendedBW(GPModulationType modulationType, double symbolRate, GPFilterType filter, float filterParameter)
        {
            return DspLibrary.GPDemodInterface.RecommendedBandwidth(symbolRate, (int)filter, filterParameter);
        }

        /// <summary>
        /// The native results of the most recent demodulation.
        /// </summary>
        public unsafe DspLibrary.GPDemodResults* GetResults()
        {
            // Null until the first Analyze, and null again after cleanup.
            if (m_pResults == null)
            {
                throw new InvalidOperationException("No demodulation results");
            }
            return m_pResults;
        }

        private unsafe void CleanUpCpp()
        {
            // The flag makes cleanup run once.
            if (!m_disposed)
            {
                DspLibrary.GPDemodInterface.Destroy(m_pDemod);
                // The vectors inside the results block are freed before the block itself, which
                // came from malloc in Analyze.
                if (m_pResults != null)
                {
                    DspLibrary.VecCplx32_Free(&m_pResults->m_iq);
                    DspLibrary.VecCplx32_Free(&m_pResults->m_inputIqWithOffsetsRemoved);
                    DspLibrary.VecReal32_Free(&m_pResults->m_EVMSamples);
                    DspLibrary.VecReal32_Free(&m_pResults->m_magErrorAtSamples);
                    DspLibrary.VecReal32_Free(&m_pResults->m_phaseErrorSamples);
                    DspLibrary.VecInt16_Free(&m_pResults->m_decodedSymbols);
                    DspLibrary.free(m_pResults);
                }
                DspLibrary.VecReal32_Delete(m_vectorOne);
                DspLibrary.VecReal32_Delete(m_vectorTwo);
                DspLibrary.VecCplx32_Delete(m_cplxVector);
                DspLibrary.VecInt16_Delete(m_intVector);
                m_pDemod = null;
                m_pResults = null;
                m_vectorOne = null;
                m_vectorTwo = null;
                m_cplxVector = null;
                m_intVector = null;
                m_disposed = true;
            }
        }
    }
}
