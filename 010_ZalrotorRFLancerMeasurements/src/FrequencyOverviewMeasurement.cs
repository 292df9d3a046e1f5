/*
 * Defines the frequency overview measurement. It has a fixed static identity (the
 * "frequencyoverview" id, display name and icon) and accepts only RF input source settings.
 * Parameters and Results read m_cells, which only CreateCells assigns, so they need CreateCells to
 * have run first. Setup gives the RF source a 1 GHz center frequency and a 20 MHz span. Each
 * processed record reads the IQ samples that its data settings describe, and when the read count
 * matches it writes constant line ranges to the result cells.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using RSASources = Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    class FrequencyOverviewMeasurement : MeasurementBase, IFrequencyOverviewMeasurement
    {
        /// <summary>
        /// Single identifier string, reported through both MeasId and the view information built
        /// from it.
        /// </summary>
        private static readonly string s_measurementId = "frequencyoverview";
        /// <summary>
        /// Static, so every instance reports this same object through Information and Type.
        /// </summary>
        private static readonly MeasurementViewInformation s_info = new MeasurementViewInformation(s_measurementId,
                                                           0,
                                                           "Frequency Overview",
                                                           GetIcon(typeof(FrequencyOverviewView), "Zalrotor.RF.Lancer.Measurements.Measurements.Overviews.Frequency.HI.frequencyoverview.ico"),
                                                           true);
        /// <summary>
        /// Only RF input source settings are listed; Setup looks its source up by this same type.
        /// </summary>
        private static readonly Type[] s_supportSources = { typeof(RSASources.IRFInputSourceSettings) };

        /// <summary>
        /// Kept from the constructor so CreateCells can pass it to FrequencyOverviewCells.
        /// </summary>
        private IRSASystem m_system;
        /// <summary>
        /// Null until CreateCells runs; Parameters, Results and InternalProcessRecord all
        /// dereference it.
        /// </summary>
        private FrequencyOverviewCells m_cells;
        private IQArray m_iq = new IQArray();

        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        internal static string MeasId
        {
            get { return s_measurementId; }
        }

        #region IMeasurement Interface Properties
        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }
        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }
        #endregion

        #region IFrequencyOverviewMeasurement
        /// <summary>
        /// Adds a dependent source to this measurement instance.
        /// </summary>
        /// <param name="source">A source to add to this measurement instance
        /// as a dependent source.</param>
        /// <param name="sourceSettings">A Settings instance.</param>
        public override void AddSource(IAcquisitionSourceInternal source,
            ISourceSettings sourceSettings)
        {
            // super
            base.AddSource(source, sourceSettings);

            RSASources.IRFInputSourceSettings settings = this.GetRFSettings();
        }

		public IFrequencyOverviewParameters Parameters
		{
			get { return this.m_cells.ParameterCells; }
		}

		public IFrequencyOverviewResults Results
		{
			get { return this.m_cells.ResultCells; }
		}
        public override bool IsOverview
        {
            get { return true; }
        }
        #endregion

        #region IMeasurement
        public override void Setup()
        {
            base.Setup();
            // Null when no RF input source was added, and then the source's center frequency and
            // span are left as they were.
            SourceInterfaces src = this.GetSource(typeof(RSASources.IRFInputSourceSettings));
            if (src != null)
            {
                RSASources.IRFInputSourceSettings fce = src.Settings as RSASources.IRFInputSourceSettings;
				// The defaults are 1e9 Hz (1 GHz) for center and 2e7 Hz (20 MHz) for span.
				double cf = 1000000000.0;
				double span = 20000000.0;

				double minSpan;
				double minSampleFrequency;
				double maxSampleFrequency;
				// Limits are queried for this span and center before both values are written to
				// the settings.
				fce.GetSampleFreqAndSpanLimit(span, cf, out minSpan, out minSampleFrequency, out maxSampleFrequency);
				fce.CenterFrequency.Value = cf;
				fce.Span.Value = span;
            }
        }
        #endregion

        /// <summary>
        /// Sets lastInRecordSet to true on every path, errors included, and fetches the record's IQ
        /// data with a 0.0 argument.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType,
            int dataSourceIndex, IRecordSetCollection recordSets,
            IRecordInformation recordInfo, bool singleShot, bool recordSet,
            out bool lastInRecordSet)
        {
            lastInRecordSet = true;
            RSASources.IIQData iqData = base.GetIQDataFromRecordset(recordSets,
                                            recordInfo, recordSet, 0.0);
            
            // A record without IQ data ends as a processing error before any settings are read.
            if (null == iqData)
            {
                return ProcessDataResult.ProcessingError;
            }
            
            
            // Sample count and rate come from the acquisition's data settings; for example, a 1e6
            // Hz sampling frequency gives a timeStep of 1e-6 s.
            RSASources.IRFInputDataSettings inputDataSettings = iqData.GetDataSettingsObject() as RSASources.IRFInputDataSettings;
            int numberSamples = (int) inputDataSettings.AcquisitionSamples;
            double timeStep = 1.0 / inputDataSettings.SamplingFrequency;
            IQArray IqPts = new IQArray();
            
            // Need to copy the data because the analysis is a bit destructive
            // to the original IQ stream.
            int start = 0;
            iqData.GetData(start, numberSamples, IqPts);
            
            // Rejects a short read and any record with fewer than two samples; numberSamples 1
            // fails even if one point was read.
            if ((IqPts.Count != numberSamples) || (numberSamples < 2))
            {
                return ProcessDataResult.ProcessingError;
            }

			// These ranges are constants, not derived from the samples, and they are written only
			// after the checks above pass.
			this.m_cells.ResultCells.SetAnalysisTimeRange(new LineRange(50, 150));
			this.m_cells.ResultCells.SetSpectrumTimeRange(new LineRange(100, 200));
			this.m_cells.ResultCells.SetResultsTimeRange(new LineRange(50, 100));
            return ProcessDataResult.Success;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void CreateCells(InstrumentStateDatabase db,
                                            CompositeCell collection)
        {
            // Uses the system from the constructor and this.Type's identifier, which resolves to
            // the static s_info.
            this.m_cells = new FrequencyOverviewCells(m_system, db,
                            this.Analysis, this.Type.MeasurementIdentifier);
            
            // Both cell groups become children of the supplied composite cell.
            collection.AddChild(this.m_cells.ParameterCells);
			collection.AddChild(this.m_cells.ResultCells);
        }

        public FrequencyOverviewMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
        }
    }
}
