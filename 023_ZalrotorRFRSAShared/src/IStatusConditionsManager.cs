using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Per-analysis owner of status-condition sets for sources, measurements and data, plus the
    /// filtered set shown in the call flag.
    /// </summary>
    public interface IStatusConditionsManager
    {
        /// <summary>
        /// Returns the analysis identifier associated with this status conditions manager.
        /// </summary>
        Identifier AnalysisID { get; }

        /// <summary>
        /// Returns (creates if necessary) the interface for determining what status conditions
        /// are related to this Source.
        /// </summary>
        IStatusConditions GetInterfaceForSourceConditions(Identifier dataSourceId);

        /// <summary>
        /// Returns (creates if necessary) the interface for determining what status conditions
        /// are related to this Measurement.
        /// </summary>
        IStatusConditions GetInterfaceForMeasurementConditions(string measurementId);

        /// <summary>
        /// Returns (creates if necessary) the interface for determining what status conditions
        /// are related to this Measurement.
        /// </summary>
        IStatusConditions GetInterfaceForDataConditions(string measurementId);

        /// <summary>
        /// Returns the interface for determining those status conditions to be shown
        /// in the call flag.
        /// </summary>
        IFilteredStatusConditions GetFilteredConditionsInterface();

        /// <summary>
        /// Indicates whether the source supports multiple acquisitions.
        /// </summary>
        bool SourceMultipleAcquisitions
        {
            // Write-only flag reporting whether the source is in multiple-acquisition mode.
            set;
        }

        /// <summary>
        /// Ends multiple-acquisition handling. The forceRemoval flag forces related conditions to
        /// be removed.
        /// </summary>
        void SourceMultipleAcquisitionsEnd(bool forceRemoval);

        /// <summary>
        /// Links a source to a measurement so that the source's conditions apply to that
        /// measurement.
        /// </summary>
        void AddSourceForMeasurement(string measurementId, Identifier dataSourceId);

        /// <summary>
        /// Undoes AddSourceForMeasurement for the same measurement and source pair.
        /// </summary>
        void RemoveSourceForMeasurement(string measurementId, Identifier dataSourceId);

        /// <summary>
        /// Indicates a change to the status conditions set has occurred due to an after-the fact report
        /// of a status condition (most likely indicating dialog necessity).  
        /// Callers of this event should initialize the empty argument with a value, regardless:
        /// the actual result should indicate whether the status condition was actually evaluated or handled.
        /// </summary>
        event StatusConditionDelegate StatusConditionChanged;
    }
}
