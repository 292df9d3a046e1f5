using System;
using System.Xml.Serialization;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This class is a serializable container for ISegments, which
    /// cannot be serialized on their own.
    /// </summary>
    [Serializable]
    public class Table
    {
        private bool absolute;
        private ISegment[] segments;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Table(ISegment[] segments, bool absolute)
        {
            // The array is stored by reference, so later changes to the caller's array show
            // through Segments.
            this.segments = segments;
            this.absolute = absolute;
        }

        /// <summary>
        /// Segments.
        /// </summary>
        public ISegment[] Segments { get { return segments; } }

        /// <summary>
        /// Absolute.
        /// </summary>
        public bool Absolute { get { return absolute; } }
    }
    //=========================================================================
}
