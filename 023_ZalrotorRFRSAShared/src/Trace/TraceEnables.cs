/*
 * Provides debug tracing per subsystem, each class owning its own static TraceSwitch and a Trace
 * method that routes a message by that switch's current level. The level is tested for equality,
 * not as a threshold: Error sends the text to System.Diagnostics.Trace listeners, Warning passes
 * it to DebugFile.dfile.Write, and Off, Info or Verbose write nothing. SetTraceLevel changes a
 * switch at run time; until then it has whatever level configuration gives its name. Every Trace
 * method except AcqPerformance's is marked Conditional("DEBUG"), so calls to them are dropped from
 * callers built without DEBUG.
 */
using System;
using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared.Trace
{
    //=================================================================
    /// <summary>
    /// AnalysisChainAddRemove routines are defined here.
    /// </summary>
    public class AnalysisChainAddRemove
    {
        /// <summary>
        /// The first argument is the switch name that configuration uses to set the initial level;
        /// the second is only a description. Being static, one level is shared by every caller of
        /// this class.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "AnalysisChainsAddRemove",
            "DebugFile tracing of add/remove of analysis chains");

        /// <summary>
        /// The int is cast straight to TraceLevel, where 0 is Off, 1 Error, 2 Warning, 3 Info and 4
        /// Verbose; TraceSwitch rejects values outside that range with an ArgumentException.
        /// </summary>
        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        /// <summary>
        /// Calls are removed when the calling code is compiled without DEBUG, so msg and the id are
        /// not even evaluated there; the method body itself is still compiled.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Trace(string msg, Identifier analysisId)
        {
            // A null id becomes Identifier.Empty so ToString below can be called; output is always
            // msg, a comma and a space, then the id.
            if (analysisId == null)
                analysisId = Identifier.Empty;

            // Exactly level 1 reaches Trace.WriteLine, which hands one line per call to whatever
            // listeners are attached.
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg + ", " + analysisId.ToString());
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                // Exactly level 2 reaches the debug file; setting Verbose does not fall through to
                // either branch, so it logs nothing.
                DebugFile.dfile.Write(msg + ", " + analysisId.ToString());
            }
        }
    }
    //=================================================================
    /// <summary>
    /// StateMachineTrace routines are defined here.
    /// </summary>
    public class StateMachineTrace
    {
        /// <summary>
        /// Has its own switch name, so state machine tracing is switched apart from add/remove
        /// tracing although both format messages the same way.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "AnalysisStateMachine",
            "Tracing of analysis state machine");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        /// <summary>
        /// Builds the same "msg, id" text as AnalysisChainAddRemove.Trace and differs from it only
        /// in the switch it consults.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Trace(string msg, Identifier analysisId)
        {
            if (analysisId == null)
                analysisId = Identifier.Empty;

            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg + ", " + analysisId.ToString());
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg + ", " + analysisId.ToString());
            }
        }
    }
    //=================================================================
    /// <summary>
    /// LowLevelStateMachineTrace routines are defined here.
    /// </summary>
    public class LowLevelStateMachineTrace
    {
        /// <summary>
        /// Kept on a switch separate from StateMachineTrace, so fine-grained detail can stay off
        /// while the coarser state machine trace is on.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "LowLevelAnalysisStateMachine",
            "LowLevel tracing of analysis state machine");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        /// <summary>
        /// Unlike the two classes above it takes no analysis id, so msg is written exactly as given
        /// with nothing appended.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                // The bare message goes to the debug file with no id appended.
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// AnalysisConnectAcqSource routines are defined here.
    /// </summary>
    public class AnalysisConnectAcqSource
    {
        /// <summary>
        /// Switch name and class name match here; configuration keys on the name given to the
        /// switch, not the class.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "AnalysisConnectAcqSource",
            "Tracing of analysis connection to acquisition source");

        /// <summary>
        /// Changes only this class's switch; every other class in this namespace keeps its own
        /// level.
        /// </summary>
        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// AcqSource routines are defined here.
    /// </summary>
    public class AcqSource
    {
        /// <summary>
        /// Static initialisation creates this switch on first use of the class, and its level then
        /// persists for the life of the process.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "AcqSource",
            "Tracing of acquisition sources");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// SourceDriver routines are defined here.
    /// </summary>
    public class SourceDriver
    {
        /// <summary>
        /// The source driver trace has its own level, independent of the acquisition source trace
        /// above.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "SourceDriver",
            "Tracing of Source Drivers");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// AcqSourceSteering routines are defined here.
    /// </summary>
    public class AcqSourceSteering
    {
        /// <summary>
        /// Two strings name the switch: the first is the configuration key, the second only a
        /// description.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "AcqSourceSteering",
            "Tracing of source steering");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// SrcStateMachine routines are defined here.
    /// </summary>
    public class SrcStateMachine
    {
        /// <summary>
        /// Configured under SrcStateMachine, which is separate from the analysis state machine
        /// switches earlier in the file.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "SrcStateMachine",
            "Tracing of SrcStateMachine");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// Normalization routines are defined here.
    /// </summary>
    public class Normalization
    {
        /// <summary>
        /// Normalization tracing stays silent until its level is set to 1 or 2.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "Normalization",
            "Tracing of Normalization");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// CalibrationApp routines are defined here.
    /// </summary>
    public class CalibrationApp
    {
        /// <summary>
        /// The switch is named CalibrationAnalysis although the class is CalibrationApp;
        /// configuration has to use the switch name.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "CalibrationAnalysis",
            "Tracing of Calibration Analysis");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// CalibrationConstant routines are defined here.
    /// </summary>
    public class CalibrationConstant
    {
        /// <summary>
        /// Calibration constant tracing is switched independently of CalibrationApp's switch.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "CalibrationConstant",
            "Tracing of Calibration Constants");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }
    //=================================================================
    /// <summary>
    /// GPIBCommands routines are defined here.
    /// </summary>
    public class GPIBCommands
    {
        /// <summary>
        /// Messages are passed through unchanged, so any command text the caller includes appears
        /// verbatim.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "GPIBCommands",
            "Tracing of GPIB Commands");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }

    //=================================================================
    /// <summary>
    /// Spectrogram Analysis Trace routines are defined here.
    /// </summary>
    public class Spectrogram
    {
        /// <summary>
        /// Switch name matches the class name Spectrogram.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "Spectrogram",
            "Tracing of Spectrogram");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }


        /// <summary>
        /// Like the others it is Conditional, so callers built without DEBUG produce no spectrogram
        /// trace at any switch level.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }

    //=================================================================
    /// <summary>
    /// Span Accomodation Trace routines are defined here.
    /// </summary>
    public class SpanAccomodationTrace
    {
        /// <summary>
        /// Configured as SpanAccomodation, without the Trace suffix of the class name.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "SpanAccomodation",
            "Tracing of SpanAccomodation");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }


        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }

        //=================================================================
    /// <summary>
    /// Search System Trace routines are defined here.
    /// </summary>
    public class SearchSystemTrace
    {
        /// <summary>
        /// Configured under the short name Search, not the class name.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "Search",
            "Tracing of Search System");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }


        [Conditional("DEBUG")]
        public static void Trace(string msg)
        {
            // Same routing as every class above: level 1 to Trace listeners, level 2 to the debug
            // file.
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                DebugFile.dfile.Write(msg);
            }
        }
    }

    /// <summary>
    /// AcqPerformance routines are defined here.
    /// </summary>
    public class AcqPerformance
    {
        /// <summary>
        /// Its level can be set through SetTraceLevel below like any other, but it matters more
        /// here because the Trace method is also compiled into non-DEBUG builds.
        /// </summary>
        private static TraceSwitch s_traceSwitch = new TraceSwitch(
            "AcqPerformance",
            "Tracing of Acquisition Performance");

        public static void SetTraceLevel(int level)
        {
            s_traceSwitch.Level = (TraceLevel)level;
        }

        /// <summary>
        /// No Conditional attribute, so callers always keep these calls and the switch is tested on
        /// every call; only a level other than 1 or 2 keeps it silent.
        /// </summary>
        public static void Trace(string msg)
        {
            if (s_traceSwitch.Level == TraceLevel.Error)
            {
                System.Diagnostics.Trace.WriteLine(msg);
            }
            else if (s_traceSwitch.Level == TraceLevel.Warning)
            {
                // Performance messages go to the debug file when the level is exactly Warning.
                DebugFile.dfile.Write(msg);
            }
        }
    }
}
