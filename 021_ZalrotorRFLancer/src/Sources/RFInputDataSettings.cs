using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
   /// <summary>
   /// Holds the acquisition parameters actually applied; fields stay at their defaults until
   /// SetValues is called.
   /// </summary>
   public class RFInputDataSettings : IRFInputDataSettings
   {
      private double m_attenuation;
      private double m_cf;
      private double m_acqCF;
      private double m_refLevel;
      private double m_span;
      private double m_acqBW;
      private uint m_acqSamples;
      private uint m_preAcqSamples;
      private uint m_postAcqSamples;
      private double m_sampleFreq;
      private double m_sampleClock;
      private double m_maxSpan;
      private bool m_ditherOn;
      private bool m_preamp;
      private bool m_multipleAcquisitions;
      private bool m_valid;

      public RFInputDataSettings()
      {
      }


      /// <summary>
      /// False until SetValid(true); readers should check it before trusting the other values.
      /// </summary>
      public bool ValidSettings
      {
         get { return this.m_valid; }
      }

      /// <summary>
      /// Explicit interface members, readable only through IRFInputDataSettings.
      /// </summary>
      bool IRFInputDataSettings.MultipleAcquisitions
      {
         get { return this.m_multipleAcquisitions; }
      }

      bool IRFInputDataSettings.Preamp
      {
         get { return this.m_preamp; }
      }

      bool IRFInputDataSettings.DitherOn
      {
         get { return this.m_ditherOn; }
      }

      public double CenterFrequency
      {
         get { return this.m_cf; }
      }

      public double AcquisitionCenterFrequency
      {
         get { return this.m_acqCF; }
      }

      public double ReferenceLevel
      {
         get { return this.m_refLevel; }
      }

      public double Span
      {
         get { return this.m_span; }
      }

      public double AcquisitionBandwidth
      {
         get { return this.m_acqBW; }
      }

      public uint AcquisitionSamples
      {
         get { return this.m_acqSamples; }
      }

      public uint PreAcquisitionSamples
      {
         get { return this.m_preAcqSamples; }
      }

      public uint PostAcquisitionSamples
      {
         get { return this.m_postAcqSamples; }
      }

      public double SamplingFrequency
      {
         get { return this.m_sampleFreq; }
      }

      /// <summary>
      /// Backed by the field set from maxBoardSamplingFreq, reported here as the maximum board
      /// sampling frequency.
      /// </summary>
      public double MaxBoardSamplingFrequency
      {
         get { return this.m_sampleClock; }
      }

      public double MaxBoardSpan
      {
         get { return this.m_maxSpan; }
      }

      public double Attenuation
      {
         get { return this.m_attenuation; }
      }

      /// <summary>
      /// Sets the values in this object based on the inputs.
      /// </summary>
      /// <param name="cf">The new center frequency</param>
      /// <param name="acqCF">The new acquisition center frequency</param>
      /// <param name="refLevel">The new reference level</param>
      /// <param name="span">The applied span</param>
      /// <param name="acqBW">The calculated acquisition bandwidth</param>
      /// <param name="numAcqSamples">The calculated number of acquisition samples</param>
      /// <param name="numPreAcqSamples">The calculated number of pre-acquisition samples</param>
      /// <param name="numPostAcqSamples">The calculate number of post-acquisition samples.</param>
      /// <param name="sampleFreq">The calculated sampling frequency</param>
      /// <param name="maxBoardSamplingFreq">The maximum sampling frequency supported by the board</param>
      /// <param name="maxBoardSpan">The maximumm board span supported by the board</param>
      public void SetValues
         (
         double cf,
         double acqCF,
         double refLevel,
         double span,
         double acqBW,
         uint numAcqSamples,
         uint numPreAcqSamples,
         uint numPostAcqSamples,
         double sampleFreq,
         double maxBoardSamplingFreq,
         double maxBoardSpan
         )
      {
         this.m_cf = cf;
         this.m_acqCF = acqCF;
         this.m_refLevel = refLevel;
         this.m_span = span;
         this.m_acqBW = acqBW;
         this.m_acqSamples = numAcqSamples;
         this.m_preAcqSamples = numPreAcqSamples;
         this.m_postAcqSamples = numPostAcqSamples;
         this.m_sampleFreq = sampleFreq;
         this.m_sampleClock = maxBoardSamplingFreq;
         this.m_maxSpan = maxBoardSpan;
         // SetValues always turns dither on; no parameter chooses it, and preamp and multiple
         // acquisitions are never set here.
         this.m_ditherOn = true;
      }

      /// <summary>
      /// Sets specific calculated parameters.  Same as SetValues(...), but keeps currently stored rf params
      /// </summary>
      /// <param name="numAcqSamples">The calculated number of acquisition samples</param>
      /// <param name="numPreAcqSamples">The calculated number of pre-acquisition samples</param>
      /// <param name="numPostAcqSamples">The calculate number of post-acquisition samples.</param>
      /// <param name="sampleFreq">The calculated sampling frequency</param>
      /// <param name="maxBoardSamplingFreq">The maximum sampling frequency supported by the board</param>
      /// <param name="maxBoardSpan">The maximumm board span supported by the board</param>
      public void SetSampleValues
         (
         uint numAcqSamples,
         uint numPreAcqSamples,
         uint numPostAcqSamples,
         double sampleFreq,
         double maxBoardSamplingFreq,
         double maxBoardSpan
         )
      {
         // Center frequencies, reference level, span and bandwidth keep their earlier values; only
         // sample counts and sampling limits change.
         this.m_acqSamples = numAcqSamples;
         this.m_preAcqSamples = numPreAcqSamples;
         this.m_postAcqSamples = numPostAcqSamples;
         this.m_sampleFreq = sampleFreq;
         this.m_sampleClock = maxBoardSamplingFreq;
         this.m_maxSpan = maxBoardSpan;
      }

      /// <summary>
      /// Validity is separate from the values, so a caller can store values first and mark them
      /// valid afterwards.
      /// </summary>
      public void SetValid(bool valid)
      {
         this.m_valid = valid;
      }
   }
}
