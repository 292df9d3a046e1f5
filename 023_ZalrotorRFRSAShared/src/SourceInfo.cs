using System;
using System.Drawing;

namespace Zalrotor.RF.RSA.Shared
{

    /// <summary>
    /// Populates the information known about an existing Acquisition Source
    /// </summary>
    [Serializable]
    public class AcqSourceInfo : IAcquisitionSourceInformation
    {
        /// <summary>
        /// Holds namespace plus class name as built by SetInfo, not the bare type string passed in.
        /// </summary>
        string _type;
        string _name;
        Icon _icon;
        string[] interfaces;
        /// <summary>
        /// Starts as an empty array, but every constructor except the default replaces it with the
        /// caller's value, which may be null.
        /// </summary>
        IDataSourceInformation[] m_supportedSourcesArray = new IDataSourceInformation[0];
        bool supportsSharing;

        /// <summary>
        /// Default Constructor for the AcqSourceInfo Class.
        /// </summary>
        public AcqSourceInfo()
        {
        }

        /// <summary>
        /// Populates an Acquisition Information class with information that the Acquisition Source Manager uses.
        /// </summary>
        /// <param name="t">The Type for the Acquisition Type.</param>
        /// <param name="type">A string with the ClassName of the Acquisition Type, such as "NewModule.Plugins.MyOscilator".</param>
        /// <param name="name">A string with the Display Name (UI friendly name) of the Acquisition Type, such as "FM Oscilator".</param>
        /// <param name="icon">An Icon representing the Acquisition Type.</param>
        /// <param name="settingsInterfaces">A string array of all the interface names that the Acquisition Type supports, these strings should not be Display Names, but the class names.</param>
        /// <param name="supportedDataSources">An arrayList of strings of all the supported Data Sources.  For example, if the Acquisition Type can output both Totalized and Traces, the arrayList should include two strings: Data.Totalized and Data.Trace</param>
        /// <param name="sharing">Boolean describing if the Acquisition Type allows multiple extractions (so that more the one consumer can get the data).</param>
        /// <param name="extension">A string containing the standard extension of data produced by this Acquisition Type.</param>
        /// <param name="description">A string containing the standard descriptoin of the data produced by this Acquisition Type.</param>

        public AcqSourceInfo(Type t, string type, string name, Icon icon, string[] settingsInterfaces, IDataSourceInformation[] supportedDataSources, bool sharing, string extension, string description)
        {
            // SetInfo builds the source type from t's namespace, then the remaining fields are set
            // from this overload's arguments.
            SetInfo(t, type, name, icon, supportedDataSources);
            interfaces = settingsInterfaces;
            supportsSharing = sharing;
            // Here the save and recall fields both take the same extension and description; the
            // export fields keep their string.Empty defaults.
            this.extension = extension;
            this.description = description;
            extensionRecall = extension;
            descriptionRecall = description;
        }


        /// <summary>
        /// Populates an Acquisition Information class with information that the Acquisition Source Manager uses.
        /// </summary>
        /// <param name="t">The Type for the Acquisition Type.</param>
        /// <param name="type">A string with the ClassName of the Acquisition Type, such as "NewModule.Plugins.MyOscilator".</param>
        /// <param name="name">A string with the Display Name (UI friendly name) of the Acquisition Type, such as "FM Oscilator".</param>
        /// <param name="icon">An Icon representing the Acquisition Type.</param>
        /// <param name="settingsInterfaces">A string array of all the interface names that the Acquisition Type supports, these strings should not be Display Names, but the class names.</param>
        /// <param name="supportedDataSources">An arrayList of strings of all the supported Data Sources.  For example, if the Acquisition Type can output both Totalized and Traces, the arrayList should include two strings: Data.Totalized and Data.Trace</param>
        /// <param name="sharing">Boolean describing if the Acquisition Type allows multiple extractions (so that more the one consumer can get the data).</param>
        /// <param name="extension">A string containing the standard extension of data produced by this Acquisition Type.</param>
        /// <param name="description">A string containing the standard descriptoin of the data produced by this Acquisition Type.</param>
        /// <param name="exportExtension">A string containing the extension of data some acquisition types are able to export. Can be data exported from a acquisition type explictly for consumers of other acquistion types such as Brook or display types</param>
        /// <param name="exportDescription">A string containing the description of the additional export extension supported by this Acquisition Type.</param>

