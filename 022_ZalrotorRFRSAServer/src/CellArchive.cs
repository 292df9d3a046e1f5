using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Archive of Cell Collections stored using Xml.  Supports save and recall of a collection
    /// of cells.  Provides necessary interfaces for writing Cells, Cell Collections, and individual
    /// data items for a cell.  May be used to save a complete Instrument State or a subset, such
    /// as a single instrument or application.  Also supports partial save/restore which allow
    /// archiving of very large instrument states in pieces (Instrument States, for example, may
    /// contain very large binary cells, such as Traces or Images.
    /// </summary>
    public class CellArchive : XmlArchive
    {
        #region Constants

        /// <summary>
        /// Element and attribute names written to the archive; changing them breaks reading of
        /// existing archives.
        /// </summary>
        private const string m_cellsElement = "Internal";
        private const string m_cellNameAttribute = "pid";
        private const string m_cellLongNameAttribute = "name";
        private const string m_cellUnitsAttribute = "units";
        private const string m_cellCollectionAttribute = "collection";
        private const string m_collectionCellCollectionElement = "Items";

        #endregion

        #region Fields

        private bool m_defaultArchive;
        private string m_cellTypeFound;
        private bool m_saving;
        private bool m_restoring;
        private SaveSubset m_saveSubset;

        /// <summary>
        /// Writer depths recorded at each start element so the matching end can verify the nesting;
        /// only checked when m_textWriterEx is present.
        /// </summary>
        private int m_startCellsDepth;
        private Stack m_startCellDepth;
        private Stack m_startCollectionCellCollectionDepth;

        #endregion

        #region Constructors

        public CellArchive()
            : base()
        {
            Initialize();
        }

        public CellArchive(XmlReader reader)
            : base()
        {
            Initialize();
            SetReader(reader);
        }

        public CellArchive(XmlWriter writer)
            : base()
        {
            Initialize();
            SetWriter(writer);
        }

        #endregion

        #region Properties

        public bool DefaultArchive
        {
            get { return m_defaultArchive; }
            set { m_defaultArchive = value; }
        }

        #endregion

        #region Public Methods

        #region Save

        /// <summary>
        /// Saves a cell (with a complete tree of subordinate cell(s) and all subordinate data values
        /// to an XmlWriter.  After calling this function, it is advisable to set the underlying
        /// XmlWriter to null.
        /// </summary>
        /// <param name="writer">An XmlWriter for an archive in which to save the Cell and its data
        /// values.</param>
        /// <param name="cell">The cell to be saved.</param>
        public void SaveCells(XmlWriter writer, Cell cell, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
        {
            // The writer is always detached afterwards, even if a cell save throws.
            SetWriter(writer);
            try
            {
                WriteStartCells();
                cell.Save(this, saveWhat);
                cell.EndSave(this);
                WriteEndCells();
            }
            finally
            {
                SetWriter(null);
            }
        }

        /// <summary>
        /// Starts the save process by writing "Cells" element.  Intended for use by the ISDB save.
        /// </summary>
        /// <param name="writer">The Xml Writer to use for the save.</param>
        public void StartSaveCells(XmlWriter writer, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
        {
            // Saving is split into start, per-cell and end calls. m_saving and the writer are
            // cleared here only if starting fails, so SaveCells and EndSaveCells afterwards write
            // to the same writer.
            try
            {
                m_saving = true;
                m_saveSubset = saveWhat;
                SetWriter(writer);
                WriteStartCells();
            }
            catch
            {
                m_saving = false;
                SetWriter(null);
                throw;
            }
        }

        /// <summary>
        /// A failing call clears m_saving and the writer, ending the started sequence.
        /// </summary>
        public void SaveCells(Cell cell)
        {
            try
            {
                if (m_saving)
                    cell.Save(this, m_saveSubset);
            }
            catch
            {
                m_saving = false;
                SetWriter(null);
                throw;
            }
        }

        public void EndSaveCells()
        {
            try
            {
                if (m_saving)
                {
                    m_saving = false;
                    WriteEndCells();
                }
            }
            finally
            {
                SetWriter(null);
            }
        }

        /// <summary>
        /// Collections are tagged with collection="t" instead of a long name; the reader uses that
        /// attribute to decide whether to descend.
        /// </summary>
        public void WriteStartCell(Cell cell, params StringTuple[] additionalAttributes)
        {
            if (m_textWriterEx != null)
                m_startCellDepth.Push(m_textWriterEx.Depth);
            m_writer.WriteStartElement(cell.CellTypeName);
            m_writer.WriteAttributeString(m_cellNameAttribute, cell.Name);

            if (additionalAttributes != null)
            {
                foreach (StringTuple attribute in additionalAttributes)
                {
                    m_writer.WriteAttributeString(attribute.Str1, attribute.Str2);
                }
            }

            if (cell.IsCollection)
                m_writer.WriteAttributeString(m_cellCollectionAttribute, "t");
            else if (cell.LongName != null)
                m_writer.WriteAttributeString(Cell.LongNameAttributeName, cell.LongName);
        }

        /// <summary>
        /// The depth after closing must equal the depth pushed at the start, otherwise the save is
        /// reported as mismatched.
        /// </summary>
        public void WriteEndCell()
        {
            m_writer.WriteEndElement();
            if (m_textWriterEx != null)
            {
                int startDepth = (int)m_startCellDepth.Pop();
                if (startDepth != m_textWriterEx.Depth)
                    ThrowSaveError("Mismatched EndCell");
            }
        }

        public void WriteStartCollectionCellCollection()
        {
            if (m_textWriterEx != null)
                m_startCollectionCellCollectionDepth.Push(m_textWriterEx.Depth);
            m_writer.WriteStartElement(m_collectionCellCollectionElement);
        }

        public void WriteEndCollectionCellCollection()
        {
            m_writer.WriteEndElement();
            if (m_textWriterEx != null)
            {
                int startDepth = (int)m_startCollectionCellCollectionDepth.Pop();
                if (startDepth != m_textWriterEx.Depth)
                    ThrowSaveError("Mismatched EndCollectionCellCollection");
            }
        }

        #endregion

        #region Restore

        /// <summary>
		/// Restores a cell (with a complete tree of subordinate cell(s) and all subordinate data values
		/// from an XmlReader.  After calling this function, it is advisable to set the underlying
		/// XmlReader to null.
		/// </summary>
		/// <param name="reader">An XmlReader for an archive from which to restore the Cell and its data
		/// values.  If null, then the default value is restored.</param>
		/// <param name="cell">The cell into which to restore data.</param>
		/// <returns>True if the cell was found in the archive and restored.  False otherwise.</returns>
		public bool RestoreCell(XmlReader reader, Cell cell, FindSpec findSpec, SaveSubset restoreWhat)
		{
            // A null reader means restore defaults: the cell takes its default values and the call
            // reports success without reading anything.
            bool result = false;
            try
            {
                cell.ISDB.RestoreInProgress = restoreWhat;
                if (reader == null)
                {
                    cell.ISDB.Defaulting = true;
                    cell.MakeDefaultCurrent();
                    result = true;
                }
                else
                {
                    SetReader(reader);
                    BeginRestore();
                    result = RestoreACell(findSpec, cell, restoreWhat);
                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a restore error; the reader is still detached by the
                // finally.
                ThrowRestoreError(e);
            }
            finally
            {
                SetReader(null);
            }
            return result;
        }

        /// <summary>
        /// Repeated calls while a restore is open are ignored. A null reader is allowed and makes
        /// each later RestoreCell apply defaults.
        /// </summary>
        public bool StartRestoreCell(XmlReader reader, SaveSubset restoreWhat)
        {
            if (!m_restoring)
            {
                m_restoring = true;
                m_saveSubset = restoreWhat;
                SetReader(reader);
                if (m_reader != null)
                {
                    try
                    {
                        BeginRestore();
                    }
                    catch (Exception e)
                    {
                        m_restoring = false;
                        SetReader(null);
                        ThrowRestoreError(e);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns false without reading when no restore has been started; on an error the sequence
        /// is ended before rethrowing.
        /// </summary>
        public bool RestoreCell(Cell cell, FindSpec findSpec)
        {
            bool result = false;
            try
            {
                if (m_restoring)
                {
                    if (m_reader == null)
                    {
                        cell.MakeDefaultCurrent();
                        result = true;
                    }
                    else
                    {
                        result = RestoreACell(findSpec, cell, m_saveSubset);
                    }
                }
            }
            catch (Exception e)
            {
                m_restoring = false;
                SetReader(null);
                ThrowRestoreError(e);
            }

            return result;
        }

        public void EndRestoreCell()
        {
            m_restoring = false;
            SetReader(null);
        }

        public bool ReadStartCell(out string cellType, out string cellName)
        {
            string additionalAttributeValue;
            return ReadStartCell(out cellType, out cellName, null, out additionalAttributeValue);
        }

        /// <summary>
        /// Skips non-cell nodes until an element carrying the pid attribute is found; stops with
        /// false at the end of an Items collection or end of input.
        /// </summary>
        public bool ReadStartCell(out string cellType, out string cellName,
            string additionalAttributeName, out string additionalAttributeValue)
        {
            bool result = false;
            cellName = cellType = additionalAttributeValue = string.Empty;

            while (true)
            {
                m_reader.MoveToContent();
                if (AtEndElement(m_collectionCellCollectionElement) || m_reader.NodeType == System.Xml.XmlNodeType.None)
                    break;

                if ((cellName = m_reader.GetAttribute(m_cellNameAttribute)) != null)
                {
                    cellType = m_reader.Name;
                    if (additionalAttributeName != null)
                        additionalAttributeValue = m_reader.GetAttribute(additionalAttributeName);
                    m_reader.MoveToElement();
                    result = true;
                    break;
                }

                m_reader.Skip();
            }

            return result;
        }

        /// <summary>
        /// Skip to 'CellCollection' element.
        /// </summary>
        public bool SkipToCollectionCellCollection()
        {
            // Returns true only when positioned inside a non-empty Items element at its first
            // child cell; an empty Items is skipped so later reads start after it.
            bool cell = false;

            while (true)
            {
                if (AtElement(m_collectionCellCollectionElement))
                {
                    m_reader.MoveToContent();
                    // If this is an empty element, then we will skip to the end of the element, so that we
                    // are positioned properly for subsequent restores.
                    if (m_reader.IsEmptyElement)
                    {
                        m_reader.Skip();
                        break;
                    }
                    else
                    {
                        int depth = m_reader.Depth;

                        m_reader.ReadStartElement();
                        m_reader.MoveToContent();
                        if (m_reader.Depth > depth)
                        {
                            // entering cell collection
                            cell = true;
                            break;
                        }
                        else if (m_reader.Depth < depth)
                        {
                            // exiting cell collection
                            break;
                        }
                        else
                            continue;
                    }
                }

                if (m_reader.NodeType == XmlNodeType.None)
                    break;
                else
                {
                    m_reader.Read();
                    m_reader.MoveToContent();
                }
            }

            return cell;
        }

        #endregion

        #endregion

        #region Private Methods

        #region All

        private void Initialize()
        {
            m_saving = false;
            m_restoring = false;

            m_startCellDepth = new Stack();
            m_startCollectionCellCollectionDepth = new Stack();
        }

        #endregion

        #region Save

        private void WriteStartCells()
        {
            if (m_textWriterEx != null)
                m_startCellsDepth = m_textWriterEx.Depth;
            this.m_writer.WriteStartElement(m_cellsElement);
        }

        private void WriteEndCells()
        {
            m_writer.WriteEndElement();
            if (m_textWriterEx != null && m_startCellsDepth != m_textWriterEx.Depth)
                ThrowSaveError("Mismatched EndCells");
        }
        #endregion

        #region Restore

        private bool SkipToCells()
        {
            m_reader.MoveToContent();
            if (SkipToElement(m_cellsElement))
            {
                m_reader.MoveToContent();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Find a cell in an archive given a find specification.
        /// </summary>
        /// <param name="findSpec">A find specification.</param>
        /// <returns>True is the specific cell is found.  False otherwise.</returns>
        private bool FindElement(FindSpec findSpec)
        {
            string basePath = FindSpec.PathSeparator;
            return FindElement(findSpec, ref basePath);
        }

        /// <summary>
        /// Walks sibling cells at one level, descending into collections recursively; path is built
        /// up as "/a/b/" so a match requires both the exact parent path and name.
        /// </summary>
        private bool FindElement(FindSpec findSpec, ref string basePath)
        {
            m_reader.MoveToContent();
            if (m_reader.NodeType != XmlNodeType.Element || m_reader.GetAttribute(m_cellNameAttribute) == null)
                ThrowRestoreError("Reader not positioned at a cell element");

            bool result = false;
            string path = string.Empty;

            while (true)
            {
                result = MatchNames(findSpec, basePath, ref path);
                if (result)
                    break;

                // If the element is not a collection element, then skip to next element.
                if (m_reader.GetAttribute(m_cellCollectionAttribute) == null)
                {
                    // If at the end element of the collection, then return the null cell.
                    if (AtEndElement(m_collectionCellCollectionElement))
                    {
                        // Not found at this level: the Items element and the enclosing collection
                        // cell are both closed so the caller continues at its own siblings.
                        m_reader.ReadEndElement();   // Exit the collection.
                        m_reader.ReadEndElement();   // Exit the cell.
                        break;
                    }
                    else if (AtEndElement(m_cellsElement) || m_reader.NodeType == XmlNodeType.None)
                        break;

                    m_reader.MoveToElement();
                    m_reader.Skip();
                }
                else
                {
                    m_reader.ReadStartElement();
                    if (SkipToElement(m_collectionCellCollectionElement))
                    {
                        // If the collection contains no cell, we need to ReadEndElement twice.
                        // Once for the cellCollection and once for the cell.
                        if (m_reader.IsEmptyElement)
                        {
                            // An empty Items has no end tag, so Read passes it and only the owning
                            // cell's end tag needs reading.
                            m_reader.Read();
                            m_reader.ReadEndElement();
                        }
                        else
                        {
                            m_reader.ReadStartElement();
                            m_reader.MoveToContent();

                            // Check the collection element.
                            result = FindElement(findSpec, ref path);
                            if (result)
                                break;
                        }
                    }
                }
            }
            return result;
        }

        private bool MatchNames(FindSpec findSpec, string basePath, ref string path)
        {
            bool result = false;
            m_reader.MoveToContent();
            string name;
            string cellType = m_reader.Name;
            if (m_reader.NodeType == XmlNodeType.Element)
            {
                if ((name = m_reader.GetAttribute(m_cellNameAttribute)) != null)
                {
                    // The path for children is extended even when this cell does not match, so
                    // recursion into it searches the right level; e.g. base "/" and name "A" give
                    // "/A/".
                    path = basePath + name + FindSpec.PathSeparator;
                    if (findSpec.Path == basePath && findSpec.Name == name)
                    {
                        m_cellTypeFound = cellType;
                        result = true;
                    }
                }
            }

            return result;
        }

        private void BeginRestore()
        {
            if (SkipToCells())
            {
                m_reader.ReadStartElement();
                m_reader.MoveToContent();
            }
        }

        private bool RestoreACell(FindSpec findSpec, Cell cell, SaveSubset restoreWhat)
        {
            // Find the cell.
            bool result = false;
            // Keeps searching until the closing Internal element, since each FindElement call
            // covers one top-level cell subtree.
            while (m_reader.NodeType != XmlNodeType.EndElement && m_reader.Name != m_cellsElement)
            {
                result = FindElement(findSpec);
                if (result)
                    break;
            }

            if (result)
            {
                if (cell != null)
                {
                    // The element name recorded during the match must equal the cell's type,
                    // otherwise restoring into it is refused.
                    if (cell.CellTypeName != m_cellTypeFound)
                        ThrowRestoreError("Cell found in archive does not match type of cell to be restored");

                    // The reader is moved past the start tag so the cell's own Restore starts at
                    // its first child.
                    m_reader.ReadStartElement();   // Get past start tag for cell.
                    m_reader.MoveToContent();
                    cell.Restore(this, restoreWhat);
                }
            }

            return result;
        }
        #endregion

        #endregion
    }
}
