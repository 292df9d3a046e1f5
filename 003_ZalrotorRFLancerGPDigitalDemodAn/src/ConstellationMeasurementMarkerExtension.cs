using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Shared = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Class containing definitions for the constellation measurement extended results.
	/// </summary>
	public class ConstellationMeasurementMarkerExtension : MeasurementMarkerExtensionBase
	{
		private ConstellationResultCells m_results;
		private IGPDigitalDemodParameters m_parameters;

		public ConstellationMeasurementMarkerExtension(IConstellationResults results, IGPDigitalDemodParameters parameters)
			: base(true)
		{
			Initialize(results, parameters);
		}


		/// <summary>
		/// Keeps the results as ConstellationResultCells, which the symbol readouts query; a
		/// results object of another type leaves m_results null.
		/// </summary>
		private void Initialize(IConstellationResults results, IGPDigitalDemodParameters parameters)
		{
			m_results = results as ConstellationResultCells;
			m_parameters = parameters;

			// Create the extended result values
			SymbolNumberExtendedResult symNumberResult = new SymbolNumberExtendedResult(this);
			Shared.IExtendedMarkerResult[] extendedResults = new Shared.IExtendedMarkerResult[]
			{
				new MagnitudeExtendedResult(this),
				new PhaseExtendedResult(this),
				symNumberResult,
				new SymbolExtendedResult(this, symNumberResult)
			};
			SetExtendedResults(extendedResults, symNumberResult);
		}


		/// <summary>
		/// Extended result class for magnitude in constellation.
		/// </summary>
		public class MagnitudeExtendedResult : ExtendedMarkerResultBase, Shared.IExtendedMarkerResult
		{
			public static string name = "Const: Mag";

			private ConstellationMeasurementMarkerExtension m_parent;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="parent">Measurement marker that owns this extended result.</param>
			public MagnitudeExtendedResult(ConstellationMeasurementMarkerExtension parent)
				: base(-3, Shared.RoundMode.Significant, Shared.MetricPrefix.None, Shared.UnitsType.None, false, true, name)
			{
				m_parent = parent;
			}


			/// <summary>
			/// Reports invalid when there is no marker or the marker value is invalid; otherwise
			/// the distance from the origin.
			/// </summary>
			protected override void GetValue(out double val, out bool valid)
			{
				val = Shared.WaveformValue.InvalidValue;
				valid = false;

				if (m_parent.MeasurementMarker != null)
				{
					Shared.WaveformValue val1;
					m_parent.MeasurementMarker.GetValue(out val1);

					if (val1.yMaximum != Shared.WaveformValue.InvalidValue)
					{
						// yMaximum and yMinimum carry the point's two coordinates; for example 3
						// and 4 give a magnitude of 5.
						float y = val1.yMaximum;
						float x = val1.yMinimum;
						val = System.Math.Sqrt((y * y) + (x * x));
						valid = true;
					}
				}
			}
		}


		/// <summary>
		/// Extended result class for phase in constellation.
		/// </summary>
		public class PhaseExtendedResult : ExtendedMarkerResultBase, Shared.IExtendedMarkerResult
		{
			public static string name = "Const: Phase";

			private ConstellationMeasurementMarkerExtension m_parent;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="parent">Measurement marker that owns this extended result.</param>
			public PhaseExtendedResult(ConstellationMeasurementMarkerExtension parent)
				: base(-1, Shared.RoundMode.Significant, Shared.MetricPrefix.None, Shared.UnitsType.deg, false, true, name)
			{
				m_parent = parent;
			}


			/// <summary>
			/// Same inputs as the magnitude; the result is the angle in degrees.
			/// </summary>
			protected override void GetValue(out double val, out bool valid)
			{
				val = Shared.WaveformValue.InvalidValue;
				valid = false;

				if (m_parent.MeasurementMarker != null)
				{
					Shared.WaveformValue val1;
					m_parent.MeasurementMarker.GetValue(out val1);

					if (val1.yMaximum != Shared.WaveformPoint.InvalidValue)
					{
						float y = val1.yMaximum;
						float x = val1.yMinimum;
						// Atan2 takes yMinimum first, so the angle is measured from the yMaximum
						// axis; for example yMaximum 0 and yMinimum 1 give 90.
						val = System.Math.Atan2(x, y) * 180.0 / System.Math.PI;
						valid = true;
					}
				}
			}
		}


		/// <summary>
		/// Extended result class for symbol number.
		/// </summary>
		public class SymbolNumberExtendedResult : ExtendedMarkerResultBase, Shared.IExtendedMarkerResult
		{
			public static string name = "Sym Num";

			private ConstellationMeasurementMarkerExtension m_parent;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="parent">Measurement marker that owns this extended result.</param>
			public SymbolNumberExtendedResult(ConstellationMeasurementMarkerExtension parent)
				: base(0, Shared.RoundMode.Decimal, Shared.MetricPrefix.None, Shared.UnitsType.None, false, false, name)
			{
				m_parent = parent;
			}


			/// <summary>
			/// Maps the marker's trace point index to a symbol number; validity comes from the
			/// result cells' lookup.
			/// </summary>
			protected override void GetValue(out double val, out bool valid)
			{
				int number;
				valid = m_parent.m_results.GetSymbolNumber((int)m_parent.MeasurementMarker.TracePointIndex, out number);
				val = number;
			}
		}


		/// <summary>
		/// Extended result class for symbol value.
		/// </summary>
		public class SymbolExtendedResult : ExtendedMarkerResultBase, Shared.IExtendedMarkerResult
		{
			public static string name = "Symbol";

			private ConstellationMeasurementMarkerExtension m_parent;
			private SymbolNumberExtendedResult m_symbolNumberResult;

			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="parent">Measurement marker that owns this extended result.</param>
			/// <param name="symbolNumberResult">Extended result object that represents the symbol number.</param>
			public SymbolExtendedResult(ConstellationMeasurementMarkerExtension parent, SymbolNumberExtendedResult symbolNumberResult)
				: base(0, Shared.RoundMode.Decimal, Shared.MetricPrefix.None, Shared.UnitsType.None, false, false, name)
			{
				m_parent = parent;
				m_symbolNumberResult = symbolNumberResult;
			}


			/// <summary>
			/// Reads the symbol number through the Value of the other extended result, so both
			/// readouts refer to the same symbol.
			/// </summary>
			protected override void GetValue(out double val, out bool valid)
			{
				short result;
				valid = m_parent.m_results.GetSymbol((int)m_symbolNumberResult.Value, out result);
				val = result;
			}


			/// <summary>Convert to string representation by the given attribute.</summary>
			/// <param name="attribute">The extended marker result attribute.</param>
			/// <returns>The string representation of the extended marker result.</returns>
			public override string[] ToString(Shared.ExtendedMarkerResultAttribute attribute)
			{
				double value = 0;
				bool valid = false;
				GetValue(out value, out valid);
				string[] results = s_invalid;
				if (valid)
				{
					GPSymbolReadout format = m_parent.m_parameters.SymbolReadout.Value;
					results = new string[2];
					// The value came from a short, so rounding it back gives the original symbol.
					short symbol = (short)System.Math.Round(value);
					int digits = m_parent.m_parameters.DigitsPerSymbol;
					int bits = m_parent.m_parameters.BitsPerSymbol;
					// Binary uses the digit count only; hex also takes the bits per symbol.
					results[0] = (format == GPSymbolReadout.Binary) ? SymbolFormatter.ConvertToBinary(symbol, digits) :
							SymbolFormatter.ConvertToHex(symbol, digits, bits);
				}

				return results;
			}
		}
	}
}
