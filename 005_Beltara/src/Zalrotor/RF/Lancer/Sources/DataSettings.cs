using System;

namespace Zalrotor.RF.Lancer.Sources
{
	/// <summary>Acquisition settings only needed by the DigitizerSource</summary>
	[Serializable]
	public class DataSettings : IRFInputDataSettings
	{
		#region Private fields
		/// <summary>
		/// Every setting starts at zero or false until it is set, so a fresh instance requests zero
		/// samples at zero frequency.
		/// </summary>
		uint acqSamples; // defaults to 0
		uint preAcqSamples; // defaults to 0
		uint postAcqSamples; // defaults to 0
		double atten; // defaults to 0
		double cf; // defaults to 0
		double acqCF; // defaults to 0
		bool dither; // defaults to false
		bool preamp; // defaults to false
		double refLevel; // defaults to 0
		double span; // defaults to 0
		double samplingFreq; // defaults to 0
		double acqBW; // defaults to 0
		double maxSamplFreq; // defaults to 0
		double maxSpan; // defaults to 0
		bool multiAcq; // defaults to false
		#endregion

		/// <summary>Constructor sets up default values for settings</summary>
		public DataSettings()
		{
		}

		#region PublicProperties
		/// <summary>Requested number of acquisition Samples</summary>
		public uint AcquisitionSamples
		{
			get { return acqSamples; }
			set { acqSamples = value;}
		}
		/// <summary>Requested number of Pre-acquisition samples</summary>
		public uint PreAcquisitionSamples
		{
			get { return preAcqSamples; }
			set { preAcqSamples = value; }
		}
		/// <summary>Requested number of Post-acquisition samples</summary>
		public uint PostAcquisitionSamples
		{
			get { return postAcqSamples; }
			set { postAcqSamples = value; }
		}
		/// <summary>Attenuation setting</summary>
		public double Attenuation
		{
			get { return atten; }
			set { atten = value;}
		}
		/// <summary>The Center Frequency data</summary>
		/// <remarks>Setting the Center Frequency Data also sets the internal member "acquisitionCenterFrequency"
		/// to the same value</remarks>
		/// <seealso cref="AcquisitionCenterFrequency"/>
		public double CenterFrequency
		{
			get { return cf; }
			// acqCF is assigned only here in this class, so AcquisitionCenterFrequency always
			// equals CenterFrequency after any set.
			set { acqCF = cf = value; }
		}
		/// <summary>The Acquisition Center frequency is used by the RFFE to acquire data after a Center Frequency change (e.g. Poke)</summary>
		/// <remarks>This value typically matches the defined Center frequency [setting from RSAMeasurementMode or the offset
		/// that is computed for L-Band frequencies (&gt;3.6 GHz)]. In some cases, such as when using Zero Span [RF Toolbox] trace,
		/// the acquisitionCenterFrequency is retuned to a different CF (in zero span, CF is center of span, acqCF is the requested
		/// CF value), to this requested value.</remarks>
		public double AcquisitionCenterFrequency
		{
			get { return acqCF; }
		}
		/// <summary>Use Dither setting</summary>
		public bool DitherOn
		{
			get { return dither; }
			set { dither = value; }
		}
		/// <summary>Use Preamp setting</summary>
		public bool Preamp
		{
			get { return preamp; }
			set { preamp = value; }
		}
		/// <summary>The current reference level</summary>
		public double ReferenceLevel
		{
			get { return refLevel; }
			set { refLevel = value;}
		}
		/// <summary>Frequency span in Hz</summary>
		public double Span
		{
			get { return span; }
			set { span = value;}
		}
		/// <summary>The requested sampling frequency (computed value from measurement)</summary>
		public double SamplingFrequency
		{
			get { return samplingFreq; }
			set { samplingFreq = value; }
		}
		/// <summary>Acquisition Bandwidth is the effective ADC sampling frequency after any change in DDC decimation (if enabled)</summary>
		/// <remarks>Typically not used by measurement to configure the Digitizer (RFFE)</remarks>
		public double AcquisitionBandwidth
		{
			get { return acqBW; }
			set { acqBW = value; }
		}
		/// <summary>The limit of high speed sampling frequency mode of the Board.</summary>
		public double MaxBoardSamplingFrequency
		{
			get { return maxSamplFreq; }
			set { maxSamplFreq = value; }
		}
		/// <summary>The limit of the span available from the RSA Board.</summary>
		public double MaxBoardSpan
		{
			get { return maxSpan; }
			set { maxSpan = value; }
		}
		/// <summary>Flag indicating whether or not multiple acquisitions will be performed</summary>
		public bool MultipleAcquisitions
		{
			get { return multiAcq; }
			set { multiAcq = value; }
		}
		/// <summary>
		/// This returns true regardless of the values held.
		/// </summary>
		public bool ValidSettings
		{
			get { return true; }
		}
		#endregion
	}
}
