using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Used to indicate the need to alert client the IncrementPolicy of one of its support
    /// increment policy sets has changed.
    /// </summary>
    public interface INumericParameterEx : INumericParameter
    {
        /// <summary>
        /// Occurs when the increment policy for one of the policy sets has changed.
        /// Note that when an IncrementPolicy is set for a policySet, it also can
        /// result in a change of the effective IncrementPolicy in use for another 
        /// policy.  For example, if the IncrementPolicySet.Logarithmic and
        /// IncrementPolicySet.LinearDecades policies are operating in the
        /// DynamicProportionalPolicy mode and are in sync initially, if logPolicyValue is set
        /// to IncrPolicy.FixedIncrPolicy, then the IncrementPolicySet.LinearDecades
        /// policy switches to an IncrementPolicySet.LinearDecades value to avoid
        /// having two parallel dynamic proportional policies that have an identical
        /// result.
        /// </summary>
        new event EventHandler IncrementPolicyChanged;

        /// <summary>
        /// Used to set the increment policy. If FixedIncrPolicy or
        /// OneTwoFiveStepPolicy is set for ttProportion
        /// then the Reference Proportion value is used instead of
        /// the Fixed increment value for determining the policy's
        /// increment size.  If this policy is DynamicProportionalPolicy,
        /// then ttProportion value is used.
        /// </summary>
        SetVal SetIncrementPolicy(IncrementPolicySet policySet, IncrPolicy policy);

        /// <summary>
        /// Used to get a current increment policy.
        /// </summary>
        IncrPolicy GetIncrementPolicy(IncrementPolicySet policySet);

        /// <summary>
        /// Sets the proportional value to the proportion (currently in units ofvalue)
        /// </summary>
        SetVal SetIncrementProportion(IncrementPolicySet policySet, double proportion);

        /// <summary>
        /// Decimal form of SetIncrementProportion.
        /// </summary>
        SetVal SetIncrementProportionDecimal(IncrementPolicySet policySet, decimal proportion);

        /// <summary>
        /// Gets the value used in the current proportional computation.
        /// </summary>
        double GetIncrementProportion(IncrementPolicySet policySet);

        /// <summary>
        /// Decimal form of GetIncrementProportion.
        /// </summary>
        decimal GetIncrementProportionDecimal(IncrementPolicySet policySet);

    }
}
