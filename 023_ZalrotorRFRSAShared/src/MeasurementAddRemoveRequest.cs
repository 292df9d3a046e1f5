/*
 * Serializable, immutable pair of a measurement view string and a defaulting flag, both fixed at
 * construction and only read afterwards.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    [Serializable]
    public class MeasurementAddRemoveRequest
    {
        public MeasurementAddRemoveRequest(string measurementView, bool defaulting)
        {
            this.measurementView = measurementView;
            this.defaulting = defaulting;
        }

        public string MeasurementView { get { return measurementView; } }
        public bool Defaulting { get { return defaulting; } }

        private string measurementView;
        private bool defaulting;
    }
}
