using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A source compatible with an analysis type, and the measurement views that provide use of it.
    /// </summary>
    [Serializable]
    public class DataStream
    {
        /// <summary>
        /// The parallel arrays are public and may be null.
        /// </summary>
        public string[] DataSourceTypes;
        public IMeasurementViewInformation[] MeasurementViews;
    }
}
