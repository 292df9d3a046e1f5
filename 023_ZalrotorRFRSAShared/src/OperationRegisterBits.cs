/*
 * Aligning = 0 matches the number LancerPIErrors.Aligning passes after OperationRegister.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum OperationRegisterBits {
        Aligning = 0
    }
}
