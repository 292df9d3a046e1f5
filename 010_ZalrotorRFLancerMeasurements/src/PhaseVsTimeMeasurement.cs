/*
 * Computes a phase-versus-time trace from IQ data, either wrapped modulo pi or unwrapped,
 * depending on the y-axis setting. Cell creation builds the phase-specific parameter and result
 * cells. It points the shared processed waveform at the result trace and the min/max cells, and
 * subscribes to phase-reference changes. The reference value is cached in a field by that handler,
 * while Setup caches the wrap mode. ProcessResult reads both cached values on every call to choose
 * and drive the DSP routine.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    internal class PhaseVsTimeMeasurement : SignalVsTimeMeasBase, IPhaseVsTimeMeasurement
    {
        #region Constructor

        public PhaseVsTimeMeasurement(IRSASystem system)
            : base(system, new PhaseVsTimeInformation())
        {
        }

        #endregion Constructor

        #region Cells routine

        protected override void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells resultCells)
        {
            // Uses the fixed cell name "phase", whereas the generic signal-versus-time measurement
            // names its cells after m_measurement.Name.
            m_cells = new PhaseVsTimeCells(this.Sys, this.Analysis, "phase", m_measurement);
            paramCells = m_cells.ParameterCells;
            resultCells = m_cells.ResultCells;

            // Wires the processed waveform to these cells, so its trace output and the min/max
            // values with their locations are written into this measurement's result cells.
            m_processedWaveform.Result = m_cells.ResultCells.ResultTrace;
            m_processedWaveform.ProcessedTraceParameters = m_cells.ParameterCells.TraceParams;
            m_processedWaveform.MultiTraceProcessingParameter = m_cells.ParameterCells.TraceParams.MultiTraceProcessing;
            m_processedWaveform.SetupMinLocation(m_cells.ResultCells.Min, m_cells.ResultCells.MinLocation);
            m_processedWaveform.SetupMaxLocation(m_cells.ResultCells.Max, m_cells.ResultCells.MaxLocation);

            // Each PhaseReference change copies the new value into m_phaseRef. Initialize is
            // called only after every subscription has been added.
            m_notifyHelper.Add(m_cells.ParameterCells.PhaseReference, OnPhaseReferenceChange, true);

            m_notifyHelper.Initialize();
        }

        private PhaseVsTimeCells m_cells;
        /// <summary>
        /// Snapshot of YAxisBehaviour taken in Setup. A later change is not seen by ProcessResult
        /// until Setup runs again.
        /// </summary>
        private PhaseWrap m_phaseWrap;
        #endregion Cells routine

        #region Processing routine

        protected override void ProcessResult(double sampleRate, FloatArray resultArray, Zalrotor.RF.RSA.Shared.IQArray data, int start, int length, AcquisitionTimeSpan timeSpan)
        {
            // Any YAxisBehaviour value other than ModuloPi takes the unwrapped path.
            if (m_phaseWrap == PhaseWrap.ModuloPi)
            {
                m_dsplMeas.Phase(resultArray, data, start, length, timeSpan.Start, timeSpan.Length, m_phaseRef);
            }
            else
            {
                m_dsplMeas.PhaseUnwrapped(resultArray, data, start, length, timeSpan.Start, timeSpan.Length, m_phaseRef);
            }
        }

        #endregion Processing routine

        public override void Setup()
        {
            base.Setup();

            // Read after base.Setup has finished, so ProcessResult uses the wrap mode current at
            // this point.
            m_phaseWrap = m_cells.ParameterCells.YAxisBehaviour.Value;
        }

        public override void Initialize(IAnalysis analysis)
        {
            // The helper is created before base.Initialize runs, so it already exists if the base
            // creates the cells during that call. It is also registered for disposal with this
            // measurement.
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());
            base.Initialize(analysis);
        }

        public IPhaseVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public ISignalVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }

        private IsdbNotifyHelper m_notifyHelper;
        /// <summary>
        /// Stays 0.0 until OnPhaseReferenceChange runs. It is passed unchanged to both the wrapped
        /// and the unwrapped phase calculation.
        /// </summary>
        private double m_phaseRef;

        private void OnPhaseReferenceChange(object sender, EventArgs e)
        {
            m_phaseRef = m_cells.ParameterCells.PhaseReference.Value;
        }

      

    }
}
