/*
 * Comparisons for a scalar limit, valued 0 to 6. The first five get readable text from
 * ValueDescription; NotEqual (5) and Changed (6) have none.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum ScalarLimitComparison {
        [ValueDescription("is less than")]
        LessThan,
        [ValueDescription("is less than or equal to")]
        LessThanOrEqual,
        [ValueDescription("is equal to")]
        Equal,
        [ValueDescription("is greater than or equal to")]
        GreaterThanOrEqual,
        [ValueDescription("is greater than")]
        GreaterThan,
        // Values that no member above stands for.
        NotEqual,
        Changed
    }
}
