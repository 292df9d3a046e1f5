/*
 * Numeric cell whose power units follow an enum units parameter. It starts in dBm with an
 * amplitude converter and registers a dependency on the units parameter. On each update where that
 * parameter changed internally, it looks up units, prefix, rounding and digits through
 * PowerUnitsFormatHelper and applies them.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class PowerNumericCell : NumericCell
    {
        IEnumParameter<AnalysisPowerUnits> m_powerUnits;

        public PowerNumericCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue,
            IEnumParameter<AnalysisPowerUnits> unitsParameter)
            : base(db, name, initialValue, defaultValue)
        {
            m_powerUnits = unitsParameter;
            InitializeDynamicUnits(new AmplitudeConverter(), UnitsType.dBm);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            MakeDependentOn(m_powerUnits);
            // Applies the current units once during dependency setup, so the display matches the
            // parameter before any change arrives.
            ChangeUnits();
        }

        public override void Update()
        {
            base.Update();

            // Only internal changes to the units parameter switch units; other updates keep the
            // current ones.
            if (ISDB.ParameterChangeReasonIncludes(m_powerUnits, ChangeReason.Internal))
            {
                ChangeUnits();
            }
        }

        /// <summary>
        /// Changes the units of the underlying numeric cell based on 
        /// the current value and units setting.
        /// </summary>
        private void ChangeUnits()
        {
            AnalysisPowerUnits units = m_powerUnits.Value;
            UnitsType unitsType;
            MetricPrefix unitsPrefix;
            RoundMode roundMode;
            int decimalDigits;

            PowerUnitsFormatHelper.GetFormatParameters(units,
                out unitsType, out unitsPrefix, out roundMode, out decimalDigits);

            SetUnits(unitsType);
            SetNumericDisplayAttributes(unitsType, unitsPrefix, roundMode, decimalDigits);
        }
    }
}
