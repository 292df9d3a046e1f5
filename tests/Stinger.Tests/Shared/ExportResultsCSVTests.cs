/*
 * Feeds a small results XML with one parameter, one scalar result and one three-point waveform
 * through ExportResultsCSV, then checks the ASCII text it exports section by section. Each
 * expected substring uses a bare newline, so lines must end in "\n" alone.
 */
using System.IO;
using System.Text;
using System.Xml;
using Xunit;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Shared
{
    public class ExportResultsCSVTests
    {
        [Fact]
        public void ResultsXmlIsExportedAsCsvSections()
        {
            string xml =
                "<Results>" +
                "<NumericParameter name=\"Span\"><Value>40000000</Value><Units>Hz</Units></NumericParameter>" +
                "<ScalarResult name=\"Channel Power\"><Value>-12.5</Value><Units>dBm</Units>" +
                "<TimeSpanStart>0</TimeSpanStart><TimeSpanLength>0.001</TimeSpanLength></ScalarResult>" +
                "<Waveform name=\"Trace 1\"><XUnits>Hz</XUnits><YUnits>dBm</YUnits><XStart>1</XStart><XStop>3</XStop>" +
                "<Count>3</Count><MinMax>false</MinMax><y>-10</y><y>-20</y><y>-30</y></Waveform>" +
                "</Results>";
            ExportResultsCSV csv = new ExportResultsCSV(new XmlTextReader(new StringReader(xml)));

            Assert.True(csv.Transform());
            string text = Encoding.ASCII.GetString(csv.Exported);

            Assert.Contains("[Parameters]\nSpan,40000000", text);
            Assert.Contains("[Results]\nChannel Power,-12.5", text);
            // The scalar's TimeSpanStart and TimeSpanLength follow its value on the same line, and
            // that line ends there.
            Assert.Contains(",0,0.001\n", text);
            Assert.Contains("[Trace]\nTrace 1,", text);
            // Count becomes NumberPoints, XStart and XStop each carry the XUnits, and then each y
            // value gets its own line in document order.
            Assert.Contains("NumberPoints,3\nXStart,1,Hz\nXStop,3,Hz\n-10\n-20\n-30\n", text);
        }
    }
}
