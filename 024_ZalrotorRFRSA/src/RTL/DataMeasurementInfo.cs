/*
 * Tracks the state of one measurement: its identifier, the flags that follow its result progress,
 * and the status-conditions interface for that identifier. The constructor takes the identifier
 * from the measurement's type, resets the flags, marks the entry active, and then uses the
 * identifier to get the conditions interface.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    public class DataMeasurementInfo
    {
        public IMeasurementInternal Measurement;
        public string MeasurementId;

        bool frc;
        internal bool PartialResults;
        internal bool WaitingForFullResults;
        internal bool NoResults;
        internal bool WaitForConsumers;
        internal bool Activated;
        public IStatusConditions MeasStatusConditions;

        /// <summary>
        /// The communication layer calls the constructor.
        /// </summary>
        /// <param name="measurement"></param>
        public DataMeasurementInfo( IMeasurementInternal measurement )
        {
            Measurement = measurement;
            MeasurementId = Measurement.Type.MeasurementIdentifier;

            // Starts in the no-results state, with NoResults and WaitForConsumers true and the
            // other result flags false; ResetFlags leaves Activated unchanged.
            ResetFlags();

            Activated = true;

            MeasStatusConditions = Measurement.Analysis.SystemParameters.StatusManager.GetInterfaceForMeasurementConditions(MeasurementId);
        }


        internal void ResetFlags()
        {
            FullResultsComplete = false;
            WaitingForFullResults = false;
            PartialResults = false;
            NoResults = true;
            WaitForConsumers = true;
        }

        internal bool FullResultsComplete
        {
            get { return frc; }
            set { frc = value; }
        }
    }
}
