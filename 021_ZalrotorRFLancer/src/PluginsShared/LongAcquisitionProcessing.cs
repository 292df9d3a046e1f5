/*
 * Splits a long analysis span into consecutive chunks, each a whole multiple of the minimum
 * analysis length. Setup works out the quantized total and the chunk size, then rewinds the loop.
 * GetNext is called repeatedly and returns the next start and length until the quantized total is
 * used up.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class LongAcquisitionProcessing
    {
        #region Definiton
        private int m_currentChunkStart;
        private int m_chunkLength;
        private int m_quantizedLength;
        private int m_lengthToDo;
        private bool m_loopStarted;
        /// <summary>
        /// Chunk size cap that stays in effect when the parameterless constructor is used.
        /// </summary>
        private int m_maxChunkSize = 1000000;

        public LongAcquisitionProcessing(int maxChunkSize)
        {
            m_maxChunkSize = maxChunkSize;
        }

        public LongAcquisitionProcessing()
        {
        }
        #endregion

        public void Setup(int minimumAnalysisLength, int actualAnalysisLength, 
                            int analysisStart, out int quantizedLength)
        {
            // Example: cap 1,000,000, minimum 300,000, actual 2,000,000. Six whole minimums fit,
            // so the quantized length is 1,800,000, and each chunk holds three minimums, 900,000
            // samples.
            int maxAcqSize = Math.Max(m_maxChunkSize, minimumAnalysisLength);
            int numChunksMax = actualAnalysisLength / minimumAnalysisLength;
            int maxAcquisitions = actualAnalysisLength > maxAcqSize ? maxAcqSize / 
                        minimumAnalysisLength : numChunksMax;
            quantizedLength = numChunksMax > 0 ? numChunksMax * 
                            minimumAnalysisLength : actualAnalysisLength;
            m_currentChunkStart = analysisStart;
            m_chunkLength = maxAcquisitions * minimumAnalysisLength;
            // When the actual length is shorter than one minimum, no whole multiple fits, so a
            // single chunk covers the actual length.
            if (m_chunkLength==0)
                m_chunkLength = actualAnalysisLength;
            m_quantizedLength = quantizedLength;
            m_loopStarted = false;
        }

        public bool GetNext(out int chunkStart, out int chunkLength)
        {
            bool loopIterate = true;
            chunkStart = chunkLength = 0;
            if (!m_loopStarted)
            {
                m_lengthToDo = m_quantizedLength; 
                m_loopStarted = true;
            }
            else
            {
                // From the second call on this moves past the previous chunk; the first call only
                // loads the total. The example above yields two 900,000 chunks, then false.
                m_lengthToDo -= m_chunkLength;
                m_currentChunkStart += m_chunkLength;
            }
            // if at the end of the acquisition exit the loop.
            if (m_lengthToDo <= 0)
                loopIterate = false;
            if (loopIterate)
            {
                // The final chunk is shortened to whatever remains.
                chunkLength = m_lengthToDo >= m_chunkLength ? m_chunkLength : m_lengthToDo;
                chunkStart = m_currentChunkStart;
            }
            return loopIterate;
        }
    }
}
