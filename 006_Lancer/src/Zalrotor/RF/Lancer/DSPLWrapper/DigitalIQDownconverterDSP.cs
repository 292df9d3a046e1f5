using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// DigitalIQDownconverterDSP C# wrapper.
    /// </summary>
    public partial class DigitalIQDownconverterDSP : IDisposable
    {
        private unsafe DspLibrary.DigitalIQDownconverter* m_pDSP;     /// Pointer to the C++ class
        private bool m_disposed;

        /*
         * C++ Objects
         */
        private unsafe DspLibrary.VecCplx32* m_IQData;
        private unsafe DspLibrary.VecReal32* m_realData;

        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native memory is released only when disposing is true.
            if (disposing)
            {
                this.CleanUpCpp();
            }
        }

        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.DigitalIQDownconverterDSP">DigitalIQDownconverterDSP</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
