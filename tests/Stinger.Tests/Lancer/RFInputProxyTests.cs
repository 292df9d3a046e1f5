/*
 * Builds one proxy manager over the rig's source. For each of two measurements it allocates an RF
 * input proxy, adds that proxy to the chain's span accomodator, tunes it to its own centre with a
 * 1 MHz span, and reads one wide acquisition through a record-set proxy. Each measurement's data
 * must report its own centre and span and a lower sampling rate than the acquisition, and must
 * hold only the tone inside its band. SpanAccomodation is created for the chain before the manager
 * takes its accomodator, and disposed after the manager.
 */
using System;
using Xunit;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Stinger.Tests.Measurements;

namespace Stinger.Tests.Lancer
{
    /// <summary>
    /// The RF input proxies of one analysis, made as its control and data state machines make
    /// them: each measurement asks for its own centre frequency and span, and reads them out of
    /// the one acquisition, re-tuned by the manager's digital source.
    /// </summary>
    public class RFInputProxyTests
    {
        // A measurement that only owns a proxy.
        class Band : MeasurementBase
        {
            readonly IMeasurementViewInformation m_type;
            /// <summary>
            /// The measurement id serves as both the name and the display text of its view
            /// information.
            /// </summary>
            public Band(string id) : base(RSASystem.System) { m_type = new MeasurementViewInformation(id, 0, id, null); }
            protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection) { }
            public override IMeasurementViewInformation Type { get { return m_type; } }
            public override Type[] SupportedSourcesSettings { get { return null; } }
            protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets,
                IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
            {
                lastInRecordSet = true;
                return ProcessDataResult.NoResults;
            }
        }

        /// <summary>
        /// Mean magnitude of count samples starting at from; for a single tone of amplitude A the
        /// result is A, whatever its frequency.
        /// </summary>
        static double Amplitude(IQArray iq, int from, int count)
        {
            double sum = 0;
            for (int i = from; i < from + count; i++)
                sum += Math.Sqrt(iq[i].I * iq[i].I + iq[i].Q * iq[i].Q);
            return sum / count;
        }

        [Fact]
        public void EachMeasurementReadsItsOwnSpanOfOneAcquisition()
        {
            using (MeasurementsRig rig = new MeasurementsRig())
            {
                IRSASystem system = RSASystem.System;
                SpanAccomodation.Create(system, rig.Source.Settings, rig.Chain.ID);
                RFInputSourceProxyManager manager = new RFInputSourceProxyManager(system, rig.Source.Settings, rig.Chain);
                // The accomodator for this chain id must already exist, created two lines above,
                // before any proxy is added to it.
                manager.SpanAccomodator = SpanAccomodation.GetAccomodator(rig.Chain.ID);

                // One acquisition: 8 MHz around 1 GHz at 10 MS/s, 0.1 V at +2 MHz and 0.3 V at -3 MHz.
                const double fs = 10e6;
                IQArray wide = new IQArray(20000);
                // Count is set so that the loop below fills all 20000 samples.
                wide.Count = 20000;
                for (int i = 0; i < wide.Count; i++)
                {
                    // Phase advances of +2 MHz and -3 MHz at 10 MS/s, that is 0.2 and -0.3 of a
                    // cycle per sample.
                    double a = 2 * Math.PI * 2e6 * i / fs, b = -2 * Math.PI * 3e6 * i / fs;
                    wide[i] = new IQ { I = (float)(0.1 * Math.Cos(a) + 0.3 * Math.Cos(b)), Q = (float)(0.1 * Math.Sin(a) + 0.3 * Math.Sin(b)) };
                }
                // Wraps the samples as one record at 10 MS/s with an 8 MHz span centred on 1 GHz.
                MeasurementsRig.Record acquisition = new MeasurementsRig.Record(wide, fs, 8e6, 1e9, 0);

                // 1.002 GHz lies +2 MHz and 0.997 GHz lies -3 MHz from 1 GHz, so each 1 MHz band
                // holds just one tone, 0.1 V or 0.3 V. The other tone lies 5 MHz away.
                double[] centers = { 1.002e9, 0.997e9 };
                double[] amplitudes = { 0.1, 0.3 };
                for (int m = 0; m < 2; m++)
                {
                    Band band = new Band("band" + m);
                    band.Initialize(rig.Chain);
                    RFInputSourceProxy proxy = manager.AllocateProxy(system, rig.Source.Settings);
                    // The proxy is bound to its measurement before it joins the accomodator and is
                    // tuned.
                    proxy.Measurement = band;
                    manager.SpanAccomodator.AddProxy(proxy);
                    proxy.CenterFrequency.Value = centers[m];
                    proxy.Span.Value = 1e6;

                    RFRecordSetCollectionProxy records = manager.AllocateRecordSetProxy(system);
                    // Binds the record-set proxy to the one acquisition and to this measurement's
                    // proxy, so reads come out re-tuned to its centre and span.
                    records.Initialize(acquisition, 0, proxy);
                    IIQData data = (IIQData)records.GetRecordSet(0).GetRecord(0);
                    IRFInputDataSettings settings = (IRFInputDataSettings)data.GetDataSettingsObject();
                    Assert.Equal(centers[m], settings.CenterFrequency);
                    Assert.Equal(1e6, settings.Span);
                    Assert.True(settings.SamplingFrequency < fs);

                    IQArray narrow = new IQArray();
                    // Reads half of the re-tuned samples from the start; the next assertion
                    // averages the magnitude over all of them to two decimal places.
                    Assert.True(data.GetData(0, (int)settings.AcquisitionSamples / 2, narrow));
                    // only this measurement's tone is left, now at its centre
                    Assert.Equal(amplitudes[m], Amplitude(narrow, 0, narrow.Count), 2);
                }
                // The manager is disposed before the chain's accomodator, the reverse of the order
                // they were made in.
                manager.Dispose();
                SpanAccomodation.Dispose(rig.Chain.ID);
            }
        }
    }
}
