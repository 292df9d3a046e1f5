/*
 * Builds the plugin managers for analyses, acquisition sources, outputs and measurements,
 * discovers their plugin types, and publishes a default analysis chain. Startup follows a fixed
 * order: it creates the managers, registers the analysis and source managers with the system,
 * loads all plugin types in one call, and runs discovery for each manager. It then stores the
 * managers and derives the default chain from them. Shutdown removes the system's references to
 * the managers and then disposes the output, source and analysis managers.
 */
using System;

using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Server
{
	public class PluginCreation : IRSASubsystem
	{
		public event EventHandler StartupCompletedChanged;

		// data members
		private IRSASystem m_system;
		private AnalysisPlugins m_analyses;
		private AcquisitionSourcePlugins m_sources;
		private OutputPlugins m_outputs;

		// construction
		public PluginCreation()
		{
		}

		public bool Startup(IRSASystem system)
		{
			this.m_system = system;

			// create the three major plugin managers
			AnalysisPlugins analyses = new AnalysisPlugins(system);
			if (analyses == null)
				return false;
			AcquisitionSourcePlugins sources = new AcquisitionSourcePlugins(system);
			if (sources == null)
			{
				analyses.Dispose();
				return false;
			}
			OutputPlugins outputs = new OutputPlugins(system);
			if (outputs == null)
			{
				analyses.Dispose();
				sources.Dispose();
				return false;
			}
			MeasurementPlugins measurements = new MeasurementPlugins(system);
			if (measurements == null)
			{
				analyses.Dispose();
				sources.Dispose();
				outputs.Dispose();
				return false;
			}

			// Tell the plugin manager about itself (how interconnecting)
			((IRSASystemInternal)system).SetAnalyses(analyses);
			((IRSASystemInternal)system).SetSources(sources);

			// Discover the plugins
			PluginManager.PluginPath = PluginManager.DefaultPluginPath;
			// The result arrays come back in the same order as the criteria array: index 0
			// outputs, 1 sources, 2 measurements, 3 analyses. Reordering this array without also
			// reordering the DoDiscovery calls below would hand each manager another manager's
			// types.
			Type[][] pluginTypes = PluginManager.LoadPluginTypes(new Type[] { outputs.CriteriaType, sources.CriteriaType, measurements.CriteriaType, analyses.CriteriaType });
			outputs.DoDiscovery(pluginTypes[0]);
			sources.DoDiscovery(pluginTypes[1]);
			measurements.DoDiscovery(pluginTypes[2]);
			// Analysis discovery runs last because it is given the sources' available list and the
			// output and measurement managers.
			analyses.DoDiscovery(pluginTypes[3], sources.AvailableSources, outputs, measurements);

			// save the class objects
			this.m_outputs = outputs;
			this.m_sources = sources;
			this.m_analyses = analyses;

			// set the default maps
			SetupDefaultChainInformation();

			return true;
		}

		/// <summary>
		/// The system's references are cleared before disposal, so the system never holds managers
		/// that are already disposed. The null checks cover a Startup that returned early, before
		/// the fields were assigned.
		/// </summary>
		public bool Shutdown(IRSASystem system)
		{
			((IRSASystemInternal)system).SetAnalyses(null);
			((IRSASystemInternal)system).SetSources(null);

			if (m_outputs != null)
				m_outputs.Dispose();

			if (m_sources != null)
				m_sources.Dispose();

			if (m_analyses != null)
				m_analyses.Dispose();

			return true;
		}

		// properties
		public int CreationOrder
		{
			get
			{
				// We must have this called before database initialization begins.
				return 20;
			}
		}

		public string Name
		{
			get
			{
				return "Plugins";
			}
		}

		public bool StartupCompleted
		{
			get { return true;}
		}

		/// <summary>
		/// Reads m_analyses, so it must run after the managers are stored. It returns quietly if
		/// the system has no analysis chains or if they do not implement the internal chain
		/// interface.
		/// </summary>
		private void SetupDefaultChainInformation()
		{
			if (m_system.AnalysisChains == null)
				return;

			if (!(m_system.AnalysisChains is IAnalysisChainsInternal analysisChains))
				return;

			// cycle through the installed analyses and save the default one(s)
			IAnalysisMeasurementsInformation defaultAnal = null;
			// Only the first analysis flagged Default is used. If none is flagged, no default
			// chain is set.
			foreach (IAnalysisMeasurementsInformation anal in m_analyses.AvailableAnalyses)
			{
				if (anal.Default)
				{
					defaultAnal = anal;
					break;
				}
			}

			// set the default states
			if (defaultAnal != null)
			{
				// get the default measurement list
				System.Collections.ArrayList l = new System.Collections.ArrayList();
				foreach (IMeasurementViewInformation m in defaultAnal.MeasurementViews)
				{
					if (m.Default)
						l.Add(m);
				}
				// The list is copied into a typed array in order. For example, views A (default),
				// B and C (default) give [A, C].
				MeasurementViewInformation[] v = new MeasurementViewInformation[l.Count];
				l.CopyTo(v, 0);

				// get the default sources (if any)
				AcquisitionSourceInformation[] s = new AcquisitionSourceInformation[defaultAnal.DefaultSourceTypes.Length];
				for (int i=0; i<defaultAnal.DefaultSourceTypes.Length; i++)
					s[i] = new AcquisitionSourceInformation(Identifier.NewIdentifier(), defaultAnal.DefaultSourceTypes[i]);

				// and create the state block
				DefaultAnalysisChainState dacs = new DefaultAnalysisChainState(defaultAnal.AnalysisType, string.Empty, v, s);
				analysisChains.SetDefaultAnalysisChain(dacs);
			}
		}
	}
}
