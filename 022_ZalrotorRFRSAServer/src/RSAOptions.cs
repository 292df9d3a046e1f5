using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Class <c>RSAOptions</c> contains the set of options available for configuration of the instrument.
    /// </summary>
    public class RSAOptions : RemotableObject, IRSAOptions, IDisposable
    {
        #region Constructor / Destructor

        /// <summary>
        /// Calibration, debugging and startup alignment settings are read from the command line and
        /// registry as the fields are built, so they are fixed for the life of this object.
        /// </summary>
        public RSAOptions(IEnabledOptions options, IAllOptions allOptions)
        {
            Initialize(options, allOptions);
        }

        #endregion

        #region Public interface

        /// <summary>
        /// The calibration option.
        /// </summary>
        public IOptionalAnalysis Calibration
        {
            get
            {
                return m_cal;
            }
        }

        /// <summary>
        /// The diagnostics option.
        /// </summary>
        public IOptionalAnalysis Diagnostics
        {
            get
            {
                return m_diag;
            }
        }

        /// <summary>
        /// Gets the enabled options available on the instrument.
        /// </summary>
        public IEnabledOptions EnabledOptions
        {
            get
            {
                return m_options;
            }
        }

        /// <summary>
        /// Gets all the options available on the instrument.
        /// </summary>
        public IAllOptions AllOptions
        {
            get
            {
                return m_allOptions;
            }
        }

        /// <summary>
        /// Set to <c>true</c> to enable debugging tools, <c>false</c> to disable debugging tools.
        /// </summary>
        public bool DebuggingEnabled
        {
            get
            {
                return m_debug.Enabled;
            }
        }

        /// <summary>
        /// Determines whether to disable startup alignments, <c>true</c> to disable alignments, <c>false</c> to enable the alignment subsystem.
        /// </summary>
        public bool StartupAlignmentDisable
        {
            get
            {
                // Inverted because StartupAlignment reports whether alignments run, while this
                // property reports whether they are turned off.
                return !m_startupAlignments.Enabled;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Frees memory held by object.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Only the enabled options object is disposed; the all-options object is left to its
            // owner.
            if (m_options != null)
                ((IDisposable)m_options).Dispose();
        }

        #endregion

        #region Private state

        private IEnabledOptions m_options;
        private IAllOptions m_allOptions;
        private CalibrationOption m_cal = new CalibrationOption();
        private DiagnosticsOption m_diag = new DiagnosticsOption();
        private Debugging m_debug = new Debugging();
        private StartupAlignment m_startupAlignments = new StartupAlignment();

        #endregion  

        #region Private operations

        /// <summary>
        /// Initialize internal data.
        /// </summary>
        private void Initialize(IEnabledOptions options, IAllOptions allOptions)
        {
            m_options = options;
            m_allOptions = allOptions;
        }

        #endregion
    }

    [Serializable]
    public class CalibrationOption : IOptionalAnalysis
    {
        public CalibrationOption()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            // Starts at 1 because element 0 is the program path; this switch is matched
            // case-sensitively, unlike /DEBUG and /NOCAL.
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "/BeltaraCal")
                {
                    m_enabled = true;
                    break;
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
        }
        
        public string AnalysisType
        {
            get
            {
                return "Calibration";
            }
        }

        private bool m_enabled = false;
    }

    [Serializable]
    public class DiagnosticsOption : IOptionalAnalysis
    {
        public DiagnosticsOption()
        {
        }


        /// <summary>
        /// Set to <c>true</c> to enable the diagnostics option,
        /// <c>false</c> to disable the diagnostics option.
        /// </summary>
        public bool Enabled
        {
            get
            {
                bool enabled = false;
                // Worked out on every read from the analyses available now, so the value can
                // change while the program runs.
                IAnalysisMeasurementsInformation[] available = RSASystem.System.Analyses.AvailableAnalyses;
                if (available != null)
                {
                    foreach (IAnalysisMeasurementsInformation ami in available)
                    {
                        if (ami.AnalysisType == AnalysisType)
                        {
                            enabled = true;
                            break;
                        }
                    }
                }

                return enabled;
            }
        }


        public string AnalysisType
        {
            get { return "Diagnostics"; }
        }
    }

    class Debugging
    {
        public Debugging()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {

                // Matched without regard to case, so /debug and /Debug also enable debugging.
                if (args[i].ToUpper() == "/DEBUG")
                {
                    m_enabled = true;
                    break;
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
        }

        private bool m_enabled = false;
    }

    class StartupAlignment
    {
        public StartupAlignment()
        {
            // disable startup alignments if RF Prism Test is enabled
            if (StartupRTC.Enabled)
            {
                m_enabled = false;
                return;
            }

            // otherwise, look for the /NOCAL command-line argument
            string[] args = System.Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; i++)
            {

                if (args[i].ToUpper() == "/NOCAL")
                {
                    m_enabled = false;
                    return;
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
        }

        private bool m_enabled = true;
    }
}
