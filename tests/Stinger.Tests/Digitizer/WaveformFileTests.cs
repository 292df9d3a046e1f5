/*
 * Round-trips waveform files through the Writer and Reader of the scope waveform library and
 * checks what Reader.Identify reports for each kind. The kinds covered are a .wfm vector, two CSV
 * layouts, a CSV waveform database and a hand-built ISF file. Each test instance writes into its
 * own directory, created by the constructor and removed by Dispose. That isolation lets tests
 * reuse names such as "tone.wfm". Tone builds the vectors the writers take, with known samples and
 * horizontal scaling.
 */
using System;
using System.IO;
using System.Text;
using Beltara.Scope.WaveformIO;
using Xunit;

namespace Stinger.Tests.Digitizer
{
    public class WaveformFileTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps parallel or leftover runs from sharing a directory.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "wfm-" + Guid.NewGuid());

        public WaveformFileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive, so every file a test wrote goes with the directory.
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Samples are a sine of period 16 samples, amplitude 0.5, raised by 0.125, so they span
        /// -0.375 to 0.625. The spacing, zero index and units are what the reads must return.
        /// </summary>
        static NormalizedVector Tone(int count, double spacing, double zeroIndex)
        {
            double[] samples = new double[count];
            for (int i = 0; i < count; i++)
                samples[i] = 0.5 * Math.Sin(2 * Math.PI * i / 16.0) + 0.125;
            NormalizedVector v = new NormalizedVector(samples);
            v.Horizontal.Spacing = spacing;
            v.Horizontal.ZeroIndex = zeroIndex;
            v.Horizontal.Units = "s";
            v.Vertical.Units = "V";
            return v;
        }

        [Fact]
        public void WfmWrittenIsReadBackWithTheSameSamplesAndScaling()
        {
            string path = Path.Combine(dir, "tone.wfm");
            NormalizedVector written = Tone(1000, 1e-9, 100);
            Writer.Write(written, path);

            Assert.Equal(FileType.Vector, Reader.Identify(path));
            INormalizedVector read = (INormalizedVector)Reader.Read(path);
            try
            {
                Assert.Equal(1000, read.Count);
                Assert.Equal(1e-9, read.Horizontal.Spacing);
                Assert.Equal(100, read.Horizontal.ZeroIndex, 6);
                Assert.Equal("s", read.Horizontal.Units);
                Assert.Equal("V", read.Vertical.Units);
                // Compares exactly against each written value rounded to float, so the .wfm path
                // is expected to keep single-precision samples bit for bit.
                for (long i = 0; i < read.Count; i++)
                    Assert.Equal((float)written[i], read[i]);
            }
            finally
            {
                read.Dispose();
            }
        }

        [Fact]
        public void WfmFirstReadBeyondTheFirstWindowGivesThatSample()
        {
            string path = Path.Combine(dir, "tone.wfm");
            NormalizedVector written = Tone(1000, 1e-9, 100);
            Writer.Write(written, path);

            // Reads into a vector with a 100-sample window. Sample 700 lies in the eighth window,
            // so the first access must fetch that window rather than the one already loaded.
            INormalizedVector read = new NormalizedVector { WindowSize = 100 };
            Reader.Read(ref read, path);
            try
            {
                Assert.Equal((float)written[700], read[700]);
            }
            finally
            {
                read.Dispose();
            }
        }

        [Theory]
        [InlineData(Writer.TextFileType.PSPLCSV)]
        [InlineData(Writer.TextFileType.VSPLCSV)]
        public void CsvWrittenIsReadBackAsAVector(Writer.TextFileType layout)
        {
            string path = Path.Combine(dir, "tone.csv");
            NormalizedVector written = Tone(64, 2e-6, 10);
            // The layout goes to the stream overload; the file name alone does not choose it.
            using (FileStream fs = File.Create(path))
                Writer.Write(written, fs, layout);

            Assert.Equal(FileType.Vector, Reader.Identify(path));
            INormalizedVector read = (INormalizedVector)Reader.Read(path);
            Assert.Equal(64, read.Count);
            Assert.Equal(2e-6, read.Horizontal.Spacing, 12);
            Assert.Equal(10, read.Horizontal.ZeroIndex, 6);
            // Text holds rounded decimals, so samples are matched to 9 places instead of exactly.
            for (long i = 0; i < read.Count; i++)
                Assert.Equal(written[i], read[i], 9);
        }

        [Fact]
        public void CsvDatabaseWrittenIsReadBackWithEveryRow()
        {
            string path = Path.Combine(dir, "db.csv");
            // The first argument becomes Vertical.Count (rows), the second Horizontal.Count. Each
            // cell is 10*row+column+1, for example row 2 column 3 is 24, so every cell differs
            // from the others and from zero.
            WaveformDB written = new WaveformDB(3, 4);
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 4; i++)
                    written[j, i] = (ulong)(10 * j + i + 1);
            Writer.Write(written, path);

            Assert.Equal(FileType.WfmDb, Reader.Identify(path));
            IWaveformDB read = (IWaveformDB)Reader.Read(path);
            Assert.Equal(3, read.Vertical.Count);
            Assert.Equal(4, read.Horizontal.Count);
            for (int j = 0; j < 3; j++)
                for (int i = 0; i < 4; i++)
                    Assert.Equal(written[j, i], read[j, i]);
        }

        [Fact]
        public void IsfIsReadWithItsScaling()
        {
            string path = Path.Combine(dir, "ch1.isf");
            short[] raw = { 0, 100, -100, 32767, -32768 };
            // The curve block follows the IEEE 488.2 definite-length form: '#', one digit giving
            // the length's digit count (2), then 10 bytes, that is 5 samples of 2 bytes.
            string header = ":WFMPRE:BYT_NR 2;BIT_NR 16;ENCDG BIN;BN_FMT RI;BYT_OR MSB;NR_PT 5;PT_FMT Y;"
                + "XUNIT \"s\";XINCR 1.0E-9;XZERO -2.0E-9;PT_OFF 0;YUNIT \"V\";YMULT 0.01;YOFF 10;YZERO 0.5;:CURVE #210";
            using (FileStream fs = File.Create(path))
            {
                byte[] text = Encoding.ASCII.GetBytes(header);
                fs.Write(text, 0, text.Length);
                foreach (short s in raw)
                {
                    // High byte first, as BYT_OR MSB declares.
                    fs.WriteByte((byte)(s >> 8));
                    fs.WriteByte((byte)s);
                }
            }

            Assert.Equal(FileType.Vector, Reader.Identify(path));
            INormalizedVector read = (INormalizedVector)Reader.Read(path);
            try
            {
                Assert.Equal(5, read.Count);
                Assert.Equal(1e-9, read.Horizontal.Spacing);
                // The zero index is -XZERO/XINCR = 2e-9/1e-9 = 2.
                Assert.Equal(2, read.Horizontal.ZeroIndex, 6);
                Assert.Equal("V", read.Vertical.Units);
                for (int i = 0; i < raw.Length; i++)
                    Assert.Equal((raw[i] - 10) * 0.01 + 0.5, read[i], 9);
            }
            finally
            {
                read.Dispose();
            }
        }

        [Fact]
        public void IdentifyTellsEachType()
        {
            string db = Path.Combine(dir, "db.wfm");
            Writer.Write(new WaveformDB(4, 8), db);
            string dpoCsv = Path.Combine(dir, "db.csv");
            // A CSV whose first row starts with "Total Rows" is expected to be taken as a
            // database.
            File.WriteAllText(dpoCsv, "\"Total Rows\",2,1,2\n");
            string text = Path.Combine(dir, "notes.txt");
            File.WriteAllText(text, "no waveform here\n");

            Assert.Equal(FileType.WfmDb, Reader.Identify(db));
            Assert.Equal(FileType.WfmDb, Reader.Identify(dpoCsv));
            Assert.Equal(FileType.Unknown, Reader.Identify(text));
            // Read gives null for a file Identify calls Unknown.
            Assert.Null(Reader.Read(text));
        }
    }
}
