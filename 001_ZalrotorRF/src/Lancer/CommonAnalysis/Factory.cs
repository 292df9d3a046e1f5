/*
 * Registers one analysis type with the system and builds instances of it on request. Initialize
 * stores the system and fills the supported list, so it must run before SupportedAnalyses or
 * CreateAnalysis; until then the list is null.
 */
using System;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.CommonAnalysis
{
    public class Factory : IAnalysisFactory, IDisposable
    {
        #region Class Data

        private IRSASystem m_system;
        private AnalysisInformation[] m_info;

        public Factory()
        {
        }

        #endregion

        #region IAnalysisFactory Members

        public IAnalysisInformation[] SupportedAnalyses
        {
            get 
            { 
                return m_info; 
            }
        }

        public void Initialize(IRSASystem system, IAcquisitionSourceInformation[] availableSources)
        {
            m_system = system;

            m_info = new AnalysisInformation[1];
            m_info[0] = Analysis.AnalysisInfo;
        }

        public IAnalysisInternal CreateAnalysis(string type, string initParam)
        {
            // Any other type string yields null rather than an exception, and each created
            // instance gets the same name.
            if (type == Analysis.AnalysisInfo.AnalysisType)
            {
                return new Analysis(m_system, "Lancer", type);
            }
            return null;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The factory holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
