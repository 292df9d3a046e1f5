using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Scalar power result whose units and format follow the analysis power-unit setting.
    /// </summary>
    public class PowerScalarResultCell : ScalarResultCell
    {
        public PowerScalarResultCell(IEnumParameter<AnalysisPowerUnits> unitsParameter, InstrumentStateDatabase db,
            string cellName, ResultLimitInformation info)
            : base(db, cellName, info)
        {
            m_powerUnits = unitsParameter;
            InitializeDynamicUnits(new AmplitudeConverter());
        }

        public PowerScalarResultCell(IEnumParameter<AnalysisPowerUnits> unitsParameter, InstrumentStateDatabase db,
            string cellName, DisplayAttributes attributes)
            : base(db, cellName, attributes.BaseUnits)
        {
            m_powerUnits = unitsParameter;
            SetDisplayAttributes(attributes);
            InitializeDynamicUnits(new AmplitudeConverter());
        }

        public PowerScalarResultCell(IEnumParameter<AnalysisPowerUnits> unitsParameter, InstrumentStateDatabase db,
            string cellName, UnitsType internalUnits)
            : base(db, cellName, internalUnits)
        {
            m_powerUnits = unitsParameter;
            InitializeDynamicUnits(new AmplitudeConverter());
            // A cell made once the database runs (a channel added later) gets no dependencies,
            // so it starts in the current units here.
            SetDisplayAttributes(CurrentFormat());
        }

        /// <summary>
        /// Called when the object has been added to the ISDB.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // The cell starts with the current units and does not wait for the first change.
            MakeDependentOn(m_powerUnits);
            ChangeUnits();
        }

        /// <summary>
        /// Called when change reasons include any dependency.
        /// </summary>
        public override void Update()
        {
            base.Update();
            if (ISDB.ParameterChangeReasonIncludes(m_powerUnits, ChangeReason.ValueIncludesUnits))
            {
                ChangeUnits();
            }
        }

        private void ChangeUnits()
        {
            var formatAttribs = CurrentFormat();
            SetUnits(formatAttribs.BaseUnits);
            SetDisplayAttributes(formatAttribs);
        }

        /// <summary>
        /// The units and format of the current power-unit setting.
        /// </summary>
        private DisplayAttributes CurrentFormat()
        {
            UnitsType u;
            MetricPrefix p;
            RoundMode r;
            int n;
            PowerUnitsFormatHelper.GetFormatParameters(m_powerUnits.Value, out u, out p, out r, out n);
            return new DisplayAttributes(LongName, u, p, r, n);
        }

        private IEnumParameter<AnalysisPowerUnits> m_powerUnits;
    }
}
