/*
 * Draws measurement annotations over a pulse trace. For the result type currently selected, Draw
 * takes the chosen pulse's details, and the details of the pulse after it, and overlays best-fit
 * edge lines, vertical timing lines, horizontal level lines and arrows that mark the measured
 * span. Nothing is drawn until both Parameters and Results are set and ShowPoints is on. Positions
 * are computed in world coordinates (time, amplitude) and mapped to client pixels through the
 * CoordinateTransform passed to Draw. Lines and ellipses go through Safe* wrappers that discard
 * exceptions, and the power units set by a change handler decide whether best-fit lines appear and
 * where the zero level lies.
 */
using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Renders beautiful measurements arrows in time domain traces (e.g. pulse detail)
    /// </summary>
    public class DimensionalArrowsRenderer : Renderer
    {
        /// <summary>
        /// Set only through the Parameters setter, which also subscribes to its ShowPoints and
        /// PowerUnits notifications.
        /// </summary>
        private IPulseTraceParameters m_parameters;
        private IPulseTraceResults m_results;
        /// <summary>
        /// Pixel diameter of the circles that mark best-fit intersection points. Each circle is
        /// centred by offsetting half of it, so 8 gives an offset of 4 in x and y.
        /// </summary>
        private int m_symbolSize = 8;
        /// <summary>
        /// Display units used by ZeroVoltsInPowerUnits and by the W check in DrawBestFitLines.
        /// OnPowerUnitsChanged writes it; until then it holds the enum's default value.
        /// </summary>
        private UnitsType m_powerUnits;
        /// <summary>
        /// Fraction of the plot rectangle's smaller side used as the extension length for lines.
        /// For a 400x300 rectangle this gives (int)(300 * 0.05) = 15 pixels.
        /// </summary>
        private double m_extendRatio = 0.05;
        /// <summary>
        /// Stock system pens and brushes are shared objects, so they are referenced here and never
        /// disposed.
        /// </summary>
        private Pen penBestFitLinesLine = Pens.Coral;
        private Pen penBestFitLinesMark = Pens.White;
        private Pen penSubLinesLine = Pens.DodgerBlue;
        private Pen penReferenceLine = Pens.White;
        private Brush brushSubLinesArrows = Brushes.DodgerBlue;
        private Brush brushThreasholdArrow = Brushes.Lime;

        /// <summary>
        /// Set parameters of PulseAnalysis.  Source of information
        /// </summary>
        public IPulseTraceParameters Parameters
        {
            set
            {
                m_parameters = value;
                // The setter dereferences the new value at once, so assigning null throws here.
                // Handlers are added for both ShowPoints and PowerUnits before
                // NotifyHelper.Initialize is called.
                NotifyHelper.Add(m_parameters.ShowPoints, "ValueChanged", ShowPoints_ValueChanged, false);
                NotifyHelper.Add(m_parameters.PowerUnits, "ValueChanged", OnPowerUnitsChanged, true);
                NotifyHelper.Initialize();
            }
        }

        /// <summary>
        /// Set pulse traces result.  Source of information
        /// </summary>
        public IPulseTraceResults Results
        {
            set 
            { 
                // No subscriptions are made for results, because Draw reads every value from them
                // fresh on each call.
                m_results = value; 
            }
        }

        /// <summary>
        /// Inherited from renderer
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Both sources must be set, because every later step reads from them.
            if (m_results == null || m_parameters == null)
            {// not initialized
                return;
            }
            if (!m_parameters.ShowPoints.Value)
                return;

            // With no pulses in the trace there is no pulse to annotate, and the threshold arrow
            // is skipped too.
            if (m_results.TotalNumOfPulses.ValueDecimal <= 0)
            {
                return;
            }

            PulseResultType resultType = m_results.TraceResultType.Value;
            // Zero-based index of the pulse whose details are annotated. The decimal value is
            // truncated to int.
            int tracePulseNumber = (int)m_results.ZeroBasedTracePulseNumber.ValueDecimal;

            // If the selected measurement is invalid for this pulse, the method returns before
            // anything is drawn, including the threshold arrow.
            if (m_results.SinglePulseResultsArray.GetResult(resultType, tracePulseNumber).Status == ResultStatus.INVALID)
            {// measurement is not valid
                return;
            }

            PulseDetails? details = m_results.SinglePulseResultsArray.GetDetails(tracePulseNumber); // z based pulse number
            if (details == null)
            {// no details
                return;
            }

            bool drawThresholdArrow = true;
            PulseDetails detailsValue = (PulseDetails)details;
            // Details of the following pulse may be null. Only measurements that span two pulses
            // use it: AvgTx, RepInt/RepRate and DutyRatio/DutyPct, which also pass twoPulses =
            // true so that pulse's rising edge is drawn.
            PulseDetails? details2 = m_results.SinglePulseResultsArray.GetDetails(tracePulseNumber + 1);

            // Every power-domain case draws the best-fit lines first and its own sub-lines on top.
            // The six frequency and phase cases skip best-fit lines and clear drawThresholdArrow.
            // A result type that matches no case gets only the threshold arrow.
            switch (resultType)
            {
                // General Lines:
                //   BestFit covering the Rise and Fall Time.
                //   Pulse Width
                //   0 Volts Level (reference)

                case PulseResultType.AvgON:       // level lines
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    {
                        // The AvgON value is read again from the results array, because GetResult
                        // above was used only for its status.
                        double avgOn = m_results.SinglePulseResultsArray.GetResult(PulseResultType.AvgON, tracePulseNumber).Value;
                        DrawAvgONSubLines(g, ct, r, avgOn, detailsValue);
                    }
                    break;

                case PulseResultType.PkPower:      // timing line
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    DrawPkPowerSubLines(g, ct, r, detailsValue);
                    break;

                case PulseResultType.AvgTx:       // level lines
                    DrawBestFitLines(g, ct, r, detailsValue, details2, true);
                    {
                        double avgTx = m_results.SinglePulseResultsArray.GetResult(PulseResultType.AvgTx, tracePulseNumber).Value;
                        DrawAvgTxSubLines(g, ct, r, avgTx, detailsValue, details2);
                    }
                    break;

                case PulseResultType.Width:       // width line
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    DrawWidthSubLines(g, ct, r, detailsValue);
                    break;

                case PulseResultType.Rise:        // rise line
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    DrawRiseSubLines(g, ct, r, detailsValue);
                    break;

                case PulseResultType.Fall:        // fall line
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    DrawFallSubLines(g, ct, r, detailsValue);
                    break;

                case PulseResultType.RepInt:      // rep period width line
                case PulseResultType.RepRate:     // rep period width line
                    DrawBestFitLines(g, ct, r, detailsValue, details2, true);
                    DrawRepIntSubLines(g, ct, r, detailsValue, details2);
                    break;

                case PulseResultType.DutyRatio:  // rep period line and width line
                case PulseResultType.DutyPct:     // rep period line and width line
                    DrawBestFitLines(g, ct, r, detailsValue, details2, true);
                    DrawDutyPctSubLines(g, ct, r, detailsValue, details2);
                    break;

                case PulseResultType.Ripple:      // upper and lower levels
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    DrawRippleSubLines(g, ct, r, detailsValue);
                    break;

                case PulseResultType.Droop:       // level lines
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    DrawDroopSubLines(g, ct, r, detailsValue);
                    break;

                case PulseResultType.PpPhase:      // time line
                case PulseResultType.PpFreq:       // time line
                    DrawBestFitLines(g, ct, r, detailsValue, details2, false);
                    DrawPpPhaseFreqSubLines(g, ct, r, detailsValue);
                    break;

                case PulseResultType.FreqDev:       // m + / - value
                case PulseResultType.PhaseDev:       // m + / - value
                    drawThresholdArrow = false;
                    DrawDeviationSubLines(g, ct, r, detailsValue, resultType);
                    break;

                case PulseResultType.PkFreqErr:       // error value
                case PulseResultType.PkPhaseErr:       // error
                    drawThresholdArrow = false;
                    DrawPeakErrorSubLines(g, ct, r, detailsValue, resultType);
                    break;

                case PulseResultType.RMSFreqErr:       // error
                case PulseResultType.RMSPhaseErr:       // error
                    drawThresholdArrow = false;
                    DrawRMSErrorSubLines(g, ct, r, detailsValue, resultType);
                    break;
            }

            if (drawThresholdArrow)
            {
                try
                {
                    // Any exception thrown while reading the train results or drawing is
                    // discarded, so it cannot abort the frame being painted.
                    DrawThresholdArrow(g, ct, r, m_results.TrainResults);
                }
                catch { }       // drawing thread may race with the measurement thread
            } // draw threshold arrow
        }

        /// <summary>
        /// Inherited property
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                // The overlay is painted on the front plane, above the trace it annotates.
                return RenderingPlaneType.PlaneFront;
            }
        }


        /// <summary>
        /// Draws the average-on level and the zero level between the 50% rise and fall crossings,
        /// with a two-headed arrow between them at the crossings' midpoint. For example, crossings
        /// at 1.0 and 3.0 put the arrow at 2.0.
        /// </summary>
        private void DrawAvgONSubLines(Graphics g, CoordinateTransform ct, Rectangle r, double avgOn, PulseDetails details)
        {
            // Constants.InvalidValue is the marker for a measurement with no value, checked before
            // either crossing time is used.
            if (avgOn == Constants.InvalidValue
                || details.Rise50percentValid == PulseValueStatus.INVALID
                || details.Fall50percentValid == PulseValueStatus.INVALID)
            {
                return;
            }

            // Zero volts expressed in the current display units, so the reference line sits on the
            // same scale as the trace.
            double zeroLevel = ZeroVoltsInPowerUnits();

            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, avgOn);            
            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, zeroLevel);
            DrawLevelArrow(g, ct, r, (details.Rise50percent + details.Fall50percent) / 2, avgOn, zeroLevel);
        }

        /// <summary>
        /// Only one vertical timing line is drawn, at the peak's time.
        /// </summary>
        private void DrawPkPowerSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            if (details.XPeakValid == PulseValueStatus.INVALID)
            {
                return;
            }
            DrawTimingLine(g, ct, r, details, details.XPeak);
        }

        /// <summary>
        /// The level lines run from this pulse's 50% rise to the next pulse's 50% rise, which is
        /// one repetition period, so the next pulse's details are required.
        /// </summary>
        private void DrawAvgTxSubLines(Graphics g, CoordinateTransform ct, Rectangle r, double avgTx, PulseDetails details, PulseDetails? details2)
        {
            if (avgTx == Constants.InvalidValue || details2 == null 
                || details.Rise50percentValid == PulseValueStatus.INVALID
                || ((PulseDetails)details2).Rise50percentValid == PulseValueStatus.INVALID)
            {
                return;
            }

            double zeroLevel = ZeroVoltsInPowerUnits();
            
            DrawLevelLine(g, ct, r, details.Rise50percent, ((PulseDetails)details2).Rise50percent, avgTx);
            DrawLevelLine(g, ct, r, details.Rise50percent, ((PulseDetails)details2).Rise50percent, zeroLevel);
            DrawLevelArrow(g, ct, r, (details.Rise50percent + ((PulseDetails)details2).Rise50percent)/2, avgTx, zeroLevel);
        }

        /// <summary>
        /// Draws vertical lines at the 50% rise and fall crossings and a horizontal arrow between
        /// them at the pulse-width reference level. DrawDutyPctSubLines reuses this for the on
        /// portion.
        /// </summary>
        private void DrawWidthSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            if (details.Rise50percentValid == PulseValueStatus.INVALID
                || details.Fall50percentValid == PulseValueStatus.INVALID)
            {
                return;
            }

            DrawTimingLine(g, ct, r, details, details.Rise50percent);
            DrawTimingLine(g,ct,r,details,details.Fall50percent);            
            DrawTimingArrow(g,ct,r,details, details.Rise50percent, details.Fall50percent);
        }

        /// <summary>
        /// The rise span is drawn from XRiseL to XRiseH. Its only validity gate is XRiseValid, plus
        /// the reference-level check inside the timing helpers.
        /// </summary>
        private void DrawRiseSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            if (details.XRiseValid == PulseValueStatus.INVALID)
            {
                return;
            }
            DrawTimingLine(g, ct, r, details, details.XRiseL);
            DrawTimingLine(g, ct, r, details, details.XRiseH);
            DrawTimingArrow(g, ct, r, details, details.XRiseL, details.XRiseH);
        }

        /// <summary>
        /// Arguments are passed high point first, but DrawTimingArrow sorts its x values, so the
        /// order does not change the picture.
        /// </summary>
        private void DrawFallSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            if (details.XFallValid == PulseValueStatus.INVALID)
            {
                return;
            }
            DrawTimingLine(g, ct, r, details, details.XFallH);
            DrawTimingLine(g, ct, r, details, details.XFallL);
            DrawTimingArrow(g, ct, r, details, details.XFallH, details.XFallL);
        }

        /// <summary>
        /// Used for both RepInt and RepRate. It marks the span from this pulse's 50% rise to the
        /// next pulse's 50% rise.
        /// </summary>
        private void DrawRepIntSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseDetails? details2)
        {
            if (details2 == null
                || details.Rise50percentValid == PulseValueStatus.INVALID
                || ((PulseDetails)details2).Rise50percentValid == PulseValueStatus.INVALID)
            {
                return;
            }
            DrawTimingLine(g, ct, r, details, details.Rise50percent);
            DrawTimingLine(g, ct, r, details, ((PulseDetails)details2).Rise50percent);
            DrawTimingArrow(g, ct, r, details, details.Rise50percent, ((PulseDetails)details2).Rise50percent);
        }

        /// <summary>
        /// The guard checks this pulse's fall and the next pulse's rise. If this pulse's rise is
        /// invalid, DrawWidthSubLines draws nothing, but the off-time line and arrow from this fall
        /// to the next rise are still drawn.
        /// </summary>
        private void DrawDutyPctSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseDetails? details2)
        {
            if (details2 == null
                || details.Fall50percentValid == PulseValueStatus.INVALID
                || ((PulseDetails)details2).Rise50percentValid == PulseValueStatus.INVALID)
            {
                return;
            }
 	        DrawWidthSubLines(g,ct,r,details);
	        DrawTimingLine(g, ct, r, details, ((PulseDetails)details2).Rise50percent);
	        DrawTimingArrow(g, ct, r, details, details.Fall50percent, ((PulseDetails)details2).Rise50percent);
        }

        /// <summary>
        /// The upper arrow points down onto the highest ripple point and the lower arrow points up
        /// onto the lowest, each at its own time.
        /// </summary>
        private void DrawRippleSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            if (details.RippleValid == PulseValueStatus.INVALID)
            {
                return;
            }

            DrawUpperLevelArrow(g, ct, r, details.xRippleU, details.RippleU);
            DrawLowerLevelArrow(g, ct, r, details.xRippleL, details.RippleL);
        }

        /// <summary>
        /// YRiseTop and YTopFall are the heights of the top best-fit line at its two ends. The
        /// arrow spans their difference at the middle of the pulse.
        /// </summary>
        private void DrawDroopSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            if (details.Rise50percentValid == PulseValueStatus.INVALID
                || details.Fall50percentValid == PulseValueStatus.INVALID 
                || details.LinesAndIntersectionsValid == PulseValueStatus.INVALID)
            {
                return;
            }

            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, details.YRiseTop);
            DrawLevelLine(g, ct, r, details.Rise50percent, details.Fall50percent, details.YTopFall);
            DrawLevelArrow(g, ct, r, (details.Rise50percent + details.Fall50percent)/2, details.YRiseTop, details.YTopFall);
         }

        /// <summary>
        /// One helper serves both PpPhase and PpFreq, marking the measurement time with a single
        /// vertical line.
        /// </summary>
        private void DrawPpPhaseFreqSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            if (details.XPhaseValid == PulseValueStatus.INVALID)
            {
                return;
            }
            DrawTimingLine(g, ct, r, details, details.XPhase);            
        }


        /// <summary>
        /// Only FreqDev and PhaseDev reach here. Both levels start at 0.0, so an unmatched type
        /// would draw both lines on the zero axis.
        /// </summary>
        private void DrawDeviationSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseResultType resultType)
        {
	        double upperDeviation = 0.0;
	        double lowerDeviation = 0.0;
            switch (resultType)
            {
                case PulseResultType.FreqDev:       // m + / - value
                    if (details.FreqDeviationValid == PulseValueStatus.INVALID) return;
                    upperDeviation = details.PosFreqDeviation;
                    lowerDeviation = details.NegFreqDeviation;
                    break;

                case PulseResultType.PhaseDev:       // m + / - value
                    if (details.PhaseDeviationValid == PulseValueStatus.INVALID) return;
                    upperDeviation = details.PosPhaseDeviation;
                    lowerDeviation = details.NegPhaseDeviation;
                    break;
            }
            // The pen overload draws the exact segment from start to end time, with no extension.
            DrawLine(g, penSubLinesLine, ct, r, details.FreqPhaseStartTime, upperDeviation, details.FreqPhaseEndTime, upperDeviation);
            DrawLine(g, penSubLinesLine, ct, r, details.FreqPhaseStartTime, lowerDeviation, details.FreqPhaseEndTime, lowerDeviation);
            DrawLevelArrow(g, ct, r, (details.FreqPhaseStartTime + details.FreqPhaseEndTime)/2, upperDeviation, lowerDeviation);
        }

        /// <summary>
        /// Marks whichever of the positive or negative peak error has the larger magnitude. Ties go
        /// to the negative side. For example, Pos = 3 and Neg = -5 give 3 &gt; 5 false, so a lower
        /// arrow is drawn at XNegFreqError and -5.
        /// </summary>
        private void DrawPeakErrorSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseResultType resultType)
        {
	        bool isTop = false;
	        double timing = 0.0;
	        double error = 0.0;
            switch (resultType)
            {
                case PulseResultType.PkFreqErr:       // error value
                    if (details.FreqErrorValid == PulseValueStatus.INVALID)
                        return;
                    if (Math.Abs(details.PosFreqError) > Math.Abs(details.NegFreqError))
                    {
                        isTop = true;
                        timing = details.XPosFreqError;
                        error = details.PosFreqError;
                    }
                    else
                    {
                        isTop = false;
                        timing = details.XNegFreqError;
                        error = details.NegFreqError;
                    }
                    break;

                case PulseResultType.PkPhaseErr:       // error
                    if (details.PhaseErrorValid == PulseValueStatus.INVALID)
                        return;
                    if (Math.Abs(details.PosPhaseError) > Math.Abs(details.NegPhaseError))
                    {
                        isTop = true;
                        timing = details.XPosPhaseError;
                        error = details.PosPhaseError;
                    }
                    else
                    {
                        isTop = false;
                        timing = details.XNegPhaseError;
                        error = details.NegPhaseError;
                    }
                    break;
            }

            // The zero reference line is drawn before the arrow, so the arrow is painted over it.
            DrawFreqPhaseRefLine(g, ct, r, details);
            if (isTop)
            {
                DrawUpperLevelArrow(g, ct, r, timing, error);
            }
            else
            {
                DrawLowerLevelArrow(g, ct, r, timing, error);
            }
        }

        /// <summary>
        /// Draws the zero reference, a horizontal line at the RMS value, and two arrows at the
        /// midpoint time that bracket the gap between zero and that value.
        /// </summary>
        private void DrawRMSErrorSubLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseResultType resultType)
        {
	        double error = 0.0;
            switch (resultType)
            {
                case PulseResultType.RMSFreqErr:       // error
                    if (details.FreqErrorValid == PulseValueStatus.INVALID) return;
                    error = details.RMSFreqError;
                    break;

                case PulseResultType.RMSPhaseErr:       // error
                    if (details.PhaseErrorValid == PulseValueStatus.INVALID) return;
                    error = details.RMSPhaseError;
                    break;
            }
            DrawFreqPhaseRefLine(g, ct, r, details);
            DrawLine(g, penSubLinesLine, ct, r, details.FreqPhaseStartTime, error, details.FreqPhaseEndTime, error);
            double timing = (details.FreqPhaseStartTime + details.FreqPhaseEndTime) / 2;
            // The arrows are assigned by sign. For error = 2, the down-pointing upper arrow sits
            // at 2 and the up-pointing lower arrow at 0. For error <= 0 the roles swap, so the
            // upper arrow is at 0 and the lower at the error.
            if (error > 0)
            {
                DrawUpperLevelArrow(g, ct, r, timing, error);
                DrawLowerLevelArrow(g, ct, r, timing, 0);
            }
            else
            {
                DrawUpperLevelArrow(g, ct, r, timing, 0);
                DrawLowerLevelArrow(g, ct, r, timing, error);
            }
        }

        private void DrawFreqPhaseRefLine(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details)
        {
            double startTime = details.FreqPhaseVectorsStartTime;
            // Despite its name, endTime is a length: twice the lead-in from
            // FreqPhaseVectorsStartTime plus the measurement span. With vectors starting at 0,
            // start 1 and end 5, it is 2 + 4 = 6, so the line runs 0..6 and extends past the end
            // by the same 1 as the lead-in.
            double endTime = (details.FreqPhaseStartTime - details.FreqPhaseVectorsStartTime) * 2 + details.FreqPhaseEndTime - details.FreqPhaseStartTime;
            DrawLine(g, penReferenceLine, ct, r, startTime, 0, startTime + endTime, 0);
        }

        private void DrawThresholdArrow(Graphics g, CoordinateTransform ct, Rectangle r, IPulseTrainResults trainResults)
        {
            if (trainResults.OnThreshold.Status != ResultStatus.INVALID)
            {
                // World x 0 is mapped only to obtain the threshold's pixel y. The arrow itself
                // sits at a fixed x near the client's left edge.
                Point p = ct.MapWorldToClientCoordinates(0, trainResults.OnThreshold.Value);
                GraphicsHelper.DrawArrow(g, 5 + GraphicsHelper.DefaultSize, p.Y, GraphicsHelper.ArrowOrientation.Right, brushThreasholdArrow);
            }
        }

        private void DrawBestFitLines(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, PulseDetails? details2, bool twoPulses)
        {
            // Best-fit lines are drawn only when the display units are W, and only if the fitted
            // lines and intersections are valid.
            if (m_powerUnits != UnitsType.W || details.LinesAndIntersectionsValid == PulseValueStatus.INVALID)
            {
                return;
            }

            // Extension length in pixels, for example 15 for a 400x300 rectangle.
            int extend = (int)(Math.Min(r.Width, r.Height) * m_extendRatio);

            // The four fitted corners are taken in order: base to rise, rise to top, top to fall,
            // and fall to base. They are connected as three extended segments.
            Point p1 = ct.MapWorldToClientCoordinates(details.XBaseRise, details.YBaseRise);
            Point p2 = ct.MapWorldToClientCoordinates(details.XRiseTop, details.YRiseTop);
            Point p3 = ct.MapWorldToClientCoordinates(details.XTopFall, details.YTopFall);
            Point p4 = ct.MapWorldToClientCoordinates(details.XFallBase, details.YFallBase);

            // The outer corners get a short horizontal stroke of ±extend pixels instead of a
            // continuation of the edge line.
            DrawExtendedPoint(g, penBestFitLinesLine, extend, p1);
            DrawExtendedLine(g, penBestFitLinesLine, extend, p1, p2);
            DrawExtendedLine(g, penBestFitLinesLine, extend, p2, p3);
            DrawExtendedLine(g, penBestFitLinesLine, extend, p3, p4);
            DrawExtendedPoint(g, penBestFitLinesLine, extend, p4);

            // Each circle is offset by half its size so it is centred on the corner. The integer
            // division 8 / 2 = 4.
            SafeDrawEllipse(g, penBestFitLinesMark, p1.X - m_symbolSize / 2, p1.Y - m_symbolSize / 2, m_symbolSize, m_symbolSize);
            SafeDrawEllipse(g, penBestFitLinesMark, p2.X - m_symbolSize / 2, p2.Y - m_symbolSize / 2, m_symbolSize, m_symbolSize);
            SafeDrawEllipse(g, penBestFitLinesMark, p3.X - m_symbolSize / 2, p3.Y - m_symbolSize / 2, m_symbolSize, m_symbolSize);
            SafeDrawEllipse(g, penBestFitLinesMark, p4.X - m_symbolSize / 2, p4.Y - m_symbolSize / 2, m_symbolSize, m_symbolSize);

            // For two-pulse measurements, the next pulse's rising edge is also drawn, if its own
            // lines are valid. Only its two rising-edge corners are used.
            if (twoPulses && details2 != null
                && ((PulseDetails)details2).LinesAndIntersectionsValid != PulseValueStatus.INVALID)
            {
                Point p5 = ct.MapWorldToClientCoordinates(((PulseDetails)details2).XBaseRise, ((PulseDetails)details2).YBaseRise);
                Point p6 = ct.MapWorldToClientCoordinates(((PulseDetails)details2).XRiseTop, ((PulseDetails)details2).YRiseTop);

                DrawExtendedPoint(g, penBestFitLinesLine, extend, p5);
                DrawExtendedPoint(g, penBestFitLinesLine, extend, p6);
                DrawExtendedLine(g, penBestFitLinesLine, extend, p5, p6);
                SafeDrawEllipse(g, penBestFitLinesMark, p5.X - m_symbolSize / 2, p5.Y - m_symbolSize / 2, m_symbolSize, m_symbolSize);
                SafeDrawEllipse(g, penBestFitLinesMark, p6.X - m_symbolSize / 2, p6.Y - m_symbolSize / 2, m_symbolSize, m_symbolSize);
            }
        }

        /// <summary>
        /// This overload has no pen, so the horizontal line is extended at both ends and drawn with
        /// the sub-line pen.
        /// </summary>
        private void DrawLevelLine(Graphics g, CoordinateTransform ct, Rectangle r, double wx1, double wx2, double wy)
        {
            DrawLine(g, ct, r, wx1, wy, wx2, wy);
        }

        /// <summary>
        /// Draw (wx1, wy1) to (wx2, wy2) with desired pen
        /// </summary>
        private void DrawLine(Graphics g, Pen pen, CoordinateTransform ct, Rectangle r, double wx1, double wy1, double wx2, double wy2)
        {
            // Both ends are mapped independently and joined as given, with no extension, unlike
            // the overload below.
            Point p1 = ct.MapWorldToClientCoordinates(wx1, wy1);
            Point p2 = ct.MapWorldToClientCoordinates(wx2, wy2);
            SafeDrawLine(g, pen, p1.X, p1.Y, p2.X, p2.Y);
        }

        /// <summary>
        /// Draw extended line from (wx1, wy1) to (wx2, wy2)
        /// </summary>
        private void DrawLine(Graphics g, CoordinateTransform ct, Rectangle r, double wx1, double wy1, double wx2, double wy2)
        {
            // The extension is recomputed from the rectangle on each call, so it scales with the
            // current plot size.
            int extend = (int)(Math.Min(r.Width, r.Height) * m_extendRatio);

            Point p1 = ct.MapWorldToClientCoordinates(wx1, wy1);
            Point p2 = ct.MapWorldToClientCoordinates(wx2, wy2);
            DrawExtendedLine(g, penSubLinesLine, extend, p1, p2);
        }

        private void DrawLevelArrow(Graphics g, CoordinateTransform ct, Rectangle r, double wx, double wy1, double wy2)
        {
            // The values are sorted, so argument order does not matter. The Up arrow always marks
            // the larger world value and the Down arrow the smaller.
            double y1 = Math.Min(wy1, wy2);
            double y2 = Math.Max(wy1, wy2);
            Point p1 = ct.MapWorldToClientCoordinates(wx, y1);
            Point p2 = ct.MapWorldToClientCoordinates(wx, y2);

            SafeDrawLine(g, penSubLinesLine, p2.X, p2.Y, p1.X, p1.Y);
            GraphicsHelper.DrawArrow(g, p2.X, p2.Y, GraphicsHelper.ArrowOrientation.Up, brushSubLinesArrows);
            GraphicsHelper.DrawArrow(g, p1.X, p1.Y, GraphicsHelper.ArrowOrientation.Down, brushSubLinesArrows);
        }

        private void DrawUpperLevelArrow(Graphics g, CoordinateTransform ct, Rectangle r, double wx, double wy)
        {
            Point p = ct.MapWorldToClientCoordinates(wx, wy); 
            // A 15-pixel tail runs from the point toward smaller screen y, and the arrowhead at
            // the point faces down.
            SafeDrawLine(g, penSubLinesLine, p.X, p.Y, p.X, p.Y - 15);
            GraphicsHelper.DrawArrow(g, p.X, p.Y, GraphicsHelper.ArrowOrientation.Down, brushSubLinesArrows);
        }

        private void DrawLowerLevelArrow(Graphics g, CoordinateTransform ct, Rectangle r, double wx, double wy)
        {
            Point p = ct.MapWorldToClientCoordinates(wx, wy);
            // This mirrors the upper arrow: the tail runs 15 pixels toward larger screen y, and
            // the head faces up.
            SafeDrawLine(g, penSubLinesLine, p.X, p.Y, p.X, p.Y + 15);
            GraphicsHelper.DrawArrow(g, p.X, p.Y, GraphicsHelper.ArrowOrientation.Up, brushSubLinesArrows);
        }

        /// <summary>
        /// Draw level line for pulse width (up to reference level fall)
        /// </summary>
        private void DrawTimingLine(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, double wx)
        {
            // Without valid reference levels, no timing lines or arrows are drawn. This silently
            // suppresses Width, Rise, Fall, RepInt, DutyPct, PkPower and PpPhase sub-lines.
            if (details.RefLevelsForPulseWidthValid == PulseValueStatus.INVALID)
            {
                return;
            }
            int extend = (int)(Math.Min(r.Width, r.Height) * m_extendRatio);

            // The vertical line runs from the zero level up to the pulse-width reference level,
            // and is extended beyond both ends.
            Point p1 = ct.MapWorldToClientCoordinates(wx, ZeroVoltsInPowerUnits());
            Point p2 = ct.MapWorldToClientCoordinates(wx, details.RefLevelForPulthWidthRise);
            DrawExtendedLine(g, penSubLinesLine, extend, p1, p2);
        }

        /// <summary>
        /// Draw timing arrow for pulse width covering rise and fall refernce level crossing time
        /// </summary>
        private void DrawTimingArrow(Graphics g, CoordinateTransform ct, Rectangle r, PulseDetails details, double wx1, double wx2)
        {
            if (details.RefLevelsForPulseWidthValid == PulseValueStatus.INVALID)
            {
                return;
            }
            // The x values are sorted, so the Left arrowhead always marks the earlier time and the
            // Right arrowhead the later one.
            double x1 = Math.Min(wx1, wx2);
            double x2 = Math.Max(wx1, wx2);
            // Both ends use the same reference level, so the arrow is horizontal at the height
            // where the timing lines stop.
            Point p1 = ct.MapWorldToClientCoordinates(x1, details.RefLevelForPulthWidthRise);
            Point p2 = ct.MapWorldToClientCoordinates(x2, details.RefLevelForPulthWidthRise);

            SafeDrawLine(g, penSubLinesLine, p1.X, p1.Y, p2.X, p2.Y);
            GraphicsHelper.DrawArrow(g, p1.X, p1.Y, GraphicsHelper.ArrowOrientation.Left, brushSubLinesArrows);
            GraphicsHelper.DrawArrow(g, p2.X, p2.Y, GraphicsHelper.ArrowOrientation.Right, brushSubLinesArrows);
        }

        /// <summary>
        /// Draw line of p1-p2 and extend segment outward pixel by pixel
        /// </summary>
        private void DrawExtendedLine(Graphics g, Pen pen, int extend, Point p1, Point p2)
        {
            Point ep1 = p1;
            Point ep2 = p2;
            // The extension follows the segment's direction: the unit vector is scaled by extend
            // and truncated to int. For p1 (0,0), p2 (30,40) and extend 15, the length is 50 and
            // ex, ey = 9, 12, giving ends at (-9,-12) and (39,52).
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            // For coincident points the length is 0. The extension ends then stay equal to p1 and
            // p2, which avoids dividing by zero, and the three segments collapse to points.
            if (0 < length)
            {
                int ex = (int)(extend * dx / length);
                int ey = (int)(extend * dy / length);
                ep1.X = p1.X - ex;
                ep1.Y = p1.Y - ey;
                ep2.X = p2.X + ex;
                ep2.Y = p2.Y + ey;
            }

            // The line is drawn as three pieces, so a failure in one piece does not stop the
            // others from being drawn.
            SafeDrawLine(g, pen, ep1.X, ep1.Y, p1.X, p1.Y);
            SafeDrawLine(g, pen, p1.X, p1.Y, p2.X, p2.Y);
            SafeDrawLine(g, pen, p2.X, p2.Y, ep2.X, ep2.Y);
        }

        /// <summary>
        /// Draw horizon line of p+-extend
        /// </summary>
        private void DrawExtendedPoint(Graphics g, Pen pen, int extend, Point p)
        {
            // Point is a struct, so changing the copies leaves p unchanged. The result is a
            // horizontal stroke 2 * extend wide, centred on p.
            Point p1 = p;
            Point p2 = p;
            p1.X = p.X - extend;
            p2.X = p.X + extend;

            SafeDrawLine(g, pen, p1.X, p1.Y, p.X, p.Y);
            SafeDrawLine(g, pen, p.X, p.Y, p2.X, p2.Y);
        }

        private void SafeFillPolygon(Graphics g, Brush brush, Point[] points)
        {
            try
            {
                // Any exception from filling is discarded, so a bad polygon cannot abort the
                // paint.
                g.FillPolygon(brush, points);
            }
            catch (Exception)
            {
            }
        }

        private void SafeDrawLine(Graphics g, Pen pen, int x1, int y1, int x2, int y2)
        {
            try
            {
                // Any exception from GDI+ for this line is discarded, so one failed segment does
                // not stop the rest of the overlay.
                g.DrawLine(pen, x1, y1, x2, y2);
            }
            catch (Exception)
            {
            }
        }

        private void SafeDrawEllipse(Graphics g, Pen pen, int x, int y, int width, int height)
        {
            try
            {
                // Like SafeDrawLine, failures are discarded so the remaining marks are still
                // drawn.
                g.DrawEllipse(pen, x, y, width, height);
            }
            catch (Exception)
            {
            }
        }

        // events

        private void ShowPoints_ValueChanged(object sender, EventArgs e)
        {
            // A redraw is requested only once results exist, because Draw would return immediately
            // without them.
            if (m_results == null)
                return;

            RequestRedraw();
        }

        private void OnPowerUnitsChanged(object sender, EventArgs e)
        {
            // The parameter is mapped to display units, but no redraw is requested here. The new
            // units take effect on the next Draw.
            m_powerUnits = PowerUnitsFormatHelper.LookupDisplayUnits(m_parameters.PowerUnits.Value);
        }

        // helpers

        private double ZeroVoltsInPowerUnits()
        { 
            // 0 W is converted into the current display units, and the decimal result is cast to
            // double for use as a world y value.
            return (double)AmplitudeConverter.convert(0.0m, UnitsType.W, m_powerUnits);
        }
    }
}
