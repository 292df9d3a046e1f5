/*
 * Loads an analysis definition from an XML file named after the analysis type and exposes its data
 * streams, measurement views and source types, plus a two-way mapping between a data source type
 * with an instance number and a flat stream index. The constructor fixes the directory that holds
 * the files. SetAnalysisType resets the parsed state, opens the file, checks the root element and
 * version, and walks the DataStreams and DefaultAnalysis sections with a forward-only reader.
 * While reading, each data source claims a contiguous block of stream indices sized by the
 * instance limit the system's acquisition sources report, so indices run from 0 across the whole
 * file in document order. CreateInformationArrays then flattens the per-stream data into the
 * arrays the properties return, and the lookup methods read the state left by the last load.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;
using System.Xml;
using System.IO;
using System.Drawing;

namespace Zalrotor.RF.RSA.Server
{

    /////////////////////////////////////////////////////////////////////////////////////
    //
    // AnalysisConfigurationFile
    //
    // Used to represent the contents of an analysis XML file.
    //
    //
    /////////////////////////////////////////////////////////////////////////////////////
    #region  AnalysisConfigurationFile
    public class AnalysisConfigurationFile : XmlArchive, IAnalysisConfiguration
    {             
        // Start properties
        public IMeasurementViewInformation[]  AssignedMeasurementViews
        { 
            get
            {
                // Measurement views of all data streams, concatenated in stream order by
                // CreateInformationArrays; null after Initialize until a file has been read.
                return m_infos;
            } 
        }

        public bool           DefaultAnalysis
        { 
            get
            {
                // True only if the last file read had a DefaultAnalysis element; Initialize clears
                // it before each load.
                return m_defaultAnalysis;
            } 
        }

        public string[]         AcqSourceTypes
        {
            get
            {
                // Distinct acquisition source types behind the file's data sources, in first-seen
                // order; a data source not offered by any available acquisition source contributes
                // a null entry.
                return m_acqSources;
            }
        }

        public string[]         DataSourceTypes
        {
            get
            {
                // Distinct data source types across all streams, in first-seen order.
                return m_dataSources;
            }
        }

        public DataStream[]     DataStreams
        {
            get
            {
                return m_dataStreams;
            }
        }

        public int              MaxDataSourceInstances
        {
            get
            {
                // Sum of MaxInstances over every data source of every stream, which equals the
                // number of stream indices handed out while reading.
                return m_maxDataSourceInstances;
            }
        }

        public string[] DefaultSourceTypes
        {
            get
            {
                // Acquisition source types listed under DefaultAnalysis/AcqSources; assigned only
                // when that element is present in the file.
                return m_defaultSources;
            }
        }
        
        // End properties

        // Start methods
        public int GetDataStreamIndexForDataSource(string dataSourceType, int instance)
        {
            // Maps a data source type and zero-based instance to its flat stream index by scanning
            // streams and their sources in document order; the first source of that type whose
            // MaxInstances exceeds the instance wins. Example: a source starting at index 2 with
            // MaxInstances 3 maps instance 1 to 3, while instance 3 moves on to later sources of
            // the same type and gives -1 if none has room.
            InternalDataStream iDataStrm;

            foreach (DataStream dataStrm in m_dataStreams)
            {
                iDataStrm = dataStrm as InternalDataStream;

                if (iDataStrm.InternalDataSourceTypes != null)
                {
                    foreach (InternalDataSource intSource in iDataStrm.InternalDataSourceTypes)
                    {   
                        if (intSource.SourceType == dataSourceType)
                        {
                            if (instance < intSource.MaxInstances)
                            {
                                return (intSource.StartingIndex + instance);
                            }
                        }
                    }
                }
            }

            // -1 means no source of that type has a slot for that instance.
            return -1;
        }

        public int[] GetDataStreamIndicesForMeasurement(string measurementId)
        {
            // Collects every stream index owned by any data stream that lists the measurement, so
            // the result covers all instances of all sources in those streams.
            ArrayList   streamIndices = new ArrayList();
            InternalDataStream  iDataStrm;
            int index;
            int instance;
            int[] streamIndexArray;

            foreach (DataStream dataStrm in m_dataStreams)
            {
                iDataStrm = dataStrm as InternalDataStream;

                // Streams without a MeasurementViews section keep a null array, replaced here by
                // an empty one.
                foreach (IMeasurementViewInformation info in iDataStrm.MeasurementViews ?? new IMeasurementViewInformation[0])
                {
                    if (info.MeasurementIdentifier == measurementId)
                    {
                        // Every source of the matching stream contributes its whole block; a
                        // stream listing the same measurement twice adds its indices twice.
                        foreach (InternalDataSource intSource in iDataStrm.InternalDataSourceTypes)
                        {
                            index = intSource.StartingIndex;

                            for (instance = 0; instance < intSource.MaxInstances; instance++)
                            {                                
                                // Example: StartingIndex 2 and MaxInstances 3 add 2, 3 and 4.
                                streamIndices.Add(index + instance);                                
                            }
                        }
                    }
                }
            }

            // The ArrayList is copied into a typed array; no match yields an empty array.
            streamIndexArray = new int[streamIndices.Count];
            streamIndices.CopyTo(streamIndexArray, 0);

            return streamIndexArray;
        }

        /// <summary>
        /// Inverse of GetDataStreamIndexForDataSource: finds the source whose block from
        /// StartingIndex to StartingIndex + MaxInstances - 1 contains the index and reports its
        /// type and the offset within that block. Without a match the outputs stay null and -1 and
        /// false is returned.
        /// </summary>
        public bool GetDataStreamInformation(int dataStreamIndex, out string dataSourceType, out int instance)
        {
            bool    foundInfo = false;
            InternalDataStream  iDataStrm;

            dataSourceType = null;
            instance = -1;
            
            foreach (DataStream  dataStrm in m_dataStreams)
            {
                iDataStrm = dataStrm as InternalDataStream;

                foreach (InternalDataSource intSource in iDataStrm.InternalDataSourceTypes)
                {
                    // Example: StartingIndex 2 with MaxInstances 3 covers 2 to 4, so index 3 gives
                    // instance 1. A source with MaxInstances 0 has an empty range and never
                    // matches.
                    if (dataStreamIndex >= intSource.StartingIndex && dataStreamIndex <= (intSource.StartingIndex + intSource.MaxInstances - 1))
                    {
                        dataSourceType = intSource.SourceType;
                        instance = dataStreamIndex - intSource.StartingIndex;
                        foundInfo = true;

                        // The break leaves only the inner loop; later streams are still visited,
                        // and a later matching block would overwrite the outputs.
                        break;
                    }
                }

   
            }

            return foundInfo;
        }

        public void GetDataStreamForAnalysisTiming(out string dataSourceType)
        {
            // Type of the first data source marked with analysisTiming, as picked in
            // CreateInformationArrays; null if none was marked.
            dataSourceType = m_dataSourceTypeForTiming;
        }

        /// <summary>
        /// Loads the file formed by the directory prefix, the analysis type and ".xml", replacing
        /// all previously parsed state. Returns false when the version attribute is missing or
        /// differs, or when any exception occurs; exceptions are reported through Error at Severe
        /// level instead of propagating to the caller.
        /// </summary>
        public bool SetAnalysisType(string analysisType)
        {
            bool    success = false;

            Initialize();
            try
            {
                XmlTextReader   rdr = new XmlTextReader(m_path + analysisType + ".xml");

                rdr.WhitespaceHandling = WhitespaceHandling.None;
                // A null resolver stops the reader from fetching external DTDs or entities the
                // file refers to.
                rdr.XmlResolver = null;

                m_reader = rdr;
                if ((m_reader != null) && ReadHeader())
                {
                    ReadInfo();
                    success = true;
                }
            }
            catch (Exception e)
            {
                Error err = new Error(e);

                err.ErrorLevel = Severity.Severe;
                err.Fire(null);
            }
            finally
            {
                // Close runs on every path, so the file is released even after a parse error.
                Close();
            }

            return success;
        }                
        // End methods

        // Start private and protected methods
        private void    Initialize()
        {
            // Resetting m_dataStreamIndex makes stream indices start at 0 for each loaded file;
            // the source arrays and instance total are rebuilt by CreateInformationArrays instead.
            m_dataStreams = null;
            m_infos = null;
            m_defaultAnalysis = false;
            m_dataStreamIndex = 0;
            m_dataSourceTypeForTiming = null;

        }

        private bool    ReadHeader()
        {
            // MoveToContent skips the XML declaration and comments to land on the root element.
            m_reader.MoveToContent();

            if (Reader.Name != m_docElement)
            {
                // A wrong root element is an error that reaches the catch in SetAnalysisType,
                // while a wrong version only returns false.
                throw new XmlException("Invalid RSA_Analysis document");
            }

            // Check version
            string  version = m_reader.GetAttribute(s_docVersionAttribute);
            if ((version == null) || (version != s_docVersionValue))
            {
                return false;
            }
            return true;
        }
        
        private void    Close()
        {   
            // The reader is set to null, so a second call does nothing.
            if (m_reader != null)
            {
                m_reader.Close();
                m_reader = null;
            }
        }

        private void    ReadInfo()
        {
            // Loops over the root's children until SkipToStartingElement returns null, handling
            // only the names in s_startingElements.
            string elementName = string.Empty;
            ArrayList   dataStreamList = new ArrayList();

            m_reader.MoveToContent();
            // Read steps past the root start tag so the search begins among its children.
            m_reader.Read();

            while (elementName != null)
            {
                elementName = SkipToStartingElement();

                if (elementName == s_dataStreamsElementName)
                {
                    InternalDataStream   dataStrm;

                    // ReadDataStream returns null once no further DataStream child remains, ending
                    // the section.
                    while ((dataStrm = ReadDataStream()) != null)
                    {
                        dataStreamList.Add(dataStrm);
                    }
                }
                else if (elementName == s_defaultAnalysisElementName)
                {
                    m_defaultAnalysis = true;
                    ReadDefaultAnalysisInfo();
                }
            }

            m_dataStreams = new DataStream[dataStreamList.Count];
            dataStreamList.CopyTo(m_dataStreams, 0);

            // Must run after m_dataStreams is filled, because every flattened array and the timing
            // source are derived from it.
            CreateInformationArrays();
        }

        /// <summary>
        /// Reads the next DataStream under DataStreams, or returns null when none is left. Sources
        /// take consecutive index blocks from the shared counter m_dataStreamIndex, so blocks
        /// continue across streams instead of restarting in each one.
        /// </summary>
        private InternalDataStream  ReadDataStream()
        {
            string  elementName = string.Empty;
            InternalDataStream  dataStrm = null;

            // Get first data stream in list
            if  (SkipToNextChildInComplexElement(s_dataStreamsElementName, s_dataStreamElementName))
            {
                dataStrm = new InternalDataStream();
                // Steps inside the DataStream element before searching for its DataSources and
                // MeasurementViews children.
                m_reader.Read();

                while (elementName != null)
                {
                    elementName = SkipToDataStreamStartingElement();

                    if (elementName == s_dataSourcesElementName)
                    {
                        ArrayList   dataSourceList = new ArrayList();
                        InternalDataSource source;

                        while((source = ReadSource()) != null)
                        {
                            // Example: with the counter at 0, a source allowing 2 instances takes
                            // indices 0 and 1 and leaves the counter at 2 for the next source.
                            // Reading MaxInstances here triggers the lookup against the system's
                            // available sources.
                            source.StartingIndex = m_dataStreamIndex;
                            m_dataStreamIndex += source.MaxInstances;
                            dataStrm.InternalDataSourceTypes.Add(source);
                            dataSourceList.Add(source.SourceType);
                        }

                        // DataSourceTypes and InternalDataSourceTypes are filled together, so
                        // CreateInformationArrays can index one by the other's length.
                        dataStrm.DataSourceTypes = new string[dataSourceList.Count];
                        dataSourceList.CopyTo(dataStrm.DataSourceTypes, 0);
                    }
                    else if (elementName == s_measViewsElementName)
                    {
                        ArrayList measurementViewList = new ArrayList();

                        ReadMeasurementViewCategories(measurementViewList);

                        dataStrm.MeasurementViews = new IMeasurementViewInformation[measurementViewList.Count];
                        measurementViewList.CopyTo(dataStrm.MeasurementViews, 0);
                    }
                }
            }

            return dataStrm;
        }

        /// <summary>
        /// Reads every Category under MeasurementViews, tagging each view with the category's name
        /// attribute, or an empty string when it is absent, until no Category remains.
        /// </summary>
        private void    ReadMeasurementViewCategories(ArrayList infos)
        {
            string elementName = string.Empty;

            while (true)
            {
                if (SkipToNextChildInComplexElement(s_measViewsElementName, s_measViewCategoryElementName))
                {
                    string  category = m_reader.GetAttribute(s_measViewCategoryNameAttribute);

                    if (category == null)
                    {
                        category = string.Empty;
                    }

                    // Steps into the Category so ReadMeasurementView searches among its children.
                    m_reader.Read();
                    IMeasurementViewInformation measurementInfo;

                    while ((measurementInfo = ReadMeasurementView(category)) != null)
                    {
                        infos.Add(measurementInfo);
                    }
                } else {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads one MeasurementView of the current category and returns null when none remains.
        /// Any value of the default attribute, even false, marks the view as default, and the view
        /// index comes from the last View child, staying 0 when absent or empty. Non-numeric View
        /// text makes XmlConvert throw, which ends the load in SetAnalysisType. A view without a
        /// name attribute is still returned, with a null name.
        /// </summary>
        private IMeasurementViewInformation    ReadMeasurementView(string category)
        {
            string  elementName = string.Empty;
            IMeasurementViewInformation measInfo = null;

            if (SkipToNextChildInComplexElement(s_measViewCategoryElementName, s_measViewElementName))
            {
                int         index = 0;
                bool        isDefault = false;
                string      name = m_reader.GetAttribute(s_measViewNameAttribute);
                bool        isEmpty = false;

                if (name != null)
                {
                    if (m_reader.GetAttribute(s_measViewDefaultAttribute) != null)
                    {
                        isDefault = true;
                    }

                    // Comparing depth before and after one Read tells whether the element has
                    // children: a childless view leaves the reader at the same depth or shallower.
                    int depth = m_reader.Depth;

                    m_reader.Read();
                    m_reader.MoveToContent();

                    if (m_reader.Depth > depth)
                    {
                        while ((elementName = SkipToMeasurementViewStartingElement()) != null)
                        {
                            if (elementName == s_viewElementName)
                            {
                                string strIndex = m_reader.ReadElementString(s_viewElementName);

                                if (strIndex != null)
                                {
                                    const string noViews = "";

                                    if (strIndex != noViews)
                                    {
                                        index = XmlConvert.ToInt32(strIndex);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A childless view has no inner end tag to seek, so SkipToEndElement is
                        // skipped for it.
                        isEmpty = true;
                    }
                }

                if (!isEmpty)
                {
                    // Moves to the view's end tag so the next search starts after this view.
                    SkipToEndElement(s_measViewElementName);
                }

                // Description and icon are not part of the file and are left empty and null.
                measInfo = new MeasurementViewInformation(name, index, string.Empty, (Icon)null, category, isDefault);
            }

            return measInfo;
        }

        /// <summary>
        /// Reads the next DataSource child: its text is the data source type, and the mere presence
        /// of analysisTiming marks it as a timing candidate. Returns null when none remains.
        /// </summary>
        private InternalDataSource  ReadSource()
        {   
            InternalDataSource  source = null;

            if (SkipToNextChildInComplexElement(s_dataSourcesElementName, s_dataSourceElementName))
            {
                string      analysisTiming = m_reader.GetAttribute(s_dataSourceUseForTimingAttribute);

                m_reader.MoveToContent();
                string      sourceType = m_reader.ReadString();
                m_reader.MoveToContent();

                source = new InternalDataSource(sourceType, (analysisTiming != (string)null));
            }

            return source;
        }

        /// <summary>
        /// Collects the text of each AcqSource under DefaultAnalysis/AcqSources into
        /// m_defaultSources, giving an empty array when there are none, and leaves the reader at
        /// the DefaultAnalysis end tag.
        /// </summary>
        private void    ReadDefaultAnalysisInfo()
        {
            ArrayList   sourceList = new ArrayList();

            if (SkipToNextChildInComplexElement(s_defaultAnalysisElementName, s_acqSourcesElementName))
            {
                while (SkipToNextChildInComplexElement(s_acqSourcesElementName, s_acqSourceElementName))
                {
                    string  sourceType = m_reader.ReadString();

                    sourceList.Add(sourceType);
                }
            }

            SkipToEndElement(s_defaultAnalysisElementName);
            m_defaultSources = new string[sourceList.Count];
            sourceList.CopyTo(m_defaultSources, 0);
        }

        private string  SkipToStartingElement()
        {
            m_reader.MoveToContent();
            // A null result from this search ends ReadInfo's loop.
            string  element = SkipToElement(s_startingElements);

            if (element != (string)null)
            {
                Reader.MoveToContent();
            }
            return element;
        }

        private string   SkipToDataStreamStartingElement()
        {
            m_reader.MoveToContent();
            // Searches for DataSources or MeasurementViews, passing the DataStream element name
            // along; a null result ends ReadDataStream's loop.
            string  element = SkipToElement(s_dataStreamStartingElements, s_dataStreamElementName);

            if (element != (string)null)
            {
                Reader.MoveToContent();
            }
            return element;
        }

        private string   SkipToMeasurementViewStartingElement()
        {
            m_reader.MoveToContent();
            // Searches only for View elements, passing the MeasurementView element name along; a
            // null result ends the loop in ReadMeasurementView.
            string  element = SkipToElement(s_measViewSubElementNames, s_measViewElementName);            

            if (element != (string)null)
            {
                Reader.MoveToContent();
            }

            return element;
        }

        /// <summary>
        /// Flattens the parsed streams into the public arrays: measurement views concatenated in
        /// stream order, distinct data and acquisition source types in first-seen order, the total
        /// instance count and the first timing-marked source type. The first pass counts the views
        /// so m_infos can be sized exactly before the second pass copies into it.
        /// </summary>
        private void    CreateInformationArrays()
        {
            int                     totalInfos = 0;
            int                     totalSources = 0;

            foreach (DataStream dataStrm in m_dataStreams)
            {
                InternalDataStream iDataStrm = (InternalDataStream)dataStrm;

                if (iDataStrm.MeasurementViews != null)
                {
                    totalInfos += iDataStrm.MeasurementViews.Length;
                }

                if (iDataStrm.DataSourceTypes != null)
                {
                    totalSources += iDataStrm.DataSourceTypes.Length;
                }
            }

            m_infos = new IMeasurementViewInformation[totalInfos];
            ArrayList   sources = new ArrayList();
            ArrayList   acqSources = new ArrayList();
            int         index = 0;

            // Reset here because it is accumulated below and Initialize does not clear it.
            m_maxDataSourceInstances = 0;

            foreach (DataStream dataStrm in m_dataStreams)
            {
                InternalDataStream iDataStrm = (InternalDataStream)dataStrm;
                
                if (iDataStrm.MeasurementViews != null)
                {
                    Array.Copy(iDataStrm.MeasurementViews, 0, m_infos, index, iDataStrm.MeasurementViews.Length);
                    index += iDataStrm.MeasurementViews.Length;
                }

                
                if (iDataStrm.DataSourceTypes != null)
                {
                    InternalDataSource intSource;

                    for (int i = 0; i < iDataStrm.DataSourceTypes.Length; i++)
                    {
                        // Indexing InternalDataSourceTypes by the DataSourceTypes length works
                        // because ReadDataStream fills both lists together.
                        intSource = iDataStrm.InternalDataSourceTypes[i] as InternalDataSource;                            

                        // Only the first timing-marked source in document order is kept; later
                        // ones are ignored.
                        if ((intSource.UseForAnalysisTiming) && (m_dataSourceTypeForTiming == null))
                        {
                            m_dataSourceTypeForTiming = intSource.SourceType;
                        }

                        m_maxDataSourceInstances += intSource.MaxInstances;
 
                        if (!sources.Contains(intSource.SourceType))
                        {
                            sources.Add(intSource.SourceType);
                        }

                        // Reading AcqSourceType may query the system sources; two data sources
                        // served by one acquisition source yield a single entry.
                        if (!acqSources.Contains(intSource.AcqSourceType))
                        {
                            acqSources.Add(intSource.AcqSourceType);
                        }
                    }
                }
            }
                
            m_dataSources = new string[sources.Count]; 
            sources.CopyTo(m_dataSources, 0);

            m_acqSources = new string[acqSources.Count]; 
            acqSources.CopyTo(m_acqSources, 0);
        }

        /// <summary>
        /// Data stream that also keeps the parsed source objects, which carry the index blocks the
        /// lookup methods need.
        /// </summary>
        private class InternalDataStream : DataStream
        {
            public InternalDataStream() { }

            ArrayList   m_dataSourceTypes = new ArrayList();

            public ArrayList   InternalDataSourceTypes
            {
                get
                {
                    return m_dataSourceTypes;
                }
            }
        }

        /// <summary>
        /// Parsed DataSource entry. The acquisition source type and instance limit are not in the
        /// file; they are looked up from the system's available sources on first use and cached.
        /// </summary>
        private class InternalDataSource
        {
            public string   SourceType;
            public int      StartingIndex;
            public bool     UseForAnalysisTiming;

            int maxInstances = 0;

            public string AcqSourceType
            {
                get
                {   
                    if (acqSrcType == null)
                    {
                        acqSrcType = GetInfo(out maxInstances);
                    }
                    return acqSrcType;
                }
            }
            public int MaxInstances
            {
                get
                {
                    // Zero means not yet looked up or not found, so a source unknown to the system
                    // is queried again on each access and reports 0 instances.
                    if (maxInstances <= 0)
                    {
                        acqSrcType = GetInfo(out maxInstances);
                    }
                    return maxInstances;
                }
            }

            private string acqSrcType = null;

            public InternalDataSource(string dataSrcType, bool useForTiming)
            {
                SourceType = dataSrcType;
                UseForAnalysisTiming = useForTiming;
            }

            /// <summary>
            /// Searches every acquisition source for one supporting this data source type and
            /// returns that acquisition source's type and the data source's instance limit, or null
            /// and 0. The break ends only the inner loop, so a match in a later acquisition source
            /// replaces an earlier one.
            /// </summary>
            private string GetInfo(out int maxInstances)
            {   
                string   sourceType = null;
                maxInstances = 0;

                foreach (IAcquisitionSourceInformation acqSrcInfo in RSASystem.System.Sources.AvailableSources)
                {    
                    foreach (IDataSourceInformation dataSrcInfo in acqSrcInfo.SupportedDataSources)
                    {
                        if (dataSrcInfo.SourceType == this.SourceType)
                        {
                            sourceType = acqSrcInfo.SourceType;
                            maxInstances = dataSrcInfo.MaxInstances;
                            break;
                        }
                    }
                }

                return sourceType;
            }
        }

        /// <summary>
        /// Expected layout: RSA_Analysis with version 0.2, holding DataStreams/DataStream with
        /// DataSources/DataSource and MeasurementViews/Category/MeasurementView/View, plus
        /// DefaultAnalysis/AcqSources/AcqSource.
        /// </summary>
        const string m_docElement = "RSA_Analysis";
        const string s_docVersionAttribute = "version";
        const string s_docVersionValue = "0.2";

        const string s_dataStreamsElementName = "DataStreams";
        const string s_dataStreamElementName = "DataStream";
        const string s_acqSourcesElementName = "AcqSources";
        const string s_acqSourceElementName = "AcqSource";
        const string s_dataSourcesElementName = "DataSources";
        const string s_dataSourceElementName = "DataSource";
        const string s_measViewsElementName = "MeasurementViews";
        const string s_measViewElementName = "MeasurementView";
        const string s_measViewNameAttribute = "name";
        const string s_measViewDefaultAttribute = "default";
        const string s_measViewCategoryElementName = "Category";
        const string s_measViewCategoryNameAttribute = "name";
        const string s_dataSourceUseForTimingAttribute = "analysisTiming";
        const string s_viewElementName = "View";
        const string s_defaultAnalysisElementName = "DefaultAnalysis";

        // Variables
        DataStream[]             m_dataStreams = null;       
        IMeasurementViewInformation[] m_infos = null;
        string[]                 m_dataSources = null; 
        string[]                 m_acqSources = null;
        bool                     m_defaultAnalysis = false;
        string[]                 m_defaultSources = null;
        /// <summary>
        /// Next free stream index while reading; each data source claims MaxInstances indices from
        /// it.
        /// </summary>
        int                      m_dataStreamIndex = 0;
        int                      m_maxDataSourceInstances = 0;
        string                   m_dataSourceTypeForTiming;
        /// <summary>
        /// Directory prefix for analysis files, ending in a backslash once the constructor has run.
        /// </summary>
        string                   m_path = String.Empty;

        static string[] s_startingElements = new string[] {s_dataStreamsElementName, s_defaultAnalysisElementName};
        static string[] s_dataStreamStartingElements = new string[] {s_dataSourcesElementName, s_measViewsElementName};
        static string[] s_measViewSubElementNames = new string[] {s_viewElementName};

        // End private and protected methods

        public AnalysisConfigurationFile(string path)
        {
            // Takes the directory holding the analysis files and resolves a relative path against
            // the application's base directory. A trailing backslash is added so SetAnalysisType
            // can append the file name directly: base C:\App\ with path Analyses gives
            // C:\App\Analyses\, and type X then opens C:\App\Analyses\X.xml. A null path leaves
            // the prefix as a lone backslash.
            Initialize();

            // path is the path to the directory containing analysis XML files; the name
            // of the XML file is the same as the analysis type
            if (path != null)
            {
                if (!Path.IsPathRooted(path))
                {
                    m_path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                }
                else
                {
                    m_path = path;
                }
            }

            if (!m_path.EndsWith(@"\"))
            {
                m_path += @"\";
            }
        }

    }
    #endregion AnalysisConfigurationFile

}
