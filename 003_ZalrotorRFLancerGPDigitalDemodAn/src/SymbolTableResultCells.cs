/*
 * Holds the symbol table results: a waveform of decoded symbols, the sync word position and
 * length, and a time-axis adaptor for the symbol waveform. SetResultPointInfo stores the spacing
 * of result points, which GetMarkerLocationQuantizedToResultPoints later uses to snap a time
 * marker to the nearest point. CreateChildren must run before the accessors or symbol lookups,
 * since it creates the cells they read. A dependency on the symbol readout setting makes Update
 * send a waveform change notice, so the displayed symbols are formatted again as hex or binary.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class SymbolTableResultCells : GPDemodResultCellsBase, ISymbolTableResults, ISymbolResult
	{
        WaveformCell m_decodedSymbols;
        ScalarResultCell m_syncWordPosition;
        ScalarResultCell m_syncWordLength;

		internal SymbolTableResultCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis, GPDigitalDemodMeasurement measurement)
			: base(db, name, analysis, measurement)
		{
			Initialize();
		}

        double m_secPerResultPoint;
        double m_resultPointOffset; // seconds from xOrigin to first subsample
        int m_numResultPoints;        // # of subsamples per symbol on demodOutputWaveform

        /// <summary>
        /// All three values are written inside one implicit transaction, so a marker query, which
        /// reads them in its own transaction, sees a matching set.
        /// </summary>
        public void SetResultPointInfo(double scale, double offset, int pointsPerSymbol)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_secPerResultPoint = scale;
                m_resultPointOffset = offset;
                m_numResultPoints = pointsPerSymbol;
            }
        }

        IEnumParameter<GPSymbolReadout> m_readout;

        /// <summary>
        /// Returns false and a symbol of 0 when the index is outside the decoded waveform or
        /// reading the point throws; otherwise the point's y maximum is cast to short.
        /// </summary>
        internal bool GetSymbol(int symbolNumber, out short symbol)
        {
            bool got = false;
            symbol = 0;
            if (symbolNumber >= 0 &&
                symbolNumber <= m_decodedSymbols.Count - 1)
            {
                try
                {
                    symbol = (short)m_decodedSymbols[symbolNumber].yMaximum;
                    got = true;
                }
                catch { }
            }
            return got;
        }

        /// <summary>
        /// Each trace index maps one to one onto a symbol number; an out-of-range index gives false
        /// and -1.
        /// </summary>
        public bool GetSymbolNumber(int traceIndex, out int symbolNumber)
        {
            bool got = false;
            symbolNumber = -1;
            if (traceIndex >= 0 && traceIndex <= m_decodedSymbols.Count - 1)
            {
                got = true;
                symbolNumber = traceIndex;
            }
            return got;
        }

		#region ISymbolTableResults Members
	
		public IWaveformResult Symbols
		{
			get
			{
				return m_decodedSymbols;
			}
		}
 
		/// <summary>
		/// Snaps the marker's time to the result point grid. For example, with an offset of 1e-6 s,
		/// a spacing of 0.5e-6 s and 4 points per symbol, a marker at 3e-6 s gives point 4; 4 % 4
		/// is 0, so onSym is true, and xValue is 4 × 0.5e-6 + 1e-6 = 3e-6 s.
		/// </summary>
		public bool GetMarkerLocationQuantizedToResultPoints(
            IMeasurementMarkerParameter measMarker,
            out double xValue, out bool onSym)
		{
            bool success = false;
            onSym = false;
			xValue = 0.0;
			using (ISDB.BeginImplicitTransaction())
			{
				// Until SetResultPointInfo has stored a positive spacing, the method returns false
				// with xValue 0 and onSym false, and it never divides by zero.
				if (m_secPerResultPoint > 0)
				{
					double markerXValue = measMarker.MarkerParent.Xs[MarkerX.Time].XValue;
					int pointNumber = 
						RSAMath.RoundInt((markerXValue - m_resultPointOffset)/m_secPerResultPoint);
					// A point counts as on a symbol only when its index is a whole multiple of the
					// points per symbol.
					onSym = ((pointNumber % m_numResultPoints) == 0);
					xValue = ((double)pointNumber * m_secPerResultPoint) + m_resultPointOffset;
					success = true;
				}
			}
			return success;
		}
 
		public IScalarResult SyncWordPosition
		{
			get
			{
				return m_syncWordPosition;
			}
		}
 
		public IScalarResult SyncWordLength
		{
			get
			{
				return m_syncWordLength;
			}
		}
		#endregion
		
		public override void CreateChildren()
		{
			base.CreateChildren();
            
            // Children created below take the Advanced save subset unless they set their own
            // membership.
            ChildrenInheritSaveSubsetMembership = true;
            SaveSubsetMembership = SaveSubset.Advanced;

			DecodedSymbolWaveform decodedSymbols = new DecodedSymbolWaveform(
				0, Analysis);
			// The y values are integer symbol codes, so both the internal and the displayed units
			// are set to none.
			decodedSymbols.YUnitsInternal = UnitsType.None;
			decodedSymbols.SetYUnits(UnitsType.None);

            TraceCells decodedSymbolTrace =
				new TraceCells(ISDB, "symbolTableTrace", "Symbol Table Trace",
                TraceSelection.Trace1, true, true);

            m_decodedSymbols = new WaveformCell(ISDB,
				"decodedSyms", decodedSymbols, MarkerX.Time, decodedSymbolTrace);
			m_decodedSymbols.SetDisplayAttributes( "Decoded Symbols" );
			// Marker feature searches on the decoded symbols are routed through this result
			// object.
			m_decodedSymbols.SearchHelper = new MarkerFeatureSearch(this);
			AddChild(m_decodedSymbols);

			m_syncWordPosition = new ScalarResultCell(ISDB, "syncPosn");
            m_syncWordPosition.SaveSubsetMembershipDontInherit = SaveSubset.Advanced;
			AddChild(m_syncWordPosition);

			m_syncWordLength = new ScalarResultCell(ISDB, "syncLen");
            m_syncWordLength.SaveSubsetMembershipDontInherit = SaveSubset.Advanced;
			AddChild(m_syncWordLength);

			// Xform child for Symbol Table
			EnumCell<AnalysisTimeUnits> tuCell = 
				Measurement.Parameters.TimeUnits as EnumCell<AnalysisTimeUnits>;
			NumericCell symbolRateCell = Measurement.Parameters.SymbolRate as NumericCell;
            // Converts the decoded symbol waveform's time axis using the selected time units, the
            // symbol rate and the measurement's symbol offset.
            TimeDynamicUnitsCellAdaptor timeXform = new TimeDynamicUnitsCellAdaptor(ISDB,
				tuCell, symbolRateCell, Measurement.ResultCells.SymbolOffset, false);
			timeXform.Add(new WaveformCell[]{m_decodedSymbols});
			AddChild(timeXform);
 		}
 

		/// <summary>
		/// Reads the symbol readout parameter and depends on it, so Update runs when the readout
		/// changes.
		/// </summary>
		public override void CreateDependencies()
		{
			base.CreateDependencies();
			m_readout = MeasurementsFactory.GetGPDigitalDemodParameters(Analysis).SymbolReadout;
			MakeDependentOn(m_readout);
		}

		public override void Update()
		{
			base.Update();
			// Only an internal readout change triggers the notice; the symbol data are the same,
			// but their formatted text changes.
			if (ISDB.ParameterChangeReasonIncludes(m_readout, ChangeReason.INTERNAL))
			{
                m_decodedSymbols.WaveformChanged(ChangeReason.INTERNAL);
			}
		}

        /// <summary>
		/// Waveform of decoded symbols, formatted by the symbol readout setting
		/// </summary>
        [Serializable]
		private class DecodedSymbolWaveform : ImplicitXWaveform
		{
            /// <summary>
            /// Looked up once from the measurements factory; the copy constructor shares the same
            /// reference, so clones always format with the current readout setting.
            /// </summary>
            GPDemodCells m_sharedCells;

			public DecodedSymbolWaveform(int capacity, IAnalysis analysis) : base(capacity, false)
			{
				m_sharedCells = MeasurementsFactory.GetGPDigitalDemodParameters(analysis) as GPDemodCells;
			}

			// copy ctor
			public DecodedSymbolWaveform(DecodedSymbolWaveform wfm)
				: base(wfm)
			{
				m_sharedCells = wfm.m_sharedCells;
			}

			#region ImplicitXWaveform Members

			public override IWaveform Clone()
			{
				return new DecodedSymbolWaveform(this);
			}

			public override IWaveformInternal CloneInternal()
			{
				return new DecodedSymbolWaveform(this);
			}

			public override string FormatYValue(double y)
			{
                string formatted = null;
                // The cast to short drops any fraction before formatting.
                short symbol = (short)y;   // symbol is integer ordinal in [0..2^n-1]
                // Hex is used only for the Hex readout; any other setting formats the symbol as
                // binary.
                if( m_sharedCells.SymbolReadout.Value == GPSymbolReadout.Hex )
                {
                    formatted = SymbolFormatter.ConvertToHex(symbol,
                        m_sharedCells.DigitsPerSymbol, m_sharedCells.BitsPerSymbol);
                }
                else
                {
                    formatted = SymbolFormatter.ConvertToBinary(symbol,
                        m_sharedCells.DigitsPerSymbol);
                }
                return formatted;
			}

			#endregion
		}
	}
}
