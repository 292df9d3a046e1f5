namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// A structure that assists in tuning for phase noise including software and instrument
    /// requirements.
    /// </summary>
    public struct PhaseNoiseTuningRequirement
    {
        private double start;
        private double stop;
        /// <summary>
        /// Span and sampling rate are stored as float, while start and stop are double, so span and
        /// rate keep about 7 significant digits.
        /// </summary>
        private float span;
        private float fs;
        /// <summary>
        /// When true, tuning is at the carrier, plus or minus half the sampling frequency.
        /// </summary>
        private bool tunedAtCarrier;

        /// <summary>
        /// The constructor for this structure.
        /// </summary>
        /// <param name="start">The start frequency</param>
        /// <param name="stop">The stop frequency</param>
        /// <param name="span">The sweep span</param>
        /// <param name="fs">The sampling frequency</param>
        /// <param name="tunedAtCarrier">Tuned at carrier plus or minus Fs/2</param>
        public PhaseNoiseTuningRequirement(
            double start,
            double stop,
            float span,
            float fs,
            bool tunedAtCarrier
        )
        {
            this.start = start;
            this.stop = stop;
            this.span = span;
            this.fs = fs;
            this.tunedAtCarrier = tunedAtCarrier;
        }

        /// <summary>
        /// The Start property for the tuning requirement
        /// </summary>
        public double Start
        {
            get { return this.start; }
        }

        /// <summary>
        /// The Stop property for the tuning requirement
        /// </summary>
        public double Stop
        {
            get { return this.stop; }
        }

        /// <summary>
        /// The Span property for the tuning requirement
        /// </summary>
        public float Span
        {
            get { return this.span; }
        }

        /// <summary>
        /// The SamplingFrequency property for the tuning requirement
        /// </summary>
        public float SamplingFrequency
        {
            get { return this.fs; }
        }

        /// <summary>
        /// The TunedAtCarrier property for the tuning requirement
        /// </summary>
        public bool TunedAtCarrier
        {
            get { return this.tunedAtCarrier; }
        }
    }
}
