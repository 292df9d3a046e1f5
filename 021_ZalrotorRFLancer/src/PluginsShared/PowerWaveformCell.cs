/*
 * Waveform cell whose vertical axis formatting follows an analysis power-units setting. Each
 * constructor forwards to the matching base constructor, then stores the units parameter, makes
 * the cell dependent on it and formats the axis once. Later updates reformat the axis only when
 * the units parameter's value has changed. PowerUnitsFormatHelper maps the selected units to axis
 * units, metric prefix, rounding mode and decimal places.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class PowerWaveformCell : WaveformCell
    {
        /// <summary>
        /// Set once from the constructor; the cell is made dependent on it.
        /// </summary>
        private IEnumParameter<AnalysisPowerUnits> analysisPowerUnits;

        public PowerWaveformCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db,
            string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace) :
            base(db, name, initialValue, xDomain, trace)
        {
            setUnits(analysisPowerUnits);
        }

        public PowerWaveformCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db,
            string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace,
            NotifyPriority priority)
            : base(db, name, initialValue, xDomain, trace, priority)
        {
            setUnits(analysisPowerUnits);
        }

        public PowerWaveformCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db,
            string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace,
            ResultLimitInformation resultInfo)
            : base(db, name, initialValue, xDomain, trace, resultInfo)
        {
            setUnits(analysisPowerUnits);
        }

        public PowerWaveformCell(IEnumParameter<AnalysisPowerUnits> analysisPowerUnits, InstrumentStateDatabase db,
            string name, IWaveformInternal initialValue, IXDomainDescription xDomain, ITraceParameters trace,
            NotifyPriority priority, ResultLimitInformation resultInfo)
            : base(db, name, initialValue, xDomain, trace, priority, resultInfo)
        {
            setUnits(analysisPowerUnits);
        }

        public override void Update()
        {
            base.Update();
            // The base update runs first; only a value change of the units parameter, not other
            // change reasons, reformats the axis.
            if (ISDB.ParameterChangeReasonIncludes(analysisPowerUnits, ChangeReason.Value))
            {
                updateVerticalUnits();
            }
        }

        private void setUnits(IEnumParameter<AnalysisPowerUnits> units)
        {
            analysisPowerUnits = units;
            // The dependency is registered before the first formatting, so later unit changes show
            // up as change reasons checked in Update.
            MakeDependentOn(analysisPowerUnits);
            updateVerticalUnits();
        }

        /// <summary>
        /// Virtual so derived cells can format the axis differently. The initial values below never
        /// reach the axis, because the helper must assign every out argument.
        /// </summary>
        protected virtual void updateVerticalUnits()
        {
            UnitsType yunits = UnitsType.dBm;
            MetricPrefix metricPrefix = MetricPrefix.None;
            RoundMode roundMode = RoundMode.Significant;
            int numDecimalPlaces = 0;

            PowerUnitsFormatHelper.GetFormatParameters(analysisPowerUnits.Value, out yunits, out metricPrefix,
                                                    out roundMode, out numDecimalPlaces);

            SetYNumericDisplayAttributes(yunits, metricPrefix, roundMode, numDecimalPlaces);
        }
    }
}
