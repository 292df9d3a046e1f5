using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Row-by-column matrix of ushort elements backing a color-map result. When the dimensions
    /// change, the elements are reset to 0xFFFF.
    /// </summary>
    public interface ITwoDMatrixResult : IResult
    {
        /// <summary>
        /// Sets the dimensions of a single waveform container.  This is used to inform the interface
        /// of the size of the container to be used in all contexts of the color-map matrix.
        /// 
        /// The default element value 0xFFFF is used to initialize the matrix when the dimensions are set to values that do
        /// not equal the current dimension settings.
        /// </summary>
        SetVal SetDimensions(int rowCount, int columnCount);

        /// <summary>
        /// Gets the dimensions of a single waveform container.
        /// </summary>
        void GetDimensions(out int rowCount, out int columnCount);

        /// <summary>
        /// Sets the value of the waveform container.  SetDimensions must have been previously called to specify the number
        /// of elements in the container.  After a call to SetValue, GetDimensions can be called to determine the number of
        /// elements that were actually added to the waveform container.
        /// </summary>
        SetVal SetValue(ushort[] val);

        /// <summary>
        /// Sets the specified value in the waveform container.  SetDimensions must have been previously called to specify the number
        /// of elements in the container.  After a call to SetValue, GetDimensions can be called to determine the number of
        /// elements that were actually added to the waveform container.
        /// </summary>
        SetVal SetElement(int row, int column, ushort val);

        /// <summary>
        /// Gets the value in the waveform container.
        /// </summary>
        ushort[] GetValue();

        /// <summary>
        /// Gets the value in the waveform container.  This avoids an extra allocation and garbage collection .
        /// </summary>
        void GetValue(ref ushort[] val);

        /// <summary>
        /// Gets the value in the waveform container in the specified row and column.
        /// </summary>
        ushort GetElement(int row, int column);

        /// <summary>
        /// Gets the* reference* to the value in the waveform container.  Writing to this reference will
        /// change the value used in the color-map /container, which is typically obtained in a background process.
        /// 
        /// One might want to consider using a lock here, and then writing the result results--  If doing so, one must keep in mind that the lock is
        /// sufficiently long to make the interface production efficient-- meaning that the interface will not block 
        /// long periods, longer than 50ms or so, depending on how long the container is in time.
        /// </summary> 
        ushort[] GetReferenceToValue();

        /// <summary>
        /// Gets a read-only reference to the value in the waveform container. An attempt
        /// to modify the result type container will result in an Exception being thrown.
        /// 
        /// One might want to consider using a rdlock here, and then writing the result results--  If doing so, one must keep in mind that the lock is
        /// sufficiently long to make the interface production efficient-- meaning that the interface will not block 
        /// long periods, longer than 50ms or so, depending on how long the container is in time.
        /// </summary> 
        ushort[] GetReadOnlyReferenceToValue();

        /// <summary>
        /// Returns a lock released by Dispose. Use it in a using block around access through
        /// GetReferenceToValue, and keep it brief, since producers block while it is held.
        /// </summary>
        System.IDisposable GetLock();

        /// <summary>
        /// When this is called, the <c>ValueChanged</c> event will fire.
        /// </summary>
        void ValueHasBeenChanged();

        /// <summary>
        /// Clears out data in the internal data array. Call this when
        /// no trace is desired.
        /// </summary>
        void Clear();
            
        /// <summary>
        /// Used to inform clients of the Value waveform property has changed.
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Used to inform clients of the Dimensions property has changed.
        /// </summary>
        event EventHandler DimensionsChanged;

        /// <summary>
        /// Used to inform clients of the waveform  has been recalled
        /// </summary>
        event EventHandler Recalled;
    }
}
