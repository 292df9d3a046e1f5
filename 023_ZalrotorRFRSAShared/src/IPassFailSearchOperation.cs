using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Search operations that operate on pass/fail results.
    /// </summary>
    public interface IPassFailSearchOperation : ISearchOperationInternal
    {
        /// <summary>
        /// How the pass/fail result is compared. Null means no comparison is set.
        /// </summary>
        Nullable<PassFailLimitComparison> LimitComparison { get; }
    }
}
