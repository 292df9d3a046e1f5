using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// Parameters required to create a single CCDF trace.
    /// </summary>
    public class CCDFTraceParametersCells : SavableTraceCells, ICCDFTraceParameters
    {
        private NumericCell m_measurementTime;
        private IBooleanParameter m_hideSensitiveInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">Instrument state database.</param>
        /// <param name="name">The name of this group of parameters.</param>
        /// <param name="description">The description of this group of parameters.</param>
        /// <param name="trace">The trace associated with these parameters.</param>
        /// <param name="saveFileExtension">The trace saving file extension.</param>
        /// <param name="recallFileExtension">The trace recall file extension.</param>
        /// <param name="defaultActive">True if the trace is active by default, else false.</param>
        /// <param name="defaultEnabled">True if the trace is enabled by default, else false.</param>
        /// <param name="MeasurementTime">The measurement time shown in the settings description.</param>
        public CCDFTraceParametersCells(InstrumentStateDatabase db, string name, string description,
            TraceSelection trace, string saveFileExtension, string recallFileExtension, bool defaultActive,
            bool defaultEnabled, NumericCell MeasurementTime)
            : base(db, name, description, trace, saveFileExtension, recallFileExtension, defaultActive, defaultEnabled)
        {
            m_measurementTime = MeasurementTime;
        }

        /// <summary>
        /// Makes the settings description depend on the measurement time and the sensitive information setting.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // The description text shows the measurement time, so it must be re-derived whenever
            // that time changes.
            this.SettingsDescriptionCell.MakeDependentOn(m_measurementTime);

            // The hide-sensitive-information setting is only linked when the running system is an
            // ILancerSystem; otherwise m_hideSensitiveInfo stays null.
            ILancerSystem system = RSASystem.System as ILancerSystem;
            if (system != null)
            {
                m_hideSensitiveInfo = system.GlobalHIParameters.HideSensitiveInformation;
                this.SettingsDescriptionCell.MakeDependentOn(m_hideSensitiveInfo);
            }
        }

        protected override string GetDerivedSettingsDescription()
        {
            string s = base.GetDerivedSettingsDescription();

            // Traces recalled from a file keep the base description unchanged.
            if (this.TraceContent.Value != TraceDataSource.File)
            {
                if (this.Trace == TraceSelection.Trace1)
                {
                    s = "Reference";
                }
                else
                {
                    // Element 0 is used as the number and element 1 is put directly before the
                    // base units string.
                    string[] timeParts = m_measurementTime.ToStrings();

                    // A zero measurement time is shown as dashes in place of the number, but the
                    // unit text is kept.
                    if (m_measurementTime.Value == 0.0)
                    {
                        s = "--- " + timeParts[1] + m_measurementTime.BaseUnitsString;

                    }
                    else
                    {
                        s = timeParts[0] + " " + timeParts[1] + m_measurementTime.BaseUnitsString;
                    }

                    if (m_hideSensitiveInfo != null && m_hideSensitiveInfo.Value)
                    {
                        // The text is masked with one '*' per character, so its length stays the
                        // same while the value is hidden.
                        s = new string('*', s.Length);
                    }

                }
            }

            return s;
        }
    }
}
