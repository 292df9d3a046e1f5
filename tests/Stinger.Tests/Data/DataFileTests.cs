/*
 * Checks the IQ data file class by writing int32 IQ samples with a header and reading them back.
 * The tests cover the header's sampling frequency, sample type, scaling and product-specific text
 * elements, as well as refusal of a header that lacks a required element. Because headers are
 * validated against schemas found through a machine-wide registry value, the constructor points
 * that value at the test schemas before each test and Dispose puts the previous value back.
 * Writing happens through OpenWrite, header edits and then WriteSamples. Reading happens through
 * OpenRead and then ReadSamples, which continues from where the previous read stopped.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using Xunit;
using Zalrotor.Data;

namespace Stinger.Tests.Data
{
    public class DataFileTests : IDisposable
    {
        // DataFile validates headers against the schemas in the folder named by this registry value.
        const string SchemaKey = @"Software\Zalrotor\RSA";
        const string SchemaValue = "DataFileSchemaLocation";
        /// <summary>
        /// Holds the registry value that was present before the test, or null if there was none, so
        /// that Dispose can restore it.
        /// </summary>
        readonly object previousSchemaLocation;

        public DataFileTests()
        {
            // xUnit builds a new instance of the class for every test, so this redirect and the
            // restore in Dispose wrap each test separately. Writing under HKLM needs rights to
            // that key.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SchemaKey))
            {
                previousSchemaLocation = key.GetValue(SchemaValue);
                key.SetValue(SchemaValue, SchemaFolder());
            }
        }

        public void Dispose()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SchemaKey))
            {
                // Passing false to DeleteValue means an absent value is not treated as an error.
                if (previousSchemaLocation == null)
                    key.DeleteValue(SchemaValue, false);
                else
                    key.SetValue(SchemaValue, previousSchemaLocation);
            }
        }

        // The schemas ship in the output's schemas folder, copied from 002_ZalrotorData/src/schemas.
        static string SchemaFolder([CallerFilePath] string thisFile = "")
        {
            // Schemas copied next to the test binaries are preferred when they exist.
            string output = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schemas");
            if (Directory.Exists(output))
                return output;
            // CallerFilePath is filled in at compile time with this source file's path. Going
            // three folders up from its directory reaches the source tree root, where the schemas
            // of a sibling project are used instead.
            string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", ".."));
            return Path.Combine(root, "002_ZalrotorData", "src", "schemas");
        }

        /// <summary>
        /// The header has to carry every one of these product-specific elements. The
        /// missing-element test leaves out SerialNumber and expects it to be named in the error.
        /// </summary>
        static readonly string[] RequiredElements = { "Source", "SerialNumber", "FirmwareVersion", "OptionKey",
            "Frequency", "AcquisitionBandwidth", "MaxBoardSpan", "MaxBoardSamplingFrequency", "MaxSpan",
            "HighResolutionMode", "PreAcquisitionLength", "PostAcquisitionLength", "RFAttenuation", "DitherOn",
            "Preamp", "ReferenceLevel", "TriggerOutputOffset", "Status" };

        [Fact]
        public void SamplesWrittenToAnIQFileAreReadBackWithTheirHeader()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + RSA6100DataFile.FileExtension);
            // The values ±100000 do not fit in 16 bits, so reading them back unchanged shows that
            // the samples are stored as full int32.
            int[] samples = { 1, -2, 3, -4, 100000, -100000 };
            try
            {
                using (RSA6100DataFile file = new RSA6100DataFile())
                {
                    Assert.True(file.OpenWrite(path, DataFile.SaveFormat.Internal));
                    DataSetsHeader header = file.GetDataSetsHeader(0);
                    header.Version = "1.0";
                    header.SamplingFrequency = 25e6;
                    // The six integers form three I/Q pairs.
                    header.NumberSamples = samples.Length / 2;
                    header.SampleType = DataSamplesType.IQ;
                    header.NumberFormat = DataNumberFormat.Int32;
                    header.Scaling = 1e-3;
                    foreach (string name in RequiredElements)
                        header.AddProductSpecificElement(name, name == "Frequency" ? "1e9" : "0", Units.None);
                    Assert.Equal(samples.Length, file.WriteSamples(samples, 0, samples.Length));
                }
                using (RSA6100DataFile file = new RSA6100DataFile())
                {
                    Assert.True(file.OpenRead(path));
                    DataSetsHeader header = file.GetDataSetsHeader(0);
                    Assert.Equal(25e6, header.SamplingFrequency);
                    Assert.Equal(DataSamplesType.IQ, header.SampleType);
                    Assert.Equal(1e-3, header.Scaling);
                    string frequency;
                    Units units;
                    Assert.True(header.GetProductSpecificElement("Frequency", out frequency, out units));
                    Assert.Equal("1e9", frequency);
                    int[] read = new int[samples.Length];
                    Assert.Equal(samples.Length, file.ReadSamples(read, 0, read.Length));
                    Assert.Equal(samples, read);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AHeaderMissingARequiredElementIsRefusedByNameOnWriteAndOnClose()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + RSA6100DataFile.FileExtension);
            try
            {
                RSA6100DataFile file = new RSA6100DataFile();
                Assert.True(file.OpenWrite(path, DataFile.SaveFormat.Internal));
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "1.0";
                header.SamplingFrequency = 25e6;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                foreach (string name in RequiredElements)
                    if (name != "SerialNumber")
                        header.AddProductSpecificElement(name, "0", Units.None);
                // Validation fails on the first write. The missing element's name is carried in
                // the inner exception's message.
                InvalidOperationException write = Assert.Throws<InvalidOperationException>(() => file.WriteSamples(new int[2], 0, 2));
                Assert.Contains("SerialNumber", write.InnerException.Message);
                // Close must fail for the same reason, so the check is not made only once on the
                // first write.
                InvalidOperationException close = Assert.Throws<InvalidOperationException>(() => file.Close());
                Assert.Contains("SerialNumber", close.InnerException.Message);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Writes a header holding every required element with a value of "0", followed by the
        /// given samples. The reading tests use it to prepare their files.
        /// </summary>
        static void WriteIQFile(string path, int[] samples)
        {
            using (RSA6100DataFile file = new RSA6100DataFile())
            {
                Assert.True(file.OpenWrite(path, DataFile.SaveFormat.Internal));
                DataSetsHeader header = file.GetDataSetsHeader(0);
                header.Version = "1.0";
                header.SamplingFrequency = 25e6;
                header.NumberSamples = samples.Length / 2;
                header.SampleType = DataSamplesType.IQ;
                header.NumberFormat = DataNumberFormat.Int32;
                foreach (string name in RequiredElements)
                    header.AddProductSpecificElement(name, "0", Units.None);
                Assert.Equal(samples.Length, file.WriteSamples(samples, 0, samples.Length));
            }
        }

        [Fact]
        public void AskingForTheDataOffsetWhileReadingLeavesTheSamplesInPlace()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + RSA6100DataFile.FileExtension);
            int[] samples = { 1, -2, 3, -4, 5, -6 };
            try
            {
                WriteIQFile(path, samples);
                using (RSA6100DataFile file = new RSA6100DataFile())
                {
                    Assert.True(file.OpenRead(path));
                    int[] read = new int[samples.Length];
                    Assert.Equal(2, file.ReadSamples(read, 0, 2));
                    // Asking for the binary data offset in the middle of reading must not move the
                    // read position.
                    Assert.True(file.GetOffsetToBinaryData() > 0);
                    // The next four values continue from index 2, so the read buffer ends up equal
                    // to the whole record.
                    Assert.Equal(4, file.ReadSamples(read, 2, 4));
                    Assert.Equal(samples, read);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ASecondFileIsReadWithTheSameObjectAfterClose()
        {
            string first = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + RSA6100DataFile.FileExtension);
            string second = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "." + RSA6100DataFile.FileExtension);
            int[] samples = { 7, -8, 9, -10 };
            try
            {
                WriteIQFile(first, new int[] { 1, -2, 3, -4, 5, -6 });
                WriteIQFile(second, samples);
                using (RSA6100DataFile file = new RSA6100DataFile())
                {
                    Assert.True(file.OpenRead(first));
                    Assert.Equal(6, file.ReadSamples(new int[6], 0, 6));
                    // Close releases the first file so that the same object can open a second one.
                    // The samples read afterwards must come from the second file only.
                    file.Close();
                    Assert.True(file.OpenRead(second));
                    int[] read = new int[samples.Length];
                    Assert.Equal(samples.Length, file.ReadSamples(read, 0, read.Length));
                    Assert.Equal(samples, read);
                }
            }
            finally
            {
                File.Delete(first);
                File.Delete(second);
            }
        }
    }
}
