/*
 * Turns the general-purpose demod results into a constellation waveform, a decoded-symbol waveform
 * and EVM scalars for each record. Initialize looks up the demod measurement and its parameters.
 * CreateCells builds the parameter and result cells and picks the constellation cell as the only
 * marker trace. ProcessResults runs on each measured or merged record. It normalizes I/Q by the
 * symbol amplitude, scales the x axis in time and writes all result cells in one transaction.
 * CreationComplete then attaches a marker extension to every marker that has a measurement marker
 * for this measurement.
 */
using System;
using System.Drawing;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;


using Point = Zalrotor.RF.RSA.Shared.WaveformPoint;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	internal class ConstellationMeasurement : GPDigitalDemodMeasurementBase,  IConstellationMeasurement
	{
		private static string s_measurementId = "constellation";

		private IRSASystem m_system;

		private ConstellationCells m_constCells;
		private static MeasurementViewInformation s_info;

		private ImplicitXWaveform m_waveform;
		private ImplicitXWaveform m_decodedSymbolWaveform;
		private IMarkerTrace[] m_markerTraces;

		GPDigitalDemodMeasurement m_demodMeasurement;
		IGPDigitalDemodParameters m_demodAnalysis;

		/// <summary>
		/// Reused buffers filled by the demod results on every ProcessResults call.
		/// </summary>
		private IQArray m_iq       = new IQArray(); // per result record data points
		private ShortArray m_shortArray = new ShortArray(); 

		private static System.Type[] s_supportSources = new System.Type[] { typeof(Zalrotor.RF.Lancer.Sources.IRFInputSourceSettings) };

		public ConstellationMeasurement(IRSASystem system)
			: base(system)
		{
			this.m_system = system;
			m_waveform = new ImplicitXWaveform(0,true);
			m_waveform.YUnitsInternal = UnitsType.None;
			m_waveform.SetYUnits(UnitsType.None);

			m_decodedSymbolWaveform = new ImplicitXWaveform(0, false);
			m_decodedSymbolWaveform.YUnitsInternal = UnitsType.None;
			m_decodedSymbolWaveform.SetYUnits(UnitsType.None);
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
			get { return ConstellationMeasurement.Information; }
		}

		public override  IMarkerTrace[]Traces
		{
			get { return m_markerTraces; }
		}

		protected override  AvailableMarkerCapabilities MarkerSearchSupport
		{
			get { return AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.NextRightLeft; }
		}

		public IConstellationParameters Parameters
		{
			get { return m_constCells.ParameterCells; }
		}

		public IConstellationResults Results
		{
			get { return m_constCells.ResultCells; }
		}

		/// <summary>
		/// m_demodMeasurement is given to ConstellationCells in CreateCells, so it is assigned here
		/// before base.Initialize runs.
		/// </summary>
		public override void Initialize(IAnalysis analysis)
		{
			m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
			m_demodAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);
			
			base.Initialize(analysis);
		}

		protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
		{
			this.m_constCells = new ConstellationCells(this.m_system, db, this.Analysis, this.Type.MeasurementIdentifier,this.m_demodMeasurement);

			collection.AddChild(m_constCells.ParameterCells);
			collection.AddChild(m_constCells.ResultCells);
			SetMarkerTraces(m_constCells.ResultCells);
		}

		/// <summary>
		/// Runs the marker hookup before the base completion, once the result cells exist.
		/// </summary>
		public override void CreationComplete()
		{
			ConnectMeasurementMarkerExtension();
			base.CreationComplete();
		}

		/// <summary>
		/// Builds the shared view information once, using an icon read as an embedded resource.
		/// </summary>
		static ConstellationMeasurement()
		{
			System.Drawing.Icon icon = MeasurementBase.GetIcon(typeof(ConstellationView), "Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.Measurements.Constellation.HI.constellation.ico");
			s_info = new MeasurementViewInformation(s_measurementId, 0, "Constellation", icon, false);
		}

		/// <summary>
		/// Uses an "as" cast, so the single entry is null if the Constellation cell is not an
		/// IMarkerTrace.
		/// </summary>
		private void SetMarkerTraces(ConstellationResultCells results)
		{
			m_markerTraces = new IMarkerTrace[1];
			m_markerTraces[0] = results.Constellation as IMarkerTrace;
		}

		/// <summary>
		/// Any status other than Measured or Merged is passed straight through and leaves the
		/// result cells as they were.
		/// </summary>
		protected override ProcessDataResult ProcessResults(ProcessDataResult result)
		{
			// These defaults are replaced by values from the demod measurement when it exists.
			int pointsPerSymbol = 0;

			double peakEVM = Zalrotor.RF.RSA.Shared.ScalarResult.InvalidValue;
			double peakEVMLocation = Zalrotor.RF.RSA.Shared.ScalarResult.InvalidValue;
			double rmsEVM = Zalrotor.RF.RSA.Shared.ScalarResult.InvalidValue;
			if ((result == ProcessDataResult.Measured) || (result == ProcessDataResult.Merged))
			{
				if (m_demodMeasurement != null)
				{
					IGPDemodResults results = m_demodMeasurement.Results;


					results.GetIQAtResultPoints(m_iq);
					int count = m_iq.Count;
					// An empty I/Q record returns None before any waveform or cell is touched.
					if (count == 0)
						return ProcessDataResult.None;

					GPDemodScalarResults scalarResults = m_demodMeasurement.ScalarResults;
					pointsPerSymbol = scalarResults.PointsPerSymbol;

					// The x axis is time per result point; e.g. count 5, TimeOffset 0 and 1 µs per
					// point give 0 to 4 µs.
					m_waveform.SetCount(count);
					m_waveform.SetXScaling(	m_demodMeasurement.TimeOffset,
											m_demodMeasurement.TimeOffset + (count - 1) * m_demodMeasurement.SecondsPerResultPoint, UnitsType.s);
					Point point = new Point();
					for (int i = 0; i < count; i++)
					{
						if (!float.IsInfinity(m_iq[i].I))
							point.yMaximum = m_iq[i].I / scalarResults.SymbolAmplitude;
						else
							point.yMaximum =  Point.InvalidValue;

						if (!float.IsInfinity(m_iq[i].Q))
							point.yMinimum = m_iq[i].Q / scalarResults.SymbolAmplitude;
						else
							point.yMinimum = Point.InvalidValue;

						m_waveform.SetPoint(i, point);
					}
					results.GetDecodedSymbols(m_shortArray);
					count = m_shortArray.Count;
					// Fewer than two decoded symbols returns None, and the constellation already
					// built is not written to the cells.
					if(count < 2)
						return ProcessDataResult.None;
					m_decodedSymbolWaveform.SetCount(count);
					m_decodedSymbolWaveform.SetXScaling(0,count - 1);
					for (int i = 0; i < count; i++)
					{
						point.yMaximum = m_shortArray[i];
						m_decodedSymbolWaveform.SetPoint(i,point);
					}

					peakEVM = scalarResults.PeakEVM;
					// Converts the peak's symbol index to time by dividing by the symbol rate and
					// adding the record's time offset.
					peakEVMLocation = m_demodMeasurement.TimeOffset + (scalarResults.PeakEVMIndex / scalarResults.SymbolFrequency);
					rmsEVM = scalarResults.RmsEVM;
				}

				// All result cells are set in one transaction, so they change together for the
				// same record. The time span comes from the demod measurement, so nothing is
				// written without it.
				if (m_demodMeasurement != null)
				using (ITransaction t = Sys.ISDB.BeginTransaction())
				{
					// The span length is symbols × points per symbol × seconds per point; e.g. 200
					// symbols × 4 × 0.25 µs = 200 µs, starting at TimeOffset with the demod
					// record's reference and IDs.
					AcquisitionTimeSpan timeSpan = new AcquisitionTimeSpan(	m_demodMeasurement.TimeSpan.TimeReference,
																				m_demodMeasurement.TimeOffset,
					                                                            (m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol) * m_demodMeasurement.SecondsPerResultPoint,
																				m_demodMeasurement.TimeSpan.RecordId,
																				m_demodMeasurement.TimeSpan.RecordSetId);
					this.Results.Constellation.SetValue(m_waveform, timeSpan);
					this.Results.PointsPerSymbol.SetValue(pointsPerSymbol, timeSpan);
					
					this.Results.Peak.SetValue(peakEVM, timeSpan);
					this.Results.PeakLocation.SetValue(peakEVMLocation, timeSpan, UnitsType.s);
					this.Results.RMS.SetValue(rmsEVM, timeSpan);
					this.m_constCells.ResultCells.DecodedSymbols.SetValue(m_decodedSymbolWaveform, timeSpan);
				}
			}
			return result;
		}

		/// <summary>
		/// Each marker that has a measurement marker for this measurement's ID gets an extension
		/// over these results and the demod parameters; markers without one are skipped.
		/// </summary>
		private void ConnectMeasurementMarkerExtension()
		{
			IGPDigitalDemodParameters demodParameters = MeasurementsFactory.GetGPDigitalDemodParameters(Analysis);

            foreach (IMarkerParameter marker in Analysis.SystemParameters.Markers.Markers)
            {
                IMeasurementMarkerParameter measMarker = marker.GetMeasurementMarker(s_info.MeasurementIdentifier);
                if (measMarker != null)
                    measMarker.Extension = new ConstellationMeasurementMarkerExtension(this.Results, demodParameters);
            }
		}

	}
}
