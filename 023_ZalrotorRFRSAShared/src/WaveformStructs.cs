using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Struct to hold data returned in WaveformBase class
    /// should be a RefType but not binarilly serializable :(
    /// </summary>
    [System.Serializable]
    public struct WaveformPoint
    {
        /// <summary>
        /// Set by the static constructor, so every field of Invalid, x included, equals
        /// InvalidValue.
        /// </summary>
        public static WaveformPoint Invalid;
        public static float InvalidValue;

        static WaveformPoint()
        {
            // One sentinel value shared through Constants keeps every waveform type in agreement
            // about what "invalid" means.
            InvalidValue = Constants.InvalidValue;
            Invalid = new WaveformPoint(InvalidValue);
        }

        /// <summary>
        /// Initializes a WaveformPoint
        /// </summary>
        /// <param name="x">x value</param>
        /// <param name="yMax">yMax value</param>
        /// <param name="yMin">yMin value</param>
        public WaveformPoint(double x, float yMax, float yMin)
        {
            this.x = x;
            this.yMaximum = yMax;
            this.yMinimum = yMin;
            this.LastOfContiguous = false;
        }

        /// <summary>
        /// Initializes a WaveformPoint
        /// </summary>
        /// <param name="val">value to assign to x, yMinimum and yMaximum</param>
        public WaveformPoint(float val)
        {
            // The float value is widened into x, so Invalid has its x equal to the sentinel as
            // well.
            this.x = (double)val;
            this.yMaximum = this.yMinimum = val;
            this.LastOfContiguous = false;
        }

        /// <summary>
        /// Returns true if this point is valid (not equal to Invalid);
        /// </summary>
        /// <seealso cref="Invalid"/>
        public bool IsValid
        {
            // Only yMaximum is tested; yMinimum and x do not affect validity. NaN is caught
            // separately, because NaN compares unequal to every value.
            get { return (yMaximum != InvalidValue) && !float.IsNaN(yMaximum); }
        }

        public double x;
        public float yMaximum;
        public float yMinimum;
        /// <summary>
        /// Stays false unless a waveform's GetPointInternal sets it from
        /// getLastOfContiguousFromIndex.
        /// </summary>
        public bool LastOfContiguous;

    }

    /// <summary>
    /// Struct to hold data returned in WaveformBase class
    /// </summary>
    [System.Serializable]
    public struct WaveformValue
    {
        /// <summary>
        /// Waveform value to indicate Y value is invalid.
        /// </summary>
        public static WaveformValue Invalid;
        public float yMaximum;
        public float yMinimum;

        public static float InvalidValue;

        static WaveformValue()
        {
            // Reads WaveformPoint.InvalidValue, which starts WaveformPoint's static constructor,
            // so both structs share one sentinel.
            InvalidValue = WaveformPoint.InvalidValue;
            Invalid = new WaveformValue(InvalidValue);
        }


        /// <summary>
        /// Initializes a WaveformValue.
        /// </summary>
        /// <param name="yMax">Value to set yMax to.</param>
        /// <param name="yMin">Value to set yMin to.</param>
        public WaveformValue(float yMax, float yMin)
        {
            this.yMaximum = yMax;
            this.yMinimum = yMin;
        }

        /// <summary>
        /// Initializes a WaveformValue.
        /// </summary>
        /// <param name="val">Value to set yMax and yMin to.</param>
        public WaveformValue(float val)
        {
            this.yMaximum = this.yMinimum = val;
        }

        /// <summary>
        /// Initializes a WaveformValue.
        /// </summary>
        /// <param name="pt">Value to set yMax and yMin from the yMaximum and yMinimum of the supplied pt.</param>
        public WaveformValue(WaveformPoint pt)
        {
            // Copies both bounds; x and LastOfContiguous are dropped.
            this.yMaximum = pt.yMaximum;
            this.yMinimum = pt.yMinimum;
        }
    }
}
