using Zalrotor.RF.Lancer.PluginsShared;
using Shared = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Class containing definitions for the symbol table measurement extended results: the number
	/// and the value of the symbol under the marker.
	/// </summary>
	public class SymbolTableMeasurementMarkerExtension : MeasurementMarkerExtensionBase
	{
		private SymbolTableResultCells m_results;
		private IGPDigitalDemodParameters m_parameters;

		public SymbolTableMeasurementMarkerExtension(ISymbolTableResults results, IGPDigitalDemodParameters parameters)
			: base(true)
		{
			m_results = results as SymbolTableResultCells;
			m_parameters = parameters;

			SymbolNumberExtendedResult symNumberResult = new SymbolNumberExtendedResult(this);
			Shared.IExtendedMarkerResult[] extendedResults = new Shared.IExtendedMarkerResult[]
			{
				symNumberResult,
				new SymbolExtendedResult(this, symNumberResult)
			};
			SetExtendedResults(extendedResults, symNumberResult);
		}


		/// <summary>
		/// Extended result class for symbol number.
		/// </summary>
		public class SymbolNumberExtendedResult : ExtendedMarkerResultBase, Shared.IExtendedMarkerResult
		{
			public static string name = "Sym Num";

			private SymbolTableMeasurementMarkerExtension m_parent;

			public SymbolNumberExtendedResult(SymbolTableMeasurementMarkerExtension parent)
				: base(0, Shared.RoundMode.Decimal, Shared.MetricPrefix.None, Shared.UnitsType.None, false, false, name)
			{
				m_parent = parent;
			}


			/// <summary>
			/// The marker's trace point index is the symbol number; validity comes from the result
			/// cells' lookup.
			/// </summary>
			protected override void GetValue(out double val, out bool valid)
			{
				int number;
				valid = m_parent.m_results.GetSymbolNumber((int)m_parent.MeasurementMarker.TracePointIndex, out number);
				val = number;
			}
		}


		/// <summary>
		/// Extended result class for symbol value, formatted by the symbol readout setting.
		/// </summary>
		public class SymbolExtendedResult : ExtendedMarkerResultBase, Shared.IExtendedMarkerResult
		{
			public static string name = "Symbol";

			private SymbolTableMeasurementMarkerExtension m_parent;
			private SymbolNumberExtendedResult m_symbolNumberResult;

			public SymbolExtendedResult(SymbolTableMeasurementMarkerExtension parent, SymbolNumberExtendedResult symbolNumberResult)
				: base(0, Shared.RoundMode.Decimal, Shared.MetricPrefix.None, Shared.UnitsType.None, false, false, name)
			{
				m_parent = parent;
				m_symbolNumberResult = symbolNumberResult;
			}


			protected override void GetValue(out double val, out bool valid)
			{
				short result;
				valid = m_parent.m_results.GetSymbol((int)m_symbolNumberResult.Value, out result);
				val = result;
			}


			public override string[] ToString(Shared.ExtendedMarkerResultAttribute attribute)
			{
				double value;
				bool valid;
				GetValue(out value, out valid);
				string[] results = s_invalid;
				if (valid)
				{
					short symbol = (short)System.Math.Round(value);
					results = new string[2];
					results[0] = (m_parent.m_parameters.SymbolReadout.Value == GPSymbolReadout.Binary) ?
						SymbolFormatter.ConvertToBinary(symbol, m_parent.m_parameters.DigitsPerSymbol) :
						SymbolFormatter.ConvertToHex(symbol, m_parent.m_parameters.DigitsPerSymbol, m_parent.m_parameters.BitsPerSymbol);
				}
				return results;
			}
		}
	}
}
