/*
 * Abstract generic signal-versus-time measurement that builds cells named after the measurement.
 * It exposes those cells as its parameters and results. It wires the processed waveform the same
 * way as the phase variant, but registers no change notifications.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal abstract class SignalVsTimeMeasurement : SignalVsTimeMeasBase, ISignalVsTimeMeasurement
    {
        #region Constructor

        public SignalVsTimeMeasurement(IRSASystem system, ISignalVsTimeMeasurementInformation measInfo)
            : base(system, measInfo)
        {
        }

        #endregion Constructor

        #region Cells routine

        /// <summary>
        /// Despite its field-style name, m_resultCells here is the out parameter, not a field of
        /// this class.
        /// </summary>
        protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells m_resultCells)
        {
            // The cell name comes from m_measurement.Name, so each derived measurement gets cells
            // labelled with its own name.
            m_cells = new SignalVsTimeCells(this.Sys, this.Analysis, m_measurement.Name, m_measurement);
            paramCells = m_cells.ParameterCells;
            m_resultCells = m_cells.ResultCells;

            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.TraceParams;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.TraceParams.MultiTraceProcessing;
            m_processedWaveform.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_processedWaveform.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);
        }

        private SignalVsTimeCells m_cells;
        #endregion Cells routine

       
        #region Public properties

        public ISignalVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public ISignalVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion Public properties
    }
}
