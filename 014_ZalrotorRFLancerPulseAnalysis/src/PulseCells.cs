/*
 * Groups the pulse analysis parameter cells and result cells under one composite cell of the
 * instrument state database and exposes the pulse parameters through IPulseParameters. The
 * constructor builds the parameter cells first, because the result cells receive them, and then
 * adds both as children so they belong to this composite. Each parameter property forwards to the
 * member of the same name on the parameter cells, so this class keeps no parameter values of its
 * own.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

using PulseWrapperDLL = Zalrotor.RF.Lancer.PulseAnalysis;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class PulseCells : CompositeCell, IPulseParameters
    {
        /// <summary>
        /// Assigned only in the constructor; every forwarding property below reads through it.
        /// </summary>
        PulseParameterCells m_parameters;
        /// <summary>
        /// Built with a reference to the parameter cells, so it has to be created after them.
        /// </summary>
        PulseResultCells m_resultCells;
        CellArchive m_cellArchive = new CellArchive();

        public PulseCells( InstrumentStateDatabase db, IAnalysis analysis, string name ) :
            base( db, name )
        {
            // The compound OR adds the Acquisition subset to whatever membership the base
            // constructor set, rather than replacing it.
            SaveSubsetMembership |= SaveSubset.Acquisition;
            // Order matters here: the result cells constructor takes m_parameters, which would
            // still be null if these two lines were swapped.
            m_parameters = new PulseParameterCells( db, name, analysis );
            m_resultCells = new PulseResultCells( db, name, analysis, m_parameters );

            // Adding both as children makes them part of this composite cell.
            AddChild( m_parameters );
            AddChild( m_resultCells );
        }

        public PulseParameterCells ParameterCells
        {
            get { return m_parameters; }
        }

        public PulseResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        /// <summary>
        /// These properties satisfy IPulseParameters by returning the parameter objects owned by
        /// m_parameters, so callers read and write the same cells the parameter cells hold.
        /// </summary>
        public INumericParameter PowerThreshold
        {
            get { return m_parameters.PowerThreshold; }
        }

        public INumericParameter TimeThreshold
        {
            get { return m_parameters.TimeThreshold; }
        }

        public IEnumParameter<PulseMeasurementFilter> MeasurementFilter
        {
            get { return m_parameters.MeasurementFilter; }
        }

        public INumericParameter MeasurementBW
        {
            get { return m_parameters.MeasurementBW; }
        }

        public INumericParameter MeasurementFilterBW
        {
            get { return m_parameters.MeasurementFilterBW; }
        }

        public IBooleanParameter EnableMaxNumberOfPulses
        {
            get { return m_parameters.EnableMaxNumberOfPulses; }
        }

        public INumericParameter MaxNumberOfPulses
        {
            get { return m_parameters.MaxNumberOfPulses; }
        }

        public IEnumParameter<PulseFrequencyOffsetType> FrequencyOffsetType
        {
            get { return m_parameters.FrequencyOffsetType; }
        }

        /// <summary>
        /// Unlike the other members, this one is exposed only as a read-only setting.
        /// </summary>
        public IReadOnlyBooleanSetting FrequencyOffsetAuto
        {
            get { return m_parameters.FrequencyOffsetAuto; }
        }

        public INumericParameter ManualFrequencyOffset
        {
            get { return m_parameters.ManualFrequencyOffset; }
        }

        public INumericParameter FrequencyError
        {
            get { return m_parameters.FrequencyError; }
        }

        public IEnumParameter<PulseSignalType> SignalType
        {
            get { return m_parameters.SignalType; }
        }

        public IEnumParameter<PulseFiftyPercentLevel> FiftyPercentLevel
        {
            get { return m_parameters.FiftyPercentLevel; }
        }

        public IEnumParameter<PulseRiseFall> RiseFall
        {
            get { return m_parameters.RiseFall; }
        }

        public INumericParameter PhaseMeasurementLocation
        {
            get { return m_parameters.PhaseMeasurementLocation; }
        }

        public INumericParameter RipplePortionOfPulseTop
        {
            get { return m_parameters.RipplePortionOfPulseTop; }
        }

        public IEnumParameter<PulsePointLocationMethod> PointLocationMethod
        {
            get { return m_parameters.PointLocationMethod; }
        }

        public IEnumParameter<PulseResultType> ResultType
        {
            get { return m_parameters.ResultType; }
        }

        public INumericParameter PulseNumber
        {
            get { return m_parameters.PulseNumber; }
        }

        public INumericParameter ZeroBasedPulseNumber
        {
            get { return m_parameters.ZeroBasedPulseNumber; }
        }

        public INumericParameter ChirpBandwidth
        {
            get { return m_parameters.ChirpBandwidth; }
        }

        public IBooleanParameter AutoFreqPhaseMeasurementTime
        {
            get { return m_parameters.AutoFreqPhaseMeasurementTime; }
        }

        public INumericParameter FreqPhaseMeasurementTimeStart
        {
            get { return m_parameters.FreqPhaseMeasurementTimeStart; }
        }

        public INumericParameter FreqPhaseMeasurementTimeStop
        {
            get { return m_parameters.FreqPhaseMeasurementTimeStop; }
        }   
    }
}
