using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Indicates a holder for status conditions that have been indicated by an analysis or acquisition device.
    /// As conditions are detected, they are added and notifications are sent to receivers that a condition has
    /// been detected.
    /// </summary>
    public interface IStatusConditions : IDisposable
    {
        /// <summary>
        /// Adds a status condition to the status condition receptors.
        /// </summary>
        void AddStatusCondition(IStatusCondition statusCondition);

        /// <summary>
        /// Adds a status condition to the status condition receptors.
        /// </summary>
        void AddStatusCondition(StatusConditionInformation statusConditionInfo);

        /// <summary>
        /// Adds a status condition to the status condition receptors.
        /// <param name="additionalMessage">
        /// Any additional message which may be required-- in the case of a PI error if a specific filename/error combination
        /// is required.  This is appended to the StatusConditionInformation.Message attribute.
        /// </param>
        /// </summary>
        void AddStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage);

        /// <summary>
        /// Add the specified PI condition
        /// note that if conditionIdentifier and conditionGroup don't have the correct values,
        /// those values will be set before adding
        /// </summary>
        void AddStatusCondition(int piErrorNumber);

        /// <summary>
        /// Add the specified PI condition
        /// note that if conditionIdentifier and conditionGroup don't have the correct values,
        /// those values will be set before adding
        /// <param name="additionalMessage">
        /// Any additional message which may be required-- in the case of a PI error if a specific filename/error combination
        /// is required.  This is appended to the StatusConditionInformation.Message attribute.
        /// </param>
        /// </summary>
        void AddStatusCondition(int piErrorNumber, string additionalMessage);

        /// <summary>
        /// Removes the single StatusCondition with a matching ConditionIdentifier
        /// It will still be logged
        /// </summary>
        void RemoveStatusCondition(int statusIdentifier);

        /// <summary>
        /// Replaces the current status conditions with the given ones.
        /// </summary>
        void ReplaceStatusConditions(params IStatusCondition[] statusConditions);

        /// <summary>
        /// create a newStatusCondition from the passed in PI error number
        /// </summary>
        IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo);

        /// <summary>
        /// create a newStatusCondition from the passed in PI error number
        /// <param name="additionalMessage">
        /// Any additional message which may be required-- in the case of a PI error if a specific filename/error combination
        /// is required.  This is appended to the StatusConditionInformation.Message attribute.
        /// </param>
        /// </summary>
        IStatusCondition NewStatusCondition(StatusConditionInformation statusConditionInfo, string additionalMessage);

        /// <summary>
        /// blow all status conditions away
        /// </summary>
        void RemoveAllStatusConditions();
    }
}
