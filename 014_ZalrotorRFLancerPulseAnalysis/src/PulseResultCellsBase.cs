using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Base for pulse result cell groups, giving them access to the owning measurement.
    /// </summary>
    public class PulseResultCellsBase : ResultCellsBase
    {
        #region Members

        private PulseMeasurement m_measurement = null;

        #endregion

        #region Construction

        /// <summary>
        /// Constructs a new object
        /// </summary>
        /// <param name="db"> A reference to the instrument state database.</param>
        /// <param name="name">The name of this class.</param>
        /// <param name="analysis">The analysis interface.</param>
        /// <param name="measurement">pulse measurement class</param>
        public PulseResultCellsBase(InstrumentStateDatabase db, String name,
            IAnalysis analysis, PulseMeasurement measurement)
            : base(db, name, analysis)
        {
            m_measurement = measurement;
            // Calls Initialize after m_measurement is assigned. The override skips any earlier
            // call made while the field was still null.
            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Derived classes follow the same rule: set up only after their own fields are assigned.
        /// </summary>
        protected override void Initialize()
        {
            if (m_measurement != null)
            {
                base.Initialize();
            }
        }
        #endregion

        #region Properties

        protected PulseMeasurement Measurement
        {
            get { return m_measurement; }
        }
        #endregion
    }
}
