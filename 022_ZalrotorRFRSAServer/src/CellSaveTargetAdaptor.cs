using System.Xml;
using System;
using SA=Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Wraps a Cell so restores merge inside a database transaction and end with Touch, instead of
    /// the Cell's own blind restore.
    /// </summary>
    public class CellSaveTargetAdaptor : SA.ISaveTarget, IDisposable
    {
        #region Member Variables

        /// <summary>
        /// The cell we're wrapping 
        /// </summary>
        private Cell m_cell;

        /// <summary>
        /// The archive we're using for saving/restoring
        /// </summary>
        private CellArchive m_archive;

        // Cell Implements ISaveTarget already, but all this does is
        // perform a blind restore (i.e. overwrite what currently
        // exists).  We don't want this.  In general, we want to merge
        // what is being restored with what's already there.  To do 
        // this, we wrap the cell, performing any restore actions in
        // the following way: 
        //  - wrap all restores in an ISDB transaction
        //  - restore using the CellArchive class like normal 
        //  - perform a Touch() after the restore is performed
        // Note that the order of these steps is important, so don't
        // change order unless you have to.  

        // This is the database associated with the cell
        private SA.IStateDatabase m_db;

        #endregion MemberVariables
        
        #region Constructors
        /// <summary>
        /// Construct a new cell save target
        /// </summary>
        /// <param name="cell">  The cell to associate the save target with </param>
        public CellSaveTargetAdaptor(Cell cell)
        {
            m_db = cell.ISDB;
            m_cell = cell;
            m_archive = new CellArchive();
        }

        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Accessor for cell (the cell that this adaptor is managing) 
        /// </summary>
        public Cell EnclosedCell
        {
            get
            {
                return m_cell;
            }
        }

        #endregion Public Properties

        #region ISaveTarget Implementation 
        /// <summary>
        /// A restore operation for the cell, implimenting ISaveTarget
        /// </summary>
        public void Restore(XmlReader reader, SA.SaveSubset restoreWhat)
        {
            FindSpec cellFindSpec = new FindSpec(FindSpec.PathSeparator, m_cell.Name);

            // Touch runs inside the transaction so change notification sees the complete restored
            // state.
            using (m_db.BeginTransaction())
            {
                m_archive.RestoreCell(reader, m_cell, cellFindSpec, restoreWhat);
                m_cell.Touch();
            }
        }

        /// <summary>
        /// Save operation for a cell,impliments ISaveTarget
        /// </summary>
        public void Save(XmlWriter writer, SA.SaveSubset saveWhat)
        {
            m_archive.SaveCells(writer, m_cell, saveWhat);
        }

        /// <summary>
        /// Default operation for cell
        /// </summary>
        /// <param name="defaultWhat"></param>
        public void Default(SA.SaveSubset defaultWhat)
        {
            // Defaults are a restore with no reader; the archive decides what a null reader means.
            Restore(null, defaultWhat);
        }
        #endregion ISaveTarget Implementation

        #region IDisposable Implementation (calls Cell's disposing)
        /// <summary>
        /// Disposes the enclosed cell
        /// </summary>
        public void Dispose()
        {
            m_cell.Dispose();
        }
        #endregion IDisposable Implementation (calls Cell's disposing)
    }

}
