using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Text;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	public class AnalysisPluginArchive : XmlArchive
	{
		private class ComparePlugins : IComparer
		{
			public ComparePlugins()
			{
			}

			#region IComparer Members

			public int Compare(Object x, Object y)
			{
				Plugin px = (Plugin)x;
				Plugin py = (Plugin)y;
				if ((px != null) && (py != null))
				{
          return String.Compare(px.Analysis.Info.AnalysisType, py.Analysis.Info.AnalysisType);
				}
				return 0;
			}

			#endregion
		}

		/// <summary>
		/// The subset of saved analysis to restore or to default.
		/// </summary>
		private enum PersistSubset
		{
			AnalysisAnyType,	// Restore the internal state and sources
			AnalysisSameType,	// Restore measurements and external state if analysis is same type
			InternalOnly,			// Restore only the internal state
			All
		};

		// Must match the strings in the schema
		private const string s_pluginsElement         = "Plugins";
		private const string s_pluginsTypeElement     = "PluginType";
		private const string s_pluginsTypeElementNameAttribute = "name";
		private const string s_externalElement        = "External";
		private const string s_measFactoryElement     = "MeasurementFactories";
		private const string s_internalElement        = "Sys";
		private const string s_pluginElement          = "Plugin";
		private const string s_pluginIdAttribute      = "id";

		private ASCIIEncoding m_asciiEncoding = new System.Text.ASCIIEncoding();

		private Zalrotor.RF.RSA.Shared.IMeasurementPlugins m_measurements;

		private int m_startPluginsDepth;
		private int m_startPluginTypeDepth;
		private int m_startPluginDepth;
		private int m_startExternalStateDepth;
		private int m_startInternalStateDepth;
		private int m_startMeasurementFactoryStateDepth;

		public AnalysisPluginArchive(Zalrotor.RF.RSA.Shared.IMeasurementPlugins measurements)
		{
			m_measurements = measurements;
		}

		#region Write File Operations
		public void SavePlugins(string persistFilename, XmlWriter writer, Plugin[] plugins, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			SetWriter(writer);
			try
			{
				WriteStartPlugins();
				bool savedUsingPersistFile = false;
				if (persistFilename != null)
				{
					PersistDocument persistDocument = new PersistDocument();
					if (persistDocument.Open(persistFilename, PersistDocument.OpenMode.Read))
					{
						m_reader = persistDocument.Reader;
						try
						{
							savedUsingPersistFile = SaveUsingPersistFile(plugins, saveWhat);
						}
						finally
						{
							persistDocument.Close();
							m_reader = null;
						}
					}
				}
				if (!savedUsingPersistFile)
				{
					SaveWithoutPersistFile(plugins, saveWhat);
				}
			}
			finally
			{
				WriteEndPlugins();
        SetWriter(null);
			}
		}

		public void RestorePlugins(XmlReader reader, Plugin[] plugins, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat)
		{
			// be a little conservative restoring; go with ID; try type only if no ID match.
			bool bv = ((restoreWhat & Zalrotor.RF.RSA.Shared.SaveSubset.PartialSA) != 0);
			// A full restore matches saved plugins to live ones by ID; a partial restore matches
			// by analysis type, because IDs of another setup need not line up.
			RestorePlugins(reader, plugins, restoreWhat, !bv, PersistSubset.All);
		}
		#endregion

		#region Persist/Unpersist
		public void PersistPlugin(string persistFileName, Plugin plugin)
		{
			if (persistFileName == null)
				return;
			m_reader = null;
			SetWriter(null);
			PersistDocument reader = new PersistDocument();
			PersistDocument writer = new PersistDocument();
			try
			{
				// Open current persist file to reader (OK if file does not exist).
				if (reader.Open(persistFileName, PersistDocument.OpenMode.Read) == true)
					m_reader = reader.Reader;
				// Open writer on temporary file.
				string tempPersistFileName = Path.Combine(RSASystem.AppInfoDirectory, "_savePi.xml");
				if (writer.Open(tempPersistFileName, PersistDocument.OpenMode.Write) == true)
				{
					SetWriter(writer.Writer);
					// Copy all file information up to the analysis plugins element.
					if (m_reader != null)
						CopyNodesUpTo(s_pluginsElement);
					// Save plugin information.
					Zalrotor.RF.RSA.Shared.SaveSubset saveWhat = Zalrotor.RF.RSA.Shared.SaveSubset.ALL;
					Plugin[] plugins = { plugin};
					WriteStartPlugins();
					try
					{
						if (m_reader != null)
							SaveUsingPersistFile(plugins, saveWhat);
						else
							SaveWithoutPersistFile(plugins, saveWhat);
					}
					finally
					{
						WriteEndPlugins();
					}
					// Copy all the file information after the plugins element.
					if (m_reader != null)
						CopyNodesUpTo(null);
					if (m_reader != null)
						reader.Close();
					writer.Close();
					// Overwrites the persist file; the temporary file is left in place and reused
					// on the next call.
					File.Copy(tempPersistFileName, persistFileName, true);
				}
			}
			finally
			{
				// Guards a second Close when the try block already closed both documents before
				// the copy.
				if (m_reader != null)
					reader.Close();
				if (m_writer != null)
					writer.Close();
				m_reader = null;
				SetWriter(null);
			}
		}

		public void UnpersistPlugin(string persistFileName, Plugin active, Plugin cloneFrom, Plugin restoreThis)
		{
			// First default all that cannot be specifically restored
			PersistSubset subset = PersistSubset.AnalysisAnyType;
			// With no active analysis the first pass has no source, so those parts are set to
			// defaults.
			if (active == null)
				UnpersistPluginFromFile(null, restoreThis, subset);
			else
				UnpersistPluginFromExistingAnalysis(active, restoreThis, subset);
			// Now restore the rest that can be specifically restored.
			subset = PersistSubset.AnalysisSameType;
			// With no clone source the second pass reads the persist file; if that file cannot be
			// opened nothing is restored in this pass.
			if (cloneFrom == null)
				UnpersistPluginFromFile(persistFileName, restoreThis, subset);
			else
				UnpersistPluginFromExistingAnalysis(cloneFrom, restoreThis, subset);
		}

		public void PersistSource(Plugin plugin, Zalrotor.RF.RSA.Shared.IAcquisitionSourceInternal source)
		{
			// Note that we do not persist measurement information with sources (even the selected measurement)
			// So this is simple
			lock (plugin.SourcesState)
			{
				plugin.SourcesState.SaveSourceInstance(plugin.Analysis.ID, source, Zalrotor.RF.RSA.Shared.SaveSubset.ALL);
			}
		}

		public void UnpersistSource(Plugin plugin, Zalrotor.RF.RSA.Shared.IAcquisitionSourceInternal source)
		{
			lock (plugin.SourcesState)
			{
				plugin.SourcesState.RestoreSourceInstance(plugin.Analysis.ID, source, Zalrotor.RF.RSA.Shared.SaveSubset.ALL);
			}
		}

		public void DefaultSource(Plugin plugin, Zalrotor.RF.RSA.Shared.IAcquisitionSourceInternal source)
		{
			lock (plugin.SourcesState)
			{
				Zalrotor.RF.RSA.Shared.IAcquisitionSourceInternal[] sources = { source };
				plugin.SourcesState.DefaultSources(plugin.Analysis.ID, sources);
			}
		}

		public void PersistMeasurement(Plugin plugin, Zalrotor.RF.RSA.Shared.IMeasurementInternal measurement, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			lock (plugin.MeasurementsState)
			{
				plugin.MeasurementsState.SaveMeasurementInstance(measurement, saveWhat);
			}
		}

		public void UnpersistMeasurement(Plugin plugin, Zalrotor.RF.RSA.Shared.IMeasurementInternal measurement, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat)
		{
			lock (plugin.MeasurementsState)
			{
				plugin.MeasurementsState.RestoreMeasurementInstance(measurement, restoreWhat);
			}
		}

		public void DefaultMeasurement(Plugin plugin, Zalrotor.RF.RSA.Shared.IMeasurementInternal measurement, Zalrotor.RF.RSA.Shared.SaveSubset defaultWhat)
		{
			lock (plugin.MeasurementsState)
			{
				Zalrotor.RF.RSA.Shared.IMeasurementInternal[] measurements = { measurement };
				plugin.MeasurementsState.DefaultMeasurements(measurements, defaultWhat);
			}
		}
		#endregion

		#region Export
		public void ExportSelected(Zalrotor.RF.RSA.Shared.ExportWhat what, Zalrotor.RF.RSA.Shared.ExportFormat format, string fileName, Plugin activePlugin)
		{
			if (activePlugin == null)
				return;
			byte[] globalStuff;
			// The export runs inside one transaction that is disposed even if formatting or
			// writing throws.
			Zalrotor.RF.RSA.Shared.ITransaction transaction = RSASystem.System.ISDB.BeginTransaction();
			try
			{
				globalStuff = ExportGlobalInformation(what, format, activePlugin);
				FinishExport(what, globalStuff, format, fileName, activePlugin);
			}
			finally
			{
				if (transaction != null)
					transaction.Dispose();
			}
		}
		#endregion

		#region Global save/restore of an XML Archive
		/// <summary>
		/// Save the plugins using the persist file that is open for reading.
		/// Plugin types in the persist file that have no matching plugin are copied to the output.
		/// </summary>
		private bool SaveUsingPersistFile(Plugin[] plugins, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			bool saved = false;
			// PartialSA restricts the save to primary analyses.
			bool onlyPrimary = ((saveWhat & Zalrotor.RF.RSA.Shared.SaveSubset.PartialSA) != 0);
			// Advance to the plugins element; try to.
			if (SkipToPlugins() == false)
				return saved;
			// Iterate over the sequential analysis plugin names, and then the plugins of that name.
			string pluginType;
			ArrayList pluginsThisType = new ArrayList();
			// Starts as every plugin; each one written under a type found in the file is removed,
			// so what remains at the end is only the plugins the file had no group for.
			ArrayList pluginsLeftThisType = new ArrayList(plugins);
			while (ReadStartPluginType(out pluginType) == true)
			{
				// Make a collection of analysis plugins for the current type.
				foreach (Plugin plugin in plugins)
				{
          // A plugin matches every PluginType element of its type, so if the file holds the same
          // type twice the plugin is written twice.
          if ((!onlyPrimary || plugin.Analysis.PrimaryAnalysis) && plugin.Analysis.Info.AnalysisType == pluginType)
					{
						pluginsThisType.Add(plugin);
					}
				}
				if (pluginsThisType.Count > 0)
				{
					WriteStartPluginType(pluginType);
					try
					{
						foreach (Plugin plugin in pluginsThisType)
						{
							SavePlugin(plugin, saveWhat, PersistSubset.All);
							pluginsLeftThisType.Remove(plugin);
						}
					}
					finally
					{
						WriteEndPluginType();
					}
					// To not get out of sync with the xml file, make sure the Read is done
					// to properly read each node sequentially.
					m_reader.ReadStartElement(); // read the end element tag.
				}
				else
				{
					// There is no analysis of this type.  Copy the old analysis type to export in this export.
					if (onlyPrimary == false)
						m_writer.WriteNode(m_reader, false);
					else
						m_reader.Read();
				}
				pluginsThisType.Clear();
			}
			// Save the rest as best we can.
			if (onlyPrimary == false)
				SavePluginInstances(pluginsLeftThisType, saveWhat);
			saved = true;
			return saved;
		}

		/// <summary>
		/// Save all the plugins without a persist file.
		/// </summary>
		private void SaveWithoutPersistFile(Plugin[] plugins, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			ArrayList pluginsLeftThisType = new ArrayList(plugins);
			SavePluginInstances(pluginsLeftThisType, saveWhat);
		}

		/// <summary>
		/// Sort the list by analysis type.  Save, grouped by analysis type.
		/// </summary>
		private void SavePluginInstances(ArrayList plugins, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			bool onlyPrimary = ((saveWhat & Zalrotor.RF.RSA.Shared.SaveSubset.PartialSA) != 0);
			// Make sure the plugins are all sorted by analysis type.
			plugins.Sort(new ComparePlugins());
			// Starts empty so the first plugin always opens a group, unless its analysis type is
			// itself the empty string, in which case it would be written with no enclosing
			// PluginType.
			string pluginType = string.Empty;
			bool nothingWrittenYet = true;
			try
			{
				foreach (Plugin plugin in plugins)
				{
          if (!onlyPrimary || plugin.Analysis.PrimaryAnalysis)
					{
            if (plugin.Analysis.Info.AnalysisType != pluginType)
						{
              pluginType = plugin.Analysis.Info.AnalysisType;
							// Closes the previous group before opening the next; the finally block
							// closes the last one, and only if any group was opened.
							if (nothingWrittenYet == false)
								WriteEndPluginType();
							WriteStartPluginType(pluginType);
							nothingWrittenYet = false;
						}
						SavePlugin(plugin, saveWhat, PersistSubset.All);
					}
				}
			}
			finally
			{
				if (nothingWrittenYet == false)
					WriteEndPluginType();
			}
		}

		private void WriteStartPlugins()
		{
			// The depth recorded at each start is checked again after the matching end, so a
			// nested writer that leaves an element open or closes one too many raises a save error
			// rather than corrupting the file.
			if (m_textWriterEx != null)
				m_startPluginsDepth = m_textWriterEx.Depth;
			m_writer.WriteStartElement(s_pluginsElement);
		}

		private void WriteEndPlugins()
		{
			m_writer.WriteEndElement();
			if (m_textWriterEx != null && m_startPluginsDepth != m_textWriterEx.Depth)
				ThrowSaveError("Mismatched EndPlugins");
		}

		private void WriteStartPluginType(string type)
		{
			if (m_textWriterEx != null)
				m_startPluginTypeDepth = m_textWriterEx.Depth;
			m_writer.WriteStartElement(s_pluginsTypeElement);
			m_writer.WriteAttributeString(s_pluginsTypeElementNameAttribute, type);
		}

		private void WriteEndPluginType()
		{
			m_writer.WriteEndElement();
			if (m_textWriterEx != null && m_startPluginTypeDepth != m_textWriterEx.Depth)
				ThrowSaveError("Mismatched EndPluginType");
		}

		private void WriteStartPlugin(Zalrotor.RF.RSA.Shared.Identifier id)
		{
			if (m_textWriterEx != null)
				m_startPluginDepth = m_textWriterEx.Depth;
			m_writer.WriteStartElement(s_pluginElement);
			m_writer.WriteAttributeString(s_pluginIdAttribute, id.ToString());
		}

		private void WriteEndPlugin()
		{
			m_writer.WriteEndElement();
			if (m_textWriterEx != null && m_startPluginDepth != m_textWriterEx.Depth)
				ThrowSaveError("Mismatched EndPlugin");
		}

		private void WriteStartExternalState()
		{
			if (m_textWriterEx != null)
				m_startExternalStateDepth = m_textWriterEx.Depth;
			m_writer.WriteStartElement(s_externalElement);
		}

		private void WriteEndExternalState()
		{
			m_writer.WriteEndElement();
			if (m_textWriterEx != null && m_startExternalStateDepth != m_textWriterEx.Depth)
				ThrowSaveError("Mismatched EndExternalState");
		}

		private void WriteStartMeasurementFactoryState()
		{
			if (m_textWriterEx != null)
				m_startMeasurementFactoryStateDepth = m_textWriterEx.Depth;
			m_writer.WriteStartElement(s_measFactoryElement);
		}

		private void WriteEndMeasurementFactoryState()
		{
			m_writer.WriteEndElement();
			if (m_textWriterEx != null && m_startMeasurementFactoryStateDepth != m_textWriterEx.Depth)
				ThrowSaveError("Mismatched EndMeasurementFactoryState");
		}

		private void WriteStartInternalState()
		{
			if (m_textWriterEx != null)
				m_startInternalStateDepth = m_textWriterEx.Depth;
			m_writer.WriteStartElement(s_internalElement);
		}

		private void WriteEndInternalState()
		{
			m_writer.WriteEndElement();
			if (m_textWriterEx != null && m_startInternalStateDepth != m_textWriterEx.Depth)
				ThrowSaveError("Mismatched EndInternalState");
		}

		private void SavePlugin(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat, PersistSubset subset)
		{
			WriteStartPlugin(plugin.Analysis.ID);
			try
			{
				if (plugin.InternalState != null) 
				{
					Zalrotor.RF.RSA.Shared.SaveSubset saveInternal = GetInternalStateSaveSubset(saveWhat, subset);
					SaveInternalState(plugin, saveInternal);
				}
        // The subset splits one plugin's data into the same two groups as UnpersistPlugin; All
        // writes both groups.
        if ((subset == PersistSubset.AnalysisAnyType) || (subset == PersistSubset.All))
        {
          SaveSources(plugin, saveWhat);
        }
        // Measurements, factory state and external state are written in this order, and
        // RestorePlugin reads them in the same order.
        if ((subset == PersistSubset.AnalysisSameType) || (subset == PersistSubset.All))
        {
  				SaveMeasurements(plugin, saveWhat);
	  			SaveMeasurementFactoryState(plugin, saveWhat);
          SaveExternalState(plugin, saveWhat);
        }
			}
			finally
			{
				WriteEndPlugin();
			}
		}

		private void SaveInternalState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			WriteStartInternalState();
			try
			{
				plugin.InternalState.Save(m_writer, saveWhat);
			}
			finally
			{
				WriteEndInternalState();
			}
		}

		private void SaveSources(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			if (plugin.SourcesState != null)
			{
				// Acquire sources can be internal
				plugin.SourcesState.SaveSources(plugin.Analysis.ID, plugin.Sources, saveWhat);
				plugin.SourcesState.Save(m_writer);
			}
		}

		private void SaveMeasurements(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
		{
			if (plugin.MeasurementsState != null)
			{
				plugin.MeasurementsState.SaveMeasurements(plugin.Analysis.Measurements, saveWhat);
				plugin.MeasurementsState.Save(m_writer);
			}
		}

    private void SaveExternalState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
    {
      WriteStartExternalState();
      try
      {
        plugin.Analysis.Save(m_writer, saveWhat);
      }
      finally
      {
        WriteEndExternalState();
      }
    }

    private void SaveMeasurementFactoryState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
    {
      WriteStartMeasurementFactoryState();
      try
      {
        if (m_measurements != null)
          m_measurements.Save(plugin.Analysis.ID, m_writer, saveWhat);
      }
      finally
      {
        WriteEndMeasurementFactoryState();
      }
    }

		private void CopyNodesUpTo(string element)
		{
			int startDepth = 0;
			if (m_textWriterEx != null)
				startDepth = m_textWriterEx.Depth;
			while (true)
			{
				// A reader at NodeType None has run out of input; depth 0 means the root's end has
				// been reached.
				bool eof = 
					m_reader.NodeType == XmlNodeType.None;  // expecting none
				if (eof || ((element != null) && (AtElement(element)))
					|| (m_reader.Depth == 0))
					break;
				// WriteNode moves the reader past the node it copies, which is what lets the loop
				// advance.
				m_writer.WriteNode(m_reader, false);
			}
			if (m_textWriterEx != null && startDepth != m_textWriterEx.Depth)
				ThrowSaveError("Mismatched node");
		}
		#endregion

    /// <summary>
    /// Read through the archive to position the reader at the plugins element, if any.
    /// </summary>
    /// <returns>True if the plugins element was found.</returns>
    private bool SkipToPlugins()
    {
      m_reader.MoveToContent();
      if (SkipToElement(s_pluginsElement))
      {
        Reader.MoveToContent();
        return true;
      }
      return false;
    }

    /// <summary>
    /// This is a customized iterator to all the analysis plugin types in an archive.
    ///
    /// Assumptions:
    /// At PluginType end.
    /// Positioned to read the next type, or not.
    /// </summary>
    /// <returns>True if there is a plugin type.</returns>
    private bool ReadStartPluginType(out string type)
    {
      type = null;
      bool plugin = false;
      // On the first call the reader sits on Plugins, and its start tag has to be consumed before
      // the child PluginType elements can be found.
      if (AtElement(s_pluginsElement))
      {
        m_reader.ReadStartElement();
      }
      if (SkipToElement(s_pluginsTypeElement))
      {
        while (true)
        {
          // get to the start or end element
          m_reader.MoveToContent();
          // If we reached the end element, then we are at the end.
          if (AtEndElement(s_pluginsTypeElement))
            break;
          else if (m_reader.Name == s_pluginsTypeElement)
          {
            string strType = m_reader.GetAttribute(s_pluginsTypeElementNameAttribute);
            // A PluginType with no name attribute is skipped instead of being reported.
            if (strType != null)
            {
              type = strType;
              plugin = true;
              m_reader.MoveToContent();
              break;
            }
          }
          // skip whatever we hit
          m_reader.Skip();
        }
      }
      return plugin;
    }

    /// <summary>
    /// This is a customized iterator to all the analysis plugins in an archive.
    ///
    /// Use only for archives that contain one or more plugins.
    /// </summary>
    /// <param name="type">The analysis plugin type that this plugin parses from</param>
    /// <returns>The ID of the first plugin if there was a first plugin, or null if there is no plugin in the archive.</returns>
    private Identifier AdvanceToFirstPlugin(out string type)
    {
      Identifier id = null;
      type = null;
      bool endOfPlugins;
      if (SkipToPlugins() && ReadStartPluginType(out type) && ReadStartPlugin(out id, out endOfPlugins))
      {
        // An empty Plugins element yields null, so the restore loop does no work.
        if (endOfPlugins)
          id = null;
        else
          SkipToElementContent();
      }
      return id;
    }

    private Identifier AdvanceToNextPlugin(ref string type)
    {
      Identifier id = null;
      while (true)
      {
        bool endOfPlugins;
        if (ReadStartPlugin(out id, out endOfPlugins))
        {
          if (endOfPlugins)
						break;
          SkipToElementContent();
          break;
        }
        else
        {
          string newType;
          // When the current type has no more plugins, move on to the next PluginType and keep its
          // name for type matching.
          if (ReadStartPluginType(out newType))
          {
            type = newType;
          }
          else
            break;
        }
      }
      return id;
    }

    private void RestorePlugins(XmlReader reader, Plugin[] plugins, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, bool useId, PersistSubset subset)
    {
			// With no reader, every plugin is reset to defaults for the given subset.
			if (reader == null)
			{
				m_reader = null;
        foreach (Plugin plugin in plugins)
          RestorePlugin(plugin, restoreWhat, subset);
				return;
			}
      m_reader = reader;
			try
			{
				ArrayList pluginsLeftToRestore = new ArrayList(plugins);
				string type;
				Identifier id = AdvanceToFirstPlugin(out type);
				int count = 0;
				while (id != null)
				{
          Plugin planalysis = null;
          // Find the appropriate plugin.
          foreach (Plugin plugin in pluginsLeftToRestore)
          {
            if (useId)
            {
            // Identifier is compared with ==, so a match depends on how Identifier defines
            // equality.
            if (plugin.Analysis.ID == id)
            {
                planalysis = plugin;
                break;
              }
            }
            else
            {
              if (plugin.Analysis.Info.AnalysisType == type)
              {
                planalysis = plugin;
                break;
              }
            }
          }
          // No identifier matches (identifiers are new in each session): try the type.
          if (planalysis == null && useId)
          {
            foreach (Plugin plugin in pluginsLeftToRestore)
            {
              if (plugin.Analysis.Info.AnalysisType == type)
              {
                planalysis = plugin;
                break;
              }
            }
          }
          // Restore the plugin at hand.  This restores everything; so read no more than necessary.
          if (planalysis != null)
          {
            RestorePlugin(planalysis, restoreWhat, subset);
            pluginsLeftToRestore.Remove(planalysis);
            // If that was the last plugin we need, then we were not required to read the file anymore.
            if (pluginsLeftToRestore.Count == 0)
              break;
          }
          id = AdvanceToNextPlugin(ref type);
          ++count;
				}
			}
			finally
			{
				m_reader = null;
			}
		}

		/// <summary>
		/// Postconditions:
		/// Synch'ed at the current plugin end element or no m_reader active.
		/// </summary>
    private void RestorePlugin(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset)
    {
			string element = null;
			if (m_reader != null)
			{
				// Positions the reader on this plugin's first section; a null result means the
				// plugin has no sections the code recognizes.
				element = SkipTo();
				if (element == null)
					throw new XmlException("Cant restore plugin " + plugin.Analysis.ID.ToString());
			}
			try
      {
				// Each step only acts when the element name passed by ref matches its own section,
				// then hands on the name of the next section, so the calls must keep the order in
				// which SavePlugin writes.
				RestoreInternalState(plugin, restoreWhat, subset, ref element); // level 2
				RestoreSources(plugin, restoreWhat, subset, ref element);				// level 2
				RestoreMeasurements(plugin, restoreWhat, subset, ref element);	// level 2
				RestoreMeasurementFactoryState(plugin, restoreWhat, subset, ref element);	// level 2
				RestoreExternalState(plugin, restoreWhat, subset, ref element);	// level 2
			}
			catch (Exception ex)
			{
				// Any failure while restoring is turned into the archive's restore error.
				ThrowRestoreError(ex);
			}
		}

		private void RestoreInternalState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset, ref string element)
		{
			if (m_reader == null)
			{
				if (plugin.InternalState != null)
				{
          Zalrotor.RF.RSA.Shared.SaveSubset saveInternal = GetInternalStateSaveSubset(restoreWhat, subset);
					plugin.InternalState.Default(saveInternal);
				}
			}
			else
			{
        if (element == s_internalElement) // skipping to single nodes can cause basic element tags.
        {
          // Only a non-empty Sys element is read; an empty one is stepped over with Read so the
          // reader stays inside the current plugin.
          if (m_reader.IsEmptyElement == false)
          {
            // Internal states are not sequential, therefore just restore them all and then go back and read the next item.
            m_reader.Read(); // advance to first internal state member
            m_reader.MoveToContent();
            Zalrotor.RF.RSA.Shared.SaveSubset saveInternal = GetInternalStateSaveSubset(restoreWhat, subset);
            // The subset maps to global parameters for AnalysisAnyType and to local ones for
            // AnalysisSameType, so each of the two passes restores a different part of the same
            // internal state.
            element = RestoreInternalState(plugin, saveInternal);
          }
          else
          {
            // Otherwise just move along to the next item in this plugin.
            // We cannot just do a skip because we might actually skip to another plugin with the same ID (important especially for test).
            m_reader.Read();
            m_reader.MoveToContent();
            element = m_reader.Name; // internal element name does not matter.
          }
        }
			}
		}

		private void RestoreSources(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset, ref string element)
		{
			if (m_reader == null)
			{
				if (subset == PersistSubset.AnalysisAnyType || subset == PersistSubset.All)	// default all sources
				{
					plugin.SourcesState.DefaultSources(plugin.Analysis.ID, plugin.Sources);
				}
			}
			else
			{
				if (element == SourcesPluginTempArchive.SourcesElementName)					// skipping to single nodes can cause basic element tags
					element = RestoreSources(plugin, subset, restoreWhat);
			}
		}

		private void RestoreMeasurements(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset, ref string element)
		{
			if (m_reader == null)
			{
				if (subset == PersistSubset.AnalysisSameType || subset == PersistSubset.All)
				{
					plugin.MeasurementsState.DefaultMeasurements(plugin.Analysis.Measurements, restoreWhat);
				}
			}
			else
			{
				if (element == MeasurementsPluginTempArchive.MeasurementsElementName)				// skipping to single nodes can cause basic element tags
					element = RestoreMeasurements(plugin, restoreWhat, subset);
			}
		}

		private void RestoreMeasurementFactoryState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset, ref string element)
		{
			if (m_reader == null)
			{
				if ((subset == PersistSubset.AnalysisSameType || subset == PersistSubset.All) && m_measurements != null)
					m_measurements.Default(plugin.Analysis.ID, restoreWhat);
			}
			else
			{
				if (element == s_measFactoryElement)					// skipping to single nodes can cause basic element tags
					element = RestoreMeasurementFactoryState(plugin, restoreWhat, subset);
			}
		}

		private void RestoreExternalState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset, ref string element)
		{
			if (m_reader == null)
			{
				if (subset == PersistSubset.AnalysisSameType || subset == PersistSubset.All)
				{
          plugin.Analysis.Default(restoreWhat);
				}
			}
			else
			{
				if (element == s_externalElement)					// skipping to single nodes can cause basic element tags
				{
          if (m_reader.IsEmptyElement == false)
          {
            // External states are not sequential, therefore just restore them all and then go back and read the next item.
            m_reader.Read(); // advance for a first element saved.
            m_reader.MoveToContent();
            // The external element is the last section of a plugin, so element is not updated
            // after it.
            RestoreExternalState(plugin, restoreWhat, subset);
          }
          else
          {
            // Otherwise just move along to the next item in this plugin.
            // We cannot just do a skip because we might actually skip to another plugin with the same ID (important especially for test).
            m_reader.Read();
            m_reader.MoveToContent();
            element = m_reader.Name; // internal element name does not matter.
          }
				}
			}
		}

		private string RestoreInternalState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat)
		{
			if (plugin.InternalState != null)
			{
				// Internal states are not sequential, therefore just restore them all and then go back and read the next item.
				plugin.InternalState.Restore(m_reader, restoreWhat);
			}
			return SkipToNextPluginElement(s_internalElement);
		}

		private string RestoreSources(Plugin plugin, PersistSubset subset, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat)
		{
			if (plugin.SourcesState != null)
			{
				if (subset == PersistSubset.AnalysisAnyType || subset == PersistSubset.All)
				{
					plugin.SourcesState.Restore(m_reader);
					plugin.SourcesState.RestoreSources(plugin.Analysis.ID, plugin.Sources, restoreWhat);
					// After a restore, SkipTo moves on from wherever that restore left the reader;
					// when the section was not restored, its whole subtree is skipped.
					return SkipTo();
				}
			}
			return SkipToNextPluginElement(SourcesPluginTempArchive.SourcesElementName);
		}

		private string RestoreMeasurements(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset)
		{
			if (plugin.MeasurementsState != null)
			{
				if (subset == PersistSubset.AnalysisSameType || subset == PersistSubset.All)
				{
					plugin.MeasurementsState.Restore(m_reader);
					plugin.MeasurementsState.RestoreMeasurements(plugin.Analysis.Measurements, restoreWhat);
					return SkipTo();
				}
			}
			return SkipToNextPluginElement(MeasurementsPluginTempArchive.MeasurementsElementName);
		}

		private string RestoreMeasurementFactoryState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset)
		{
			// The factory section is skipped, not restored, when there is no measurement plugins
			// object or the subset excludes it.
			if (m_measurements != null && (subset == PersistSubset.AnalysisSameType || subset == PersistSubset.All))
			{
				m_measurements.Restore(plugin.Analysis.ID, m_reader, restoreWhat);
				return SkipTo();
			}
			return SkipToNextPluginElement(s_measFactoryElement);
		}

    private void RestoreExternalState(Plugin plugin, Zalrotor.RF.RSA.Shared.SaveSubset restoreWhat, PersistSubset subset)
    {
      if (subset == PersistSubset.AnalysisSameType || subset == PersistSubset.All)
      {
        plugin.Analysis.Restore(m_reader, restoreWhat);
      }
      SkipToNextPluginElement(s_externalElement);
    }

		#region Default/Restore One Plugin from persist
		private void UnpersistPluginFromExistingAnalysis(Plugin active, Plugin restoreThis, PersistSubset subset)
		{
			try
			{
				// Create a memory stream to save the information.
				MemoryStream ms = new MemoryStream();
				XmlTextWriter xmlWriter = new XmlTextWriter(ms, new UTF8Encoding());
				// Restore everything; the analysis performs appropriately.
				Zalrotor.RF.RSA.Shared.SaveSubset saveWhat = Zalrotor.RF.RSA.Shared.SaveSubset.ALL;
				if (xmlWriter != null)
				{
					m_writer = xmlWriter;
					// The saved Plugin element carries the ID of active, but RestorePlugin reads
					// it positionally and applies it to restoreThis.
					SavePlugin(active, saveWhat, subset);
					m_writer.Flush();
					ms.Seek(0, SeekOrigin.Begin);
					XmlTextReader xmlReader = new XmlTextReader(ms);
					if (xmlReader != null)
					{
						m_reader = xmlReader;
						// Advance one
						m_reader.MoveToContent();
						// Restore the intermediate save.
						RestorePlugin(restoreThis, saveWhat, subset);
					}
				}
			}
			finally
			{
				// m_writer and m_reader are closed and cleared here, so whatever writer was set
				// before the call is not kept.
				if (m_writer != null)
				{
					m_writer.Close();
				}
				if (m_reader != null)
				{
					m_reader.Close();
				}
				m_reader = null;
				m_writer = null;
			}
		}

		/// <summary>
		/// If the persist file exists, then open it.
		/// If there is no persist file then default everything.
		/// </summary>
		private void UnpersistPluginFromFile(string persistFileName, Plugin restoreThis, PersistSubset subset)
		{
			// Restore everything; the analysis performs appropriately.
			Zalrotor.RF.RSA.Shared.SaveSubset saveWhat = Zalrotor.RF.RSA.Shared.SaveSubset.ALL;
			if (persistFileName != null)
			{
				PersistDocument persistDocument = new PersistDocument();
				if (persistDocument.Open(persistFileName, PersistDocument.OpenMode.Read) == true)
				{
					if (persistDocument.Reader != null)
					{
						try
						{
							Plugin[] plugins = { restoreThis };
							RestorePlugins(persistDocument.Reader, plugins, saveWhat, false, subset);
						}
						finally
						{
							persistDocument.Close();
						}
					}
				}
			}
			else
			{
				Plugin[] plugins = { restoreThis };
				RestorePlugins(null, plugins, saveWhat, false, subset);
			}
		}
		#endregion

		/// <summary>
		/// Advance beyond the current element.
		/// Read through all the belongings of the current element.
		/// Stop with the Element Position at the start of the next element
		/// which may be one of:
		///   the user element
		///   the internal element
		///   the plugin element (next plugin)
		///   the end plugin element if not
		///   the EOF
		/// </summary>
		private string SkipToNextPluginElement(string currentElementName)
		{
			// Steps into the current element when the reader is still on its start tag; the end
			// tag is then searched for and skipped, leaving SkipTo to find the next section.
			if (AtElement(currentElementName))
				m_reader.Read(); // to end
			SkipToEndElement(currentElementName);
			m_reader.Skip();	// current end element
			return SkipTo();	// next start element
		}

		private string SkipTo()
		{
			string element = null;
			while (true)
			{
				// Stops at any section or plugin end, so a search never runs past the current
				// plugin into the next one.
				if (AtEndElement(s_pluginElement) || AtEndElement(s_externalElement) ||
					  AtEndElement(s_internalElement) || AtEndElement(SourcesPluginTempArchive.SourcesElementName) ||
					  AtEndElement(MeasurementsPluginTempArchive.MeasurementsElementName))
					break;
				else if (AtElement(s_pluginElement))
				{
					// A Plugin start tag is stepped into, so the first section inside it can be
					// found.
					m_reader.ReadStartElement(s_pluginElement); // over the plugin start element.
					m_reader.MoveToContent();
				}
				else if (AtElement(s_internalElement))
				{
					element = s_internalElement;
					break;
				}
				else if (AtElement(SourcesPluginTempArchive.SourcesElementName))
				{
					element = SourcesPluginTempArchive.SourcesElementName;
					// Empty Sources, Measurements and factory elements have no content to restore
					// and are skipped, so they never become the current section.
					if (m_reader.IsEmptyElement == false)
						break;
					else
					{
						element = null;
						m_reader.Skip();	// skip empty element
					} 
				}
				else if (AtElement(MeasurementsPluginTempArchive.MeasurementsElementName))
				{
					element = MeasurementsPluginTempArchive.MeasurementsElementName;
					if (m_reader.IsEmptyElement == false)
						break;
					else
					{
						element = null;
						m_reader.Skip();	// skip empty element
					} 
				}
				else if (AtElement(s_measFactoryElement))
				{
					element = s_measFactoryElement;
					if (m_reader.IsEmptyElement == false)
						break;
					else
					{
						element = null;
						m_reader.Skip();	// skip empty element
					} 
				}
				else if (AtElement(s_externalElement))
				{
					element = s_externalElement;
					break;
				}
				else if (EOF())
				{
					break;
				}
				else
					m_reader.Skip();
			}
			return element;
		}

    /// <summary>
    /// Read forward to the next plugin start element and get its id.
    /// </summary>
    /// <returns>True if a plugin start element was found.</returns>
    private bool ReadStartPlugin(out Identifier id, out bool endOfPlugins)
    {
      id = null;
      endOfPlugins = false;
      bool plugin = false;
      while (true)
      {
        // End tags of sections and plugins, and the Plugins and PluginType start tags, are read
        // through to reach the next Plugin start.
        if (AtEndElement(s_externalElement) || AtEndElement(s_internalElement) || AtElement(s_pluginsElement) || AtElement(s_pluginsTypeElement) || AtEndElement(s_pluginElement))
        {
          m_reader.Read(); // must read to get off the end element.
        }
        else if (AtEndElement(s_pluginsTypeElement))
        {
          break;
        }
        else if (AtEndElement(s_pluginsElement))
        {
          endOfPlugins = true;
          return false;
        }
        else if (EOF())
        {
          break;
        }
        else if (AtElement(s_pluginElement))
        {
          string stringId;
          if ((stringId = m_reader.GetAttribute(s_pluginIdAttribute)) != null)
          {
            id = new Identifier(stringId);
            // Returns from the id attribute to the element node, so the following SkipTo sees the
            // Plugin start tag.
            m_reader.MoveToElement();
            plugin = true;
            break;
          }
          else
            m_reader.Skip();
        }
        else
        {
          m_reader.Skip();
        }
      }
      return plugin;
    }

		/// <summary>
		/// Calculates what internal state to save or restore for the given persist subset.
		/// </summary>
		private SaveSubset GetInternalStateSaveSubset(SaveSubset externalSaveSubset, PersistSubset subset)
		{
			SaveSubset save = externalSaveSubset;
			switch (subset)
			{
				// All and InternalOnly keep the caller's subset unchanged.
				case PersistSubset.AnalysisAnyType:
					save = Zalrotor.RF.RSA.Shared.SaveSubset.PartialSAOnlyGlobalParameters;
					break;
				case PersistSubset.AnalysisSameType:	// Restore measurements and external state if analysis is same type
					save = Zalrotor.RF.RSA.Shared.SaveSubset.PartialSAOnlyLocalParameters;
					break;
			}
			return save;
		}

		#region Export routines
		private byte[] ExportGlobalInformation(Zalrotor.RF.RSA.Shared.ExportWhat what, Zalrotor.RF.RSA.Shared.ExportFormat format, Plugin plugin)
		{
			byte[] globalInfo = null;
			Stream xmlStream = null;
			if (SaveXml(what, plugin, ref xmlStream))
			{
				Zalrotor.RF.RSA.Shared.ExportResultsTransform transform = null;
				XmlTextReader export = null;
				// Only CSV results and an ASCII setup get the global part; any other pairing
				// exports the measurement data alone.
				if (what == Zalrotor.RF.RSA.Shared.ExportWhat.Results && format == Zalrotor.RF.RSA.Shared.ExportFormat.CSV)
				{
					export = new XmlTextReader(xmlStream);
					transform = new Zalrotor.RF.RSA.Shared.ExportResultsCSV(export, true);
				}
				else if (what == Zalrotor.RF.RSA.Shared.ExportWhat.Setup && format == Zalrotor.RF.RSA.Shared.ExportFormat.ASCII)
				{
					export = new XmlTextReader(xmlStream);
					transform = new Zalrotor.RF.RSA.Shared.ExportSetupTXT(export, true);
				}
				if (transform != null && export != null)
				{
					if (transform.Transform())
						globalInfo = transform.Exported;
					else
						new Zalrotor.RF.RSA.Shared.Error(118).Fire(null);
					export.Close();
				}
				xmlStream.Close();
			}
			return globalInfo;
		}

		private void FinishExport(Zalrotor.RF.RSA.Shared.ExportWhat what, byte[] globalStuff, Zalrotor.RF.RSA.Shared.ExportFormat format, string fileName, Plugin activePlugin)
		{
      Zalrotor.RF.RSA.Shared.IAnalysisChainParameter chain = Zalrotor.RF.RSA.Shared.RSASystem.System.AnalysisChains.GetAnalysisChain(activePlugin.Analysis.ID);
      // Exports the measurement named by the chain's requested primary view; if the analysis has
      // no such measurement, an InvalidOperationException is thrown.
      Zalrotor.RF.RSA.Shared.IMeasurementInternal measurement = activePlugin.Analysis.GetMeasurement(Zalrotor.RF.RSA.Shared.MeasurementViewParser.MeasurementIdentifier(chain.RequestedPrimaryMeasurementView));
			if (measurement != null)
			{
				string title;
				byte[] measurementStuff;
				if (measurement.Export(what, format, out title, out measurementStuff))
				{
					WriteOutput(what, fileName, globalStuff, title, measurementStuff);
				}
        else
        {
          // A failed measurement export deletes the target file rather than leave an older one in
          // place.
          File.Delete(fileName);
        }
			}
			else
				throw new InvalidOperationException("There is no selected measurement");
		}

		private bool SaveXml(Zalrotor.RF.RSA.Shared.ExportWhat what, Plugin plugin, ref Stream xmlStream)
		{
			bool valid = false;
			XmlTextWriter xmlFile = null;
			try
			{
				xmlStream = new MemoryStream();
				// ASCII encoding, so the XML holds only characters that the ASCII text output can
				// carry.
				xmlFile = new XmlTextWriter(xmlStream, System.Text.Encoding.ASCII);
				xmlFile.Formatting = Formatting.Indented;
				xmlFile.Indentation = 2;
				SetWriter(xmlFile);
				xmlFile.WriteStartElement("root");
				SaveInternalState(plugin, Zalrotor.RF.RSA.Shared.SaveSubset.INTERNAL);
				SaveSources(plugin, Zalrotor.RF.RSA.Shared.SaveSubset.INTERNAL);
				xmlFile.WriteEndElement();
				xmlFile.Flush();
				// Rewinds so the transform reads the stream from its start.
				xmlStream.Seek(0, System.IO.SeekOrigin.Begin);
				// Clearing xmlFile marks success for the finally block; if it is still set there,
				// an exception occurred and valid is forced to false.
				xmlFile = null;
				valid = true;
			}
			catch (Exception ex)
			{
				new Zalrotor.RF.RSA.Shared.Error(ex, 118).Fire(null);
				if (xmlStream != null)
					xmlStream.Close();
			}
			finally
			{
				if (xmlFile != null)
				{
					xmlFile = null;
					SetWriter(null);
					valid = false;
				}
        SetWriter(null);
			}
			return valid;
		}

		private void WriteOutput(Zalrotor.RF.RSA.Shared.ExportWhat what, string fileName, byte[] globalStuff, string title, byte[] measurementStuff)
		{
			FileStream fs;
			try
			{
				fs = File.Create(fileName);
			}
			catch (Exception ex)
			{
				// Error 119 is reported when the file cannot be created, and nothing is written.
				new Zalrotor.RF.RSA.Shared.Error(ex, 119).Fire(null);
				fs = null;
			}
			if (fs != null)
			{
				// The title line comes first; the results then have the global data before the
				// measurement data, and a setup has a blank line, the measurement data and then
				// the global data.
				if (title != null)
				{
					byte[] titleStuff = m_asciiEncoding.GetBytes(title + "\r\n");
					fs.Write(titleStuff, 0, titleStuff.Length);
				}
        byte[] newLine;
				switch (what)
				{
					case Zalrotor.RF.RSA.Shared.ExportWhat.Results:
						if (globalStuff != null)
						{
							fs.Write(globalStuff, 0, globalStuff.Length);
						}
						if (measurementStuff != null)
						{
							fs.Write(measurementStuff, 0, measurementStuff.Length);
						}
						break;
					case Zalrotor.RF.RSA.Shared.ExportWhat.Setup:
						newLine = m_asciiEncoding.GetBytes("\r\n");
						fs.Write(newLine, 0, newLine.Length);
						if (measurementStuff != null)
						{
							fs.Write(measurementStuff, 0, measurementStuff.Length);
						}
						if (globalStuff != null)
						{
							fs.Write(globalStuff, 0, globalStuff.Length);
						}
						break;
				}
				fs.Close();
			}
		}
		#endregion
	}
}
