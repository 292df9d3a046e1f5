using System;
using System.Collections;
using System.IO;
using System.Xml;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The <see cref="PluginArchive"/> implementation for the 
    /// <see cref="PluginComponent"/> objects.  Used for Saving and Restoring
    /// hardware configurations.
    /// </summary>
    public class SourcesPluginTempArchive : ComponentPluginTempArchive
    {
        #region Construction

        /// <summary>
        /// Default Constructor
        /// </summary>
        public SourcesPluginTempArchive()
        {
        }

        #endregion

        /// <summary>
        /// The element that is being encoded.
        /// </summary>
        public static string SourcesElementName
        {
            get { return s_rootElement; }
        }

        #region ComponentPluginTempArchive Overrides


        /// <summary>
        /// Will create a new Component XML element in an archive.
        /// This specifies the element name that will be created
        /// when a <see cref="PluginComponent"/> does a start
        /// write to the <see cref="PluginArchive"/>.
        /// </summary>
        public override string ComponentsElement
        {
            get { return s_rootElement;}
        }

        /// <summary>
        /// The XML element which will be written as the this <see cref="PluginComponent"/>'s Root
        /// element.
        /// </summary>
        public override string ComponentElement
        {
            get { return s_sourceElement; }
        }

        /// <summary>
        /// The XML attribute in the Root Element(ComponentElement
        /// which specifies what the Component's Type Essence is.  Used
        /// to initialize the Component before loading down settings.
        /// </summary>
        public override string ComponentElementNameAttribute
        {
            get { return s_sourceElementNameAttribute; }
        }

        #endregion

        #region Saving and Restoring list of sources

        /// <summary>
        /// Save the collection of sources
        /// </summary>
        /// <param name="analysisId">The Analysis ID the operation is executed on.</param>
        /// <param name="sources">The collection of sources to save</param>
        /// <param name="saveWhat">
        /// Whether or not we should save the shared or local copy of the source.
        /// </param>
        public void SaveSources(Identifier analysisId, IAcquisitionSourceInternal[] sources, SaveSubset saveWhat)
        {
            // Need to read from the current state stream
            // and must write to our temp stream. So get both streams.
            Stream inStream = this.GetMainStreamCopy();
            // The output stream is obtained only after the input copy, so the existing archive
            // contents can still be read while the replacement is written.
            Stream outStream = this.GetMainStream(false);

            // Setup our writer and build our "sources" element.
            this.m_writer = this.GetWriter(outStream);
            // The root element is opened before the try so the finally block always has a matching
            // element to close, even when saving a source throws.
            this.WriteStartRootElement();

            try
            {
                if (inStream == null)
                {
                    // no source information to merge
                    this.SaveSourcesWithoutInputStream(analysisId, sources, saveWhat);
                }
                else
                {
                    // We also have information for our sources in the 
                    // inhereted engine state. So we merge the two data sets.
                    XmlTextReader reader = new XmlTextReader(inStream);
                    // Whitespace nodes are dropped so ReadStartComponent and MoveToContent land
                    // directly on the next element.
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    this.m_reader = reader;
                    // Positions the reader on the root element so its depth can be recorded as the
                    // starting depth for the merge.
                    this.m_reader.MoveToContent();

                    this.SaveSourcesUsingInputStream(analysisId, sources, saveWhat);
                }
            }
            finally
            {
                // Closing the root, flushing and closing both streams happen on every path, so a
                // failed save still leaves a well-formed "Sources" element behind.
                this.WriteEndRootElement();
                m_writer.Flush();
                Close(outStream);
                // inStream may be null here when there was no archive to merge.
                Close(inStream);
            }
        }

        /// <summary>
        /// Save a source instance.
        /// </summary>
        /// <param name="analysisId">The Analysis ID the operation is executed on.</param>
        /// <param name="source">The source to save</param>
        /// <param name="saveWhat">
        /// Whether or not we should save the shared or local copy of the source.
        /// </param>
        public void SaveSourceInstance(Identifier analysisId, IAcquisitionSourceInternal source, SaveSubset saveWhat)
        {
            SaveSources(analysisId, new IAcquisitionSourceInternal[] { source }, saveWhat);
        }

        /// <summary>
        /// Restore the collection of sources
        /// </summary>
        /// <param name="analysisId">The Analysis ID the operation is executed on.</param>
        /// <param name="sources">The collection of sources to restore</param>
        /// <param name="restoreWhat">
        /// Whether or not we should restore the shared or local copy of the source.
        /// </param>
        public void RestoreSources(Identifier analysisId, IAcquisitionSourceInternal[] sources, SaveSubset restoreWhat)
        {
            // For source restores we are always being driven from the main engine
            // database. If the value is missing from the archive we assume the
            // source is to be defaulted.
            Stream inStream = this.GetMainStream(true);
            // An empty archive means nothing was ever saved, so every requested source is set to
            // its defaults.
            if (inStream.Length == 0)
            {
                // no source information to merge
                this.RestoreSourcesWithoutInputStream(analysisId, sources);
            }
            else
            {
                XmlTextReader reader = new XmlTextReader(inStream);
                reader.WhitespaceHandling = WhitespaceHandling.None;
                this.m_reader = reader;
                this.RestoreSourcesUsingInputStream(analysisId, sources, restoreWhat);
            }

            // The stream is closed only on the normal path; if restoring throws, this close is
            // skipped.
            Close(inStream);
        }

        /// <summary>
        /// Restore the source instance
        /// </summary>
        /// <param name="analysisId">The Analysis ID the operation is executed on.</param>
        /// <param name="source">The source to restore</param>
        /// <param name="restoreWhat">
        /// Whether or not we should restore the shared or local copy of the source.
        /// </param>
        public void RestoreSourceInstance(Identifier analysisId, IAcquisitionSourceInternal source, SaveSubset restoreWhat)
        {
            RestoreSources(analysisId, new IAcquisitionSourceInternal[] { source }, restoreWhat);
        }

        /// <summary>
        /// Default the collection of sources
        /// </summary>
        /// <param name="analysisId">The Analysis ID the operation is executed on.</param>
        /// <param name="sources">The collection of sources to default</param>
        public void DefaultSources(Identifier analysisId, IAcquisitionSourceInternal[] sources)
        {
            // Opening and closing the main stream for writing leaves it with nothing saved in it,
            // so a later restore also falls back to defaults.
            this.Close(this.GetMainStream(false));
            RestoreSourcesWithoutInputStream(analysisId, sources);
        }

        #endregion

        #region Private methods for writing a source

        private void WriteStartSource(IAcquisitionSourceInternal source)
        {
            this.WriteStartComponent(SourceExtendedType(source));
        }
        #endregion

        #region Private methods for saving collections of sources

        /// <summary>
        /// Merges the archive's existing Source elements with the sources being saved. Sources that
        /// match an archived element are rewritten in its place, unmatched archive elements are
        /// copied through unchanged, and any remaining sources are appended at the end. Archive
        /// order is therefore kept for everything that was already present.
        /// </summary>
        private void SaveSourcesUsingInputStream(Identifier analysisId, IAcquisitionSourceInternal[] sources,
            SaveSubset saveWhat)
        {
            string extendedType;
            ArrayList saveSources = new ArrayList(sources);

            // This is an embedded call. So we need to remember our depth.
            this.m_readerRootDepth = this.m_reader.Depth;

            // Our sources design element has subelements which may specify
            // either a supported source, or a source we do not recognize.
            // All that we know how to handle we save in their supported form.
            // Anything we do not know about is passed along 1for 1.
            // So we drive from  what is in the archive.

            // For each source we see in the inherited archive
            while (this.ReadStartComponent(out extendedType))
            {
                // Matching uses "SourceType:HardwareIdentifier", so a source saved on different
                // hardware counts as a different entry and is left untouched.
                IAcquisitionSourceInternal source = this.GetSourceSameType(sources, extendedType);
                if(source != null)
                {
                    // We can save the source, so read past the element
                    this.m_reader.Read();
                    this.m_reader.MoveToContent();

                    // Do not output saved state for this source
                    saveSources.Remove(source);

                    // Save this source
                    this.SaveSource(analysisId, source, saveWhat);
                }
                else
                {
                    // We can't save this source, so pass it along 1-1
                    this.m_writer.WriteNode(this.m_reader, false);
                }
            }

            // At this point we have read all the Sources we can save.
            // So we now need to move all the sources which we did not find
            // in the database out to the source archive.
            foreach(IAcquisitionSourceInternal source in saveSources)
            {
                // These are the sources with no element in the archive. They are written after all
                // passed-through elements.
                this.SaveSource(analysisId, source, saveWhat);
            }
        }

        private void SaveSourcesWithoutInputStream(Identifier analysisId, IAcquisitionSourceInternal[] sources,
            SaveSubset saveWhat)
        {
            foreach(IAcquisitionSourceInternal source in sources)
            {
                this.SaveSource(analysisId, source, saveWhat);
            }
        }

        private void SaveSource(Identifier analysisId, IAcquisitionSourceInternal source,
            SaveSubset saveWhat)
        {
            this.WriteStartSource(source);

            try
            {
                source.Save(analysisId, this.m_writer, saveWhat);
            }
            finally
            {
                this.WriteEndComponent();
            }
        }

        /// <summary>
        /// Get the source which has the same type as the given extended type
        /// </summary>
        /// <param name="sources">The collection of sources to lokk in</param>
        /// <param name="extendedType">The extendedType we are looking for</param>
        /// <returns>The source which has the same type as the given extended type</returns>
        private IAcquisitionSourceInternal GetSourceSameType(IAcquisitionSourceInternal[] sources, 
            string extendedType)
        {
            IAcquisitionSourceInternal returnValue = null;
            foreach(IAcquisitionSourceInternal source in sources)
            {
                // Only the first source whose key matches is returned. If two sources share a key,
                // only the first is merged or restored.
                if(this.SourceExtendedType(source) == extendedType)
                {
                    returnValue = source;
                    break;
                }
            }

            return returnValue;
        }

        private string SourceExtendedType(IAcquisitionSourceInternal source)
        {
            // Builds the identity key written to the "type" attribute, for example a source type
            // of "Cable" on hardware "2" gives "Cable:2".
            return String.Concat(source.Info.SourceType, ":", source.HardwareIdentifier);
        }

        #endregion

        #region Private methods for restoring collections of sources

        /// <summary>
        /// The archive drives the restore. Elements matching a requested source restore it,
        /// elements with no match are skipped, and any requested source that never appears in the
        /// archive is set to its defaults.
        /// </summary>
        private void RestoreSourcesUsingInputStream(Identifier analysisId, IAcquisitionSourceInternal[] sources,
            SaveSubset restoreWhat)
        {
            string extendedType;
            ArrayList restoredSources = new ArrayList(sources);

            // This is an embedded call. So we need to remember our depth.
            this.m_readerRootDepth = this.m_reader.Depth;

            // Our sources design element has subelements which may specify
            // either a supported source, or a source we do not recognize.
            // All that we know how to handle we restore from their supported form.
            // So we drive from  what is in the archive.

            // For each source we see in the inherited archive
            while (this.ReadStartComponent(out extendedType))
            {
                // Read past the element
                this.m_reader.Read();
                // The reader is advanced into the element's content before matching, so an
                // unmatched element's content is never consumed here.
                this.m_reader.MoveToContent();

                IAcquisitionSourceInternal source = this.GetSourceSameType(sources, extendedType);
                if(source != null)
                {
                    // Remove the item from our work list
                    restoredSources.Remove(source);

                    // Restore this source
                    this.RestoreSource(analysisId, source, restoreWhat);
                }
            }

            // At this point we default all the Sources we did not find
            // in the database.
            foreach(IAcquisitionSourceInternal source in restoredSources)
            {
                // A source absent from the archive is defaulted, not left in its previous state.
                this.DefaultSource(analysisId, source);
            }
        }

        private void RestoreSourcesWithoutInputStream(Identifier analysisId, IAcquisitionSourceInternal[] sources)
        {
            foreach(IAcquisitionSourceInternal source in sources)
            {
                this.DefaultSource(analysisId, source);
            }
        }

        private void RestoreSource(Identifier analysisId, IAcquisitionSourceInternal source,
            SaveSubset restoreWhat)
        {
            if(source != null)
            {
                // If we have a source to restore, then we need to restore it.
                source.Restore(analysisId, this.m_reader, restoreWhat);   
            }
        }

        private void DefaultSource(Identifier analysisId, IAcquisitionSourceInternal source)
        {
            if(source != null)
            {
                // If the source does not appear to have been saved, we need to do a default
                // on the source so it has its default value.
                source.Default(analysisId);
            }
        }

        #endregion

        #region Private data

        /// <summary>
        /// The XML element which will be used for the sources
        /// </summary>
        private const string s_rootElement = "Sources";

        /// <summary>
        /// The XML element which defines a source instance
        /// </summary>
        private const string s_sourceElement = "Source";

        /// <summary>
        /// The XML attribute which specifies what the sources essence is.
        /// </summary>
        private const string s_sourceElementNameAttribute = "type";

        #endregion
    }
}
