/*
 * Finds reference traces in the active analysis and builds masks from them. AutoGenerateMask looks
 * up a measurement by id in the active analysis and requires it to expose
 * IProvideMaskReferenceWaveforms. It then picks the trace matching traceId, requires it to be
 * valid, enabled and at least two points long, and hands the waveform to AutoMask to produce the
 * mask points. AvailableReferenceWaveforms walks the measurements of the active analysis and lists
 * the enabled traces of those that offer reference waveforms, giving the measurement id and trace
 * a caller can pass back to AutoGenerateMask. Both read the active analysis when called, so the
 * two calls can see different analyses if it changes in between.
 */
using System;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Defines a helper class used to generate masks based on reference waveform data.
    /// </summary>
    public class MaskReferenceWaveformHelper
    {
        /// <summary>
        /// Auto generates the uncertainty masks based on the reference waveform data.
        /// </summary>
        /// <param name="measId">The measurement identifier.</param>
        /// <param name="traceId">The trace identifier.</param>
        /// <param name="xSpacing">The x spacing.</param>
        /// <param name="ySpacing">The y spacing.</param>
        /// <param name="mask">The mask.</param>
        public static void AutoGenerateMask(
            string measId, 
            TraceSelection traceId, 
            double xSpacing, 
            double ySpacing, 
            out MaskPoint[] mask)
        {
            // The out parameter is assigned before any check below can throw, so it holds null on
            // those paths and receives points only from AutoMask.Generate at the end.
            mask = null;

            //  get current analysis
            Identifier analysisId = RSASystem.System.Analyses.ActiveAnalysis;

            //  get current instance of analysis
            IMeasurement instance = RSASystem.System.Analyses.GetMeasurement(analysisId, measId);
            // A null here means the active analysis has no measurement with this id; that case
            // throws instead of returning an empty mask.
            if (instance == null)
            {
                throw new ArgumentException ("Invalid measurement, or measurement not running");
            }

            // A measurement that does not implement IProvideMaskReferenceWaveforms, or whose
            // Waveforms is null, cannot supply a trace and gets its own error message.
            IProvideMaskReferenceWaveforms iFace = instance as IProvideMaskReferenceWaveforms;
            if (iFace == null || iFace.Waveforms == null)
            {
                throw new ArgumentException("Invalid measurement");
            }

            //  find the trace in the specific measurement
            IWaveformResult iresult = null;
            // The first result whose trace selection equals traceId wins, and any later result
            // with the same trace is ignored.
            foreach(IWaveformResult result in iFace.Waveforms)
            {
                if(result.Parameters.Trace == traceId)
                {
                    iresult = result;
                    break;
                }
            }
            if (iresult == null)
            {
                throw new ArgumentException("Invalid trace");
            }
            // Only ValidComplete and ValidPartial pass, so a partially complete trace can still
            // seed a mask while every other status throws.
            if (iresult.Status != ResultStatus.ValidComplete && iresult.Status != ResultStatus.ValidPartial)
            {
                throw new ArgumentException("Invalid trace");
            }
            if(!iresult.Parameters.Enable.Value)
            {
                throw new ArgumentException("Trace not enabled");
            }

            IWaveform waveform = iresult.GetValue();
            // Zero or one point is refused, so AutoMask is only ever given a waveform with two or
            // more points.
            if(waveform.Count < 2)
            {
                throw new ArgumentException("Trace must have more than one point");
            }

            AutoMask autoMask = new AutoMask(waveform);
            // xSpacing and ySpacing are passed through without any range check here.
            autoMask.Generate(xSpacing, ySpacing, out mask);
        }

        /// <summary>
        /// Gets an array of all reference waveforms in the active analysis.
        /// </summary>
        public static WaveformIdentifier[] AvailableReferenceWaveforms
        {
            get
            {
                //  get current analysis
                Identifier analysisId = RSASystem.System.Analyses.ActiveAnalysis;
                // The as-cast gives null when the instance is not an IAnalysisInternal; the
                // property then returns null rather than an empty array.
                IAnalysisInternal analysis = RSASystem.System.Analyses.GetAnalysisInstance(analysisId) as IAnalysisInternal;
                if (analysis == null)
                {
                    return null;
                }

                List<WaveformIdentifier> waveformIdList = new List<WaveformIdentifier>();

                //  find masked measurements
                foreach(IMeasurementInternal instance in analysis.Measurements)
                {
                    //  check to see if this measurement supports auto generated mask waveforms
                    IProvideMaskReferenceWaveforms iFace = instance as IProvideMaskReferenceWaveforms;
                    // Measurements without the interface, or with a null Waveforms, are skipped
                    // silently here instead of throwing as AutoGenerateMask does.
                    if(iFace != null && iFace.Waveforms != null)
                    {
                        //  add each trace of the measurement
                        foreach(IWaveformResult iWaveform in iFace.Waveforms)
                        {
                            //  only show trace if it is enabled
                            if(iWaveform.Parameters.Enable.Value)
                            {
                                double xMin;
                                double xMax;
                                // The ranges stored below are spans, e.g. xMin -5 and xMax 15 give
                                // an XRange of 20; the Y bounds come back as float, are subtracted
                                // as float and then widened to double.
                                iWaveform.GetXRange(out xMin, out xMax);
                                float yMin;
                                float yMax;
                                iWaveform.GetYRange(out yMin, out yMax);

                                // Arguments are positional: instance.Primary fills selectedMeas,
                                // stored as SelectedMeasurement, and the trace's Active flag fills
                                // activeWfm, stored as ActiveWaveform.
                                waveformIdList.Add(
                                    new WaveformIdentifier(
                                        instance.Type.MeasurementIdentifier, 
                                        instance.Type.DisplayName, 
                                        iWaveform.Parameters.Trace, 
                                        iWaveform.Parameters.ShortDescription, 
                                        instance.Primary, 
                                        iWaveform.Parameters.Active.Value, 
                                        iWaveform.XUnits, 
                                        iWaveform.YUnits, 
                                        xMax-xMin, 
                                        yMax-yMin));
                            }
                        }
                    }
                }
                // Returns an empty array when no enabled trace was found; null comes back only
                // when the analysis lookup failed.
                return waveformIdList.ToArray();
            }
        }
    }

    /// <summary>
    /// Record of one selectable reference trace as built by AvailableReferenceWaveforms; all its
    /// fields are public and can be changed after construction.
    /// </summary>
    public class WaveformIdentifier
    {
        public string MeasurementIdentifier;
        public string MeasurementDescription;
        public TraceSelection TraceId;
        public string TraceDescription;
        public bool ActiveWaveform;
        public bool SelectedMeasurement;
        public UnitsType XUnits;
        public UnitsType YUnits;
        public double XRange;
        public double YRange;

        public WaveformIdentifier(
            string measId, 
            string measDescr, 
            TraceSelection wfmId, 
            string wfmDescr, 
            bool selectedMeas, 
            bool activeWfm, 
            UnitsType xUnits, 
            UnitsType yUnits, 
            double xRange, 
            double yRange)
        {                
            MeasurementIdentifier = measId;
            MeasurementDescription = measDescr;
            TraceId = wfmId;
            TraceDescription = wfmDescr;
            ActiveWaveform = activeWfm;
            SelectedMeasurement = selectedMeas;
            XUnits = xUnits;
            YUnits = yUnits;
            XRange = xRange;
            YRange = yRange;
        }

        public override string ToString()
        {
            // Joins the two descriptions with one space, e.g. "Spectrum" and "Trace 1" give
            // "Spectrum Trace 1".
            return this.MeasurementDescription + " " + this.TraceDescription;
        }
    }
}
