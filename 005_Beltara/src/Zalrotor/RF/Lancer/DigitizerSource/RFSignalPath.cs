/*
 * Converts between a reference level in dBm and a digitizer vertical scale in volts for one parent
 * acquisition source, assuming a 50-ohm load and a sine wave's peak-to-RMS ratio of the square
 * root of 2. The parent's vertical-scale margin divides the peak voltage in one direction and
 * multiplies it back in the other, so the two conversions undo each other.
 */
using System;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
	public class RFSignalPath : IRFInputSourceSignalPathInternal, IRFInputSourceSignalPath
	{
		/// <summary>
		/// Nothing here checks this for null, but the span and scale members all read through it.
		/// </summary>
		private IAcqSource parent = null;
		private SignalPathAlgorithm algorithm;
		private double bw;

		public RFSignalPath(IAcqSource parent)
		{
			this.parent = parent;
		}

        public SignalPathAlgorithm SignalPathAlgorithm
        {
            get { return this.algorithm; }
            set { this.algorithm = value; }
        }

        public double MeasurementBandwidth
        {
            set { this.bw = value; }
            get { return this.bw; }
        }

        public virtual string Type
        {
            get { return "Default"; }
        }
        
        public double MaximumRealtimeSpan
        {
            get 
            { 
                // The realtime span is the parent's acquisition bandwidth.
                return this.ParentSource.AcqControl.Bandwidth; 
            }
        }


        public double GetVerticalScale(double referenceLevel)
        {
            double verticalScale;

            // For 0 dBm the peak is about 0.3162 V, and that is divided by the margin.
            verticalScale = Get_peakVoltage(referenceLevel) / ParentSource.AcqControl.GetVerticalScaleMargin();

            return verticalScale;

        }

        public double GetReferenceLevel(double verticalScale)
        {
            double ReferenceLevel;

            ReferenceLevel = Get_dBm(verticalScale * ParentSource.AcqControl.GetVerticalScaleMargin());

            return ReferenceLevel;
        }

        protected IAcqSource ParentSource
        {
            get { return this.parent; }
        }

        /// <summary>
        /// convert peak voltage to dBm
        /// </summary>
        /// <param name="peakVoltage">peak voltage in volts</param>
        /// <returns>dBm</returns>
        protected double Get_dBm(double peakVoltage)
        {
            double vrmsPower;
            double dBm;

            vrmsPower = peakVoltage / Math.Sqrt(2);
            vrmsPower *= vrmsPower;
            // Tracing 0.3162 V gives an RMS of 0.2236 V, a power of 0.001 W, and 0 dBm. A peak of
            // zero gives negative infinity.
            dBm = 10 * Math.Log10(vrmsPower / 50) + 30;

            return dBm;
        }


        /// <summary>
        /// Compute peak voltage from dBm.
        /// </summary>
        /// <param name="dBm">dBm at digitizer input</param>
        /// <returns>Peak voltage at the digitizer input</returns>
        protected double Get_peakVoltage(double dBm)
        {
            double magnitude;
            double vrms;
            double peakVoltage;

            // This is the power in watts, so 0 dBm gives 0.001 W.
            magnitude = System.Math.Pow(10, (dBm - 30) / 10);
            vrms = Math.Sqrt(magnitude * 50);
            peakVoltage = vrms * System.Math.Sqrt(2);

            return peakVoltage;
        }
    }
}
