/*
 * Exercises NumericEntryControl bound to a frequency cell that ranges from 0 to 10 GHz and starts
 * at 1 GHz. It checks that text with units is entered by Return and that bad text is refused and
 * replaced. It also checks that the Ctrl+3 multiplier key adds units and that Escape drops the
 * typing. A last test checks ParameterParser directly. The Entry subclass exposes the protected
 * OnKeyDown, so keys reach the control without a window or focus.
 */
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.HI
{
    public class NumericEntryControlTests
    {
        /// <summary>
        /// The entry box with the keys a user (or the front panel, through SendKeys) presses.
        /// </summary>
        internal class Entry : NumericEntryControl
        {
            public void Press(Keys keys)
            {
                OnKeyDown(new KeyEventArgs(keys));
            }
        }

        static NumericCell Frequency()
        {
            // Each call makes a new database and cell, so the tests share no state.
            InstrumentStateDatabase db = new InstrumentStateDatabase("numericEntry");
            db.Initialize();
            ClientContext.Initialize();
            db.RegisterForNotifies();
            NumericCell cell = new NumericCell(db, "frequency", 0m, 0m, UnitsType.Hz);
            cell.InitRange(0m, 10e9m);
            cell.Value = 1e9;
            return cell;
        }

        [Fact]
        public void TypedValueWithUnitsIsEnteredAndBadTextRestoresTheValue()
        {
            NumericCell cell = Frequency();
            using (Entry entry = new Entry())
            {
                entry.Parameter = cell;
                // Binding shows the cell's value with its units.
                Assert.EndsWith("Hz", entry.Text);

                entry.Text = "1.5 MHz";
                entry.Press(Keys.Return);
                Assert.Equal(1.5e6, cell.Value);

                entry.Text = "abc";
                entry.Press(Keys.Return);
                // Unparseable text leaves the cell alone, and the box goes back to showing a value
                // rather than the typing.
                Assert.Equal(1.5e6, cell.Value);
                Assert.NotEqual("abc", entry.Text);
            }
        }

        [Fact]
        public void FrontPanelMultiplierKeyPicksTheUnitsAndEscapeDropsTheTyping()
        {
            NumericCell cell = Frequency();
            using (Entry entry = new Entry())
            {
                entry.Parameter = cell;

                // The front panel sends "^3{ENTER}" for its k/m key.
                entry.Text = "25";
                entry.Press(Keys.Control | Keys.D3);
                // The multiplier key appends the kilo form of the cell's unit, so "25" becomes "25
                // kHz" before Return commits it.
                Assert.Equal("25 kHz", entry.Text);
                entry.Press(Keys.Return);
                Assert.Equal(25e3, cell.Value);

                entry.Text = "7 GHz";
                entry.Press(Keys.Escape);
                // Escape commits nothing and puts back the shown value.
                Assert.Equal(25e3, cell.Value);
                Assert.NotEqual("7 GHz", entry.Text);
            }
        }

        [Fact]
        public void PlainNumberTypedBeforeAnyUnitsIsInTheBareUnit()
        {
            // as the spurious table's frequency cells parse it, with a new parser for each entry
            ParameterParser parser = new ParameterParser();
            // With only the unit set and no suffix typed, the number is taken as Hz, so 100000000
            // parses as 100 MHz.
            parser.SetUnits(UnitsType.Hz);
            Assert.Equal(100e6, parser.ParseValue("100000000"));
        }
    }
}
