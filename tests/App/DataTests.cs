/*
 * Builds device info and device details objects byte by byte and checks what the parsers and the
 * lookups make of them. Record writes a tag, a one-byte length and the value, and Object puts the
 * 0xFB key in front of a run of records. Device wraps both to give an info object with only a
 * model, an ID and a hub port. The last two tests check how AntennaSharingHub_ConfigData collects
 * hub ports from device info, and how it takes the map and modes from a loaded configuration.
 */
using System.Collections.Generic;
using System.Linq;
using AntennaSharingHub_ConfigurationTool;
using Xunit;

namespace Tests.App
{
    /// <summary>The hub's device info/details objects (0xFB key, tag/length/value) and the lookups over them.</summary>
    public class DataTests
    {
        /// <summary>
        /// Worked example: Record(0x01, "ANT-M1") gives 0x01, 6 and then the six character codes,
        /// eight bytes in all.
        /// </summary>
        static byte[] Record(byte tag, string ascii) => new[] { tag, (byte)ascii.Length }.Concat(ascii.Select(c => (byte)c)).ToArray();
        static byte[] Record(byte tag, byte value) => new[] { tag, (byte)1, value };
        static byte[] Object(params byte[][] records) => new byte[] { 0xFB }.Concat(records.SelectMany(r => r)).ToArray();

        static AntennaSharingHub_DeviceInfoData Device(string model, string id, int hubPort) =>
            AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(Object(Record(0x01, model), Record(0x02, id), Record(0x07, (byte)hubPort)));

        [Fact]
        public void DeviceInfoParsesEveryTagAndStepsOverUnknownOnes()
        {
            // The records are not in tag order, and a record with tag 0x3C sits among them. Every
            // other field still comes out right, so the parser goes by tag and steps over the
            // unknown record by its length byte.
            var info = AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(Object(
                Record(0x02, "GT0001234501"), Record(0x01, "ANT-M1"), Record(0x3C, "skip me"), Record(0x03, "PN-77"),
                Record(0x04, 0x11), Record(0x05, 3), Record(0x06, 2), Record(0x07, 4)));

            Assert.Equal("ANT-M1", info.AntennaModelName);
            Assert.Equal("GT0001234501", info.AntennaDeviceID);
            Assert.Equal("PN-77", info.AntennaProductNumber);
            Assert.Equal(0x11, info.AntennaProtocolMode);
            Assert.Equal(3, info.AntennaSubUnitsCount);
            Assert.Equal(2, info.AntennaArrayIDWeight);
            Assert.Equal(4, info.AntennaHubPort);
        }

        [Fact]
        public void DeviceInfoWithoutKeyIsRejectedAndATruncatedRecordEndsTheObject()
        {
            // Without the leading 0xFB, and for an empty buffer, the parser returns null instead
            // of an object.
            Assert.Null(AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(Record(0x01, "ANT-M1")));
            Assert.Null(AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(new byte[0]));

            // The second record claims 10 bytes, but only two follow, so parsing ends there. The
            // model read before it is kept, the ID keeps its empty default, and the hub port,
            // never reached, stays at -1.
            byte[] truncated = Object(Record(0x01, "ANT-M1"), new byte[] { 0x02, 10, (byte)'G', (byte)'T' });
            var info = AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(truncated);
            Assert.Equal("ANT-M1", info.AntennaModelName);
            Assert.Equal(string.Empty, info.AntennaDeviceID);
            Assert.Equal(-1, info.AntennaHubPort);
        }

        [Fact]
        public void DeviceDetailsParseAndAreFoundByDeviceID()
        {
            var details = new List<AntennaSharingHub_DeviceDetailsData>
            {
                AntennaSharingHub_DeviceDetailsData.GetDeviceDetailDataFromBuffer(Object(Record(0x02, "DEV-A1"), Record(0x08, "HW 1.0"), Record(0x09, "SW 2.1"))),
                AntennaSharingHub_DeviceDetailsData.GetDeviceDetailDataFromBuffer(Object(Record(0x09, "SW 3.0"), Record(0x01, "ANT-M2"), Record(0x02, "DEV-B1"), Record(0x08, "HW 2.0"))),
            };

            // The lookup matches on device ID, whatever order the tags were in. An unknown ID and
            // a null list both give null rather than an exception.
            var found = AntennaSharingHub_DataBase.GetDeviceDetailForDeviceID(details, "DEV-B1");
            Assert.Equal(("ANT-M2", "HW 2.0", "SW 3.0"), (found.AntennaModelName, found.AntennaHWVersion, found.AntennaSWVersion));
            Assert.Equal("SW 2.1", AntennaSharingHub_DataBase.GetDeviceDetailForDeviceID(details, "DEV-A1").AntennaSWVersion);
            Assert.Null(AntennaSharingHub_DataBase.GetDeviceDetailForDeviceID(details, "DEV-C1"));
            Assert.Null(AntennaSharingHub_DataBase.GetDeviceDetailForDeviceID(null, "DEV-A1"));
        }

