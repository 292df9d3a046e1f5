/*
 * Builds the result cells for a magnitude-vs-time measurement on top of the generic signal-vs-time
 * cells, adding an RMS average and an actual time-domain bandwidth scalar. The trace and scalar
 * factories are overridden, so every trace except one whose parameters select Trace4 becomes a
 * power cell following AnalysisParameters.PowerUnits, and so do the average, max and min cells.
 * The base constructor calls Initialize before m_paramCells is set, so that call does nothing
 * here. The real initialization runs once, from this constructor.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.Measurements
{
    public class MagnitudeVsTimeResultCells : SignalVsTimeResultCells, IMagnitudeVsTimeResults
    {
        private MagnitudeVsTimeParameterCells m_paramCells;
        private ScalarResultCell m_average;
        private ScalarResultCell m_actualTdbw;

        public MagnitudeVsTimeResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            MagnitudeVsTimeParameterCells paramCells, ISignalVsTimeMeasurementInformation measInfo)
            : base(db, name, analysis, paramCells, measInfo)
        {
            // This must be set before Initialize runs, because the override below skips base
            // initialization while it is null.
            m_paramCells = paramCells;
            Initialize();
        }

        public IScalarResult Average
        {
            get
            {
                return m_average;
            }
        }

        public IWaveformResult Trace1
        {
            get
            {
                return m_trace;
            }
        }

        public IWaveformResult Trace2
        {
            get
            {
                return m_trace2;
            }
        }

        public IWaveformResult Trace3
        {
            get
            {
                return m_trace3;
            }
        }

        public IWaveformResult Trace4
        {
            get
            {
                return m_trace4;
            }
        }
        
        public IScalarResult ActualTimeDomainBandwidth
        {
            get
            {
                return m_actualTdbw;
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_average = CreateScalarResultCell("average", m_measInfo.AverageInfo);
            m_average.SetDisplayAttributes("RMS value");
            AddChild(m_average);

            // This cell is built directly rather than through CreateScalarResultCell, so it is a
            // plain cell without power-unit handling or limit information.
            m_actualTdbw = new ScalarResultCell(ISDB, "actualTBW");
            m_actualTdbw.SetDisplayAttributes("Actual TBW");
            AddChild(m_actualTdbw);
        }

        protected override void Initialize()
        {
            if (null != m_paramCells)
            {
                base.Initialize();
            }
        }

        protected override WaveformCell CreateTraceCell(string name, ITraceParameters trace, ResultLimitInformation info)
        {
            // Parameters that select Trace4 keep the base cell, whose Y units are fixed to the
            // base units.
            if (trace.Trace == TraceSelection.Trace4)
                return base.CreateTraceCell(name, trace, info);

            ImplicitXWaveform waveform = new ImplicitXWaveform(0, false);            
            // Y units are resolved dynamically from the base units through an AmplitudeConverter
            // instead of being fixed as in the base factory.
            waveform.InitializeDynamicYUnits(new AmplitudeConverter(), info.ResultAttributes.BaseUnits);
            waveform.XUnitsInternal = UnitsType.s;

            WaveformCell cell = new PowerWaveformCell(AnalysisParameters.PowerUnits,ISDB, name, waveform, MarkerX.Time, trace, info);
            cell.SetXDisplayAttributes(new DisplayAttributes(
                string.Empty, UnitsType.s, MetricPrefix.u, RoundMode.Decimal, 3));
            cell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            return cell;
        }

        protected override ScalarResultCell CreateScalarResultCell(string name, ResultLimitInformation info)
        {
            return new PowerScalarResultCell(AnalysisParameters.PowerUnits, ISDB, name, info);
        }

    }
}
