using System;
using System.Runtime.InteropServices;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   Host code wrapper for IFNormalization
    /// </summary>
    public partial class IFNormalization : IDisposable
    {
        #region Private Member Variables, Data Members

        private bool m_disposed;                /// Dispose flag
        private unsafe DspLibrary.IFNormalization* m_pDspl;   ///Pointer to the C++ object

        /*
         * C++ Internal Data Structures.
         */
        private unsafe DspLibrary.VecReal64* m_rfFreq;
        private unsafe DspLibrary.VecReal64* m_rfMag;
        private unsafe DspLibrary.VecReal64* m_rfPha;

        #endregion

        #region Public Interface Methods



        /// <summary>
        /// Set the freq, magnitude, and phase response of the trigger source.
        /// </summary>
        /// <remarks>
        /// If magnitude, phase, or both arrays will generate an error if they do not equal normSrcFreq's count.
        /// </remarks>
        /// <param name="normSrcFreq">Source freq</param>
        /// <param name="normSrcMag">Source mag</param>
        /// <param name="normSrcPha">Source phase</param>
        public void SetSourceResp(
            DoubleArray normSrcFreq,
            DoubleArray normSrcMag,
            DoubleArray normSrcPha)
        {
            // Delegates with 0.0 for the two trailing arguments of the five-argument form.
            this.SetSourceResp(normSrcFreq, normSrcMag, normSrcPha, 0.0, 0.0);
        }

        /// <summary>
        /// Set the freq, magnitude, and phase response of the Down Converter.
        /// </summary>
        /// <remarks>
        /// If magnitude, phase, or both arrays will generate an error if they do not equal rfFreq's count.
        /// </remarks>
        /// <param name="band">Band of down converter</param>
        /// <param name="rfFreq">Down converter freq</param>
        /// <param name="rfMag">Down converter mag</param>
        /// <param name="rfPha">Down converter phase</param>
        public void SetRFCalResp(
            FreqBandNo band,
            DoubleArray rfFreq,
            DoubleArray rfMag,
            DoubleArray rfPha)
        {
            // Delegates with 0.0 for the two trailing arguments of the six-argument form.
            this.SetRFCalResp(band, rfFreq, rfMag, rfPha, 0.0, 0.0);
        }

        /// <summary>This is needed to properly glue the class to the instrument.</summary>
        /// <param name="dspl">Pointer to the instrument allocated C++ class.</param>
        protected unsafe void Init(DspLibrary.IFNormalization* dspl)
        {
            // Stores the given pointer as-is. Later calls operate on this native object.
            m_pDspl = dspl;
        }

        #endregion

        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Native normalization buffers are released only when disposing is true.
                this.CleanUpCpp();
            }
        }

        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.IFNormalization">IFNormalization</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
