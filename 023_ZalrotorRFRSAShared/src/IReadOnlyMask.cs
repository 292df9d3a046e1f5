using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This interface allows you to easily get and set points on a mask.
    /// </summary>
    public interface IReadOnlyMask
    {
        /// <summary>
        /// Indexer access to a mask point.  Wrapper around the point-triplet mask attributes.
        /// </summary>
        IReadOnlyMaskPoint this[int index] { get; }

        /// <summary>
        /// Use this to get the number of points in the mask.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Use this to select the previously defined mask point for viewing.
        /// This property is used only when the control is an editor of the mask.
        /// </summary>
        int SelectedIndex { get; set; }

        /// <summary>
        /// Indicates the mask portion has been changed.
        /// </summary>
        event EventHandler ValueChanged;
    }
}
