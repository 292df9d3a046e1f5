using System;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	/// <summary>
	/// Manages the acquisition source plugins
	/// </summary>
	public class AcquisitionSourcePlugins : RemotableObject, IAcquisitionSourcePluginsInternal
	{
		private ListDictionary m_factories = null;
		private IAcquisitionSourceFactory[] m_factoriesArray = null;
		private ArrayList m_availableSources = null;
		private ListDictionary m_instantiatedSources = null;
		private IRSASystem m_system = null;
		private string[] m_hwInventories = new string[0];
		private double? m_defaultCF = null;
		private double? m_defaultSpan = null;
		private AcquisitionSourceCreationHook m_creationHook = null;

		#region Construction/Initialization
		/// <summary>
		/// initializing constructor
		/// </summary>
		/// <param name="system">the system performing the object creation</param>
		public AcquisitionSourcePlugins(IRSASystem system)
		{
			this.Initialize(system);
		}


		
		#endregion


		#region IAcquisitionSourcePlugins Members

		/// <summary>
		/// Does discovery using the standard plugin manager
		/// </summary>
		public void DoDiscovery()
		{
			PluginManager.PluginPath = PluginManager.DefaultPluginPath;

			//call the generic GetPluginTypes to get only types that implement the desired interface
            Type[][] types = PluginManager.LoadPluginTypes(new Type[] { CriteriaType });
			// Only the first result set is used, matching the single criteria type passed in.
			this.DoDiscovery(types[0]);
		}


		//performs the discovery given custom criteria
		/// <summary>
		/// Performs discovery using the supplied types, assumed to be one or more objects
		///  that support the IAcquisitionSourceFactory interface
		/// </summary>
		/// <param name="factoryTypes">the types to use for creating source factories</param>
		public void DoDiscovery(Type[] factoryTypes)
		{
			//if we didnt get anything to work with, we have no work to do
			if (factoryTypes == null)
				return;

			ArrayList createdFactories = new ArrayList();

			lock(this)
			{
				//iterate to create all of the factories, we want to keep these all
				for(int i=0; i<factoryTypes.Length; i++)
				{
					object obj = null;
					//first, attempt to create the type
					try
					{
						obj = PluginManager.CreateInstance(factoryTypes[i]);
					}
					catch(Exception exc)
					{
						//oops
						AcquisitionSourceException newExc = new AcquisitionSourceException("Cant create acquisition source factory", exc);
						// One factory that cannot be created stops the whole discovery; factories
						// created so far in this pass are not recorded, since the array and maps
						// are built after the loop.
						throw newExc;
					}

					//now make sure its an IAcquisitionSourceFactory
					IAcquisitionSourceFactory factory = obj as IAcquisitionSourceFactory;
					// Types that create an object not implementing IAcquisitionSourceFactory are
					// skipped silently.
					if(factory != null)
					{
						InitializeSourceFactory(factory);


						createdFactories.Add(factory);
					}
				}//for

				// Create the factory array.
				CreateFactoryArray(createdFactories);

				// Get HW inventory strings.
				GetHardwareConfiguration();

				// Get default CF and span.
				GetDefaults();
				
				//now add all of this factory's sources to our list
				AddSourceFactories(createdFactories);
			}//lock(this)
		}//end DoDiscovery(...)

		/// <summary>
		/// The interface for the type of objects returned by GetClassSetupUIObject and GetInstanceSetupUIObject
		/// </summary>
		public Type CriteriaType
		{
			get
			{
				return typeof(IAcquisitionSourceFactory);
			}
		}

		/// <summary>
		/// Retrieves the class setup UI for the the plugin specified by the supplied UiType
		/// </summary>
		/// <param name="interfaceType">the type of interface object to retrieve</param>
		/// <param name="type">the name of the type of source to get the setup UI for</param>
		/// <returns>the setup UI of interest</returns>
		public object GetClassSetupUIObject(Type interfaceType, string type)
		{
			// With a null type the first factory in discovery order that implements the interface
			// is returned; the factory itself serves as the setup UI object.
			object setupUI = null;
			//if we dont have a particular type in mind, just ask for the first one that supports the interface
			if(type == null)
			{
				//try to to see if any of our factories support the provided interface
				for(int i=0; i<m_factoriesArray.Length; i++)
				{
					if(interfaceType.IsInstanceOfType(m_factoriesArray[i]))
					{
						setupUI = m_factoriesArray[i];
						break;
					}
				}
			}
			else
			{
				//we want the one that was registered with that type
				IAcquisitionSourceFactory factory = GetSupportingFactory(type);

				//make sure we have one and it implements the right interface
				if(factory != null && interfaceType.IsInstanceOfType(factory))
					setupUI = factory;
			}

			return setupUI;
		}

		//the instance version of the get setup object
		/// <summary>
		/// Gets an instance setup UI object, based on the supplied interface type (what the caller is
		/// looking for), and the identifier of the source instance of interest.
		/// </summary>
		/// <param name="interfaceType">the interface the caller wants the object to implement (this
		/// assumes that the factory that creates the source knows it needs the interface object from the source object)</param>
		/// <param name="sourceId">the source instance identifier</param>
		/// <returns>the setup object of the source instance, null if not found/supported, or cannot create</returns>
		public object GetInstanceSetupUIObject(Type interfaceType, Identifier sourceId)
		{
			object setupUI = null;

			//get the source of interest
			IAcquisitionSource source = this.GetSourceInstance(sourceId);

			//make sure we got one that implements that interface
			if(source != null && interfaceType.IsInstanceOfType(source))
				setupUI = source;

			return setupUI;
		}

		/// <summary>
		/// Retrieves a collection of all of the available acquisition sources of all types
		/// </summary>
		public IAcquisitionSourceInformation[] AvailableSources
		{
			get
			{
				IAcquisitionSourceInformation [] infoTypes = null;

				lock(m_availableSources.SyncRoot)
				{
					// A copy is returned, so callers never hold the live list.
					infoTypes = (IAcquisitionSourceInformation[])m_availableSources.ToArray(typeof(IAcquisitionSourceInformation));
				}
				return infoTypes;
			}
		}

		/// <summary>
		/// Gets an array of the supplemental hardware configuration strings as returned by the source factories
		/// </summary>
		public string[] HWInventoryStrings
		{ 
			get
			{
				//we only copy the local array if and when we need it
				//dont need a lock, since they only get set during specific times and the user
				//of this interface would have no way of setting them
				GetHWInventories();

				return m_hwInventories;
			}
		}
	
		//get a source object from the source plugin
		/// <summary>
		/// Retrieves an instance of an IAcquisitionSource given its unique identifier
		/// </summary>
		/// <param name="identifier">the unique identifier of the desired source</param>
		/// <returns>the IAcquisitionSource, null if not found</returns>
		public IAcquisitionSource GetSourceInstance(Identifier identifier)
		{
			lock(m_instantiatedSources.SyncRoot)
			{
				if(identifier != null && m_instantiatedSources.Contains(identifier))
					return (IAcquisitionSource)m_instantiatedSources[identifier];
			}
			return null;
		}

		/// <summary>
		/// Saves the global data from the source plugins
		/// </summary>
		/// <param name="writer">the xml writer to write the data to</param>
		/// <param name="saveWhat">the subset to save</param>
		public void SaveGlobal(XmlWriter writer, SaveSubset saveWhat)
		{
			//first, make sure if this subset applies
			if(this.SaveSubsetApplies(saveWhat))
			{
				SourcesPluginGlobalArchive archive = new SourcesPluginGlobalArchive();
				archive.Save(m_factoriesArray, writer, saveWhat);
			}
		}

		/// <summary>
		/// Restores the global data to the source plugins
		/// </summary>
		/// <param name="reader">the xml reader to read the data from</param>
		/// <param name="restoreWhat">the subset to restore</param>
		public void RestoreGlobal(XmlReader reader, SaveSubset restoreWhat)
		{
			//first, make sure if this subset applies
			if(this.SaveSubsetApplies(restoreWhat))
			{
				SourcesPluginGlobalArchive archive = new SourcesPluginGlobalArchive();
				archive.Restore(m_factoriesArray, reader, restoreWhat);
			}
		}

		/// <summary>
		/// Restores global data to defaults
		/// </summary>
		public void DefaultGlobal()
		{
			SourcesPluginGlobalArchive archive = new SourcesPluginGlobalArchive();
			archive.Default(m_factoriesArray);
		}

		/// <summary>
		/// Transfers all or part of a source's record set to a file
		/// </summary>
		/// <param name="fileName">The data file to store record set to.</param>
		/// <param name="setupFileName">The setup file to store instrument to.</param>
		/// <param name="format">The format of the record set data in the file.</param>
		/// <param name="sources">The sources and ranges to be saved.</param>
		/// <returns>The actual sources and ranges to be saved.</returns>
		public SourceRecordsetRange[] SaveData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
		{
			// Is no source specified?
			if ( sources == null || sources.Length == 0 )
			{
				// Is there an active analysis source?
				IAnalysisChainParameter ac = m_system.AnalysisChains.GetAnalysisChain(
					m_system.AnalysisChains.ActiveAnalysis);
				// With no explicit sources and no active analysis, nothing is saved and null is
				// returned.
				if ( null == ac )
				{
					// No active analysis, return null.
					return null;
				}
				
				// Create source array with active analysis source.
				sources = new SourceRecordsetRange[1];
				// Is there a source for this analysis chain?
				if ( ac.Sources.Length > 0 )
				{
					sources[0] = new SourceRecordsetRange(ac.Sources[0].Identifier);
				}
			}

			// Get the factory that supports the source.
			IAcquisitionSourceFactory factory = this.GetSupportingFactory(sources);
			// When no factory owns the sources nothing is written, but the resolved ranges are
			// still returned.
			if ( null != factory )
			{
                factory.SaveData(fileName, setupFileName, format, sources);
			}

			return sources;
		}

		/// <summary>
		/// Restores data from a file to a sources record set or sources already part of a analysis chain
		/// </summary>
		/// <param name="fileName">The data file name of the set.</param>
		/// <param name="setupFileName">The setup file to restore the instrument with.</param>
		/// <param name="format">The format of the file.</param>
		/// <param name="sources">The sources and ranges to get the data for.</param>
		/// <returns>The sources and range of the data restored.</returns>
		public SourceRecordsetRange[] RestoreData(string fileName, string setupFileName, DataFormat format, params SourceRecordsetRange[] sources)
		{
			// Is no source specified?
			if ( sources == null || sources.Length == 0 )
			{
				// Get the active analysis chain.
				IAnalysisChainParameter ac = m_system.AnalysisChains.GetAnalysisChain(
					m_system.AnalysisChains.ActiveAnalysis);
				if ( null == ac || ac.Sources.Length == 0 )
				{
					// No active analysis or no source, return null.
					return null;
				}
				
				// Use the active analysis source.
				sources = new SourceRecordsetRange[1];
				// The active chain has at least one source here.
				sources[0] = new SourceRecordsetRange(ac.Sources[0].Identifier);
			}

			// Get the factory that supports the source.
			IAcquisitionSourceFactory factory = this.GetSupportingFactory(sources);
			if ( null != factory )
			{
				factory.RestoreData(fileName, setupFileName, format, sources);
			}

			return sources;
		}

		/// <summary>
		/// Retrieves wrapped metadata information about a plugin of the given type
		/// </summary>
		/// <param name="sourceType">the type name of the source plugin</param>
		/// <returns>the source information object, null if not found</returns>
		public IAcquisitionSourceInformation GetSourceInformation(string sourceType)
		{
			lock(m_availableSources.SyncRoot)
			{
				IAcquisitionSourceInformation info = null;
				foreach(IAcquisitionSourceInformation testInfo in m_availableSources)
				{
					if(testInfo.SourceType == sourceType)
					{
						info = testInfo;
						break;
					}
				}
				return info;
			}
		}

		/// <summary>
		/// Determines whether a particular source can save data.
		/// </summary>
		/// <param name="idSource">The source identifier.</param>
		/// <returns>true if source is a recording source.</returns>
		public bool CanSaveData(Identifier idSource)
		{
			// For all factories.
			foreach ( IAcquisitionSourceFactory factory in m_factoriesArray )
			{
				// Does this source support saving?
				if ( factory.CanSaveData(idSource) )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the default CF.
		/// </summary>
		public double? DefaultCF
		{
			get
			{
				return(m_defaultCF);
			}
		}

		/// <summary>
		/// Gets the default span.
		/// </summary>
		public double? DefaultSpan
		{
			get
			{
				return(m_defaultSpan);
			}
		}
	
		#endregion

		#region IAcquisitionSourcePluginsInternal Members

		//returns the currently instantiated source objects
		/// <summary>
		/// Retrieves the currently instantiated acquisition source objects, private/internal version (ie for
		/// server use only)
		/// </summary>
		/// <returns>a collection of currently instantiated sources</returns>
		public IAcquisitionSourceInternal[] GetInstantiatedSources()
		{
			IAcquisitionSourceInternal [] sourceTypes = null;
			lock(m_instantiatedSources.SyncRoot)
			{
				sourceTypes = new IAcquisitionSourceInternal[m_instantiatedSources.Count];
				// The cast array fails if any stored value is not an IAcquisitionSourceInternal;
				// CreateSource only ever stores such values.
				m_instantiatedSources.Values.CopyTo(sourceTypes, 0);
			}
			return sourceTypes;
		}
		
		/// <summary>
		/// Creates an acquisition source object of the supplied type
		/// </summary>
		/// <param name="sourceType">the type of source to be created</param>
		/// <param name="identifier">the factory-supplied identifier this source should have</param>
		/// <param name="initializationParameter">the initialization parameter, can be null</param>
		/// <returns>the IAcquisitionSource if a factory for the type is found, null otherwise</returns>
		public IAcquisitionSourceInternal CreateSource(string sourceType, Identifier identifier, string initializationParameter)
		{
			IAcquisitionSourceInternal source = null;

			lock(m_instantiatedSources.SyncRoot)
			{
				// An already registered identifier returns the existing source without checking
				// that its type matches sourceType, and without calling the creation hook.
				if(m_instantiatedSources.Contains(identifier))
					return m_instantiatedSources[identifier] as IAcquisitionSourceInternal;
			}

			if(sourceType == null)
				return source;

			//otherwise, we need to call the factory
			IAcquisitionSourceFactory factory = null;
			lock(m_factories.SyncRoot)
			{
				factory = (IAcquisitionSourceFactory)m_factories[sourceType];
			}

			if(factory != null)
			{
				// The hook is told of the creation before the factory runs, so it is called even
				// if the factory then returns null.
				if(m_creationHook != null)
					m_creationHook(sourceType, identifier, true);

				source = factory.CreateSource(sourceType, identifier, initializationParameter);
				if(source != null)
				{
					// The source is initialized before it is published in the map, so other
					// threads never see an uninitialized source; if Initialize throws the source
					// is not kept.
					source.Initialize();
					lock(m_instantiatedSources.SyncRoot)
					{
						// The containment check and this Add are under separate locks, so two
						// callers creating the same identifier at once can make Add throw on the
						// duplicate key.
						m_instantiatedSources.Add(identifier, source);
					}
				}
			}

			return source;
		}

		/// <summary>
		/// Removes the source of the given type and does any destruction/cleanup
		/// work on it
		/// </summary>
		/// <param name="identifier">the identifier of the source to be removed</param>
		public void RemoveSource(Identifier identifier)
		{
			string sourceType = null;

			lock(m_instantiatedSources.SyncRoot)
			{
				if(m_instantiatedSources.Contains(identifier))
				{
					IAcquisitionSourceInternal source = m_instantiatedSources[identifier] as IAcquisitionSourceInternal;

					// Dispose the source.
					if(source != null)
					{
						// The type is read before Dispose because the hook is called after the
						// lock is released and needs it; a missing identifier or a non-internal
						// entry skips the hook.
						sourceType = source.Info.SourceType;
						source.Dispose();
					}

					// The entry is removed even when it was not an IAcquisitionSourceInternal and
					// so was not disposed.
					m_instantiatedSources.Remove(identifier);
				}
			}

			if(sourceType != null && m_creationHook != null)
				m_creationHook(sourceType, identifier, false);
		}

		/// <summary>
		/// Sets the diagnostic state of the source plugins
		/// </summary>
		/// <param name="state">the state being set</param>
		public void SetDiagnosticsState(DiagnosticsState state)
		{
			//for every one of our factories, inform them of this state
			foreach(IAcquisitionSourceFactory factory in m_factoriesArray)
			{
				factory.SetDiagnosticsState(state);
			}
		}

		/// <summary>
		/// Registers the given analysis with all of the source plugins, so that
		/// they can cache the id if they need to
		/// </summary>
		/// <param name="analysisId">the id of the analysis being registered</param>
		public void RegisterAnalysis(Identifier analysisId)
		{
			foreach(IAcquisitionSourceFactory factory in m_factoriesArray)
			{
				factory.RegisterAnalysis(analysisId);
			}
		}

		/// <summary>
		/// Unregisters the given analysis from all of the source plugins, so that
		/// they can cleanup any cached identifier references
		/// </summary>
		/// <param name="analysisId">the id of the analysis being unregistered</param>
		public void UnregisterAnalysis(Identifier analysisId)
		{
			//for every one of our factories, tell the sources that the analysis context is going away
			foreach(IAcquisitionSourceFactory factory in m_factoriesArray)
			{
				factory.UnregisterAnalysis(analysisId);
			}
		}

		/// <summary>
		/// Sets the source creation hook (write-only)
		/// </summary>
		public AcquisitionSourceCreationHook HookCreation
		{
			set
			{
				m_creationHook = value;
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the factories, 
		/// </summary>
		public override void Dispose()
		{
			base.Dispose ();

			IAcquisitionSourceFactory testFactory = null;
			// Only factories are disposed here; instantiated sources are left to RemoveSource.
			foreach(DictionaryEntry entry in m_factories)
			{
				//make sure we have one of the right type to dispose
				testFactory = entry.Value as IAcquisitionSourceFactory;
				if(testFactory != null)
					testFactory.Dispose();
			}
		}

		#endregion
		#region Private Methods

		private void Initialize(IRSASystem system)
		{
			m_factories = new ListDictionary();
			m_availableSources = new ArrayList();
			m_instantiatedSources = new ListDictionary();
			m_system = system;

			return;
		}

		private void InitializeSourceFactory(IAcquisitionSourceFactory factory)
		{
			if(factory != null)
			{
				try
				{
					factory.Initialize(m_system);
				}
				catch(Exception exc)
				{
					AcquisitionSourceException newExc = new AcquisitionSourceException("Problem initializing source factory", exc);
					throw newExc;
				}
			}
		}

		//given acquisition factories, puts the appropriate source mappings in place
		private void AddSourceFactories(ArrayList factories)
		{
			//getting the information out of the factories and populating the lists
			foreach(IAcquisitionSourceFactory factory in factories)
			{
				foreach(IAcquisitionSourceInformation sourceInfo in factory.SupportedSources)
				{
					//make a source type mapping to the factory
					m_factories.Add(sourceInfo.SourceType, factory);

					//add the information object to our available list
					m_availableSources.Add(sourceInfo);
				}
			}
		}

		//returns the factory that supports this type
		private IAcquisitionSourceFactory GetSupportingFactory(string type)
		{
			IAcquisitionSourceFactory factory = null;
			// The inner break leaves only the supported-sources loop, so the outer loop keeps
			// going and the last factory that lists the type wins, not the first.
			foreach(IAcquisitionSourceFactory testFactory in m_factoriesArray)
			{
				//iterate through the supported sources of the factory
				foreach(IAcquisitionSourceInformation testInfo in testFactory.SupportedSources)
				{
					//see if this one matches
					if(testInfo.SourceType == type)
					{
						factory = testFactory;
						break;
					}
				}
			}
			return factory;
		}

		//returns the factory that supports this source id
		private IAcquisitionSourceFactory GetSupportingFactory(Identifier sourceId)
		{
			IAcquisitionSourceFactory factory = null;

			// get source from the given identifier
			IAcquisitionSource source = GetSourceInstance(sourceId);
			if(null != source)
			{
				// use source type to get factory
				factory = GetSupportingFactory(
					source.Info.SourceType);
			}

			return factory;
		}

		//returns the single factory that supports all of these source ids
		private IAcquisitionSourceFactory GetSupportingFactory(SourceRecordsetRange[] sources)
		{
			// All ranges must resolve to the same factory, or an ArgumentException is thrown. A
			// range whose source is not instantiated resolves to null, so a null followed by a
			// real factory is not treated as a mismatch, but a real factory followed by null is.
			// An empty array yields null.
			IAcquisitionSourceFactory factory = null;
			IAcquisitionSourceFactory testFactory;

			// for all sources specified
			foreach ( SourceRecordsetRange range in sources )
			{
				// get the factory supporting this source id
				testFactory = GetSupportingFactory(range.SourceId);

				// did we already find a factory
				if ( null != factory && factory != testFactory )
				{
					throw new ArgumentException("Sources passed in are not all created by the same source factory");
				}

				// save as factory to use
				factory = testFactory;

			} // end foreach source

			return factory;
		}

		private void CreateFactoryArray(ArrayList factories)
		{
			m_factoriesArray = (IAcquisitionSourceFactory[])factories.ToArray(typeof(IAcquisitionSourceFactory));
		}

		private void GetHardwareConfiguration()
		{
			(m_system as IRSASystemInternal).InitializeConfiguration();
		}

		private void GetDefaults()
		{
			foreach(IAcquisitionSourceFactory factory in m_factoriesArray)
			{
				// Only the first factory that implements IProvideDefaultSettings supplies both
				// defaults; if none does they stay null.
				IProvideDefaultSettings defaults = factory as IProvideDefaultSettings;
				if(null != defaults)
				{
					m_defaultCF = defaults.CF;
					m_defaultSpan = defaults.Span;
					break;
				}
			}
		}

		//gets the list of hw inventory strings from our source plugins
		private void GetHWInventories()
		{
			StringCollection sc = new StringCollection();
			foreach(IAcquisitionSourceFactory factory in m_factoriesArray)
			{
				string [] tmpInventories = factory.GetHWInventoryVersionStrings();
				if(tmpInventories != null)
				{
					sc.AddRange(tmpInventories);
				}
			}

			if(sc.Count > 0)
			{
				m_hwInventories = new string[sc.Count];
				sc.CopyTo(m_hwInventories, 0);
			}
		}

		private bool SaveSubsetApplies(SaveSubset what)
		{
			// The subset applies only when none of the diagnostic status, global push/pull,
			// power-on preset or preset flags is set; any one of them makes SaveGlobal and
			// RestoreGlobal do nothing.
			return ((what & SaveSubset.DiagnosticStatus) == 0 &&
				(what & SaveSubset.KeepForGlobalDataPushPull) == 0 && 
				(what & SaveSubset.PowerOnPreset) == 0 && 
				(what & SaveSubset.Preset) == 0);
		}
		#endregion
	}

}
