using System.Runtime.InteropServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// First part of a file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct WfmHeaderInfo
    {
        /// <summary>
        /// The field order is the file order; a change here misaligns everything after it.
        /// </summary>
        public ReferenceFileData refFileData;
         
        // Explicit and implicit dim for X and Y
        // Yes, we could protect against changes in explicit versus
        // implicit order, but this is difficult in a generic way.
        // (It's all water under the bridge now)
        public ExplicitDim explicitDim1;
        public ExplicitDim explicitDim2;
        public ImplicitDim implicitDim1;
        public ImplicitDim implicitDim2;
         
        // Base information about the explicit dimension(s)
        public BaseInfo baseInfo1;
        public BaseInfo baseInfo2;
 
        // Information per-frame
        public PerFrameInfo perFrameInfo;
 
        // Information about the curve data
        public CurveInfo curveInfo;
    }
}
