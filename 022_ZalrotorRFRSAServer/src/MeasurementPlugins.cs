using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using Zalrotor.RF.RSA.Shared;



namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Manages the measurement factories found as plugins.
    /// Creates measurements and measurement views and passes per-analysis state handling on to the factories.
    /// </summary>
    public class MeasurementPlugins : IMeasurementPlugins, IDisposable
    {
        #region Private Variables

        /// <summary>
        /// Maps each measurement identifier to the factory that supports it; one factory can appear
        /// under several keys.
        /// </summary>
        private ListDictionary m_factories;
        private ArrayList m_availableMeasurements;
        /// <summary>
        /// Each factory once, in discovery order; Save, Restore and state handling walk this list,
        /// not m_factories.
        /// </summary>
        private ArrayList m_justTheFactories = new ArrayList();

        private IRSASystem m_system;
        private string m_persistFile;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeasurementPlugins(IRSASystem system)
        {
            Initialize(system, null);
        }

        #endregion

        #region Finding Factories

        /// <summary>
        /// Look in the default plugin directory for plugins.
        /// </summary>
        public void DoDiscovery()
        {
            PluginManager.PluginPath = PluginManager.DefaultPluginPath;

            // Only one criteria type is passed, so the first result array holds the factory types.
            Type[][] what = PluginManager.LoadPluginTypes(new Type[] { CriteriaType });
            DoDiscovery(what[0]);

        }

        /// <summary>
        /// Solicit measurement factories by looking for ones in the passed
        /// in array.
        /// </summary>
        /// <param name="factories"></param>
        public void DoDiscovery(Type[] factories)
        {
            if (factories == null)
            {
                return;
            }

            object piece;
            lock (this)
            {
                foreach (Type factoryType in factories)
                {
                    try
                    {
                        piece = PluginManager.CreateInstance(factoryType);
                    }
                    catch (Exception ex)
                    {
                        // Any creation failure aborts the rest of the discovery; factories added
                        // before it stay registered.
                        MeasurementException oe = new MeasurementException("Cant create Measurement Factory", ex);
                        throw oe;
                    }

                    // A type that does not implement IMeasurementFactory becomes null here and is
                    // ignored by AddMeasurementFactory.
                    AddMeasurementFactory(piece as IMeasurementFactory);
                }
            }

        }


        /// <value>
        /// The type of object we're looking for when the system tries to construct us from 
        /// plugins.
        /// </value>
        public Type CriteriaType
        {
            get 
            {
                return typeof(IMeasurementFactory);
            }
        }

        /// <value>
        /// The IMeasurementViewInformation objects available to the system.
        /// The passed in objects are available by calling CreateMeasurementView
        /// with a measurement family name.
        /// </value>
        public IMeasurementViewInformation[] AvailableMeasurementViews
        {
            get
            {
                IMeasurementViewInformation[] returnVal;
                lock (m_availableMeasurements.SyncRoot)
                {
                    returnVal = new IMeasurementViewInformation[m_availableMeasurements.Count];
                    m_availableMeasurements.CopyTo(returnVal, 0);
                }
                return returnVal;
            }
        }

        #endregion

        #region IMeasurementFactory
        public void CreateState(Identifier analysisId)
        {
            // pass it on to each of the factories
            foreach(IMeasurementFactory measurementFactory in m_justTheFactories)
            {
                if (measurementFactory != null)
                {
                    measurementFactory.CreateState(analysisId);
                }
            }
        }

        public void DisposeState (Identifier analysisId)
        {
            // pass it on to each of the factories
            foreach (IMeasurementFactory measurementFactory in m_justTheFactories)
            {
                if (measurementFactory != null)
                {
                    measurementFactory.DisposeState(analysisId);
                }
            }
        }


        public IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            IMeasurementInternal returnVal = null;
            IMeasurementFactory factory = null;
            string familyName = string.Empty;

            lock(m_factories.SyncRoot)
            {
                // Returns null rather than throwing when no factory supports the identifier.
                if (m_factories.Contains(measurementIdentifier))
                {
                    factory = m_factories[measurementIdentifier] as IMeasurementFactory;
                }
            }

            if (factory != null)
            {
                returnVal = factory.CreateMeasurement(analysis, measurementIdentifier);
            }

            return returnVal;
        }

        public RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier)
        {
            RSAView view = null;
            IMeasurementFactory factory = null;
            string familyName = string.Empty;
            string measName = measurement.Type.MeasurementIdentifier;

            lock(m_factories.SyncRoot)
            {
                if (m_factories.Contains(measName))
                {
                    factory = m_factories[measName] as IMeasurementFactory;
                }
            }

            if (factory != null)
            {
                try
                {
                    view = factory.CreateMeasurementView(measurement, viewIdentifier);
                }
                catch (Exception ex)
                {
                    // Factory errors are wrapped so callers see one exception type; an unknown
                    // measurement yields null, not an exception.
                    throw new InvalidOperationException("CreateMeasurementView error", ex);
                }
            }

            return view;
        }

       
        public void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat)
        {
            // tell each measurement factory to write data
            foreach (IMeasurementFactory factory in m_justTheFactories)
            {
                if (factory != null)
                {
                    // Each factory writes inside an element named after it; Restore finds the
                    // factory by that element name.
                    writer.WriteStartElement(factory.Name);
                    try
                    {
                        factory.Save(analysisId, writer, saveWhat);
                    }
                    finally
                    {
                        // Closing in finally keeps the element structure balanced even when a
                        // factory's Save throws.
                        writer.WriteEndElement();
                    }
                }
            }
        }//Save

        /// <summary>
        /// Restores the factories found in the reader; the others are defaulted.
        /// </summary>
        public void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat)
        {
            // Starts with every factory and removes those restored from the reader, so whatever is
            // left gets defaulted below.
            ArrayList defaultedFactories = new ArrayList(m_justTheFactories);
            string startElement = null;
            // A null reader skips the loop entirely, so every factory is defaulted; Default relies
            // on this.
            while (reader != null)
            {
                if (startElement == null)
                {
                    // The first element name seen is taken as the enclosing element, and its
                    // children are read as factory elements.
                    startElement = reader.Name;
                }

                string factoryName = XmlHelpers.SkipToNextChildInComplexElement2(reader, startElement);
                if (factoryName == null)
                {
                    break;
                }

                IMeasurementFactory factory = GetFactory(factoryName);

                // Unknown factory names and empty elements are skipped, which leaves that factory
                // in the defaulted list.
                if (factory != null  &&  !reader.IsEmptyElement)
                {
                    reader.ReadStartElement(factoryName);
                    reader.MoveToContent();
                    factory.Restore(analysisId, reader, restoreWhat);
                    // If a factory name appears twice, both elements are restored and the second
                    // removal does nothing.
                    defaultedFactories.Remove(factory);
                }
                else
                {
                    reader.Skip();
                }
            }

            foreach (IMeasurementFactory factory in defaultedFactories)
            {
                if (factory != null)
                {
                    factory.Default(analysisId, restoreWhat);
                }
            }
        }//Restore

        /// <summary>
        /// Change values for the passed in Analysis.
        /// </summary>
        public void Default(Identifier analysisId, SaveSubset defaultWhat)
        {
            // we really don't currently know what "Default" means.
            Restore(analysisId, null, defaultWhat);
        }//Default
        #endregion


        #region IDisposable Members
        public void Dispose()
        {
            // work our way through the factory list, disposing all the factories we have.
            IMeasurementFactory factory = null;
            // Only factories registered under an identifier are reached; a factory with no
            // identified views is not disposed here.
            foreach (DictionaryEntry entry in m_factories)
            {
                factory = entry.Value as IMeasurementFactory;
                if (factory != null)
                {
                    ((IDisposable)factory).Dispose();
                }
            }
        }
        #endregion


        #region Private Utility Functions

        /// <summary>
        /// Sets up the collections and the persist file.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="persistFile"></param>
        private void Initialize(IRSASystem system, string persistFile)
        {
            m_factories = new ListDictionary();
            m_availableMeasurements = new ArrayList();
            m_system = system;
            // An explicit persistFile takes precedence over the system's "persistFile" subsystem
            // entry.
            m_persistFile = null;

            if (persistFile != null)
            {
                m_persistFile = persistFile;
            }
            else if (system != null)
            {
                if (system.SubsystemObjects.Contains("persistFile"))
                {
                    m_persistFile = (string)system.SubsystemObjects["persistFile"];
                }
            }
        }

        /// <summary>
        /// Each entry is a copy, so the factory's own view objects are not shared with callers.
        /// </summary>
        private void AddToAvailableMeasurements(IMeasurementViewInformation info)
        {
            // make a copy so this guy doesn't have to make sure unique ids are
            // assigned
            m_availableMeasurements.Add(new MeasurementViewInformation(info));
        }

        /// <summary>
        /// Passed a measurement factory, this goes to it and gets its SupportedMeasurementViews and puts them in our 
        /// list of available measurement views.
        /// </summary>
        /// <param name="factory"></param>
        private void AddMeasurementFactory(IMeasurementFactory factory)
        {
            if (factory != null)
            {
                IMeasurementViewInformation[] views;
                try
                {
                    factory.Initialize(m_system);
                    views = factory.SupportedMeasurementViews;
                }
                catch (Exception ex)
                {
                    MeasurementException oe = new MeasurementException("Problem initializing measurement factory", ex);
                    throw oe;
                }
                // Added only after Initialize and SupportedMeasurementViews succeed, so a failing
                // factory is never tracked.
                m_justTheFactories.Add(factory);
                foreach (IMeasurementViewInformation info in views)
                {
                    if(info.MeasurementIdentifier != null && !m_factories.Contains(info.MeasurementIdentifier))
                    {
                        // The first factory registered for an identifier keeps it; later claims
                        // for the same identifier are not added.
                        m_factories.Add(info.MeasurementIdentifier, factory);
                    }
                    // Views with a null identifier are still listed as available but cannot be
                    // created through CreateMeasurement.
                    AddToAvailableMeasurements(info);
                }
            }
        }

        private IMeasurementFactory GetFactory(string factoryName)
        {
            IMeasurementFactory returnVal = null;

            foreach (IMeasurementFactory factory in m_justTheFactories)
            {
                // The first factory with a matching Name wins; names are compared
                // case-sensitively.
                if ((factory != null) && (factory.Name == factoryName))
                {
                    returnVal = factory;
                    break;
                }
            }

            return returnVal;
        }

        #endregion
    }//class MeasurementPlugins
}
