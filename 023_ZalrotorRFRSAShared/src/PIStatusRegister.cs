/*
 * Register identifiers: None = 0, then 1 to 24 in declaration order with no gaps. LancerPIErrors
 * entries Aligning, Unaligned and LockedToExternalRef pass OperationRegister,
 * QuestionableCalRegister and QuestionableFreqRegister. Each is followed by a number from the
 * matching *RegisterBits enum.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum PIStatusRegister {
        None = 0,
        QuestionableRegister = 1,
        OperationRegister = 2,
        StandardEventRegister = 3,
        StatusByteRegister = 4,
        WindowsRegister = 5,
        WindowsSummaryRegister0 = 6,
        WindowsSummaryRegister1 = 7,
        WindowsSummaryRegister2 = 8,
        WindowsSummaryRegister3 = 9,
        WindowsSummaryRegister4 = 10,
        WindowsSummaryRegister5 = 11,
        WindowsSummaryRegister6 = 12,
        WindowsSummaryRegister7 = 13,
        WindowsSummaryRegister8 = 14,
        WindowsSummaryRegister9 = 15,
        WindowsSummaryRegister10 = 16,
        WindowsSummaryRegister11 = 17,
        WindowsSummaryRegister12 = 18,
        WindowsSummaryRegister13 = 19,
        QuestionableFreqRegister = 20,
        QuestionablePowerRegister = 21,
        QuestionableTempRegister = 22,
        QuestionableCalRegister = 23,
        QuestionableIntRegister = 24
    }
}
