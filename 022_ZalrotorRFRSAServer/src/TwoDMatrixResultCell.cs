/*
 * Holds a row-major matrix of ushort values as a trace result cell in the instrument state
 * database. Reads and writes run inside implicit database transactions. Changes are signalled
 * through change reasons, which map to the ValueChanged, DimensionsChanged and Recalled events.
 * Dimensions come before values: SetValue requires exactly rows × columns elements. Save writes
 * the base state, the derived parameters, the row count, the point count, and then one BinHex Row
 * element per row. Restore reads the same sequence back and checks the dimensions before filling
 * the buffer.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using System.Text;
using System.Xml;

namespace Zalrotor.RF.RSA.Server
{
  #region TwoDMatrixResultCell
  /// <summary>
  /// Result cell for two dimensional ushort arrays.
  /// </summary>
  public class TwoDMatrixResultCell : SavableTraceCell, ITwoDMatrixResult
  {
    /// <summary>
    /// Bytes per ushort element, used to size the row buffer and the BinHex byte counts.
    /// </summary>
    const int sizeOfShort = 2;

    #region Construction/Destruction
    public TwoDMatrixResultCell(InstrumentStateDatabase db, string name, ISavableTraceParameters trace)
      :
      base(db, name, trace, null)
    {
      // Starts as a 0 × 0 matrix, so m_value stays a zero-length array.
      Initialize(0, 0);
    }

    public TwoDMatrixResultCell(InstrumentStateDatabase db, string name, ISavableTraceParameters trace, int rowCount, int columnCount)
      :
      base(db, name, trace, null)
    {
      Initialize(rowCount, columnCount);
    }

    /// <summary>
    /// Hook that lets derived classes write their own parameters between the base state and the
    /// matrix data. RestoreParameters reads them back at the same point, so the two must stay in
    /// step.
    /// </summary>
    protected virtual void SaveParameters(CellArchive archive, SaveSubset saveWhat)
    {
    }

    protected virtual void RestoreParameters(CellArchive archive, SaveSubset restoreWhat)
    {
    }
    #endregion

    #region ResultCellBase Overrides
    public override void Save(CellArchive archive, SaveSubset saveWhat)
    {
      base.Save(archive, saveWhat);
      // save the derive trace parameters [save as is moves this up the list protect against changes (this list on restore is used to determining the cell type and constructing accordingly.
      // The save as operation will change these.
      SaveParameters(archive, saveWhat);

      // Restore derives the column count as Count / NumRows; for example, 3 rows and 12 points
      // give 4 columns.
      archive.Writer.WriteElementString(s_rowCountElementName, XmlConvert.ToString(m_rowCount));
      archive.Writer.WriteElementString(s_numPointsElementName, XmlConvert.ToString(m_value.Length));

      int numPoints = m_value.Length;
      int valueIndex = 0;
      int itemsPerRow = m_columnCount;
      // One row of bytes, reused for every row; 4 columns give an 8-byte buffer.
      byte[] oneRow = new byte[itemsPerRow * sizeOfShort];

      archive.Writer.WriteStartElement(s_rowsElementName);
      while (numPoints > 0)
      {
        // Despite its name, this counts elements, not bytes: a full row, or the remainder for a
        // short final chunk. With zero columns it is 0, and the break prevents an endless loop.
        int bytes = numPoints < itemsPerRow ? numPoints : itemsPerRow;
        if (bytes == 0)
          break;

        archive.Writer.WriteStartElement(s_rowElementName);

        // copy the m_value values into the row
        for (int i = 0; i < bytes; i++)
        {
          // BitConverter yields the element's two bytes in machine byte order, and Restore decodes
          // them with BitConverter.ToUInt16 in that same order.
          byte[] tmp = System.BitConverter.GetBytes(m_value[valueIndex + i]);
          for (int j = 0; j < tmp.Length; j++)
            oneRow[i * sizeOfShort + j] = tmp[j];
        }
        archive.Writer.WriteBinHex(oneRow, 0, bytes * sizeOfShort);

        archive.Writer.WriteEndElement();

        numPoints -= bytes;
        valueIndex += bytes;
      }

      archive.Writer.WriteEndElement();
    }

    public override void Restore(CellArchive archive, SaveSubset restoreWhat)
    {
      // Restore needs XmlTextReader for ReadElementContentAsBinHex; with any other reader it
      // returns before reading anything, and the cell is left unchanged.
      XmlTextReader xmlWriter = archive.Reader as System.Xml.XmlTextReader;
      if (xmlWriter == null)
        return;

      base.Restore(archive, restoreWhat);
      RestoreParameters(archive, restoreWhat);

      // Restore the rows and columns first
      int rows = XmlConvert.ToInt32(archive.Reader.ReadElementString(s_rowCountElementName));
      int points = XmlConvert.ToInt32(archive.Reader.ReadElementString(s_numPointsElementName));
      // Rejects negative counts, points without rows, and points that do not split evenly into
      // rows; for example, 3 rows with 10 points throws.
      if (rows < 0 || points < 0 || (rows == 0 ? points != 0 : points % rows != 0))
        throw new XmlException("invalid trace dimensions");
      int columns = (rows == 0) ? 0 : points / rows;
      // Ensures columns × sizeOfShort still fits in an int when the row buffer is allocated.
      if (columns > int.MaxValue / sizeOfShort)
        throw new XmlException("invalid trace dimensions");
      ChangeReason cReason = ChangeReason.NoChange;
      // DimensionsChanged (Change19) is raised only when the restored shape differs from the
      // current one.
      if (SetDimensionsInternal(rows, columns) != SetVal.SameValue)
        cReason = ChangeReason.Change19;

      archive.Reader.MoveToContent();
      // An empty Rows element has no end tag, so its emptiness is checked before ReadStartElement
      // and the final ReadEndElement is skipped.
      bool rowsEmpty = archive.Reader.IsEmptyElement;
      archive.Reader.ReadStartElement(s_rowsElementName);

      int numPoints = points;
      int valueIndex = 0;
      int itemsPerRow = m_columnCount;
      byte[] oneRow = new byte[itemsPerRow * sizeOfShort];

      while (numPoints > 0)
      {
        int bytes = numPoints < itemsPerRow ? numPoints : itemsPerRow;

        // A short read stops the loop, and any elements not yet filled keep whatever the buffer
        // already held.
        int readBytes = xmlWriter.ReadElementContentAsBinHex(oneRow, 0, bytes * sizeOfShort);
        if (readBytes != (bytes * sizeOfShort))
          break;

        // copy the row into the m_value values
        for (int i = 0; i < bytes; i++)
        {
          m_value[valueIndex + i] = BitConverter.ToUInt16(oneRow, i * sizeOfShort);
        }

        numPoints -= bytes;
        valueIndex += bytes;
        // ReadElementContentAsBinHex moves past the Row element only after it returns 0, so this
        // second call finishes the row and the next pass starts on the following Row.
        xmlWriter.ReadElementContentAsBinHex(oneRow, 0, bytes * sizeOfShort);
      }

      if (!rowsEmpty)
        archive.Reader.ReadEndElement();

      // Every completed restore raises ValueChanged and Change18 (Recalled), plus Change19 if the
      // dimensions changed.
      cReason |= ChangeReason.ValueChanged | ChangeReason.Change18;
      Changed(cReason);
    }
    #endregion

    #region ITwoDMatrixResult Members
    public void GetDimensions(out int rowCount, out int columnCount)
    {
      using (ISDB.BeginImplicitTransaction())
      {
        rowCount = m_rowCount;
        columnCount = m_columnCount;
      }
    }

    /// <summary>
    /// Returns SameValue and raises no event when both counts already match; otherwise Change19
    /// notifies DimensionsChanged listeners.
    /// </summary>
    public SetVal SetDimensions(int rowCount, int columnCount)
    {
      SetVal ret;
      CheckForLock();
      using (ISDB.BeginImplicitTransaction())
      {
        ret = SetDimensionsInternal(rowCount, columnCount);
        if (ret != SetVal.SameValue)
          Changed(ChangeReason.Change19);
      }
      return ret;
    }

    public SetVal SetValue(ushort[] val)
    {
      using (ISDB.BeginImplicitTransaction())
      {
        // The array length must equal the current rows × columns; for example, a 2 × 3 matrix
        // needs 6 values. The method returns Success even when ReadOnly blocks the copy.
        if (val.Length != (m_rowCount * m_columnCount))
          throw new ArgumentException("must setup dimensions first");
        if (ReadOnly == false)
        {
          if (val.Length != m_value.Length)
            m_value = new ushort[val.Length];
          val.CopyTo(m_value, 0);
          Changed(ChangeReason.ValueChanged);
        }
      }
      return SetVal.Success;
    }

    public SetVal SetElement(int row, int column, ushort val)
    {
      SetVal ret;
      CheckForLock();
      using (ISDB.BeginImplicitTransaction())
      {
        // Bounds are checked before indexing, so a bad row or column throws ArgumentException
        // rather than touching the wrong element.
        if (ValidDimensions(row, column) == false)
          throw (new ArgumentException("element dimensions invalid"));

        ret = SetVal.SameValue;
        int index = GetIndex(row, column);
        // An unchanged value returns SameValue and raises no ValueChanged event.
        if (m_value[index] != val)
        {
          m_value[index] = val;
          Changed(ChangeReason.ValueChanged);
          ret = SetVal.Success;
        }
      }
      return ret;
    }

    /// <summary>
    /// Returns a copy, so later changes to the cell do not show in the returned array.
    /// </summary>
    public ushort[] GetValue()
    {
      ushort[] val;
      using (ISDB.BeginImplicitTransaction())
      {
        val = new ushort[m_value.Length];
        m_value.CopyTo(val, 0);
      }
      return val;
    }

    /// <summary>
    /// The caller supplies an array of exactly the element count, which avoids allocating a new
    /// one.
    /// </summary>
    public void GetValue(ref ushort[] val)
    {
      using (ISDB.BeginImplicitTransaction())
      {
        if (val.Length != m_value.Length)
          throw new ArgumentException("array sizes are not equal");
        m_value.CopyTo(val, 0);
      }
    }

    /// <summary>
    /// Returns the live buffer, or null when the trace is from a file, frozen in view, or otherwise
    /// read-only. Writes through this buffer raise no event until ValueHasBeenChanged is called.
    /// </summary>
    public ushort[] GetReferenceToValue()
    {
      CheckForLock();
      return ReadOnly ? null : m_value;
    }

    /// <summary>
    /// Returns the same live array whatever the ReadOnly state. The array is replaced when a
    /// dimension change alters the element count.
    /// </summary>
    public ushort[] GetReadOnlyReferenceToValue()
    {
      CheckForLock();
      return m_value;
    }

    public ushort GetElement(int row, int column)
    {
      ushort ret;
      using (ISDB.BeginImplicitTransaction())
      {
        if (ValidDimensions(row, column) == false)
          throw new ArgumentException("element dimensions out of range");
        ret = m_value[GetIndex(row, column)];
      }
      return ret;
    }

    /// <summary>
    /// Returns an explicit database transaction; the caller ends it by disposing it.
    /// </summary>
    public IDisposable GetLock()
    {
      return ISDB.BeginTransaction();
    }

    public virtual void ValueHasBeenChanged()
    {
      using (ISDB.BeginImplicitTransaction())
      {
        Changed(ChangeReason.ValueChanged);
      }
    }

    /// <summary>
    /// Zeroes every element but keeps the dimensions; nothing happens while the cell is read-only.
    /// </summary>
    public void Clear()
    {
      using (ISDB.BeginImplicitTransaction())
      {
        if (ReadOnly == false)
        {
          for (int x = 0; x < m_value.Length; x++)
            m_value[x] = 0;
          Changed(ChangeReason.ValueChanged);
        }
      }
    }

    /// <summary>
    /// Each event is bound to one change reason: ValueChanged, Change19 for dimensions, and
    /// Change18 for a restore.
    /// </summary>
    public event EventHandler ValueChanged
    {
      add { addEvent(value, ChangeReason.ValueChanged); }
      remove { removeEvent(value, ChangeReason.ValueChanged); }
    }
    public event EventHandler DimensionsChanged
    {
      add { addEvent(value, ChangeReason.Change19); }
      remove { removeEvent(value, ChangeReason.Change19); }
    }
    public event EventHandler Recalled
    {
      add { addEvent(value, ChangeReason.Change18); }
      remove { removeEvent(value, ChangeReason.Change18); }
    }

    #endregion

    #region Protected methods
    protected bool ValidDimensions(int row, int column)
    {
      return ((row >= 0 && row < m_rowCount) && (column >= 0) && column < m_columnCount);
    }

    /// <summary>
    /// Row-major: with 3 columns, row 1 and column 2 give index 5.
    /// </summary>
    protected int GetIndex(int row, int column)
    {
      return row * m_columnCount + column;
    }

    /// <summary>
    /// Inverse of GetIndex: index 5 with 3 columns gives row 1 and column 2. Zero columns causes a
    /// divide by zero.
    /// </summary>
    protected void GetRowAndColumnForIndex(int index, out int row, out int col)
    {
      row = index / m_columnCount;
      col = index - (row * m_columnCount);
    }

    /// <summary>
    /// Called in the restore operation to see if restoration for the derived trace parameters should
    /// be terminated.
    /// </summary>
    /// <param name="archive">capture systems cell archive</param>
    /// <returns>Yes or NO</returns>
    protected bool EndOfDerivedParameterRecall(CellArchive archive)
    {
      // First element written is the row count
      if (archive.Reader.Name == s_rowCountElementName)
        return true;
      return false;
    }
    #endregion

    #region Private methods
    private enum changeReason
    {
      ValueChanged = 2,
      DimensionsChanged = 0x800000,
      Recalled = 0x400000,
    }

    private void Initialize(int rows, int columns)
    {
      m_cellType = s_saveType;
      SetDimensionsInternal(rows, columns);
    }

    private bool IsLocked()
    {
      return (ISDB.TransactionActive);
    }

    private void CheckForLock()
    {
    }

    /// <summary>
    /// Returns Success if either count changed. The buffer is reallocated only when the total size
    /// changes, so reshaping 2 × 3 to 3 × 2 keeps the six values, now read in new positions.
    /// </summary>
    private SetVal SetDimensionsInternal(int rowCount, int columnCount)
    {
      SetVal ret = SetVal.SameValue;
      if (m_rowCount != rowCount)
      {
        m_rowCount = rowCount;
        ret = SetVal.Success;
      }
      if (m_columnCount != columnCount)
      {
        m_columnCount = columnCount;
        ret = SetVal.Success;
      }

      // now see if the can make the result
      int newSize = m_rowCount * m_columnCount;
      if (m_value.Length != newSize)
        m_value = new ushort[newSize];
      return ret;
    }
    #endregion

    #region data members
    const string s_saveType = "TwoDMatrix";
    const string s_rowCountElementName = "NumRows";
    const string s_numPointsElementName = "Count";
    const string s_rowsElementName = "Rows";
    const string s_rowElementName = "Row";
    /// <summary>
    /// m_value is row-major, and every path that resizes it keeps its length equal to m_rowCount ×
    /// m_columnCount.
    /// </summary>
    int m_rowCount;
    int m_columnCount;
    ushort[] m_value = new ushort[0];
    #endregion
  }
  #endregion
}
