/*
 * Serializable, immutable pairing of a measurement view identifier string with a measurement
 * Identifier; both are set once in the constructor and only read afterwards.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    public class MeasurementsNotifyArgs
    {
        public MeasurementsNotifyArgs(string measViewId, Identifier id)
        {
            m_measViewId = measViewId;
            m_id = id;
        }

        #region props
        /// <summary>
        /// This contains the identifier of the measurement view
        /// </summary>
        public string MeasurementViewIdentifier { get { return m_measViewId; } }
        public Identifier MeasurementID { get { return m_id; } }
        #endregion

        private string m_measViewId;
        private Identifier m_id;
    }
}
