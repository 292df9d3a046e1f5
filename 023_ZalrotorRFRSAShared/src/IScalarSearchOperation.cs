using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Search operations that operate ON AND ONLY ON <c><see cref="ScalarResult"/></c>s.
    /// </summary>
    public interface IScalarSearchOperation : ISearchOperationInternal
    {
        /// <summary>
        /// Lists how the result of the search operation is compared 
        /// to the trace limit or lead mask value.  
        /// </summary>
        Nullable<ScalarLimitComparison> LimitComparison { get; }

        /// <summary>
        /// This indicates the value that should be used as the limit or lead mask.
        /// </summary>
        INumericParameter LimitValue { get; }
    }
}
