using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Deprecated: Use IAnalysisParameters WaitForStop
    /// Utility class used by all products to wait for horizontal (acquisition rate conscious)
    /// data to come to a stop in either live or run.  This class does not deal with vertical 
    /// (results rate conscious) data.  Waiting for acquired data to stop means waiting for the 
    /// analysis consumed data to stop arriving in the pipeline.  This class accomplishes this by 
    /// looping for available consumed data while remaining responsive and that time is not 
    /// exceeded.
    /// </summary>
    public class StopWaiter : RemotableObject
    {

        /// <summary>
        /// This class provides the ability to perform an abort/stop and return true when the 
        /// analysis system has acquired data.  
        /// It is not guaranteed to be called on the same thread as used to create
        /// the service model.
        /// </summary>
        /// <param name="analysisParameters">The analysis parameters that the client wishes to 
        /// sample up to the stop event.  Note: There are other ways to get analysis parameters,
        /// please see <see>ActiveAnalysisHelper.GetActiveAnalysisParameters()</see>
        /// </param>
        /// <param name="timeoutMs">The time in milliseconds to wait for a final collection at the
        /// stop to finish.  This time should be longer than the acquisition time and processing
        /// time if there is any.</param>
        /// <param name="singleShot">If this parameter is set to true, the FreeRun mode will be 
        /// set off, so that angular brackets return to single shot mode. This is true for 
        /// intra-timeblock and requires angular brackets return, whereas some clients may
        /// wish to keep triggering.</param>
        /// <param name="preAbortRunState">Out: returns the run state prior to abort</param>
        /// <returns>whether the stop was achieved within the designated timeout.</returns>
        public bool AbortAndWaitForStop(IAnalysisParameters analysisParameters, int timeoutMs,
            bool singleShot, out bool preAbortRunState)
        {
            bool returnVal = false;
            // The run state is sampled before aborting, because abort changes it.
            preAbortRunState = analysisParameters.Run.Value;
            // Get and hold the stop collection index (when the abort occurs)
            analysisParameters.Abort.Value = true;
            // The loops needs to wait for collection to finish - 
            // In single-shot mode (collection) we set free run off 
            // so that we end up where we are supposed to be 
            // as opposed to immediately restarting and possibly 
            // changing this index (a lot easier to code).
            if (singleShot)
            {
                analysisParameters.FreeRun.Value = false;
            }
            // The run state read before the abort picks the initial 30 ms delay: none when the
            // analysis was not running.
            returnVal = WaitForStop(analysisParameters, timeoutMs, preAbortRunState);
            return returnVal;
        }

        /// <summary>
        /// This class provides the ability to perform an abort/stop and wait for the analysis
        /// to stop acquiring/running.  It is not guaranteed to be called on the same thread as 
        /// used to create the service model, however, it is the client's responsibility to
        /// ensure the correct thread though DoEvents or whatever.
        /// </summary>
        /// <param name="analysisParameters">The analysis parameters to sample.  
        /// Note: There are other ways to get analysis parameters, please see <see>
        /// ActiveAnalysisHelper.GetActiveAnalysisParameters</see>
        /// </param>
        /// <param name="timeoutMs">The time in milliseconds to wait for a final collection 
        /// at the stop to finish.</param>
        /// <param name="singleShot">If this parameter is set to true, the FreeRun mode will be 
        /// set off, so that angular brackets return to single shot mode.  
        /// Please see <see>AbortAndWaitForStop(IAnalysisParameters analysisParameters, 
        /// int timeoutMs,bool singleShot, out bool preAbortRunState)</see>
        /// </param>
        /// <returns>whether the stop was achieved within the designated timeout.</returns>
        public bool AbortAndWaitForStop(IAnalysisParameters analysisParameters, int timeoutMs,
            bool singleShot)
        {
            bool preAbortRunState;
            return AbortAndWaitForStop(analysisParameters, timeoutMs, singleShot, out preAbortRunState);
        }

        /// <summary>
        /// The timeout is split across this many passes. For example, 900 ms gives 300 ms per pass.
        /// </summary>
        private const int LOOP_COUNT_MAX = 3;

        public StopWaiter() : base() { }

        /// <summary>
        /// Wait for analysis to stop acquiring/running
        /// Note: This function doesn't set run to off, so that should have been done before calling.
        /// Note: It isn't recommended that this method is called from client code unless the client
        /// is also disabling user input as significant flickering can result.
        /// </summary>
        /// <param name="analysisParameters">Analysis parameters to sample</param>
        /// <param name="timeoutMs">The time in milliseconds to wait for a final collection 
        /// at the stop to finish.</param>
        /// <returns>true if a stop (push of stop button) was successful, false otherwise</returns>
        public bool WaitForStop(IAnalysisParameters analysisParameters, int timeoutMs)
        {
            return WaitForStop(analysisParameters, timeoutMs, true);
        }

        /// <summary>
        /// Wait for analysis to stop.  It isn't normally recommended that a client
        /// call this method but there are some reasons for doing so in a SA-specific
        /// situation.
        /// Note: This function doesn't set run to off, so that should have been done before calling.
        /// Note: It isn't recommended that this method is called from client code unless the client
        /// is also disabling user input as significant flickering can result.
        /// </summary>
        /// <param name="analysisParameters">Analysis parameters to sample</param>
        /// <param name="timeoutMs">The time in milliseconds to wait for a final collection 
        /// at the stop to finish.</param>
        /// <param name="runState">The run state that is asserted</param>
        /// <returns>true if a stop (abort) was successful, false otherwise</returns>
        public bool WaitForStop(IAnalysisParameters analysisParameters, int timeoutMs, bool runState)
        {
            bool returnVal = false;
            // The start time is reset after each pass, so every pass gets its own slice.
            DateTime then = DateTime.Now;
            // Slight delay to let acquisition stop (added)
            if (runState)
            {
                System.Threading.Thread.Sleep(30);
            }

            // Loop count maximum reduces flickering for test_acquire_screenshot.rb            
            for (int loopCount = 0; loopCount < LOOP_COUNT_MAX && !returnVal; loopCount++)
            {
                // Messages are pumped while waiting, so UI events, including re-entrant ones, run
                // inside this loop.
                while (!AnalysisStopped(analysisParameters))
                {
                    if (DoEventsTimeout(then, timeoutMs / LOOP_COUNT_MAX))
                    {
                        break;
                    }
                }
                // Stopped is read again, so a slice that times out on its last check can still
                // report success.
                returnVal = AnalysisStopped(analysisParameters);
                then = DateTime.Now;
            }
            return returnVal;
        }

        /// <summary>
        /// Wait for analysis to stop acquiring/running.
        /// Note: This function doesn't set run to off, so that should have been done before calling.
        /// </summary>
        /// <returns>true if a stop (abort) was successful, false otherwise</returns>
        private bool AnalysisStopped(IAnalysisParameters analysisParameters)
        {
            bool allStopped = true;

            // Loop through the consumed parameters
            IResultsCollectionParameter[] consumedParameters = analysisParameters.ResultsConsumedParameters;
            // No producers, or none available, counts as stopped.
            for (int index = 0; index < consumedParameters.Length; ++index)
            {
                // check if producer is available
                // check if producer stopped
                if (consumedParameters[index].ProducerAvailable && !consumedParameters[index].ProducerStopped)
                {
                    allStopped = false;
                    break;
                }
            }
            return allStopped;
        }

        /// <summary>
        /// Clients were using <see cref="System.Windows.Forms.Application.DoEvents()"/> to 
        /// service messages in the message queue.
        /// However, our addition of the <see cref="System.Threading.Thread.Sleep(Int32)"/> listed
        /// as the second method below has some advantages over DoEvents() which is why it was added
        /// to this class.  Some of the advantageous are...  It will help read more updated state.  
        /// Also, the time between checks of general state will be greater helping to avoid a tight 
        /// running loop (which could slow down a measurement depending on resource or estimated 
        /// complexity competition).
        /// </summary>
        private bool DoEventsTimeout(DateTime then, int timeOut)
        {
            bool retVal = false;
            // To clear pending messages before doing another check
            System.Windows.Forms.Application.DoEvents();

            // In order to hold things up a bit between checks.  This gives more real time value
            // readings
            System.Threading.Thread.Sleep(30);
            // The comparison uses wall-clock time, so a clock change during the wait shortens or
            // stretches it.
            if (DateTime.Now.Subtract(then).TotalMilliseconds > timeOut)
            {
                retVal = true;
            }
            return retVal;
        }
    }
}
