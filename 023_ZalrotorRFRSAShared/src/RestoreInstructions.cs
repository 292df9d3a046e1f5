/*
 * Serializable pair of a restore type and an Identifier for cloning an analysis.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public struct RestoreInstructions {
        public RestoreType TypeOfRestore;
        public Identifier CloneAnalysisId;
    }
}
