/*
 * Adds a noise-density readout to a spectrum analyzer marker. Initialize stores the results,
 * parameters and marker, then registers one dBmPerHzExtendedResult as the extension's only
 * extended result. That result takes the marker's Y or delta Y value and adds the measurement's
 * noise marker correction. Its table visibility and IgnoreBuiltinResults both follow the
 * MarkerNoiseMode parameter.
 */
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumMeasurementMarkerExtension : MeasurementMarkerExtensionBase
    {
        #region Constructors

        public SpectrumMeasurementMarkerExtension(ISpectrumAnalyzerResults results, ISpectrumAnalyzerParameters parameters,
            RSA.Shared.IMeasurementMarkerParameter marker)
            : base(false)
        {
            Initialize(results, parameters, marker);
        }

        #endregion


        #region Internal Methods and Properties

        internal RSA.Shared.IBooleanParameter MarkerNoiseMode
        {
            get { return m_parameters.MarkerNoiseMode; }
        }

        internal ISpectrumAnalyzerResults Results
        {
            get { return m_results; }
        }

        internal RSA.Shared.IMeasurementMarkerParameter Marker
        {
            get { return m_marker; }
        }
        #endregion                

        #region Overrides from MeasurementMarkerExtensionBase

        /// <summary>
        /// Gets flag indicating whether or not the extensions should be ignored for built-in results.
        /// </summary>
        public override bool IgnoreBuiltinResults
        {
            get { return m_parameters.MarkerNoiseMode.Value; }
        }

        #endregion

        #region Core

        /// <summary>
        /// Initializes the extension instance to look at the specified measurement results and marker
        /// </summary>
        /// <param name="results">Spectrum Analyzer results</param>
        /// <param name="parameters">Spectrum Analyzer parameters</param>
        /// <param name="marker">marker</param>
        private void Initialize(ISpectrumAnalyzerResults results, ISpectrumAnalyzerParameters parameters, RSA.Shared.IMeasurementMarkerParameter marker)
        {
            // The cast yields null for any ISpectrumAnalyzerResults that is not a
            // SpectrumAnalyzerResultCells, and Results then returns null.
            this.m_results = results as SpectrumAnalyzerResultCells;
            this.m_parameters = parameters;
            this.m_marker = marker;

            dBmPerHzExtendedResult dBmHzResult = new dBmPerHzExtendedResult(this);
            RSA.Shared.IExtendedMarkerResult[] extendedResults = new RSA.Shared.IExtendedMarkerResult[] { dBmHzResult };
            // The single result is passed both as the whole list and as the second argument.
            SetExtendedResults(extendedResults, dBmHzResult);
        }
        #endregion

        #region dBmPerHzExtendedResultClass

        public class dBmPerHzExtendedResult : ExtendedMarkerResultBase, RSA.Shared.IExtendedMarkerResult
        {

            /// <summary>
            /// Shared by every instance and passed to the base constructor as the result name.
            /// </summary>
            public static string name = Lancer.Measurements.SpectrumAnalyzerMeasurement.DisplayName;
            SpectrumMeasurementMarkerExtension m_parent;

            public dBmPerHzExtendedResult(SpectrumMeasurementMarkerExtension parent)
                : base(-1, RSA.Shared.RoundMode.Significant, RSA.Shared.MetricPrefix.None, RSA.Shared.UnitsType.dBcPerHz, true, true, name)
            {
                m_parent = parent;
            }

            /// <summary>
            /// The row is shown only while marker noise mode is on.
            /// </summary>
            public override bool ShowInTable
            {
                get { return m_parent.MarkerNoiseMode.Value; }
            }


            protected override void GetValue(out double val, out bool valid)
            {
                GetExtendedValue(this.m_parent.Marker.YValue, out val, out valid);
            }

            /// <summary>
            /// Delta readings use the marker's DeltaYValue and are reported in dBc/Hz, while
            /// absolute readings are in dBm/Hz.
            /// </summary>
            protected override void GetDeltaValue(out double val, out bool valid)
            {
                GetExtendedValue(this.m_parent.Marker.DeltaYValue, out val, out valid);
            }

            protected override RSA.Shared.UnitsType GetUnits(bool delta)
            {
                if (delta)
                {
                    return RSA.Shared.UnitsType.dBcPerHz;
                }
                else
                    return RSA.Shared.UnitsType.dBmPerHz;
            }

            private void GetExtendedValue(double markerYValue, out double val, out bool valid)
            {
                // Valid only when the marker reads in dBm and holds a real value; the unit check
                // uses YUnits for delta values too. E.g. a marker at -50 dBm with a correction of
                // -30 gives -80; otherwise val keeps the raw marker value and valid is false.
                valid = (this.m_parent.Marker.YUnits == RSA.Shared.UnitsType.dBm) && (markerYValue != RSA.Shared.WaveformPoint.InvalidValue);
                val = markerYValue;
                if (valid)
                {
                    val = markerYValue + this.m_parent.Results.NoiseMarkerCorrection.Value;
                }
            }

            #region IExtendedMarkerResult Members

            /// <summary>
            /// The explicit interface members forward to the base class.
            /// </summary>
            void RSA.Shared.IExtendedMarkerResult.GetValue(out bool valid, out double val)
            {
                // The interface lists valid before val, the reverse of the protected GetValue
                // override.
                base.GetValue(out valid, out val);
            }

            void RSA.Shared.IExtendedMarkerResult.GetDeltaValue(out bool valid, out double val)
            {
                base.GetDeltaValue(out valid, out val);
            }

            string RSA.Shared.IExtendedMarkerResult.Name
            {
                get { return base.Name; }
            }

            double RSA.Shared.IExtendedMarkerResult.Value
            {
                get { return base.Value; }
            }

            double RSA.Shared.IExtendedMarkerResult.DeltaValue
            {
                get { return base.DeltaValue; }
            }

            bool RSA.Shared.IExtendedMarkerResult.SupportsDelta
            {
                get { return base.SupportsDelta; }
            }

            #endregion
        }
        #endregion

        #region Private State

        SpectrumAnalyzerResultCells m_results;
        ISpectrumAnalyzerParameters m_parameters;
        private RSA.Shared.IMeasurementMarkerParameter m_marker;

        #endregion
    }
}
