/*
 * LockedToExternalRef = 9, the number its LancerPIErrors namesake passes after
 * QuestionableFreqRegister.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum QuestionableFreqRegisterBits {
        LockedToExternalRef = 9
    }
}
