/*
 * Lists the pulse result types and holds the values measured for pulses. GetResultTypes turns the
 * PulseResultType enum into a new typed array. PulseScalarValue pairs one number with its units
 * and a status. PulseDetails groups the detail values of one pulse, with most groups followed by
 * their own PulseValueStatus field. Invalidate marks all of those status fields as Invalid without
 * clearing the values.
 */
using System;
using System.Xml.Serialization;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Gives access to the pulse result types.
    /// </summary>
    public class PulseResults
    {
        /// <summary>
        /// Provide the list of result types
        /// </summary>
        /// <returns>An array</returns>
        public static PulseResultType[] GetResultTypes()
        {
            // The cast to int[] works only while the enum's underlying type is int; any other
            // underlying type makes this line throw InvalidCastException.
            int[] intArray = (int[])Enum.GetValues(typeof(PulseResultType));
            PulseResultType[] uiTypeArray = new PulseResultType[intArray.Length];

            // Each int is cast back into a fresh PulseResultType array, so every call returns a
            // new array that callers may change without affecting later calls.
            for (int i = 0; i < intArray.Length; i++)
            {
                uiTypeArray[i] = (PulseResultType)intArray[i];
            }

            return uiTypeArray;
        }
    }

    /// <summary>
    ///  Pulse Value with units and status
    /// </summary>
    [Serializable]
    public struct PulseScalarValue
    {
        public float Value;
        public UnitsType Units;
        public PulseValueStatus Status;

        /// <summary>
        /// Writes all three fields in one call; as this is a struct, calling Set on a copy, such as
        /// a value read from a collection, leaves the stored value unchanged.
        /// </summary>
        public void Set(Single val, UnitsType units, PulseValueStatus status)
        {
            Value = val;
            Units = units;
            Status = status;
        }
    }

    /// <summary>
    /// Detailed values of a single pulse.
    /// </summary>
    [Serializable]
    public struct PulseDetails
    {
        public int RiseIndex;
        public int FallIndex;

        // Line and Yintercepts for Rise
        public double XBaseRise;
        public float YBaseRise;
        public double XRiseTop;
        public float YRiseTop;
        public double XTopFall; 
        public float YTopFall;
        public double XFallBase;
        public float YFallBase;
        /// <summary>
        /// Covers the eight rise, top and fall coordinates above; readers should check this status
        /// before using them.
        /// </summary>
        public PulseValueStatus LinesAndIntersectionsValid;

        // Pulse Statistics
        public double Rise50percent;
        public PulseValueStatus Rise50percentValid;

        public double Fall50percent;
        public PulseValueStatus Fall50percentValid;

        public double XRiseL;
        public double XRiseH;
        public PulseValueStatus XRiseValid;

        public double XFallL;
        public double XFallH;
        public PulseValueStatus XFallValid;

        public double XPeak;
        public PulseValueStatus XPeakValid;

        public double XPhase;
        public PulseValueStatus XPhaseValid;

        /// <summary>
        /// These three times have no status field of their own, so Invalidate leaves them as they
        /// are.
        /// </summary>
        public double FreqPhaseStartTime;
        public double FreqPhaseEndTime;
        public double FreqPhaseVectorsStartTime;

        public float PosFreqDeviation;
        public float NegFreqDeviation;
        public PulseValueStatus FreqDeviationValid;

        public float PosPhaseDeviation;
        public float NegPhaseDeviation;
        public PulseValueStatus PhaseDeviationValid;

        public float PosFreqError;
        public double XPosFreqError;
        public float NegFreqError;
        public double XNegFreqError;
        public float RMSFreqError;
        public PulseValueStatus FreqErrorValid;

        public float PosPhaseError;
        public double XPosPhaseError;
        public float NegPhaseError;
        public double XNegPhaseError;
        public float RMSPhaseError;
        public PulseValueStatus PhaseErrorValid;

        public float RippleU;
        public float RippleL;
        public double xRippleU;
        public double xRippleL;
        public PulseValueStatus RippleValid;

        public float RefLevelForPulthWidthRise;
        public float RefLevelForPulthWidthFall;
        public PulseValueStatus RefLevelsForPulseWidthValid;

        public double BeforeRise;
        public double BeforeFall;
        public double AfterFall;
        public double AfterRise;

        public PulseValueStatus RiseFallAndMarginValid;

        /// <summary>
        /// RecordsetId and Complete have no status field, so Invalidate does not touch them.
        /// </summary>
        public int RecordsetId;
        public bool AcquisitionGap;
        public PulseValueStatus AcquisitionGapValid;

        public bool Complete;

        /// <summary>
        /// Sets all fifteen status fields to Invalid and keeps every value field, so old numbers
        /// stay readable but are marked unusable; as this is a struct, calling it on a copy leaves
        /// the original unchanged.
        /// </summary>
        public void Invalidate()
        {
            // no need to invalid x values
            AcquisitionGapValid = PulseValueStatus.Invalid;
            Fall50percentValid = PulseValueStatus.Invalid;
            FreqDeviationValid = PulseValueStatus.Invalid;
            FreqErrorValid = PulseValueStatus.Invalid;
            LinesAndIntersectionsValid = PulseValueStatus.Invalid;
            PhaseDeviationValid = PulseValueStatus.Invalid;
            PhaseErrorValid = PulseValueStatus.Invalid;
            RefLevelsForPulseWidthValid = PulseValueStatus.Invalid;
            RippleValid = PulseValueStatus.Invalid;
            Rise50percentValid = PulseValueStatus.Invalid;
            RiseFallAndMarginValid = PulseValueStatus.Invalid;
            XFallValid = PulseValueStatus.Invalid;
            XPeakValid = PulseValueStatus.Invalid;
            XPhaseValid = PulseValueStatus.Invalid;
            XRiseValid = PulseValueStatus.Invalid;
        }
    }
}
