using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The horizontal window of a log frequency display. Zooming and panning a log axis works on
    /// decades, so the window has its own offset (log10 of the display start) and scale (decades
    /// from display start to display stop). The two are kept in agreement with the display start
    /// and stop cells: a change of either pair recomputes the other.
    /// </summary>
    public class LogFrequencyAxisWindow : IDisposable
    {
        #region Private fields
        private NumericCell m_dispStart;
        private NumericCell m_dispStop;
        private NumericCell m_logOffset;
        private NumericCell m_logScale;
        private AxisWindow m_axisWindow;
        #endregion

        #region Construction
        /// <summary>
        /// The zoomed state stays with the owner, which asks IsZoomInitiator whether a change came
        /// from this window.
        /// </summary>
        public LogFrequencyAxisWindow(InstrumentStateDatabase db, NumericCell dispStart, NumericCell dispStop,
            BooleanCell zoomed, BooleanCell resetScale)
        {
            m_dispStart = dispStart;
            m_dispStop = dispStop;

            m_logOffset = new NumericCell(db, "logFreqOffset", (decimal)Log(dispStart.Value), (decimal)Log(dispStart.Value), 6);
            m_logOffset.Savable = false;
            m_logOffset.Defaultable = false;
            m_logOffset.Touchable = false;

            m_logScale = new NumericCell(db, "logFreqScale", (decimal)(Log(dispStop.Value) - Log(dispStart.Value)),
                (decimal)(Log(dispStop.Value) - Log(dispStart.Value)), 6);
            m_logScale.Savable = false;
            m_logScale.Defaultable = false;
            m_logScale.Touchable = false;

            // One update function serves both directions; it depends on its own pair as well as on
            // the display start and stop.
            m_logOffset.UpdateFunction = UpdateWindow;
            m_logOffset.MakeDependentOn(m_logOffset);
            m_logOffset.MakeDependentOn(m_logScale);
            m_logOffset.MakeDependentOn(m_dispStart);
            m_logOffset.MakeDependentOn(m_dispStop);

            m_axisWindow = new AxisWindow(m_logOffset, m_logScale, OffsetMode.Beginning, resetScale);
        }
        #endregion

        #region Public properties and methods
        public IAxisWindow AxisWindow
        {
            get { return m_axisWindow; }
        }

        /// <summary>
        /// True when a change was started from this window's offset or scale.
        /// </summary>
        public bool IsZoomInitiator(Cell cell)
        {
            return cell != null && (cell == m_logOffset || cell == m_logScale);
        }

        public void Dispose()
        {
            m_axisWindow.Dispose();
            m_logOffset.Dispose();
            m_logScale.Dispose();
        }
        #endregion

        #region Private methods
        private void UpdateWindow(Cell cell)
        {
            InstrumentStateDatabase db = m_logOffset.ISDB;
            if (IsZoomInitiator(db.TransactionInitiator))
            {
                if (db.CellChangeReasonIncludes(m_logOffset, ChangeReason.ValueChanged) ||
                    db.CellChangeReasonIncludes(m_logScale, ChangeReason.ValueChanged))
                {
                    // The window was zoomed or panned: start and stop follow it.
                    double offset = m_logOffset.Value;
                    double scale = m_logScale.Value;
                    m_dispStart.Value = Math.Pow(10, offset);
                    m_dispStop.Value = Math.Pow(10, offset + scale);
                }
            }
            else if (db.CellChangeReasonIncludes(m_dispStart, ChangeReason.ValueChanged) ||
                db.CellChangeReasonIncludes(m_dispStop, ChangeReason.ValueChanged))
            {
                double start = Log(m_dispStart.Value);
                double stop = Log(m_dispStop.Value);
                m_logOffset.InternalSetValue(start);
                m_logScale.InternalSetValue(stop - start);
            }
        }

        /// <summary>
        /// A log axis starts at 1 Hz at the lowest.
        /// </summary>
        private static double Log(double frequency)
        {
            return Math.Log10(Math.Max(frequency, 1.0));
        }
        #endregion
    }
}
