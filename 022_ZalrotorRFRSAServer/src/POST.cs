/*
 * Two startup subsystems run power-on self tests and then open diagnostic analysis chains.
 * POSTSubsystem, at creation order 999, runs RunPOST for each available analysis flagged for
 * diagnostics. It records every failing type in a static list and marks source diagnostics
 * complete only if none failed. StartDiagnosticsSubsystem, at 1000, requests one RTC chain when an
 * RTC name is set, or else one POST chain per recorded failure.
 */
using System;
using System.Collections;
using System.Drawing.Imaging;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Options;

namespace Zalrotor.RF.RSA.Server
{
    public class POSTSubsystem : IRSASubsystem
    {
        /// <summary>
        /// Static, so StartDiagnosticsSubsystem can read it without a POSTSubsystem instance;
        /// nothing here clears it, so a second startup in one process keeps earlier failures.
        /// </summary>
        private static ArrayList s_failedPOST = new ArrayList();

        public int CreationOrder
        {
            get 
            { 
                return 999;
            }
        }

        public bool Shutdown(IRSASystem system)
        {
            return true;
        }

        public string Name
        {
            get
            {
                return "POST";
            }
        }

        /// <summary>
        /// Returns true even when tests fail; failures show only in the static list and in the
        /// Complete state being withheld.
        /// </summary>
        public bool Startup(IRSASystem system)
        {
            IAnalysisInformation[] analyses = system.Analyses.AvailableAnalyses;

            bool allPassed = true;
            foreach (IAnalysisInformation analysis in analyses)
            {
                if(analysis.Diagnostics)
                {
                    if(false == system.Analyses.RunPOST(analysis.AnalysisType))
                    {
                        allPassed = false;
                        LogPOSTFailed(analysis.AnalysisType);
                    }
                }
            }

            if(allPassed)
            {
                // The as-cast yields null when the sources object lacks the internal interface,
                // and then no state is set.
                IAcquisitionSourcePluginsInternal src = system.Sources as IAcquisitionSourcePluginsInternal;

                if(src != null)
                {
                    src.SetDiagnosticsState(DiagnosticsState.Complete);
                }
            }

            return true;
        }

        public bool StartupCompleted
        {
            get 
            { 
                return true; 
            }
        }

        public event EventHandler StartupCompletedChanged;

        public static ArrayList POSTFailedAnalysisTypes
        {
            get
            {
                return s_failedPOST;
            }
        }

        private void LogPOSTFailed(string analysisType)
        {
            s_failedPOST.Add(analysisType);
        }
    }

    public class StartDiagnosticsSubsystem : IRSASubsystem
    {
        public int CreationOrder 
        {
            get 
            { 
                return 1000;  //run it last
            }
        }

        public bool Shutdown(IRSASystem system)
        {
            return true;
        }

        public string Name
        {
            get
            {
                return "StartDiagnostics";
            }
        }

        public bool Startup(IRSASystem system)
        {
            string destination = StartRTC();
            // A set RTC name replaces the POST chains: two failed types plus an RTC name give one
            // chain.
            if((destination != null) && (destination != String.Empty))
            {
                system.AnalysisChains.RequestAddAnalysisChain(Identifier.NewIdentifier(), destination, "RTC", null);
            }
            else
            {
                // Add a chain for each analysis that failed POST
                foreach(string failedAnalysis in POSTSubsystem.POSTFailedAnalysisTypes)
                {
                    system.AnalysisChains.RequestAddAnalysisChain(Identifier.NewIdentifier(), failedAnalysis, "POST", null);
                }
            }
            return true;
        }

        public bool StartupCompleted
        {
            get 
            { 
                return true; 
            }
        }

        public event EventHandler StartupCompletedChanged;

        private string StartRTC()
        {
            return StartupRTC.Name;
        }
    }
}
