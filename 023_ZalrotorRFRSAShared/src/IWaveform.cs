/*
 * An indexed sequence of waveform points with x and y units, read through lookup, range and
 * conversion members and rebuilt through setters for count, capacity, points, units and min/max
 * mode.
 */
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A sequence of waveform points with their x and y units.
    /// </summary>
    public interface IWaveform
    {
        bool MinMax { get; }

        WaveformPoint this[int index] { get; }

        int Count { get; }

        UnitsType YUnits { get; }

        UnitsType XUnits { get; }

        bool EquallySpacedX { get; }

        /// <summary>
        /// Nullable, so callers must handle a missing increment.
        /// </summary>
        double? XIncrement { get; }

        WaveformPoint GetPoint(int index, UnitsType xUnits, UnitsType yUnits);

        void GetXRange(out double min, out double max);

        /// <summary>
        /// The y range comes back as float while the x range is double, matching ConvertY and
        /// ConvertX.
        /// </summary>
        void GetYRange(out float min, out float max);

        WaveformPoint GetClosestPoint(double x);

        int GetIndexOfClosestPoint(double x);

        /// <summary>
        /// The index of the returned midpoint comes back through the out parameter.
        /// </summary>
        WaveformPoint GetMidPoint(out int index);

        IWaveform Clone();

        double ConvertX(double x, UnitsType fromUnits, UnitsType toUnits);

        float ConvertY(float y, UnitsType fromUnits, UnitsType toUnits);

        string FormatYValue(double y);

        void CopyFrom(IWaveform source);

        void SetYUnits(UnitsType units);

        void SetXUnits(UnitsType units);

        void SetCount(int count);

        void SetPoint(int index, WaveformPoint point);

        void SetMinMax(bool minMax);

        void SetCapacity(int capacity);

        void Invalidate();
    }
}
