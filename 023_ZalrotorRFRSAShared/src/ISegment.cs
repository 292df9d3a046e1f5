namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A interface used to describe a mask segment and its points.
    /// </summary>
    /// <note>
    /// @see TraceMask.
    /// </note>
    public interface ISegment
    {
        /// <summary>
        /// Segment number within the mask.
        /// </summary>
        int Number { get; }

        /// <summary>
        /// Which limit this segment defines.
        /// </summary>
        WhichLimit LimitType { get; }

        /// <summary>
        /// The segment's points as value triplets.
        /// </summary>
        Triplet[] Points { get; }
    }

}
