/*
 * Registers the constellation, three error-vs-time, signal quality and symbol table measurements
 * with their views, then builds measurements. Each measurement of one analysis wraps the same
 * GPDigitalDemodMeasurement, which is kept in a dictionary keyed by analysis ID. CreateCells makes
 * the per-analysis GPDemodCells, and the shared demodulation receives them through
 * GetAnalysisState. When the demodulation reports that its last facade is gone, the factory
 * disposes it and drops its entry. The next measurement created for that ID then gets a fresh
 * instance. A static reference to the factory lets other code reach an analysis' demod parameters
 * without holding the factory itself.
 */
using System;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Creates the digital demod measurements and their views. The measurements of one analysis
    /// share one GPDigitalDemodMeasurement (the demodulation) and its cells.
    /// </summary>
    public class MeasurementsFactory : MeasurementFactoryBase
    {
        public MeasurementsFactory()
        {
            // The static accessor below uses the last factory constructed; it returns null until
            // a factory exists.
            s_factory = this;
        }

        /// <summary>
        /// The as cast gives null instead of throwing when the analysis state is not an
        /// IGPDigitalDemodParameters. A null analysis is only dereferenced once a factory exists.
        /// </summary>
        public static IGPDigitalDemodParameters GetGPDigitalDemodParameters(IAnalysis analysis)
        {
            if (s_factory != null)
            {
                return s_factory.GetAnalysisState(analysis.ID) as IGPDigitalDemodParameters;
            }
            return null;
        }

        public override string Name
        {
            get
            {
                return GPDemodGlobals.AnalysisID;
            }
        }

        public override void Initialize(IRSASystem system)
        {
            // Constellation, signal quality and symbol table register every view information entry
            // against one view type, while each error-vs-time kind passes the same information
            // object for both its measurement and its view.
            AddMeasInfo(typeof(ConstellationMeasurement), ConstellationMeasurement.Information);
            foreach (IMeasurementViewInformation info in ConstellationView.Information)
            {
                AddViewInfo(typeof(ConstellationView), info);
            }

            AddMeasInfo(typeof(EVMVsTimeMeasurement), EVMVsTimeInformation.Information);
            AddViewInfo(typeof(EVMVsTimeView), EVMVsTimeInformation.Information);
            AddMeasInfo(typeof(MagnitudeErrorVsTimeMeasurement), MagnitudeErrorInformation.Information);
            AddViewInfo(typeof(MagnitudeErrorVsTimeView), MagnitudeErrorInformation.Information);
            AddMeasInfo(typeof(PhaseErrorVsTimeMeasurement), PhaseErrorInformation.Information);
            AddViewInfo(typeof(PhaseErrorVsTimeView), PhaseErrorInformation.Information);

            AddMeasInfo(typeof(SignalQualityMeasurement), SignalQualityMeasurement.Information);
            foreach (IMeasurementViewInformation info in SignalQualityView.Information)
            {
                AddViewInfo(typeof(SignalQualityView), info);
            }

            AddMeasInfo(typeof(SymbolTableMeasurement), SymbolTableMeasurement.Information);
            foreach (IMeasurementViewInformation info in SymbolTableView.Information)
            {
                AddViewInfo(typeof(SymbolTableView), info);
            }

            // Runs after every AddMeasInfo and AddViewInfo call, so the base class sees the full
            // set of measurements and views.
            base.Initialize(system);
        }

        public override IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            // Only measurements that come back as a MeasurementFacade get the shared demodulation;
            // any other kind is returned as the base made it.
            IMeasurementInternal measurement = base.CreateMeasurement(analysis, measurementIdentifier);

            // Every demod measurement of an analysis gets the one shared demodulation.
            MeasurementFacade measFacade = measurement as MeasurementFacade;
            if (measFacade != null)
            {
                // For example, a constellation and an EVM vs time measurement in analysis 3 both
                // receive the instance stored under key 3.
                measFacade.Implementation = this.CreateDemodMeasImpl(analysis);
            }

            return measurement;
        }

        protected override Cell CreateCells(IAnalysis analysis)
        {
            // GPDemodCells appends "Results" to the name, so the result cells are named
            // "gpddResults".
            return new GPDemodCells(base.Sys.ISDB as InstrumentStateDatabase, "gpdd", analysis);
        }

        private GPDigitalDemodMeasurement CreateDemodMeasImpl(IAnalysis analysis)
        {
            GPDigitalDemodMeasurement measImpl = null;
            if (m_demodMeasurements.Contains(analysis.ID))
            {
                measImpl = m_demodMeasurements[analysis.ID] as GPDigitalDemodMeasurement;
            }

            // Created once per analysis ID; removed again when its last facade is removed.
            if (measImpl == null)
            {
                measImpl = new GPDigitalDemodMeasurement(this.Sys);
                // SharedCells is null if the analysis state is not a GPDemodCells.
                measImpl.SharedCells = this.GetAnalysisState(analysis.ID) as GPDemodCells;
                // This handler holds the only Remove on the dictionary, so without the
                // subscription entries would never leave it.
                measImpl.LastFacadeRemoved += new EventHandler(OnDemodMeasurementLastFacadeRemoved);
                m_demodMeasurements.Add(analysis.ID, measImpl);
            }

            return measImpl;
        }

        private void OnDemodMeasurementLastFacadeRemoved(object sender, EventArgs e)
        {
            GPDigitalDemodMeasurement measImpl = sender as GPDigitalDemodMeasurement;
            if (measImpl != null)
            {
                // The instance is disposed before its entry goes, and the Contains check makes a
                // repeated event for the same ID do nothing.
                measImpl.Dispose();
                if (m_demodMeasurements.Contains(measImpl.Analysis.ID))
                {
                    m_demodMeasurements.Remove(measImpl.Analysis.ID);
                }
            }
        }

        /// <summary>
        /// Holds one shared demodulation per analysis ID.
        /// </summary>
        private ListDictionary m_demodMeasurements = new ListDictionary();

        private static MeasurementsFactory s_factory;
    }
}
