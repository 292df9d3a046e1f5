/*
 * Base for this analysis's result-cell groups: it keeps the owning demodulation measurement,
 * exposes it to subclasses, and runs base initialization only when that measurement is non-null.
 */
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Shared = Zalrotor.RF.RSA.Shared;
using Server = Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class GPDemodResultCellsBase : ResultCellsBase
	{ 
		GPDigitalDemodMeasurement m_measurement;

		public GPDemodResultCellsBase(Server.InstrumentStateDatabase db, string name, Shared.IAnalysis analysis, GPDigitalDemodMeasurement measurement)
				: base(db, name, analysis)
		{
			m_measurement = measurement;
		}


		protected override void Initialize()
		{
			if (m_measurement != null)
				base.Initialize();
		}

		protected GPDigitalDemodMeasurement Measurement { get { return m_measurement; } }
	}
}
