using System;
using System.Collections.Generic;
using System.Xml;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Base of the plug-ins' measurement factories. A derived factory registers its measurement
    /// and view types in Initialize (AddMeasInfo, AddViewInfo) and then calls base.Initialize.
    /// Measurements are made with a (IRSASystem) constructor, views with a (IRSASystem,
    /// IMeasurement, int) constructor. The cells a factory shares between the measurements of one
    /// analysis (CreateCells) are its per-analysis state, saved and restored with the analysis.
    /// </summary>
    public abstract class MeasurementFactoryBase : IMeasurementFactory, IDisposable
    {
        #region Private fields
        private IRSASystem m_system;
        private Dictionary<string, Type> m_measurementTypes = new Dictionary<string, Type>();
        private Dictionary<string, Type> m_viewTypes = new Dictionary<string, Type>();
        private List<IMeasurementViewInformation> m_viewInfos = new List<IMeasurementViewInformation>();
        private IMeasurementViewInformation[] m_supportedViews = new IMeasurementViewInformation[0];
        private Dictionary<Identifier, Cell> m_analysisStates = new Dictionary<Identifier, Cell>();
        private CellArchive m_cellArchive = new CellArchive();
        #endregion

        #region Public properties
        /// <summary>
        /// The views added with AddViewInfo; filled in by Initialize.
        /// </summary>
        public IMeasurementViewInformation[] SupportedMeasurementViews
        {
            get { return m_supportedViews; }
        }

        public abstract string Name { get; }
        #endregion

        #region Public methods
        /// <summary>
        /// Derived factories add their measurements and views first and call this last.
        /// </summary>
        public virtual void Initialize(IRSASystem system)
        {
            m_system = system;
            lock (m_viewInfos)
            {
                m_supportedViews = m_viewInfos.ToArray();
            }
        }

        /// <summary>
        /// Returns null for a measurement this factory did not register.
        /// </summary>
        public virtual IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            Type measurementType;
            lock (m_measurementTypes)
            {
                if (measurementIdentifier == null || !m_measurementTypes.TryGetValue(measurementIdentifier, out measurementType))
                {
                    return null;
                }
            }
            return Activator.CreateInstance(measurementType, new object[] { Sys }) as IMeasurementInternal;
        }

        /// <summary>
        /// Returns null for a view this factory did not register.
        /// </summary>
        public virtual RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier)
        {
            if (measurement == null)
            {
                return null;
            }

            Type viewType;
            string key = MeasurementViewParser.MeasurementViewIdentifier(measurement.Type.MeasurementIdentifier, viewIdentifier);
            lock (m_viewTypes)
            {
                if (!m_viewTypes.TryGetValue(key, out viewType))
                {
                    return null;
                }
            }
            return Activator.CreateInstance(viewType, new object[] { Sys, measurement, viewIdentifier }) as RSAView;
        }

        /// <summary>
        /// Makes the cells this factory shares between the measurements of the analysis.
        /// </summary>
        public virtual void CreateState(Identifier analysisId)
        {
            IAnalysis analysis = Sys.Analyses.GetAnalysisInstance(analysisId);
            using (Sys.ISDB.BeginTransaction())
            {
                Cell state = CreateCells(analysis);
                if (state != null)
                {
                    state.CreateDependencies();
                    lock (m_analysisStates)
                    {
                        m_analysisStates[analysisId] = state;
                    }
                }
            }
        }

        public virtual void DisposeState(Identifier analysisId)
        {
            Cell state = null;
            lock (m_analysisStates)
            {
                if (m_analysisStates.TryGetValue(analysisId, out state))
                {
                    m_analysisStates.Remove(analysisId);
                }
            }

            if (state != null)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    state.DestroyDependencies();
                }
                state.Dispose();
            }
        }

        /// <summary>
        /// The shared cells of the analysis, or null when there are none.
        /// </summary>
        public Cell GetAnalysisState(Identifier analysisId)
        {
            Cell state = null;
            lock (m_analysisStates)
            {
                if (analysisId != null)
                {
                    m_analysisStates.TryGetValue(analysisId, out state);
                }
            }
            return state;
        }

        public virtual void Save(Identifier analysisId, XmlWriter writer, SaveSubset saveWhat)
        {
            Cell state = GetAnalysisState(analysisId);
            if (state != null)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    m_cellArchive.SaveCells(writer, state, saveWhat);
                }
            }
        }

        /// <summary>
        /// A null reader restores the defaults.
        /// </summary>
        public virtual void Restore(Identifier analysisId, XmlReader reader, SaveSubset restoreWhat)
        {
            Cell state = GetAnalysisState(analysisId);
            if (state != null)
            {
                FindSpec spec = new FindSpec(FindSpec.PathSeparator, state.Name);
                using (Sys.ISDB.BeginTransaction())
                {
                    m_cellArchive.RestoreCell(reader, state, spec, restoreWhat);
                }
            }
        }

        public virtual void Default(Identifier analysisId, SaveSubset defaultWhat)
        {
            Restore(analysisId, null, defaultWhat);
        }
        #endregion

        #region Protected methods
        protected IRSASystem Sys
        {
            get { return m_system; }
        }

        /// <summary>
        /// Registers a measurement type under its measurement identifier.
        /// </summary>
        protected void AddMeasInfo(Type measurementType, IMeasurementViewInformation info)
        {
            lock (m_measurementTypes)
            {
                m_measurementTypes[info.MeasurementIdentifier] = measurementType;
            }
        }

        /// <summary>
        /// Registers a view type under its measurement and view identifiers, and lists the view
        /// as supported.
        /// </summary>
        protected void AddViewInfo(Type viewType, IMeasurementViewInformation info)
        {
            lock (m_viewTypes)
            {
                m_viewTypes[MeasurementViewParser.MeasurementViewIdentifier(info.MeasurementIdentifier, info.ViewIdentifier)] = viewType;
            }
            lock (m_viewInfos)
            {
                m_viewInfos.Add(info);
            }
        }

        /// <summary>
        /// Creates the cells shared by this factory's measurements in one analysis; none unless
        /// overridden.
        /// </summary>
        protected virtual Cell CreateCells(IAnalysis analysis)
        {
            return null;
        }
        #endregion

        #region IDisposable Members
        public virtual void Dispose()
        {
            List<Identifier> analyses;
            lock (m_analysisStates)
            {
                analyses = new List<Identifier>(m_analysisStates.Keys);
            }
            foreach (Identifier analysisId in analyses)
            {
                DisposeState(analysisId);
            }
        }
        #endregion
    }
}
