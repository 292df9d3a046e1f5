/*
 * Describes a frequency-domain DPSA view in three layers: a read-only snapshot of the settings
 * delivered with the data, accessors that copy out the bitmap and the average, maximum and minimum
 * traces, and an editable settings interface whose values are setting objects.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.Sources
{
    public interface IFrequencyDPSADataSettings
    {
        bool AutoResetMinMaxTrace { get; }
        AnalysisPowerUnits BitMapPowerUnits { get; }
        double CenterFrequency { get;  }
        double DecayTime { get;  }
        double ReferenceLevel { get;  }
        double ResolutionBandwidth { get; }
        bool ResolutionBandwidthComplaintDisable { get; }
        double Span { get;  }
        double VerticalOffset { get;  }
        double VerticalScale { get; }
    }

    public interface IFrequencyDPSAData
    {
        /// <summary>
        /// Every getter fills an array that the caller allocates and passes the number of filled
        /// elements back in count, so the caller sizes the array before the call.
        /// </summary>
        bool GetAverageTrace(float[] average, out int count);
        bool GetBitMap(UInt16[] bitmap, out int count);
        bool GetMaximumTrace(float[] trace, out int count);
        bool GetMinimumTrace(float[] trace, out int count);
        uint WaveformsPerFrame { get; }
    }

    public interface IFrequencyDPSASettings : ISourceSettingsBase
    {
        INumericSetting CenterFrequency { get; }
        INumericSetting DecayTime { get; }
        INumericSetting DPScale { get; }
        INumericSetting ReferenceLevel { get;}
        INumericSetting ResolutionBandwidth { get; }
        IBooleanSetting ResolutionBandwidthComplaintDisable { get; }
        INumericSetting Span { get; }
        INumericSetting VerticalOffset { get; }
        INumericSetting VerticalScale { get; }
        IEnumSetting<AnalysisPowerUnits> BitMapPowerUnits { get; }
        IBooleanSetting AutoResetMinMaxTrace { get; }

        /// <summary>
        /// ResetAllTraces is the only action on the settings interface; every other member exposes
        /// a setting object.
        /// </summary>
        void ResetAllTraces();
    }
}
