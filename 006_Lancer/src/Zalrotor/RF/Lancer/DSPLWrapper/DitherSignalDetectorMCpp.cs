using System;
using System.Runtime.InteropServices;

using Zalrotor.RF.RSA.Shared;

#pragma warning disable 693

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   Host code wrapper for DitherSignalDetector
    /// </summary>
    public partial class DitherSignalDetectorMCpp : IDisposable
    {
        #region static threshold values
        /* For detecting the dither signal */
        static private double AmplitudeThreshold = 0.05;
        /// <summary>
        /// The detector passes when the spectrum measure stays at or below this value; see the
        /// constructor's spectrumThreshold.
        /// </summary>
        static private double SpectrumThreshold = 30.0;
        /* Dither Signal Qualified from controlled test */
        static private double QualAmplitudeThreshold = 0.05;
        /// <summary>
        /// These qualification thresholds are kept separate from the ones above. They currently
        /// hold the same values.
        /// </summary>
        static private double QualSpectrumThreshold = 30.0;

        /// <summary>Enumeration for selecting the hardware the detector is used one</summary>
        public enum Board : int { WB_Qual = 3, NB_Qual = 2, WB = 1, NB = 0 }

        #endregion

        #region Private Member Variables, Data Members

        private bool m_disposed;                /// Dispose flag
        private unsafe DspLibrary.DitherSignalDetector* m_pDspl;   ///Pointer to the C++ object
        private Board m_brd;
        private double m_ampThreshold;
        private double m_spectrumThrehold;

        /*
         * C++ Internal Data Structures.
         */
        private unsafe DspLibrary.VecReal32* m_adcData;

        #endregion

        #region Constructor

        /// <summary>Constructor - Sets up algorithm with given parameters</summary>
        /// <param name="brd">
        /// Enum value denoting which piece of hardware the algorithm is being tested on.
        /// </param>
        /// <param name="ampThreshold">
        /// Minimum ADC amplitude to insure the presence of a dither signal.
        /// </param>
        /// <param name="spectrumThreshold">
        /// maximum value of<br/>
        /// ( sum(spectrum values in dither range) - sum(spectrum values outside this range) ) / numSpectrumPointsInDitherRange.
        /// </param>
        public DitherSignalDetectorMCpp(
            Board brd,
            double ampThreshold,
            double spectrumThreshold)
        {
            Initialize(brd, ampThreshold, spectrumThreshold);
        }

        /// <summary>Constructor - Sets up algorithm with preset parameters</summary>
        public DitherSignalDetectorMCpp(Board brd)
        {
            double specThresh = 0.0;
            double ampThresh = 0.0;

            // A Board value outside the four named members matches no case and leaves both
            // thresholds at 0.0.
            switch (brd)
            {
                case Board.NB:
                case Board.WB:
                    ampThresh = AmplitudeThreshold;
                    specThresh = SpectrumThreshold;
                    break;
                case Board.NB_Qual:
                case Board.WB_Qual:
                    ampThresh = QualAmplitudeThreshold;
                    specThresh = QualSpectrumThreshold;
                    break;
            }

            Initialize(brd, ampThresh, specThresh);
        }

        /// <summary>
        /// Only stores the settings. The native detector and ADC buffer start null and are created
        /// elsewhere.
        /// </summary>
        private unsafe void Initialize(Board brd, double ampThreshold, double spectrumThreshold)
        {
            this.m_disposed = false;
            this.m_pDspl = null;
            this.m_adcData = null;
            this.m_brd = brd;
            this.m_ampThreshold = ampThreshold;
            this.m_spectrumThrehold = spectrumThreshold;
        }

        #endregion

        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.CleanUpCpp();
            }
        }

        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.DitherSignalDetectorMCpp">DitherSignalDetectorMCpp</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }


        #endregion



    }
}
