/*
 * Callback signature: integer code, double value, enable flag and failure message text.
 */
using System;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.Measurements
{
    public delegate void SetStatusCondition(int err, Double val, bool enable,
                                            string analysisFailureMessage);
}
