/*
 * Calls SCPI handler wrappers looked up by number on Module1, using native command structures the
 * test allocates. It checks the settings they change, the answers they return and the errors they
 * report. Command owns one set of structures per call, fills its input list with DTOs through
 * ScpiCore, and invokes a set or query wrapper through a delegate. Most tests hand the running
 * system to CABase first and clear it in finally, restoring any setting they changed. The last two
 * tests do not set a system.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Stinger.Tests.Start;

namespace Stinger.Tests.Remote
{
    /// <summary>SCPI handlers called through Module1's Func_gpibBasicCmds_ wrappers, with the command
    /// core's structures as the parser hands them over.</summary>
    [Collection("Scope")]
    public unsafe class ScpiHandlerTests : IClassFixture<RunningSystem>
    {
        private readonly RunningSystem running;

        public ScpiHandlerTests(RunningSystem running)
        {
            this.running = running;
        }

        /// <summary>
        /// Module1 is found by name in the assembly that defines CABase.
        /// </summary>
        private static readonly Type Module1 = typeof(CABase).Assembly.GetType("Module1");

        /// <summary>
        /// A wrapper's parameters must match these signatures exactly for CreateDelegate to bind
        /// it.
        /// </summary>
        private delegate void SetWrapper(CPSrun* cp, DTOListSrun* list, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status);
        private delegate void QueryWrapper(CPSrun* cp, DTOListSrun* inlist, DTOListSrun* outlist, DriverSrun* driver, HeaderSrun* header, ParseStatusSrun* status);

        /// <summary>A command context whose structures the test owns.</summary>
        private sealed class Command : IDisposable
        {
            public CPSrun* Cp;
            public DTOListSrun* Input;
            public DTOListSrun* Output;
            public HeaderSrun* Header;
            public DriverSrun* Driver;
            public ParseStatusSrun* Status;
            /// <summary>
            /// The context points at this handler, and Dispose frees it with the other structures.
            /// </summary>
            private StatusHandlerSrun* handler;

            public Command()
            {
                // Each structure is zeroed as it is allocated.
                Cp = Alloc<CPSrun>();
                handler = Alloc<StatusHandlerSrun>();
                // The status handler is hooked into the context before any wrapper runs.
                Cp->f_1044 = handler;
                Input = Alloc<DTOListSrun>();
                Output = Alloc<DTOListSrun>();
                Header = Alloc<HeaderSrun>();
                Driver = Alloc<DriverSrun>();
                Status = Alloc<ParseStatusSrun>();
                // Unlike the other structures, the parse status is also constructed through the
                // core after zeroing.
                ScpiCore.ConstructParseStatus(Status);
            }

            private static T* Alloc<T>() where T : unmanaged
            {
                // Memory from AllocHGlobal is not initialised, so the struct is cleared to its
                // default.
                T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
                *p = default(T);
                return p;
            }

            public void Add(double value)
            {
                // Each DTO is appended to Input in call order, so parameters are added in the
                // order the handler reads them.
                NrfDTO* dto = (NrfDTO*)Marshal.AllocHGlobal(sizeof(NrfDTO));
                ScpiCore.ConstructNrfDTO(dto, value, NumericOutputTypesSrun.NR3);
                ScpiCore.AddDto(Input, (DTO*)dto, Status);
            }

            public void Add(bool value)
            {
                BoolDTO* dto = (BoolDTO*)Marshal.AllocHGlobal(sizeof(BoolDTO));
                ScpiCore.ConstructBoolDTO(dto, value ? BoolSrun.True : BoolSrun.False);
                ScpiCore.AddDto(Input, (DTO*)dto, Status);
            }

            /// <summary>A character data keyword (asKeyword) or a string.</summary>
            public void Add(string text, bool asKeyword)
            {
                // An ANSI copy of the text goes to the core and is freed once the DTO has been
                // added.
                IntPtr ansi = Marshal.StringToHGlobalAnsi(text);
                if (asKeyword)
                {
                    EnumDTO* dto = (EnumDTO*)Marshal.AllocHGlobal(sizeof(EnumDTO));
                    ScpiCore.ConstructEnumDTO(dto, null, (sbyte*)ansi);
                    ScpiCore.AddDto(Input, (DTO*)dto, Status);
                }
                else
                {
                    StringBufDTO* dto = (StringBufDTO*)Marshal.AllocHGlobal(sizeof(StringBufDTO));
                    ScpiCore.ConstructStringBufDTO(dto, (sbyte*)ansi, text.Length, BoolSrun.False, BoolSrun.True);
                    ScpiCore.AddDto(Input, (DTO*)dto, Status);
                }
                Marshal.FreeHGlobal(ansi);
            }

            /// <summary>The keyword of the first output.</summary>
            public string OutputKeyword
            {
                // Reads f_16 of the first output as an EnumDTO, so it suits only a query whose
                // answer is a keyword.
                get { return new string(((EnumDTO*)ScpiCore.GetDtoAt(Output, 0))->f_16); }
            }

            /// <summary>Runs a set wrapper (cp, list, driver, header, status).</summary>
            public void Set(int n)
            {
                ((SetWrapper)Delegate.CreateDelegate(typeof(SetWrapper), Wrapper(n)))(Cp, Input, Driver, Header, Status);
            }

            /// <summary>Runs a query wrapper (cp, inlist, outlist, driver, header, status).</summary>
            public void Query(int n)
            {
                ((QueryWrapper)Delegate.CreateDelegate(typeof(QueryWrapper), Wrapper(n)))(Cp, Input, Output, Driver, Header, Status);
            }

            /// <summary>
            /// Wrappers are static non-public methods named with the suffix n; for a number with no
            /// such method GetMethod returns null, and CreateDelegate then throws.
            /// </summary>
            private static MethodInfo Wrapper(int n)
            {
                return Module1.GetMethod("Func_gpibBasicCmds_" + n, BindingFlags.Static | BindingFlags.NonPublic);
            }

            public void Dispose()
            {
                // Frees every structure the constructor allocated, including the handler.
                Marshal.FreeHGlobal((IntPtr)Cp);
                Marshal.FreeHGlobal((IntPtr)handler);
                Marshal.FreeHGlobal((IntPtr)Input);
                Marshal.FreeHGlobal((IntPtr)Output);
                Marshal.FreeHGlobal((IntPtr)Header);
                Marshal.FreeHGlobal((IntPtr)Driver);
                Marshal.FreeHGlobal((IntPtr)Status);
            }
        }

        [Fact]
        public void PowerUnitsSetThroughItsWrapperChangeTheSelectedAnalysisAndAreReadBack()
        {
            // The active analysis's parameters, so the test can check the power units and restore
            // them afterwards.
            ILancerAnalysisParameters ap = (ILancerAnalysisParameters)running.System.Analyses
                .GetAnalysisInstance(running.System.AnalysisChains.ActiveAnalysis).SystemParameters;
            // Kept so that finally can put the units back.
            AnalysisPowerUnits previous = ap.PowerUnits.Value;
            // As the PI client does once it has connected to the system.
            CABase.Instance.SetSystem(running.System);
            try
            {
                // dBV, then back to dBm, the default, which the query answers as well.
                foreach (string keyword in new[] { "DBV", "DBM" })
                {
                    // The keyword stays allocated until both commands of this pass are done.
                    IntPtr text = Marshal.StringToHGlobalAnsi(keyword);
                    try
                    {
                        using (Command set = new Command())
                        using (Command query = new Command())
                        {
                            EnumDTO* value = (EnumDTO*)Marshal.AllocHGlobal(sizeof(EnumDTO));
                            // Built here instead of through Add, so that the text is freed only in
                            // finally.
                            ScpiCore.ConstructEnumDTO(value, null, (sbyte*)text);
                            ScpiCore.AddDto(set.Input, (DTO*)value, set.Status);
                            // Wrapper 67 sets the power units from the keyword; f_2060 holding
                            // zero is the success the test expects.
                            set.Set(67);
                            Assert.Equal(0, set.Status->f_2060);
                            Assert.Equal(keyword == "DBV" ? AnalysisPowerUnits.dBV : AnalysisPowerUnits.dBm, ap.PowerUnits.Value);

                            // Wrapper 68 answers with a single keyword spelled as it was set, and
                            // f_8196 holds the output count, 1 here.
                            query.Query(68);
                            Assert.Equal(1, query.Output->f_8196);
                            Assert.Equal(keyword, new string(((EnumDTO*)ScpiCore.GetDtoAt(query.Output, 0))->f_16));
                            Assert.Equal(1, query.Status->f_2048);
                        }
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(text);
                    }
                }
            }
            finally
            {
                CABase.Instance.SetSystem(null);
                // Restored after the system is cleared from CABase.
                ap.PowerUnits.Value = previous;
            }
        }

        [Fact]
        public void FrequencySetTwiceToOneValueIsAcceptedBothTimesAndReadBack()
        {
            ILancerAnalysisParameters ap = (ILancerAnalysisParameters)running.System.Analyses
                .GetAnalysisInstance(running.System.AnalysisChains.ActiveAnalysis).SystemParameters;
            // Kept so that finally can put the frequency back.
            double previous = ap.MeasurementFrequency.Value;
            CABase.Instance.SetSystem(running.System);
            try
            {
                // A value equal to the one set changes nothing, and is no error either.
                for (int i = 0; i < 2; i++)
                {
                    using (Command set = new Command())
                    {
                        // 100 MHz goes in as an NR3 number, and wrapper 69 must report no error
                        // both times.
                        set.Add(100e6);
                        set.Set(69);
                        Assert.Equal(0, set.Status->f_2060);
                    }
                }
                using (Command query = new Command())
                {
                    query.Query(70);
                    // Query 70 answers with an NrfDTO whose f_24 holds the frequency.
                    Assert.Equal(100e6, ((NrfDTO*)ScpiCore.GetDtoAt(query.Output, 0))->f_24);
                }
            }
            finally
            {
                CABase.Instance.SetSystem(null);
                ap.MeasurementFrequency.Value = previous;
            }
        }

        [Fact]
        public void TheSearchOfATraceTakesTheMaskOperationsAndAnswersWithThem()
        {
            CABase.Instance.SetSystem(running.System);
            try
            {
                using (Command on = new Command())
                {
                    // Wrapper 21 switches the search on before its operation is set, and finally
                    // switches it off again.
                    on.Add(true);
                    on.Set(21);
                    Assert.Equal(0, on.Status->f_2060);
                }
                // The search's first feed is a trace: outside and inside the mask are its operations.
                foreach (string operation in new[] { "OMASk", "IMASk" })
                {
                    using (Command set = new Command())
                    using (Command query = new Command())
                    {
                        // The keyword is sent in long form, and the query answers its first four
                        // letters; for example, OMASk comes back as OMAS.
                        set.Add(operation, true);
                        set.Set(33);
                        Assert.Equal(0, set.Status->f_2060);
                        query.Query(34);
                        Assert.Equal(operation.Substring(0, 4), query.OutputKeyword);
                    }
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the search is left off for the other tests
                // in the collection.
                using (Command off = new Command())
                {
                    off.Add(false);
                    off.Set(21);
                }
                CABase.Instance.SetSystem(null);
            }
        }

        /// <summary>Runs what the handlers hand to the PI client's thread on the caller's.</summary>
        private sealed class CallingThreadClient : IOverlappedCmdWaitTarget, IPIClient
        {
            /// <summary>
            /// StartWait starts the overlapped command's wait, and EndWait aborts that wait.
            /// </summary>
            public void StartWait(IOverlappedCommand olc) { olc.StartWait(); }
            public void EndWait(IOverlappedCommand olc) { olc.AbortWait(); }
            /// <summary>
            /// Delegates run at once on the calling thread, so the export is finished before the
            /// file is read.
            /// </summary>
            public object Invoke(Delegate d, object[] args) { return d.DynamicInvoke(args); }
            public void BlindInvoke(Delegate d, object[] args) { d.DynamicInvoke(args); }
            public int ID { get { return 0; } }
        }

        [Fact]
        public void ResultsExportedThroughTheirWrapperAreWrittenAsTheFileExtensionSays()
        {
            // A unique temporary name whose .csv extension chooses the export format.
            string file = Path.Combine(Path.GetTempPath(), "results" + Guid.NewGuid().ToString("N") + ".csv");
            CABase.Instance.SetSystem(running.System);
            // The export goes through a client, so this calling-thread client is installed.
            CABase.Instance.SetClient(new CallingThreadClient());
            try
            {
                using (Command export = new Command())
                {
                    export.Add(file, false);
                    // Wrapper 52 exports to the file named by the string parameter.
                    export.Set(52);
                    Assert.Equal(0, export.Status->f_2060);
                }
                // The selected measurement's title line, then its settings and results as CSV.
                Assert.Contains("[Global Parameters]", File.ReadAllLines(file));
            }
            finally
            {
                CABase.Instance.SetSystem(null);
                // The file is deleted even when the test fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void HandlerErrorReachesHandleExceptionAndTheErrorQueue()
        {
            using (Command set = new Command())
            using (Command query = new Command())
            {
                // The reference level command without its parameter: the handler throws, the
                // wrapper hands the exception to HandleException.
                set.Set(82);
                // With no parameter, f_2060 carries the execution error code.
                Assert.Equal((int)ErrorCodeSrun.ExecutionError, set.Status->f_2060);

                // SYSTem:ERRor? reads it back off the queue: code, text.
                query.Query(92);
                // Two output DTOs come back: the code as a number, then the message as a string.
                Assert.Equal(2, query.Output->f_8196);
                NrfDTO* code = (NrfDTO*)ScpiCore.GetDtoAt(query.Output, 0);
                StringBufDTO* text = (StringBufDTO*)ScpiCore.GetDtoAt(query.Output, 1);
                Assert.Equal((int)ErrorCodeSrun.ExecutionError, (int)code->f_24);
                // The message is read from f_36 of the string DTO and must not be empty.
                Assert.NotEqual(0, new string(text->f_36).Length);
                Assert.Equal(1, query.Status->f_2048);
            }
        }

        [Fact]
        public void SetWithoutServerIsAnExecutionError()
        {
            using (Command set = new Command())
            {
                // A well-formed -20 parameter is supplied, so the error comes from there being no
                // system rather than from the input.
                NrfDTO* value = (NrfDTO*)Marshal.AllocHGlobal(sizeof(NrfDTO));
                ScpiCore.ConstructNrfDTO(value, -20.0, NumericOutputTypesSrun.NR3);
                ScpiCore.AddDto(set.Input, (DTO*)value, set.Status);
                set.Set(82);
                Assert.Equal((int)ErrorCodeSrun.ExecutionError, set.Status->f_2060);
                // The status's f_0 carries the message text.
                Assert.Equal("Server not running", new string(set.Status->f_0));
            }
        }
    }
}
