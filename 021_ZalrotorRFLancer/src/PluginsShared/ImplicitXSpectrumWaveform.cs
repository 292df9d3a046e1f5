using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// A <see cref="IWaveform"/> with an implicit <see cref="IsEvenlySpaced">evenly spaced</see> X axis.
    /// </summary>
    public class ImplicitXSpectrumWaveform : ImplicitXWaveform
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImplicitXSpectrumWaveform()
        {
        }

        /// <summary>
        /// Constructor that initializes the capacity.
        /// </summary>
        /// <param name="capacity">The waveform capacity.</param>
        /// <param name="minMax">True if the waveform should maintain separate y-minimums vectors.</param>
        public ImplicitXSpectrumWaveform(int capacity, bool minMax)
            : base(capacity, minMax)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        private ImplicitXSpectrumWaveform(ImplicitXSpectrumWaveform w) : base(w)
        {
        }

        /// <summary>
        /// Return a new <see cref="IWaveform"/> that is a copy of this one.
        /// </summary>
        /// <returns></returns>
        public override IWaveform Clone()
        {
            // The private copy constructor keeps the clone this type, so negative X positions stay
            // masked in the copy.
            return new ImplicitXSpectrumWaveform(this);
        }

        /// <summary>
        /// Returns a point from this Waveform.
        /// The Y returned is the Y for the given X, not minY and maxY
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override WaveformPoint this[int index]
        {
            get
            {
                // Only the returned copy is altered; the stored minimum and maximum data stay as
                // they are.
                var point = base[index];

                // If the X value is invalid, make the Y values invalid
                if (point.x < 0)
                {
                    // A negative position marks the point invalid, so both Y extremes are reported
                    // invalid together and never only one of them.
                    point.yMaximum = WaveformPoint.InvalidValue;
                    point.yMinimum = WaveformPoint.InvalidValue;
                }
                return point;
            }
        }
    }    
}
