/*
 * Binds enum-valued state cells to drop-down controls and checks both directions. The control
 * lists the cell's Range in order and selects the cell's current value. Choosing another item
 * writes the matching Range entry back to the cell. Each test builds its own state database, and
 * the controls are disposed by their using blocks.
 */
using Xunit;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.HI
{
    public class EnumControlTests
    {
        [Fact]
        public void ListShowsTheRangeAndTheChoiceSetsTheParameter()
        {
            // As on the program's GUI threads: the control's notices go to this thread's client.
            ClientContext.Initialize();
            InstrumentStateDatabase db = new InstrumentStateDatabase("enumControl");
            db.Initialize();
            EnumCell<MarkerMode> cell = new EnumCell<MarkerMode>(db, "mode", MarkerMode.Absolute, MarkerMode.Absolute);
            using (MarkerModeControl control = new MarkerModeControl())
            {
                control.Parameter = cell;
                // Items correspond one to one with Range entries, so an index into Items is also
                // an index into Range.
                Assert.Equal(cell.Range.Length, control.Items.Count);
                Assert.Equal(System.Array.IndexOf(cell.Range, MarkerMode.Absolute), control.SelectedIndex);

                // Picks the next item. The modulo wraps back to the first item when the current
                // one is last.
                int other = (control.SelectedIndex + 1) % control.Items.Count;
                control.SelectedIndex = other;
                // Setting SelectedIndex alone is enough for the cell to take the Range value at
                // that same index.
                Assert.Equal(cell.Range[other], cell.Value);
            }
        }

        /// <summary>
        /// The constellation's modulation list: each modulation once, by its description or name.
        /// </summary>
        [Fact]
        public void ModulationListNamesEachModulationOnce()
        {
            InstrumentStateDatabase db = new InstrumentStateDatabase("modulationControl");
            db.Initialize();
            EnumCell<GPModulationType> cell = new EnumCell<GPModulationType>(db, "modType", GPModulationType.BPSK, GPModulationType.BPSK);
            using (GPModulationTypeControl control = new GPModulationTypeControl())
            {
                control.Parameter = cell;
                string[] items = new string[control.Items.Count];
                // CopyTo into a string array needs the items to be strings. The expected array
                // fixes both the text and the order.
                control.Items.CopyTo(items, 0);
                Assert.Equal(new[] { "QPSK", "8PSK", "D8PSK", "DQPSK", "PI/4DQPSK", "BPSK", "16QAM", "32QAM", "64QAM", "128QAM", "256QAM", "MSK" }, items);
            }
        }
    }
}
