/*
 * Saves and restores the global state of every acquisition source type under one root element.
 * Save writes one named SourceType element per type that each factory supports, and the factory
 * writes the element's content. The writer's depth is checked around each factory so an unbalanced
 * factory is reported by type. Restore hands each element it finds to the first factory that
 * supports that name. Afterwards, every supported type that was not restored is defaulted, and
 * Default is Restore with no reader. The writer and reader come from the XmlArchive base and are
 * cleared in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Saves and restores the global state of the source plug-ins: one element per source type,
    /// written and read by the factory that supports the type.
    /// </summary>
    public class SourcesPluginGlobalArchive : XmlArchive
    {
        private const string s_rootElement = "SourcesGlobal";
        private const string s_sourceElement = "SourceType";
        private const string s_sourceNameAttribute = "name";

        public SourcesPluginGlobalArchive()
        {
        }

        public void Save(IAcquisitionSourceFactory[] factories, XmlWriter writer, SaveSubset saveWhat)
        {
            SetWriter(writer);
            try
            {
                m_writer.WriteStartElement(s_rootElement);
                foreach (IAcquisitionSourceFactory factory in factories)
                {
                    foreach (IAcquisitionSourceInformation info in factory.SupportedSources)
                    {
                        // Depth is taken before the element is started and compared after it is
                        // ended. A factory that leaves an element open, or ends one too many,
                        // changes the depth, and the type is named in the error.
                        int depth = m_textWriterEx.Depth;
                        m_writer.WriteStartElement(s_sourceElement);
                        m_writer.WriteAttributeString(s_sourceNameAttribute, info.SourceType);
                        factory.Save(info.SourceType, m_writer, saveWhat);
                        m_writer.WriteEndElement();
                        if (depth != m_textWriterEx.Depth)
                            ThrowSaveError("Mismatched source " + info.SourceType);
                    }
                }
                m_writer.WriteEndElement();
            }
            finally
            {
                SetWriter(null);
            }
        }

        /// <summary>
        /// Restores each source type found in the archive; the types not found, or all of them
        /// when there is no reader, are defaulted.
        /// </summary>
        public void Restore(IAcquisitionSourceFactory[] factories, XmlReader reader, SaveSubset restoreWhat)
        {
            List<string> restored = new List<string>();
            if (reader != null)
            {
                SetReader(reader);
                try
                {
                    // The global state follows the cells, so the ends of the cells are passed.
                    while (m_reader.MoveToContent() == XmlNodeType.EndElement)
                        m_reader.Read();

                    // When the reader is not at the root element, nothing is read and every type
                    // is defaulted below.
                    if (AtElement(s_rootElement) && SkipToElementContent())
                    {
                        while (AtElement(s_sourceElement))
                        {
                            // An element without the name attribute gives null, which matches a
                            // factory only if some source type is null; otherwise the element is
                            // skipped.
                            string type = m_reader.GetAttribute(s_sourceNameAttribute);
                            IAcquisitionSourceFactory factory = FindFactory(factories, type);
                            if (factory == null)
                            {
                                // Elements for types no factory supports are passed over whole,
                                // content included.
                                m_reader.Skip();
                            }
                            else if (SkipToElementContent())
                            {
                                factory.Restore(type, m_reader, restoreWhat);
                                // Recorded so the defaulting loop below leaves this type alone.
                                restored.Add(type);
                                // Passes whatever the factory left unread, so the reader is at
                                // this element's end tag whatever Restore consumed.
                                SkipToEndElement(s_sourceElement);
                                m_reader.ReadEndElement();
                            }
                        }
                        SkipToEndElement(s_rootElement);
                        m_reader.ReadEndElement();
                    }
                }
                catch (Exception e)
                {
                    ThrowRestoreError(e);
                }
                finally
                {
                    // The reader is cleared whether or not the restore failed.
                    SetReader(null);
                }
            }

            // A type that two factories both support is restored only by the first, per
            // FindFactory, and is then not defaulted by the second.
            foreach (IAcquisitionSourceFactory factory in factories)
            {
                foreach (IAcquisitionSourceInformation info in factory.SupportedSources)
                {
                    if (!restored.Contains(info.SourceType))
                        factory.Default(info.SourceType);
                }
            }
        }

        public void Default(IAcquisitionSourceFactory[] factories)
        {
            // With a null reader nothing is read, so the subset argument has no effect and every
            // supported type is defaulted.
            Restore(factories, null, SaveSubset.None);
        }

        private IAcquisitionSourceFactory FindFactory(IAcquisitionSourceFactory[] factories, string type)
        {
            foreach (IAcquisitionSourceFactory factory in factories)
            {
                foreach (IAcquisitionSourceInformation info in factory.SupportedSources)
                {
                    // Factories are searched in array order, and the first match wins.
                    if (info.SourceType == type)
                        return factory;
                }
            }
            return null;
        }
    }
}