        public AcqSourceInfo(Type t, string type, string name, Icon icon, string[] settingsInterfaces, IDataSourceInformation[] supportedDataSources, bool sharing, string extension, string description, string exportExtension, string exportDescription)
        {
            SetInfo(t, type, name, icon, supportedDataSources);
            interfaces = settingsInterfaces;
            supportsSharing = sharing;
            this.extension = extension;
            this.description = description;
            // Save and recall share the standard extension and description; only the export pair
            // is separate.
            this.extensionEx = exportExtension;
            this.descriptionEx = exportDescription;
            extensionRecall = extension;
            descriptionRecall = description;
        }

        /// <summary>
        /// Populates an Acquisition Information class with information that the Acquisition Source Manager uses.
        /// </summary>
        /// <param name="t">The Type for the Acquisition Type.</param>
        /// <param name="type">A string with the ClassName of the Acquisition Type, such as "NewModule.Plugins.MyOscilator".</param>
        /// <param name="name">A string with the Display Name (UI friendly name) of the Acquisition Type, such as "FM Oscilator".</param>
        /// <param name="icon">An Icon representing the Acquisition Type.</param>
        /// <param name="settingsInterfaces">A string array of all the interface names that the Acquisition Type supports, these strings should not be Display Names, but the class names.</param>
        /// <param name="supportedDataSources">An arrayList of strings of all the supported Data Sources.  For example, if the Acquisition Type can output both Totalized and Traces, the arrayList should include two strings: Data.Totalized and Data.Trace</param>
        /// <param name="sharing">Boolean describing if the Acquisition Type allows multiple extractions (so that more the one consumer can get the data).</param>
        /// <param name="saveExtension">A string containing the save extension of data produced by this Acquisition Type.</param>
        /// <param name="saveDescription">A string containing the save description of the data produced by this Acquisition Type.</param>
        /// <param name="exportExtension">A string containing the extension of data some acquisition types are able to export. Can be data exported from a acquisition type explictly for consumers of other acquistion types such as Brook or display types</param>
        /// <param name="exportDescription">A string containing the description of the additional export extension supported by this Acquisition Type.</param>
        /// <param name="recallExtension">A string containing the recall extension of the data.</param>
        /// <param name="recallDescription">A string containing the recall description of the data.</param>
        public AcqSourceInfo(Type t, string type, string name, Icon icon, string[] settingsInterfaces, IDataSourceInformation[] supportedDataSources, bool sharing, 
                                string saveExtension, string saveDescription,
                                string exportExtension, string exportDescription,
                                string recallExtension, string recallDescription)
        {
            SetInfo(t, type, name, icon, supportedDataSources);
            interfaces = settingsInterfaces;
            supportsSharing = sharing;
            this.extension = saveExtension;
            this.description = saveDescription;
            this.extensionEx = exportExtension;
            this.descriptionEx = exportDescription;
            // Recall values come from their own arguments here, unlike the shorter overloads,
            // which copy the save values into them.
            extensionRecall = recallExtension;
            descriptionRecall = recallDescription;
        }

        /// <summary>
        /// Clone another AcqSourceInfo to populate this one.
        /// </summary>
        /// <param name="info">An AcqSourceInfo to clone from.</param>
        public AcqSourceInfo(AcqSourceInfo info)
        {
            // Arrays and the Icon are shared by reference with the source, not copied.
            SetInfo(info);
        }