        [Fact]
        public void DeviceInfoLookupsByModelTolerateAMissingList()
        {
            // Two devices share model M1, so the list lookup must keep both, in list order, while
            // the single lookup returns one match.
            var devices = new List<AntennaSharingHub_DeviceInfoData> { Device("M1", "A01", 0), Device("M2", "B01", 1), Device("M1", "A02", 2) };

            Assert.Equal(new[] { "A01", "A02" }, AntennaSharingHub_DataBase.GetDeviceInfoListForAntennaModel(devices, "M1").Select(d => d.AntennaDeviceID));
            // A null device list gives an empty sequence, not null, while an unmatched model in
            // the single lookup gives null.
            Assert.Empty(AntennaSharingHub_DataBase.GetDeviceInfoListForAntennaModel(null, "M1"));
            Assert.Equal("B01", AntennaSharingHub_DataBase.GetDeviceInfoForAntennaModel(devices, "M2").AntennaDeviceID);
            Assert.Null(AntennaSharingHub_DataBase.GetDeviceInfoForAntennaModel(devices, "M3"));
        }

        [Fact]
        public void AttachedHubPortsListEachModelsPortsOnce()
        {
            var configs = new List<AntennaSharingHub_ConfigData>
            {
                new AntennaSharingHub_ConfigData { AntennaModelName = "M1" },
                new AntennaSharingHub_ConfigData { AntennaModelName = "M2" },
                new AntennaSharingHub_ConfigData { AntennaModelName = "M3" },
            };
            var noPort = AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer(Object(Record(0x01, "M2"), Record(0x02, "B09")));
            // M1 reports ports 5, 1 and 5. M2 reports 3, a device parsed without tag 0x07 whose
            // port is therefore -1, and 9. M3 has no device at all.
            var devices = new List<AntennaSharingHub_DeviceInfoData> { Device("M1", "A01", 5), Device("M1", "A02", 1), Device("M1", "A03", 5), Device("M2", "B01", 3), noPort, Device("M2", "B02", 9) };

            AntennaSharingHub_ConfigData.UpdateAntConfigDataListWithDevInfoList(configs, devices);

            // Traced: M1's 5, 1, 5 become 1, 5, sorted and with the duplicate dropped. For M2 only
            // 3 is kept, and -1 and 9 are left out. M3 gets an empty list rather than null.
            Assert.Equal(new[] { 1, 5 }, configs[0].AttachedHubPorts);
            Assert.Equal(new[] { 3 }, configs[1].AttachedHubPorts);
            Assert.Empty(configs[2].AttachedHubPorts);

            // A null device list clears the ports set by the earlier call, and a null config list
            // is accepted without throwing.
            AntennaSharingHub_ConfigData.UpdateAntConfigDataListWithDevInfoList(configs, null);
            Assert.Empty(configs[0].AttachedHubPorts);
            AntennaSharingHub_ConfigData.UpdateAntConfigDataListWithDevInfoList(null, devices);
        }

        [Fact]
        public void UpdateDataTakesTheLoadedMapAndModesAndKeepsTheFile()
        {
            var listed = new AntennaSharingHub_ConfigData { AntennaModelName = "M1", AntennaModelFileName = "M1.ngcr2" };
            var loaded = new AntennaSharingHub_ConfigData { AntennaModelName = "M1" };
            loaded.arrayAISGProtoModeData[2] = false;
            loaded.ListAntennaShareMapData.Add(new AntennaShareMapData(5, 3) { RETBandNum = 1, AISGPortNum = 3, MapAccessValue = ANT_SHARE_MAP_VALUE.READ_ONLY });

            listed.UpdateData(loaded);
            // Changing the loaded cell after UpdateData must not reach listed, so the map is taken
            // over as copies, not as shared cell objects.
            loaded.ListAntennaShareMapData[0].MapAccessValue = ANT_SHARE_MAP_VALUE.FULL_ACCESS;

            Assert.Equal("M1.ngcr2", listed.AntennaModelFileName);
            Assert.Equal(new[] { true, true, false, true, true, true }, listed.arrayAISGProtoModeData);
            var cell = Assert.Single(listed.ListAntennaShareMapData);
            Assert.Equal((1, 3, ANT_SHARE_MAP_VALUE.READ_ONLY), (cell.RETBandNum, cell.AISGPortNum, cell.MapAccessValue));
        }
    }
}
