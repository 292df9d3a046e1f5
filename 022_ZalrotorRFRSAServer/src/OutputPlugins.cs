/*
 * Finds output plugin factories, initializes each one with the system, and maps each
 * measurement-view identifier it supports to that factory, so views can be created later.
 * DoDiscovery() loads the types that match IOutputFactory from the default plugin path and passes
 * them to DoDiscovery(Type[]). That method fills the shared dictionary and list while holding a
 * lock on this instance. CreateMeasurementView takes the same lock and looks up factories in the
 * same dictionary. Dispose disposes each factory found among the dictionary entries.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
	public class OutputPlugins : IDisposable
	{
		// members
		private ListDictionary m_factories;
		/// <summary>
		/// View information is kept in discovery order, and AvailableMeasurementViews returns a
		/// copy of it.
		/// </summary>
		private ArrayList m_availableMeasurementViewInformations; 

		private IRSASystem m_system;

		public OutputPlugins(IRSASystem system)
		{
			Initialize(system);
		}

		public void DoDiscovery()
		{
			PluginManager.PluginPath = PluginManager.DefaultPluginPath;

			// Only one criteria type is passed in, so index 0 holds the types found for
			// IOutputFactory.
			Type[][] pluginTypes = PluginManager.LoadPluginTypes(new Type[] { CriteriaType });

			DoDiscovery(pluginTypes[0]);
		}

		public void DoDiscovery(Type[] factories)
		{

			// A null array means nothing is registered, and no error is raised.
			if (factories == null)
			{
				return;
			}

			lock (this)
			{
				foreach (Type type in factories)
				{
					// Create Type
					Object objFactory = null;
					try
					{
						objFactory = PluginManager.CreateInstance(type);
					}
					catch (Exception e)
					{
						// If any factory cannot be created, discovery stops with an
						// OutputException, and the factories already registered stay in place.
						OutputException exp = new OutputException("Cant create Output Plugin Factory", e);
						throw exp;
					}

					// Objects that do not implement IOutputFactory are skipped without any error.
					if (objFactory is IOutputFactory)
					{
						IOutputFactory factory = (IOutputFactory)objFactory;

						IMeasurementViewInformation[] measurementViewInformations = null;
						try
						{
							factory.Initialize(m_system);
							measurementViewInformations = factory.SupportedMeasurementViews;
						}
						catch (Exception e)
						{
							OutputException exp = new OutputException("Cant initialize OutputFactory", e);
							throw exp;
						}
						foreach (IMeasurementViewInformation information in measurementViewInformations)
						{
							// The key joins the measurement identifier and the view identifier.
							// ListDictionary.Add throws if two views produce the same key.
							m_factories.Add(MeasurementViewParser.MeasurementViewIdentifier(information.MeasurementIdentifier,
							                                                                 information.ViewIdentifier),
							                factory);
							m_availableMeasurementViewInformations.Add(information);
						}
					}
				}
			}
		}

		public RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier)
		{

			if (measurement == null)
			{
				return null;
			}

			lock (this)
			{
				RSAView retVal = null;
				// The key is built the same way as in discovery, so the lookup matches what was
				// registered.
				string viewIdentifierString = MeasurementViewParser.MeasurementViewIdentifier(measurement.Type
				                                                                               .MeasurementIdentifier,
				                                                                               viewIdentifier);
				IOutputFactory factory = (IOutputFactory)(m_factories[viewIdentifierString]);
				// When no factory is registered for this measurement and view, the method returns
				// null.
				if (factory != null)
				{
					try
					{
						retVal = factory.CreateMeasurementView(measurement, viewIdentifier);
					}
					catch (Exception e)
					{
						retVal = null;
						throw e;
					}
				}

				return retVal;
			}
		}

		public IMeasurementViewInformation[] AvailableMeasurementViews
		{
			get
			{
				// A new array is returned, so callers cannot change the internal list.
				IMeasurementViewInformation[] enabledMeasurementViews =
					new IMeasurementViewInformation[m_availableMeasurementViewInformations.Count];
				m_availableMeasurementViewInformations.CopyTo(enabledMeasurementViews);
				return enabledMeasurementViews;
			}
		}

		/// <summary>
		/// Return the type of criteria that these plugins act upon
		/// </summary>
		public Type CriteriaType
		{
			get
			{
				return typeof (IOutputFactory);
			}
		}
		/// <summary>
		/// Cleanup and dispose
		/// </summary>
		public void Dispose()
		{
			IOutputFactory factory = null;
			foreach (DictionaryEntry entry in m_factories)
			{
				factory = entry.Value as IOutputFactory;
				if (factory != null)
				{
					factory.Dispose();
				}
			}
		}

	    

	    #region Standard Work Functions

		private void Initialize(IRSASystem system)
		{
			// Initialize must run before discovery, because discovery adds to these collections.
			m_factories = new ListDictionary();
			m_availableMeasurementViewInformations = new ArrayList();
			m_system = system;
		}
		#endregion
	}
}
