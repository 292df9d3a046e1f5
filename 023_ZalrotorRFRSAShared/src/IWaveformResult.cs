/*
 * Contract for a result that holds a waveform; it is also an IResult and IDisposed2. SetValue
 * stores an IWaveform with its AcquisitionTimeSpan. The getters, indexer and range calls read the
 * stored waveform back, and ConvertX and ConvertY move values between UnitsType members. Five
 * events report changes to value, count and units.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    public interface IWaveformResult : IResult, IDisposed2 {
        event EventHandler ValueChanged;
        event EventHandler CountChanged;
        event EventHandler ValueChanged2;
        event EventHandler YUnitsChanged;
        event EventHandler XUnitsChanged;

        SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan);
        SetVal SetValue(IWaveform waveform, AcquisitionTimeSpan timeSpan, bool fullResults);

        IWaveform GetPrefilteredValue();
        IWaveform GetValue();
        WaveformPoint GetClosestPoint(double x);
        /// <summary>
        /// Y values are float and X values double, as in ConvertY and ConvertX.
        /// </summary>
        void GetYRange(out float min, out float max);
        void GetXRange(out double min, out double max);
        void GetInputDataRange(double startX, double endX, out Zalrotor.RF.RSA.Shared.TimeStamp startTimestamp, out Zalrotor.RF.RSA.Shared.TimeStamp endTimestamp);
        double ConvertX(double val, UnitsType fromUnits, UnitsType toUnits);
        double ConvertY(float val, UnitsType fromUnits, UnitsType toUnits);

        WaveformPoint this[int index] { get; }
        bool MinMax { get; set; }
        int Count { get; }
        UnitsType XUnits { get; }
        UnitsType YUnits { get; }
        ITraceParameters Parameters { get; }
        bool EquallySpacedX { get; }
    }
}
