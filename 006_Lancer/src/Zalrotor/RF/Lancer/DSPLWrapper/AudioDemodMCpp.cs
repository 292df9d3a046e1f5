/*
 * Owns a pointer to one native audio-demodulation support object and releases it on Dispose.
 * Static fields publish the bandwidth, tap-count and gain limits. Teardown happens once, guarded
 * by m_disposed, and the native object is destroyed only while m_initialized is true.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    unsafe public class AudioDemodMCpp : IDisposable
    {
        public static float MinAudioBW = 300.0f, MaxAudioBW = 5000.0f, MinIFBW = 1000.0f, MaxIFBW = 500000.0f;
        public static int DecimationFilterNumberOfTaps = 1024, AudioFilterNumberOfTaps = 1024, IFFilterNumberOfTaps = 40;
        public static int MinModulationGain = 0, MaxModulationGain = 15;

        private DspLibrary.AudioDemodSupport* m_pAudioDemodSupport;

        private bool m_disposed, m_initialized, m_ready;    //flags

        public AudioDemodMCpp()
        {
            m_disposed = false;
            m_initialized = false;
            m_ready = false;
            m_pAudioDemodSupport = null;
        }

        /// <summary>
        /// Calls after the first do nothing, because m_disposed stays true.
        /// </summary>
        void ShutDown()
        {
            if (!m_disposed)
            {
                if (m_initialized)
                {
                    if (m_pAudioDemodSupport != null)
                    {
                        DspLibrary.AudioDemodSupport.Destroy(m_pAudioDemodSupport);
                        // Clearing the pointer stops the object from being destroyed a second
                        // time.
                        m_pAudioDemodSupport = null;
                    }
                }
                m_disposed = true;
                m_initialized = false;
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ShutDown();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

    }
}
