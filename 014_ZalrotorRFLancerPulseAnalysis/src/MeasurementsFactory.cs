/*
 * Registers three measurement kinds and their views, then builds each measurement through the base
 * factory and attaches a per-analysis PulseMeasurement implementation to it. CreatePulseMeasImpl
 * looks up m_pulseMeasurements by analysis ID and creates the implementation only on first use. It
 * wires the new implementation to that analysis' state, taken as PulseCells, and to a
 * LastFacadeRemoved handler. When the last facade of an analysis goes, the handler disposes the
 * implementation and drops it from the map. The next CreateMeasurement for that analysis then
 * builds a fresh one.
 */
using System;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Creates the pulse measurements and their views. The measurements of one analysis share one
    /// PulseMeasurement (the analysis of the pulse train) and its cells.
    /// </summary>
    public class MeasurementsFactory : MeasurementFactoryBase
    {
        public MeasurementsFactory()
        {
            // The static accessors below use the last factory constructed; they return null until
            // a factory exists.
            s_factory = this;
        }

        /// <summary>
        /// Returns null either when no factory has been constructed or when the analysis state is
        /// not an IPulseParameters, because of the as cast.
        /// </summary>
        public static IPulseParameters GetPulseParameters(IAnalysis analysis)
        {
            if (s_factory != null)
            {
                return s_factory.GetAnalysisState(analysis.ID) as IPulseParameters;
            }
            return null;
        }

        public override string Name
        {
            get
            {
                return "Pulse";
            }
        }

        public override void Initialize(IRSASystem system)
        {
            // Each measurement type is paired with every view information entry its view class
            // lists, so one measurement can have several views.
            AddMeasInfo(typeof(ResultsTableMeasurement), ResultsTableMeasurement.Information);
            foreach (IMeasurementViewInformation info in ResultsTableView.Information)
            {
                AddViewInfo(typeof(ResultsTableView), info);
            }

            AddMeasInfo(typeof(PulseTraceMeasurement), PulseTraceMeasurement.Information);
            foreach (IMeasurementViewInformation info in PulseTraceView.Information)
            {
                AddViewInfo(typeof(PulseTraceView), info);
            }

            AddMeasInfo(typeof(StatisticsMeasurement), StatisticsMeasurement.Information);
            foreach (IMeasurementViewInformation info in StatisticsView.Information)
            {
                AddViewInfo(typeof(StatisticsView), info);
            }

            base.Initialize(system);
        }

        public override IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            // Only results that are MeasurementFacade instances get the shared implementation; any
            // other measurement is returned as the base factory built it.
            IMeasurementInternal measurement = base.CreateMeasurement(analysis, measurementIdentifier);

            // Every pulse measurement of an analysis gets the one shared pulse train analysis.
            MeasurementFacade measFacade = measurement as MeasurementFacade;
            if (measFacade != null)
            {
                measFacade.Implementation = this.CreatePulseMeasImpl(analysis);
            }

            return measurement;
        }

        protected override Cell CreateCells(IAnalysis analysis)
        {
            return new PulseCells(base.Sys.ISDB as InstrumentStateDatabase, analysis, "pulse");
        }

        private PulseMeasurement CreatePulseMeasImpl(IAnalysis analysis)
        {
            PulseMeasurement measImpl = null;
            // An analysis ID already in the map reuses its implementation, so two measurements of
            // one analysis share the same pulse train analysis.
            if (m_pulseMeasurements.Contains(analysis.ID))
            {
                measImpl = m_pulseMeasurements[analysis.ID] as PulseMeasurement;
            }

            if (measImpl == null)
            {
                measImpl = new PulseMeasurement(this.Sys);
                // The implementation reads and writes the analysis state through these cells, so
                // all facades on it see the same settings.
                measImpl.SharedCells = this.GetAnalysisState(analysis.ID) as PulseCells;
                measImpl.LastFacadeRemoved += new EventHandler(OnPulseMeasurementLastFacadeRemoved);
                m_pulseMeasurements.Add(analysis.ID, measImpl);
            }

            return measImpl;
        }

        private void OnPulseMeasurementLastFacadeRemoved(object sender, EventArgs e)
        {
            PulseMeasurement measImpl = sender as PulseMeasurement;
            if (measImpl != null)
            {
                // The entry is found by the implementation's own Analysis.ID, so removal needs no
                // lookup by sender; afterwards CreatePulseMeasImpl sees no entry and builds anew.
                measImpl.Dispose();
                if (m_pulseMeasurements.Contains(measImpl.Analysis.ID))
                {
                    m_pulseMeasurements.Remove(measImpl.Analysis.ID);
                }
            }
        }

        /// <summary>
        /// Holds one shared pulse measurement per analysis ID.
        /// </summary>
        private ListDictionary m_pulseMeasurements = new ListDictionary();

        private static MeasurementsFactory s_factory;
    }
}
