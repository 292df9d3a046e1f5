/*
 * Registers the shared measurement and view types with the base factory, and wires spectrum-type
 * measurements to a per-analysis shared implementation. Initialize adds each measurement with all
 * of its view entries; DPX spectrum is added only when the needed options are enabled. CreateCells
 * builds the common shared cells for an analysis. CreateMeasurement gives spectrum analyzer and
 * spectrogram measurements in the same analysis one shared implementation. When the last facade of
 * that implementation is removed, the implementation is disposed and dropped. A static reference
 * to the last constructed factory lets other code reach the shared cells.
 */
using System;
using System.Collections.Specialized;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Creates the shared measurements and their views.
    /// </summary>
    public class MeasurementsFactory : MeasurementFactoryBase
    {
        public MeasurementsFactory()
        {
            // Each new instance replaces the static reference, so the static accessors read the
            // most recently constructed factory. Before any factory is constructed they return
            // null.
            s_factory = this;
        }

        /// <summary>
        /// Reads m_sharedCells, which CreateCells overwrites on every call. With several analyses
        /// this returns the cells of the last analysis whose cells were created, not those of any
        /// chosen analysis.
        /// </summary>
        public static SignalVsTimeSharedParameterCells SignalVTimeParamCells
        {
            get
            {
                if (s_factory != null && s_factory.m_sharedCells != null)
                {
                    return s_factory.m_sharedCells.SignalVTimeParameterCells;
                }
                return null;
            }
        }

        /// <summary>
        /// Looks up the state the base factory keeps for this analysis ID. The as cast yields null
        /// if that state is not MeasurementsSharedCells. analysis must be non-null whenever a
        /// factory exists, because its ID is read.
        /// </summary>
        public static MeasurementsSharedCells GetSpecanSharedCells(IAnalysis analysis)
        {
            if (s_factory != null)
            {
                return s_factory.GetAnalysisState(analysis.ID) as MeasurementsSharedCells;
            }
            return null;
        }

        public override string Name
        {
            get
            {
                return "SharedMeasurements";
            }
        }

        // Initialize all plugins required
        public override void Initialize(IRSASystem system)
        {
            // Load measurements
            AddMeasInfo(typeof(SpectrumAnalyzerMeasurement), SpectrumAnalyzerMeasurement.Information);
            // A view type can carry several information entries, and each entry is registered
            // against the same view type.
            foreach (IMeasurementViewInformation info in SpectrumView.Information)
            {
                AddViewInfo(typeof(SpectrumView), info);
            }
            AddMeasInfo(typeof(SpectrogramMeasurement), SpectrogramMeasurement.Information);
            foreach (IMeasurementViewInformation info in SpectrogramView.Information)
            {
                AddViewInfo(typeof(SpectrogramView), info);
            }

            // DPX spectrum (DPSA) needs both the continuous-time board and the DPX software
            // option; without both it is not registered.
            if (system.Options.EnabledOptions.HardwareOptionEnabled((int)LancerHardwareOptions.CTBoard) &&
                system.Options.EnabledOptions.SoftwareOptionEnabled((int)LancerSoftwareOptions.DPX))
            {
                AddMeasInfo(typeof(DPSAMeasurement), DPSAMeasurement.Information);
                foreach (IMeasurementViewInformation info in DPSAView.Information)
                {
                    AddViewInfo(typeof(DPSAView), info);
                }
            }

            // New vs time plugins
            AddMeasInfo(typeof(IQVsTimeMeasurement), IQVsTimeInformation.Information);
            foreach (IMeasurementViewInformation info in IQVsTimeView.Information)
            {
                AddViewInfo(typeof(IQVsTimeView), info);
            }
            AddMeasInfo(typeof(FrequencyVsTimeMeasurement), FrequencyVsTimeInformation.Information);
            foreach (IMeasurementViewInformation info in FrequencyVsTimeView.Information)
            {
                AddViewInfo(typeof(FrequencyVsTimeView), info);
            }
            AddMeasInfo(typeof(PhaseVsTimeMeasurement), PhaseVsTimeInformation.Information);
            foreach (IMeasurementViewInformation info in PhaseVsTimeView.Information)
            {
                AddViewInfo(typeof(PhaseVsTimeView), info);
            }
            AddMeasInfo(typeof(MagnitudeVsTimeMeasurement), MagnitudeVsTimeInformation.Information);
            foreach (IMeasurementViewInformation info in MagnitudeVsTimeView.Information)
            {
                AddViewInfo(typeof(MagnitudeVsTimeView), info);
            }

            // time overview plugins
            AddMeasInfo(typeof(TimeOverviewMeasurement), TimeOverviewMeasurement.Information);
            foreach (IMeasurementViewInformation info in TimeOverviewView.Information)
            {
                AddViewInfo(typeof(TimeOverviewView), info);
            }

            // frequency overview plugins
            AddMeasInfo(typeof(FrequencyOverviewMeasurement), FrequencyOverviewMeasurement.Information);
            foreach (IMeasurementViewInformation info in FrequencyOverviewView.Information)
            {
                AddViewInfo(typeof(FrequencyOverviewView), info);
            }

            base.Initialize(system);
        }

        /// <summary>
        /// The base builds the measurement first. Spectrum analyzer and spectrogram identifiers
        /// then get the shared implementation attached; every other identifier is returned exactly
        /// as the base built it.
        /// </summary>
        public override IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier)
        {
            IMeasurementInternal measurement = base.CreateMeasurement(analysis, measurementIdentifier);

            this.InitializeMeasurementFacade(analysis, measurement, measurementIdentifier);

            return measurement;
        }

        // Create cells
        protected override Cell CreateCells(IAnalysis analysis)
        {
            // The cells are kept in m_sharedCells and also returned, so SignalVTimeParamCells can
            // reach them.
            m_sharedCells = new MeasurementsSharedCells(base.Sys.ISDB as InstrumentStateDatabase, "common", analysis);
            // Other cells not shared (like parameter cells) are now created in their
            // constructors so that they are unique to the measurement.
            return m_sharedCells;
        }

        /// <summary>
        /// Keeps one implementation per analysis ID. The first spectrum-type measurement in an
        /// analysis creates it, and later ones reuse it. Example: a spectrum and then a spectrogram
        /// in analysis A share one object, while a spectrum in analysis B gets a new one.
        /// </summary>
        private SpectrumMeasurementsImplementation CreateSpectrumMeasImpl(IAnalysis analysis)
        {
            SpectrumMeasurementsImplementation sharedMeasImpl = this.GetSharedSpectrumMeasurement(analysis.ID);

            if (sharedMeasImpl == null)
            {
                sharedMeasImpl = new SpectrumMeasurementsImplementation(this.Sys);
                // Takes the per-analysis state from the base. If no MeasurementsSharedCells exists
                // yet for this analysis ID, SharedCells is null.
                sharedMeasImpl.SharedCells = this.GetAnalysisState(analysis.ID) as MeasurementsSharedCells;
                // This handler ties the lifetime of the dictionary entry to its facades: the entry
                // is removed when the last facade goes.
                sharedMeasImpl.LastFacadeRemoved += new EventHandler(OnSharedSpectrumMeasurementLastFacadeRemoved);
                m_sharedSpectrumMeasurements.Add(analysis.ID, sharedMeasImpl);
            }

            return sharedMeasImpl;
        }

        private void OnSharedSpectrumMeasurementLastFacadeRemoved(object sender, EventArgs e)
        {
            // Disposes first, then removes the entry by the implementation's own analysis ID. The
            // next spectrum-type measurement in that analysis then builds a fresh implementation.
            SpectrumMeasurementsImplementation measImpl = sender as SpectrumMeasurementsImplementation;
            if (measImpl != null)
            {
                measImpl.Dispose();
                this.RemoveSharedSpectrumMeasurement(measImpl.Analysis.ID);
            }
        }

        private void InitializeMeasurementFacade(IAnalysis analysis, IMeasurementInternal measurement, string measId)
        {
            // Create Implementation class for spectrum measurements
            if (measId == SpectrumAnalyzerMeasurement.MeasId ||
                measId == SpectrogramMeasurement.MeasId)
            {
                SpectrumMeasurementsImplementation measImpl = this.CreateSpectrumMeasImpl(analysis);
                // If the built measurement is not a MeasurementFacade, the implementation is still
                // created and stored but is not attached.
                MeasurementFacade measFacade = measurement as MeasurementFacade;
                if (measFacade != null)
                {
                    measFacade.Implementation = measImpl;
                }
            }
        }

        private SpectrumMeasurementsImplementation GetSharedSpectrumMeasurement(Identifier analysisId)
        {
            SpectrumMeasurementsImplementation sharedMeasImpl = null;
            // The as cast returns null if the stored value is some other type, so callers treat
            // that case the same as a missing entry.
            if (m_sharedSpectrumMeasurements.Contains(analysisId))
            {
                sharedMeasImpl = m_sharedSpectrumMeasurements[analysisId] as SpectrumMeasurementsImplementation;
            }
            return sharedMeasImpl;
        }

        private void RemoveSharedSpectrumMeasurement(Identifier analysisId)
        {
            // An ID that is not present is ignored, so removing the same ID twice does nothing.
            if (m_sharedSpectrumMeasurements.Contains(analysisId))
            {
                m_sharedSpectrumMeasurements.Remove(analysisId);
            }
        }

        /// <summary>
        /// Maps analysis Identifier to SpectrumMeasurementsImplementation. ListDictionary searches
        /// its keys linearly and compares them with Equals.
        /// </summary>
        private ListDictionary m_sharedSpectrumMeasurements = new ListDictionary();

        private MeasurementsSharedCells m_sharedCells;

        private static MeasurementsFactory s_factory;
    }
}
