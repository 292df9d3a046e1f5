namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Main purpose is to allow individual scalar results to be requested by index.
    /// </summary>
    public interface IScalarResultArray
    {
        /// <summary>
        /// Gets a read/write reference to the scalar result at the specified element.
        /// </summary>
        IScalarResult GetElement(int index);

        /// <summary>
        /// Gets the element count in the array.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Clears the array of stored <c>IScalarResult</c> references.
        /// </summary>
        void Clear();

        /// <summary>
        /// This invalidates all values in the array.
        /// </summary>
        void Invalidate();
    }
}