        /// <summary>
        /// Sets the values of the parameters for this AcqSourceInfo
        /// </summary>
        /// <param name="t">The Type for the Acquisition Type.</param>
        /// <param name="type">A string with the ClassName of the Acquisition Type, such as "NewModule.Plugins.MyOscilator".</param>
        /// <param name="name">A string with the Display Name (UI friendly name) of the Acquisition Type, such as "FM Oscilator".</param>
        /// <param name="icon">An Icon representing the Acquisition Type.</param>
        /// <param name="supportedDataSources">An arrayList of strings of all the supported Data Sources.  For example, if the Acquisition Type can output both Totalized and Traces, the arrayList should include two strings: Data.Totalized and Data.Trace</param>
        public void SetInfo(Type t, string type, string name, Icon icon, IDataSourceInformation[] supportedDataSources)
        {
            string nameSpace = string.Empty;
            if (t != null)
            {
                // A null t gives no namespace prefix. Example: t in "A.B" with type "C" gives
                // "A.B.C"; a null t gives just "C".
                nameSpace = t.Namespace + ".";
            }
            // Create class name string.
            string className = nameSpace + type;

            // Assign class string to use in sourceType property.
            _type = className;
            _name = name;
            _icon = icon;
            // The array is stored by reference; later changes made by the caller show through
            // SupportedDataSources.
            m_supportedSourcesArray = supportedDataSources;
        }

        /// <summary>
        /// Populates an Acquisition Information class with information that the Acquisition Source Manager uses.
        /// </summary>
        /// <param name="info">Another AcqSourceInfo to clone from.</param>
        public void SetInfo(AcqSourceInfo info)
        {
            // Copies the finished SourceType, so the namespace is not added a second time.
            _type = info.SourceType;
            _name = info.DisplayName;
            _icon = info.DisplayIcon;
            interfaces = info.SettingsInterfaces;
            supportsSharing = info.SupportsDataSharing;
            extension = info.extension;
            this.description = info.description;
            extensionEx = info.extensionEx;
            descriptionEx = info.descriptionEx;
            extensionRecall = info.extensionRecall;
            descriptionRecall = info.descriptionRecall;
            // The interface and data-source arrays are shared with info, not duplicated.
            m_supportedSourcesArray = info.SupportedDataSources;
        }

        /// <summary>
        /// The ClassName is the unique string to define the Acquisition Type since the Display Name isn't guaranteed to be unique.
        /// </summary>
        public string SourceType
        {
            get { return _type; }
        }

        /// <summary>
        /// The Display Name (UI friendly name) of the Acquisition Type, such as "FM Oscilator".
        /// </summary>
        public string DisplayName
        {
            get { return _name; }
        }

        /// <summary>
        /// An Icon representing the Acquisition Type.
        /// </summary>
        public Icon DisplayIcon
        {
            get { return _icon; }
        }

        /// <summary>
        /// A string array of all the interface names that the Acquisition Type supports, these strings should not be Display Names, but the class names.
        /// </summary>
        public string[] SettingsInterfaces
        {
            get { return interfaces; }
        }

        /// <summary>
        /// Boolean describing if the Acquisition Type allows multiple extractions (so that more the one consumer can get the data).
        /// </summary>
        public bool SupportsDataSharing
        {
            get { return supportsSharing; }
        }

        string extension = string.Empty;
        /// <summary>
        /// A string containing the standard extension of data produced by this Acquisition Type.
        /// </summary>
        public string SavedDataFileExtension
        {
            get
            {
                return extension;
            }
        }

        string description = string.Empty;
        /// <summary>
        /// A string containing the standard descriptoin of the data produced by this Acquisition Type.
        /// </summary>
        public string SavedDataFileDescription
        {
            get
            {
                return description;
            }
        }

        string extensionEx = string.Empty;
        /// <summary>
        /// A string containing the extension of data some acquisition types are able to export. Can be data exported from a acquisition type explictly for consumers of other acquistion types such as Brook or display types
        /// </summary>
        public string ExportDataFileExtension
        {
            get
            {
                return extensionEx;
            }
        }

        string descriptionEx = string.Empty;
        /// <summary>
        /// A string containing the description of the additional export extension supported by this Acquisition Type.
        /// </summary>
        public string ExportDataFileDescription
        {
            get
            {
                return descriptionEx;
            }
        }

