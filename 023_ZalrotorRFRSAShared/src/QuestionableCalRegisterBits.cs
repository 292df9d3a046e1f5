/*
 * AlignmentNeeded = 14, the number LancerPIErrors.Unaligned passes after QuestionableCalRegister.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum QuestionableCalRegisterBits {
        AlignmentNeeded = 14
    }
}
