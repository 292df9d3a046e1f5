using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum PassFailLimitComparison {
        [ValueDescription("fail")]
        Fail,
        [ValueDescription("pass")]
        Pass,
        // Values that no member above stands for.
        HasChanged,
        // Other names that callers use for the values above.
        [ValueDescription("fail")]
        TheseFail = Fail,
        [ValueDescription("fail")]
        IsFail = Fail,
        [ValueDescription("pass")]
        TheseAreNotFail = Pass,
        [ValueDescription("pass")]
        EqualTo = Pass,
    }
}
