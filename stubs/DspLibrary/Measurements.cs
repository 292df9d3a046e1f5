// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the native objects and result
// structs of the measurement wrappers (demodulation, CCDF, ACLR, spurious, normalization and the
// other analysis objects) as far as their callers use them.
using System;

public unsafe partial class DspLibrary
{
    /// <summary>Results of one general purpose demodulation, read field by field.</summary>
    public struct GPDemodResults
    {
        public float m_frequencyOffsetInHertz;
        public float m_phaseOffsetInDegrees;
        public float m_symbolOriginMagnitude;
        public int m_dataLength;
        public float m_originOffsetIAmplitude;
        public float m_originOffsetQAmplitude;
        public float m_originOffsetIndB;
        public float m_iQGainImbalance;
        public float m_iQQuadratureError;
        public float m_RMSEVMInPercent;
        public float m_peakEVMInPercent;
        public int m_peakEVMIndex;
        public float m_magErrorRMSInPercent;
        public float m_magErrorPeakInPercent;
        public int m_peakMagErrorPointIndex;
        public float m_phaseErrorRMS;
        public float m_phaseOffsetPeakInDegrees;
        public int m_peakPhaseErrorPointIndex;
        public float m_correlationCoefficient;
        public float m_modulationErrorRatioInDB;
        public int m_loStartAt;
        public float m_syncAngle;
        public double m_sampleTimeOffsetAtResult;
        public VecCplx32 m_iq;
        public VecCplx32 m_inputIqWithOffsetsRemoved;
        public VecReal32 m_EVMSamples;
        public VecReal32 m_magErrorAtSamples;
        public VecReal32 m_phaseErrorSamples;
        public VecInt16 m_decodedSymbols;
    }

    /// <summary>One frequency range of a spurious search (64 bytes, as the callers allocate it).</summary>
    public struct RangeSettingTag
    {
        public double StartFrequency;
        public double StopFrequency;
        public double AcqSamplingFrequency;
        public double VideoBandwidth;
        public float AcqSpan;
        public float ResolutionBandwidth;
        public RangeType RangeType;
        public WindowType RBWFilterType;
        public DetectorType Detector;
        public int TracePoints;
        public int ColorMask;
    }

    /// <summary>The tuning plan the spurious search makes for one range.</summary>
    public struct RangeTuningInfoTag
    {
        public VecReal64 TuningFrequency;
        public VecInt32 Points;
        public VecReal64 TuningSpan;
        public VecInt32 Samples;
        public VecReal64 TraceStartFrequency;
        public VecReal64 TraceStopFrequency;
        public double SamplingRate;
        public double ActualRBW;
        public double T2;
        public int NumberOfPieces;
    }

    public struct CCDFResults
    {
        public float AveragePower;
        public float AveragePowerProbability;
        public float PeakToAverageRatio;
    }

    public struct CCDFParameters
    {
        public double CenterFrequency;
        public double SampleRate;
        public double Span;
        public double MeasurementBandwidth;
    }

    /// <summary>Basic vector queries.</summary>
    public static class BNC
    {
        public static int GetVecReal32Count(VecReal32* v)
        {
            return VecReal32_Count(v);
        }
    }

    public partial struct GPDemodInterface
    {
        internal int m_handle;

        public static void Destroy(GPDemodInterface* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }
    }

    public struct AudioDemodSupport
    {
        internal int m_handle;

        public static void Destroy(AudioDemodSupport* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }
    }



    public struct DigitalZoom
    {
        internal int m_handle;

        public static void Destroy(DigitalZoom* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }
    }

    public struct LancerDpsaSupport
    {
        internal int m_handle;

        public static void Destroy(LancerDpsaSupport* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }
    }

    public struct DitherSignalDetector
    {
        internal int m_handle;

        public static void Destroy(DitherSignalDetector* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }
    }

    public struct CWSignalAmplitudeEstimator
    {
        internal int m_handle;

        public static void Destroy(CWSignalAmplitudeEstimator* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }
    }
}
