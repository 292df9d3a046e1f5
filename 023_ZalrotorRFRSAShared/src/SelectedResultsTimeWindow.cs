using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A class containing information about how to notify the analysis_parameter object
    /// of requests to change the current effective time duration of the selected results.
    /// It abstracts how the measurement views can defer this information to determine how
    /// to set those values for the analysis chain.
    /// </summary>
    public class SelectedResultsTimeWindow : IDisposable
    {
        /// <summary>
        /// Every dependency is checked for null; if any is missing, nothing is subscribed and the
        /// window never writes a value.
        /// </summary>
        public SelectedResultsTimeWindow(IRSASystem system, IMeasurement meas, string measViewIdentifier)
        {
            m_measurement = meas;
            if (meas != null && meas.Analysis != null && meas.Analysis.SystemParameters != null)
            {
                m_systemParameters = meas.Analysis.SystemParameters as Zalrotor.RF.Lancer.ILancerAnalysisParameters;
                if (system != null)
                {
                    m_chain = system.AnalysisChains.GetAnalysisChain(meas.Analysis.ID);
                    if (m_chain != null)
                    {
                        m_measViewId = measViewIdentifier;

                        // The chain is cast to IDisposed2 for the notify helper; a chain of
                        // another type throws here.
                        m_notifyHelper2.Add((IDisposed2)m_chain, "RequestedPrimaryMeasurementViewChanged",
                            OnRequestedPrimaryMeasurementChanged, true);
                        m_notifyHelper2.Initialize();
                    }
                }
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            m_notifyHelper.Dispose();
            m_notifyHelper2.Dispose();
            // This flag stops primary-change events that are still in flight from acting after
            // disposal.
            m_disposed = true;
        }
        #endregion

        /// <summary>
        /// Sets the selected results for this measurement view to respond to timeSpan changes.
        /// </summary>
        /// <param name="selectedResult">specifies the selected results parameter that may have its
        /// TimeSpan attribute changed.</param>
        /// <remarks>This function is used by derived measurement views to specify how this
        /// object will provide the time window setting request for its control.</remarks>
        public void SetSelectedResults(IResult selectedResult)
        {
            // Only one result is tracked at a time, so earlier subscriptions are removed before
            // the new one is added.
            m_notifyHelper.RemoveAll();
            m_result = selectedResult;
            m_notifyHelper.Add((IDisposed2)selectedResult, "TimeSpanChanged", OnResultsChanged, true);
            m_notifyHelper.Initialize();
       }

        /// <summary>
        /// Sets the results time window for the measurement.
        /// 
        /// Warning: Don't use this method together with SetSelectedResults because they are mutualy exclusive.  SetSelectedResults
        /// is asynchronous, this method is synchronous, and the two methods are competing for control of the ResultsTimeWindow.
        /// </summary>
        public void SetSelectedResultsTimeWindow(double start, double length)
        {
            // A zero or negative length means Invalid, which clears the window rather than setting
            // an empty one.
            if (length <= 0)
            {
                m_timeWindow = Zalrotor.RF.Lancer.TimeWindow.Invalid;
            }
            else
            {
                m_timeWindow.Start = start;
                m_timeWindow.Length = length;
            }
            SetResultsTimeWindow();
        }
        /// <summary>
        /// Respond to changes in the selected results.
        /// </summary>
        private void OnResultsChanged(object sender, EventArgs e)
        {
            // This applies the same length rule as SetSelectedResultsTimeWindow, so both paths
            // agree on what is invalid.
            if (m_result.TimeSpan.Length <= 0)
            {
                m_timeWindow = Zalrotor.RF.Lancer.TimeWindow.Invalid;
            }
            else
            {
                m_timeWindow.Start = m_result.TimeSpan.Start;
                m_timeWindow.Length = m_result.TimeSpan.Length;
            }
            SetResultsTimeWindow();
        }

        /// <summary>
        /// Respond to when this table is chosen to primary measurement.
        /// </summary>
        private void OnRequestedPrimaryMeasurementChanged(object sender, EventArgs e)
        {
            if (m_chain != null && !m_disposed)
            {
                // If it was just selected as the primary measurement, set the measurement time interval.
                m_selected = m_chain.RequestedPrimaryMeasurementView == m_measViewId;
                SetResultsTimeWindow();
            }
        }

        /// <summary>
        /// Set the results time window range so that the measurement that this measurement view is
        /// assigned to process is set to this specified timeWindow.
        /// </summary>
        private void SetResultsTimeWindow()
        {
            // Only set the measurement's TimeWindow if it is the chain's primary measurement
            if (m_selected)
            {
                // Writes happen only while selected; the stored window is reapplied whenever
                // selection turns on.
                m_systemParameters.AnalysisTiming.PrimaryMeasurementResultsTimeWindow.Value = m_timeWindow;
            }
        }

        // reponds to changs to the results time span
        private Shared.IsdbNotifyHelper m_notifyHelper = new Shared.IsdbNotifyHelper();
        // responds to chagnes to which of the measurement view tables is primary.
        private Shared.IsdbNotifyHelper m_notifyHelper2 = new Shared.IsdbNotifyHelper();
        // the last selected results.
        private IResult m_result;
        // the current time window
        private Zalrotor.RF.Lancer.TimeWindow m_timeWindow = Zalrotor.RF.Lancer.TimeWindow.Invalid;
        // the analysis chain parameters for setting the time window
        private IAnalysisChainParameter m_chain;
        // the parent analysis measurement
        private IMeasurement m_measurement;
        // the results analysis system parameters for setting the time window
        private Zalrotor.RF.Lancer.ILancerAnalysisParameters m_systemParameters;

        private string m_measViewId = string.Empty;
        private bool m_selected;
        private bool m_disposed;
    }
}
