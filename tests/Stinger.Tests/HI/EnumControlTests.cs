using Xunit;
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
            InstrumentStateDatabase db = new InstrumentStateDatabase("enumControl");
            db.Initialize();
            EnumCell<MarkerMode> cell = new EnumCell<MarkerMode>(db, "mode", MarkerMode.Absolute, MarkerMode.Absolute);
            using (MarkerModeControl control = new MarkerModeControl())
            {
                control.Parameter = cell;
                Assert.Equal(cell.Range.Length, control.Items.Count);
                Assert.Equal(System.Array.IndexOf(cell.Range, MarkerMode.Absolute), control.SelectedIndex);

                int other = (control.SelectedIndex + 1) % control.Items.Count;
                control.SelectedIndex = other;
                Assert.Equal(cell.Range[other], cell.Value);
            }
        }
    }
}
