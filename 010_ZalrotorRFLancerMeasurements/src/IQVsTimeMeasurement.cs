using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal class IQVsTimeMeasurement : SignalVsTimeMeasBase , IIQVsTimeMeasurement
    {
        /// <summary>
        /// Holds both the parameter and result cells. Parameters and Results read through it, so
        /// they are only usable after CreateParamAndResultCells has run.
        /// </summary>
        private IQVsTimeCells m_cells;
        private WaveformProcessing m_processedWaveformQ;

        // Temporary storage of Q. I is stored in the base result array.
        private FloatArray m_resultArrayQ = new FloatArray();

        public IQVsTimeMeasurement(IRSASystem system)
            : base(system, new IQVsTimeInformation())
        {
        }

        public override void Initialize(IAnalysis analysis)
        {
            // The Q processor is created and registered for disposal before base.Initialize, in
            // the same way the base creates m_processedWaveform before its own base call.
            // CreateParamAndResultCells configures both processors, so both must exist by then.
            MakeDisposable(m_processedWaveformQ = new WaveformProcessing());
            base.Initialize(analysis);
        }

        protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells m_resultCells)
        {
            m_cells = new IQVsTimeCells(Sys, Analysis, "params", m_measurement);
            paramCells = m_cells.ParameterCells;
            m_resultCells = m_cells.ResultCells;

            m_processedWaveform.Result = m_cells.ResultCells.ITrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.ITrace;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.ITrace.MultiTraceProcessing;
            m_processedWaveform.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_processedWaveform.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);

            m_processedWaveformQ.Result = m_cells.ResultCells.QTrace;
            m_processedWaveformQ.ProcessedTraceParameters = m_cells.ParameterCells.QTrace;
            m_processedWaveformQ.MultiTraceProcessingParameter = m_cells.ParameterCells.QTrace.MultiTraceProcessing;
            m_processedWaveformQ.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_processedWaveformQ.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
        }


        protected override bool SendResultToISDB(FloatArray resultArray, AcquisitionTimeSpan timeSpan, double stopTime, decimal triggerPosition)
        {
            FloatArray data;
            double decimatedStopTime;
            TraceDetection detection = m_cells.ParameterCells.ITrace.Detection.Value;
            int decimationFactor = DecimateResultArray(resultArray, out data, detection, m_allowDecimation, m_maxOutputCount,
                timeSpan.Start, stopTime, out decimatedStopTime,
                m_measurement.VerticalUnits, null);

            if (ResetTracesPending || (data.Count != m_processedWaveform.Count))
            {
                m_processedWaveform.Reset(data.Count);
                m_processedWaveformQ.Reset(data.Count);
                ResetTracesPending = false;
            }

            m_processedWaveform.SetXScaling(timeSpan.Start, decimatedStopTime, UnitsType.s);

            m_processedWaveform.AddTrace(data, 0, timeSpan, false);

            // Decimate the Q data
            DecimateResultArray(m_resultArrayQ, out data, detection, m_allowDecimation, m_maxOutputCount,
            timeSpan.Start, stopTime, out decimatedStopTime,
            m_measurement.VerticalUnits, null);

            // decimatedStopTime now comes from the Q pass. Q has the same count and times as I, so
            // the value matches.
            m_processedWaveformQ.SetXScaling(timeSpan.Start, decimatedStopTime, UnitsType.s);
            m_processedWaveformQ.AddTrace(data, 0, timeSpan, false);

            // Trigger position, both traces and the decimation factor are committed in a single
            // transaction.
            using (Sys.ISDB.BeginTransaction())
            {
                Results.TriggerPosition.SetValue((double)triggerPosition, timeSpan);
                m_processedWaveform.SetValue(timeSpan);
                m_processedWaveformQ.SetValue(timeSpan);
                m_paramCells.DecimationFactorParameter.Value = decimationFactor;
            }

            // The record counts as complete when the measurement is stopped or both processors
            // report full results.
            return Stopped || (m_processedWaveform.FullResultsComplete & m_processedWaveformQ.FullResultsComplete);
        }

        protected override void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan)
        {
           // Instead of using the DSPL wrapper, copy the I and Q values from the analysis window.
            resultArray.Count = length;
            // Both counts are set before the loop so that every index it writes lies within range.
            m_resultArrayQ.Count = length;

            int end = start + length;
            for (int i = start; i < end; i++)
            {
                IQ value = data[i];
                resultArray[i - start] = value.I;
                m_resultArrayQ[i - start] = value.Q;
            }
        }

        /// <summary>
        /// Also clears the Q processor's accumulated processing, which the base reset does not
        /// touch.
        /// </summary>
        public override void ResetTraces()
        {
 	        base.ResetTraces();
            m_processedWaveformQ.ResetProcessing();
        }

        #region IIQVsTimeMeasurement Members

        /// <summary>
        /// Null until the cells are created.
        /// </summary>
        public IIQVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IIQVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion
    }
}
