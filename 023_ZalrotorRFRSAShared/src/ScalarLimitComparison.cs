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
        Changed,
        // Other names that callers use for the values above.
        [ValueDescription("is less than or equal to")]
        LessThanEqual = LessThanOrEqual,
        [ValueDescription("is less than or equal to")]
        LessThanOrEqualTo = LessThanOrEqual,
        [ValueDescription("is greater than or equal to")]
        GreaterThanEqual = GreaterThanOrEqual,
        [ValueDescription("is greater than or equal to")]
        GreaterThanOrEqualTo = GreaterThanOrEqual,
    }
}
