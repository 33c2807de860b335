/*
 * Builds a site report for one hub with ASH_ReportXMLDcoument and checks the XML it produces. It
 * then runs that XML through the stylesheet shipped with the application and looks for the values
 * in the resulting HTML. BuildHubReport writes the hub information first, then adds one
 * AntennaModel entry per model, giving each call the same device and details lists.
 * TransformWithShippedXslt finds the stylesheet by walking up from the test binaries. The second
 * test looks only at the append array ID part of the hub information.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using AntennaSharingHub_ConfigurationTool;
using Xunit;

namespace AppTests
{
    // The site report: the XML that ASH_ReportXMLDcoument builds from the hub's data, and the shipped
    // XSLT (Properties/Resources/ASH_ReportTransform1.xslt) that turns it into the report's HTML.
    public class ReportTests
    {
        /// <summary>
        /// Every device gets two sub-units and a product number made from its ID, so the HTML check
        /// can look for "PN-" followed by an ID.
        /// </summary>
        private static AntennaSharingHub_DeviceInfoData Device(string model, string id, byte weight, byte mode) =>
            new AntennaSharingHub_DeviceInfoData { AntennaModelName = model, AntennaDeviceID = id, AntennaArrayIDWeight = weight,
                                                   AntennaProtocolMode = mode, AntennaProductNumber = "PN-" + id, AntennaSubUnitsCount = 2 };

        // A hub with one configured model (two devices attached, listed out of order, details for one)
        // and one model without configuration or devices; a device of a third model is also on the bus.
        private static XDocument BuildHubReport(bool[] appendArrayID)
        {
            var configured = new AntennaSharingHub_ConfigData { AntennaModelName = "ANT-A" };
            configured.ListAntennaShareMapData.Add(new AntennaShareMapData(5, 1) { RETBandNum = 1, AISGPortNum = 1, MapAccessValue = ANT_SHARE_MAP_VALUE.FULL_ACCESS });
            // ANT-A's devices are listed with CN1234567802 first. Their weights 2 and 1 and modes
            // 0x11 and 0x01 let the assertions see both the sorting and the mode names.
            var devices = new List<AntennaSharingHub_DeviceInfoData>
            {
                Device("ANT-A", "CN1234567802", 2, 0x11), Device("OTHER", "ZZ0000000001", 1, 0x01), Device("ANT-A", "CN1234567801", 1, 0x01),
            };
            // Details exist only for CN1234567801, so only that device can show versions.
            var details = new List<AntennaSharingHub_DeviceDetailsData>
            {
                new AntennaSharingHub_DeviceDetailsData { AntennaDeviceID = "CN1234567801", AntennaHWVersion = "HW-7", AntennaSWVersion = "SW-9" },
            };

            var report = new ASH_ReportXMLDcoument();
            // appendArrayID is passed straight through, so each test chooses the per-port bits or
            // passes null.
            report.Add_ASHInformation("ASH-01", "ASH-PN", "SN-42", "1.0", "6.31", new[] { true, true, false, true, true, true }, appendArrayID, 1, 1);
            foreach (var model in new[] { configured, new AntennaSharingHub_ConfigData { AntennaModelName = "ANT-B" } })
                report.AddReportAntennaConfigInfo(model, devices, details, new List<AntennaSharingHub_ConfigData>());
            // The builder's text is parsed, so the tests can query it with LINQ to XML.
            return XDocument.Parse(report.ToString());
        }

        private static string TransformWithShippedXslt(string xml)
        {
            // Starting at the test binaries' folder, each step moves up one directory until a
            // folder containing src is found. The stylesheet is therefore read from the source
            // tree rather than from build output.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            string xsltPath = Path.Combine(dir, "src", "AntennaSharingHub_ConfigurationTool", "Properties", "Resources", "ASH_ReportTransform1.xslt");

            var transform = new XslCompiledTransform();
            // The stylesheet is loaded with script blocks enabled and with a URL resolver for
            // anything it references.
            using (XmlReader reader = XmlReader.Create(new StringReader(File.ReadAllText(xsltPath))))
                transform.Load(reader, new XsltSettings { EnableScript = true }, new XmlUrlResolver());
            var args = new XsltArgumentList();
            // The stylesheet's path parameter is set to the relative folder HubReportFiles.
            args.AddParam("path", string.Empty, ".\\HubReportFiles\\");
            var writer = new StringWriter();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                transform.Transform(reader, args, writer);
            return writer.ToString();
        }

        [Fact]
        public void HubReportHoldsEachModelWithItsDevicesAndTheXsltShowsThem()
        {
            XDocument doc = BuildHubReport(new[] { true, false, false, false, false, true });

            var models = doc.Root.Element("ASH_AntennaConfigInfo").Elements("AntennaModel").ToList();
            Assert.Equal(new[] { "ANT-A", "ANT-B" }, models.Select(m => (string)m.Element("AntennaModelName")));
            // ANT-B has neither a configuration nor devices, so both flags read NO, yet each model
            // still gets a mapping element.
            Assert.Equal(new[] { "YES", "NO" }, models.Select(m => (string)m.Element("Config_Available")));
            Assert.Equal(new[] { "YES", "NO" }, models.Select(m => (string)m.Element("ConnectedToASH")));
            Assert.All(models, m => Assert.NotNull(m.Element("AntennaShareMapping")));

            // Only the model's own devices, ordered by ID stem and then array weight; versions only where details exist.
            var rets = models[0].Element("ConnectedRET_Info").Elements("ConnectedRET").ToList();
            // Traced: CN1234567801, with mode 0x01, comes first and shows as SRET. CN1234567802,
            // with mode 0x11, shows as MRET.
            Assert.Equal(new[] { "CN1234567801", "CN1234567802" }, rets.Select(r => (string)r.Element("Device_ID")));
            Assert.Equal(new[] { "SRET", "MRET" }, rets.Select(r => (string)r.Element("ProtocolMode")));
            Assert.Equal("SW-9", (string)rets[0].Element("SW_Version"));
            // The second device has no details entry, so its version elements are left out rather
            // than written empty.
            Assert.Null(rets[1].Element("HW_Version"));
            // ANT-B has no devices, so its connected RET element has no children.
            Assert.Empty(models[1].Element("ConnectedRET_Info").Elements());

            // The map rows come from the model's band file (NordeVan, which needs WPF): add one as the builder writes it.
            models[0].Element("AntennaShareMapping").Add(new XElement("RET", new XElement("BAND", "RET1(R1) (698 - 960 MHz)"),
                "ABCDEF".Select(port => new XElement("AISG_" + port, port == 'A' ? "F" : " "))));
            string html = TransformWithShippedXslt(doc.ToString());

            // The HTML must show the serial number, both models, the hand-added band row, both
            // device IDs, a product number, the hardware version from the details and the append
            // array ID label.
            foreach (string shown in new[] { "SN-42", "ANT-A", "ANT-B", "RET1(R1) (698 - 960 MHz)", "CN1234567801", "CN1234567802", "PN-CN1234567802", "HW-7", "Append Array ID" })
                Assert.Contains(shown, html);
            // The OTHER device belongs to neither reported model, so its ID appears nowhere in the
            // page.
            Assert.DoesNotContain("ZZ0000000001", html);
            // The port A cell of the added row, written as F, comes out as its own table cell.
            Assert.Contains("<td>F</td>", html);
        }

        [Fact]
        public void AppendArrayIdBitsOfEachPortAreInTheReportXml()
        {
            XElement bits = BuildHubReport(new[] { true, false, true, false, false, true }).Root.Element("ASH_Information").Element("ASH_AppendArrayID");

            // There is one element per port, A to F, in port order.
            Assert.Equal(new[] { "AISG_A", "AISG_B", "AISG_C", "AISG_D", "AISG_E", "AISG_F" }, bits.Elements().Select(e => e.Name.LocalName));
            // Traced from the flags passed in: true becomes YES and false becomes NO.
            Assert.Equal(new[] { "YES", "NO", "YES", "NO", "NO", "YES" }, bits.Elements().Select(e => e.Value));
            // Without values read from the hub the element stays, empty.
            Assert.Empty(BuildHubReport(null).Root.Element("ASH_Information").Element("ASH_AppendArrayID").Elements());
        }
    }
}
