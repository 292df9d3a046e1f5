/*
 * Keeps a scalar result array cell's units and display format in step with a power-units enum
 * parameter. Both constructors store that parameter and set up dynamic units with an amplitude
 * converter. Once the cell is in the database, CreateDependencies subscribes to the parameter, and
 * Update reformats the cell only when a change affects units.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class PowerScalarResultArrayCell : ScalarResultArrayCell
    {
      
        public PowerScalarResultArrayCell(InstrumentStateDatabase db, string cellName, 
            UnitsType internalUnits, IEnumParameter<AnalysisPowerUnits> unitsParameter) : base(db, cellName, internalUnits)
        {
            m_powerUnits = unitsParameter;
            InitializeDynamicUnits(new AmplitudeConverter());
        }

        public PowerScalarResultArrayCell(InstrumentStateDatabase db, string cellName, 
            ResultLimitInformation info, IEnumParameter<AnalysisPowerUnits> unitsParameter)
          : base(db, cellName, info)
        {
            m_powerUnits = unitsParameter;
            InitializeDynamicUnits(new AmplitudeConverter());
        }


        /// <summary>
        /// Called when the object has been added to the ISDB.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Registering the dependency lets later unit changes reach Update, and calling
            // ChangeUnits right after applies the current value before any change arrives.
            MakeDependentOn(m_powerUnits);
            ChangeUnits();
        }

        /// <summary>
        /// Called when change reasons include any dependency.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Changes to other dependencies leave the format alone; only a change whose reason
            // includes units re-runs ChangeUnits.
            if (ISDB.ParameterChangeReasonIncludes(m_powerUnits, ChangeReason.ValueIncludesUnits))
            {
                ChangeUnits();
            }
        }

        private void ChangeUnits()
        {
            var powerUnits = m_powerUnits.Value;
            UnitsType u;
            MetricPrefix p;
            RoundMode r;
            int n;
            // The helper supplies the units, metric prefix, rounding mode and count; all four feed
            // the display attributes built below.
            PowerUnitsFormatHelper.GetFormatParameters(powerUnits, out u, out p, out r, out n);
            SetUnits(u);
            var formatAttribs = new DisplayAttributes(LongName, u, p, r, n);
            SetDisplayAttributes(formatAttribs);
        }

        private IEnumParameter<AnalysisPowerUnits> m_powerUnits;
    }
}