        string descriptionRecall = string.Empty;
        string extensionRecall = string.Empty;

        /// <summary>
        /// A string containing the standard recall description of the data produced by this Acquisition Type.
        /// </summary>
        public string RestoreDataFileDescription
        {
            get
            {
                return descriptionRecall;
            }
        }
        /// <summary>
        /// A string containing the standard extension of data produced by this Acquisition Type.
        /// </summary>
        public string RestoreDataFileExtension
        {
            get
            {
                return extensionRecall;
            }
        }

        /// <summary>
        /// The arrayList of string that represent all the Data Sources supported by this Acquisition Type.
        /// </summary>
        public IDataSourceInformation[] SupportedDataSources
        {
            get { return m_supportedSourcesArray; }
            // The only public setter on this class; it replaces the array reference, which may be
            // null.
            set { m_supportedSourcesArray = value; }
        }

    }

    /// <summary>
    /// Contains information for each data source that the acquisition type supports.
    /// </summary>
    [System.Serializable]
    public class DataSourceInfo : IDataSourceInformation
    {
        string m_sourceType;
        string m_name;
        Icon m_icon;
        bool m_sharing;
        int m_maxInstances;

        /// <summary>
        /// Constructor for the DataSourceInfo Class.
        /// </summary>
        /// <param name="type">Type of acquisition data being supplied, such as Totalized or Traces</param>
        /// <param name="displayName">Display Name for UI of acquisition type, such as Totalized Spectrum</param>
        /// <param name="icon">Icon for acquisition type in UI</param>
        /// <param name="supportsSharing">Boolean of whether the Data Feed supports multiple consumers</param>
        /// <param name="maxInstances">Maximum number of active consumers of this Data Feed</param>
        public DataSourceInfo(string type, string displayName, Icon icon, bool supportsSharing, int maxInstances)
        {
            m_sourceType = type;
            m_name = displayName;
            m_icon = icon;
            m_sharing = supportsSharing;
            // Stored as given, with no range check.
            m_maxInstances = maxInstances;
        }

        /// <summary>
        /// Type of acquisition data being supplied
        /// </summary>
        /// <example>
        /// Totalized or Traces
        /// </example>
        public string SourceType
        {
            get { return m_sourceType; }
        }

        /// <summary>
        /// Display Name for UI of acquisition type
        /// </summary>
        /// <example>
        /// Totalized Spectrum
        /// </example>
        public string DisplayName
        {
            get { return m_name; }
        }

        /// <summary>
        /// Icon for acquisition type in UI
        /// </summary>
        public Icon DisplayIcon 
        {
            get { return m_icon; }
        }

        /// <summary>
        /// Boolean of whether the Data Feed supports multiple consumers
        /// </summary>
        public bool SupportsDataSharing
        {
            get { return m_sharing; }
        }

        /// <summary>
        /// Maximum number of active consumers of this Data Feed
        /// </summary>
        public int MaxInstances
        {
            get { return m_maxInstances; }
        }
    }

    /// <summary>
    /// Contains a separate instance of data that may occur simultaneously from other instances
    /// </summary>
    [System.Serializable]
    public class DataSourceInstance
    {
        /// <summary>
        /// Type of acquisition data being supplied, such as Totalized or Traces
        /// </summary>
        public string DataSourceType;
        /// <summary>
        /// Instance number for this DataSource.  If more than one instance of data of the same type can exist, assign it an instance number starting from 1.
        /// </summary>
        public int Instance;

        /// <summary>
        /// The Constructor for DataSourceInstance object
        /// </summary>
        /// <param name="dataSourceType">Name of the Data Source, such as Totalized or Traces</param>
        /// <param name="instance">Instance number for this DataSource.  If more than one instance of data of the same type can exist, assign it an instance number.</param>
        public DataSourceInstance(string dataSourceType, int instance)
        {
            DataSourceType = dataSourceType;
            // Stored as given; the doc says instances are numbered from 1, but no check enforces
            // it.
            Instance = instance;
        }
    }
}
