/*
 * Turns each demodulation's decoded symbols into the symbol table measurement's results.
 * Initialize picks up the shared demodulation, and CreateCells builds the parameter and result
 * cells around it. CreationComplete then hooks a marker extension onto each marker of this
 * measurement. After each measured or merged acquisition, ProcessResults copies the symbols into a
 * waveform indexed by symbol. In one state database transaction it then writes that waveform, the
 * sync word position and length, and the result point timing.
 */
using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;

using Point = Zalrotor.RF.RSA.Shared.WaveformPoint;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// The symbol table: the decoded symbols of each demodulation, with the position and length
	/// of the sync word.
	/// </summary>
	internal class SymbolTableMeasurement : GPDigitalDemodMeasurementBase
	{
		/// <summary>
		/// The same id serves both the measurement description and the marker lookup in
		/// CreationComplete.
		/// </summary>
		private static string s_measurementId = "symboltable";
		private static MeasurementViewInformation s_info;

		private IRSASystem m_system;
		private SymbolTableParameterCells m_paramCells;
		private SymbolTableResultCells m_resultCells;
		private ImplicitXWaveform m_symbolWaveform;
		/// <summary>
		/// Reused buffer that the decoded symbols are read into on each acquisition.
		/// </summary>
		private ShortArray m_shortArray = new ShortArray();
		private IMarkerTrace[] m_markerTraces;

		GPDigitalDemodMeasurement m_demodMeasurement;

		public SymbolTableMeasurement(IRSASystem system)
			: base(system)
		{
			this.m_system = system;
			// Starts empty, and ProcessResults sizes it to the symbol count; the Y values are
			// symbol codes, so they carry no units.
			m_symbolWaveform = new ImplicitXWaveform(0, false);
			m_symbolWaveform.YUnitsInternal = UnitsType.None;
			m_symbolWaveform.SetYUnits(UnitsType.None);
		}

		static SymbolTableMeasurement()
		{
			s_info = new MeasurementViewInformation(s_measurementId, 0, "Symbol Table", null, false);
		}

		internal static MeasurementViewInformation Information
		{
			get { return s_info; }
		}

		internal static string MeasId
		{
			get { return s_measurementId; }
		}

		public override IMeasurementViewInformation Type
		{
			get { return s_info; }
		}

		protected override AvailableMarkerCapabilities MarkerSearchSupport
		{
			// Only the Delta marker capability is offered.
			get { return AvailableMarkerCapabilities.Delta; }
		}

		public ISymbolTableParameters Parameters
		{
			get { return m_paramCells; }
		}

		public ISymbolTableResults Results
		{
			get { return m_resultCells; }
		}

		public override void Initialize(IAnalysis analysis)
		{
			// Null when the implementation is another type; ProcessResults then publishes nothing.
			m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
			base.Initialize(analysis);
		}

		protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
		{
			InstrumentStateDatabase isdb = m_system.ISDB as InstrumentStateDatabase;
			m_paramCells = new SymbolTableParameterCells(isdb, Type.MeasurementIdentifier, Analysis);
			// Uses m_demodMeasurement, so Initialize must have set it before these cells are
			// built.
			m_resultCells = new SymbolTableResultCells(isdb, Type.MeasurementIdentifier, Analysis, m_demodMeasurement);
			collection.AddChild(m_paramCells);
			collection.AddChild(m_resultCells);
			// Holds one entry, which is null when Symbols isn't an IMarkerTrace.
			m_markerTraces = new IMarkerTrace[] { m_resultCells.Symbols as IMarkerTrace };
		}

		public override IMarkerTrace[] Traces
		{
			get { return m_markerTraces; }
		}

		public override void CreationComplete()
		{
			// Results exist only after CreateCells; each marker of this measurement gets an
			// extension bound to them.
			IGPDigitalDemodParameters demodParameters = MeasurementsFactory.GetGPDigitalDemodParameters(Analysis);
			foreach (IMarkerParameter marker in Analysis.SystemParameters.Markers.Markers)
			{
				IMeasurementMarkerParameter measMarker = marker.GetMeasurementMarker(s_measurementId);
				if (measMarker != null)
					measMarker.Extension = new SymbolTableMeasurementMarkerExtension(this.Results, demodParameters);
			}
			base.CreationComplete();
		}

		protected override ProcessDataResult ProcessResults(ProcessDataResult result)
		{
			// Any other result passes through without touching the published results.
			if ((result == ProcessDataResult.Measured) || (result == ProcessDataResult.Merged))
			{
				if (m_demodMeasurement != null)
				{
					m_demodMeasurement.Results.GetDecodedSymbols(m_shortArray);
					int count = m_shortArray.Count;
					if (count == 0)
						return ProcessDataResult.None;

					GPDemodScalarResults scalarResults = m_demodMeasurement.ScalarResults;
					// The X axis is the symbol index, 0 to count - 1.
					m_symbolWaveform.SetCount(count);
					m_symbolWaveform.SetXScaling(0, count - 1);
					// One point is reused for every symbol and only yMaximum is set. For example,
					// symbols 3, 0, 2 give y values 3, 0, 2 at x 0, 1, 2.
					Point point = new Point();
					for (int i = 0; i < count; i++)
					{
						point.yMaximum = m_shortArray[i];
						m_symbolWaveform.SetPoint(i, point);
					}

					// The writes are grouped in one transaction so they are committed as one
					// change.
					using (ITransaction t = Sys.ISDB.BeginTransaction())
					{
						// The span length is the data length times points per symbol times seconds
						// per point, starting at the demodulation's time offset. For example, 100
						// symbols at 4 points per symbol and 1 µs per point give 400 µs.
						AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(m_demodMeasurement.TimeSpan.TimeReference,
																			m_demodMeasurement.TimeOffset,
																			(scalarResults.DataLength * scalarResults.PointsPerSymbol) * m_demodMeasurement.SecondsPerResultPoint,
																			m_demodMeasurement.TimeSpan.RecordId,
																			m_demodMeasurement.TimeSpan.RecordSetId);
						m_resultCells.SetResultPointInfo(m_demodMeasurement.SecondsPerResultPoint, m_demodMeasurement.TimeOffset, scalarResults.PointsPerSymbol);
						this.Results.Symbols.SetValue(m_symbolWaveform, timeSpan);
						this.Results.SyncWordPosition.SetValue(scalarResults.SyncPosition, timeSpan);
						this.Results.SyncWordLength.SetValue(scalarResults.SyncLength, timeSpan);
					}
				}
			}
			return result;
		}
	}
}
