/*
 * Builds sharing map configurations and turns them into the saved .dat and the hub buffer with
 * GetBufferForAntShareDataObject. It then parses them back with
 * UpdateAntShareDataObjectFromBuffer, where the header flag picks the file form or the hub form.
 * Config fills one model's map and switches two protocol modes off, and Bands makes the band list
 * the writer needs. Map prints the set cells, so each round trip can be compared as one string.
 * The last test checks the editing rules of IsShareMapValueAllowed and IsAntShareMapEmpty.
 */
using System.Linq;
using System.Text;
using AntennaSharingHub_ConfigurationTool;
using Xunit;
using static AntennaSharingHub_ConfigurationTool.ANT_SHARE_MAP_VALUE;

// The sharing map editor's buffers: the .dat it saves, the buffer it sends to the hub, and the
// parser that reads both back (open path, hub reads).
public class EditorTests
{
    /// <summary>
    /// Each tuple becomes a cell whose row is the RET number offset so that RET1 lands on
    /// UI_ROW_START, and whose column is the port number.
    /// </summary>
    static AntennaSharingHub_ConfigData Config(params (int ret, int port, ANT_SHARE_MAP_VALUE value)[] cells)
    {
        var config = new AntennaSharingHub_ConfigData() { AntennaModelName = "AM-4455-18" };
        foreach (var cell in cells)
            config.ListAntennaShareMapData.Add(new AntennaShareMapData(cell.ret + ASHConfigTool_Helper.UI_ROW_START - 1, cell.port)
            { RETBandNum = cell.ret, AISGPortNum = cell.port, MapAccessValue = cell.value });
        // The modes for ports B and F (indexes 1 and 5) are switched off, so the round trips can
        // show that modes survive as well as the map.
        config.arrayAISGProtoModeData[1] = config.arrayAISGProtoModeData[5] = false;
        return config;
    }

    // RET1 on the first antenna connector, the others on an extended module
    static AntennaModelBandData[] Bands(int count) => Enumerable.Range(1, count).Select(n => new AntennaModelBandData()
    { array_id = (n == 1) ? "R1" : "Y" + n, low_Freq = 1695, high_Freq = 2690, RET_extended = n > 1 }).ToArray();

    /// <summary>
    /// A port number becomes a letter by adding it to '@': port 1 gives A and port 3 gives C, so
    /// RET2 with read-only access on port 3 prints as "2C=READ_ONLY".
    /// </summary>
    static string Map(AntennaSharingHub_ConfigData config) => string.Join(" ", config.ListAntennaShareMapData
        .Where(x => x.MapAccessValue != NO_ACCESS).Select(x => $"{x.RETBandNum}{(char)('@' + x.AISGPortNum)}={x.MapAccessValue}"));

    static AntennaSharingHub_ConfigData Parse(byte[] buffer, bool hasHeader)
    {
        var config = new AntennaSharingHub_ConfigData();
        ASHConfigTool_Helper.UpdateAntShareDataObjectFromBuffer(buffer, hasHeader, config);
        return config;
    }

    [Fact]
    public void SavedDatFileOpensBackToTheSameMapAndModes()
    {
        // RET4 is not in the band file, so it is not saved
        var config = Config((1, 1, FULL_ACCESS), (2, 3, READ_ONLY), (3, 6, FULL_ACCESS), (4, 2, FULL_ACCESS));

        byte[] dat = ASHConfigTool_Helper.GetBufferForAntShareDataObject(true, config, Bands(3));
        Assert.Equal(Encoding.ASCII.GetBytes("CASHM").Concat(new byte[] { 0xFB }), dat.Take(6));     // the magic the open path checks

        var opened = Parse(dat, true);
        Assert.Equal("AM-4455-18", opened.AntennaModelName);
        Assert.Equal("1A=FULL_ACCESS 2C=READ_ONLY 3F=FULL_ACCESS", Map(opened));
        // The parser creates every cell of every band, not only the set ones, which is why Map
        // filters out NO_ACCESS. Three bands give three times AISG_PORTS_MAX cells.
        Assert.Equal(3 * ASHConfigTool_Helper.AISG_PORTS_MAX, opened.ListAntennaShareMapData.Count);
        Assert.Equal(config.arrayAISGProtoModeData, opened.arrayAISGProtoModeData);
    }

    [Fact]
    public void HubBufferHasNoFileHeaderAndParsesBackWithoutOne()
    {
        var config = Config((1, 2, FULL_ACCESS), (2, 2, FULL_ACCESS));

        byte[] hub = ASHConfigTool_Helper.GetBufferForAntShareDataObject(false, config, Bands(2));
        // Without the file header, the buffer starts straight at the 0xFB key.
        Assert.Equal(0xFB, hub[0]);

        var read = Parse(hub, false);
        Assert.Equal("1B=FULL_ACCESS 2B=FULL_ACCESS", Map(read));
        Assert.Equal(config.arrayAISGProtoModeData, read.arrayAISGProtoModeData);
    }

    [Fact]
    public void ModelWithManyExtendedBandsSavesAndOpensBack()
    {
        // Twenty bands, nineteen of them extended, check that a band far from the first, RET20 on
        // port F, still comes back in place.
        var config = Config((1, 1, FULL_ACCESS), (20, 6, READ_ONLY));

        byte[] dat = ASHConfigTool_Helper.GetBufferForAntShareDataObject(true, config, Bands(20));

        var opened = Parse(dat, true);
        Assert.Equal("1A=FULL_ACCESS 20F=READ_ONLY", Map(opened));
        Assert.Equal(20 * ASHConfigTool_Helper.AISG_PORTS_MAX, opened.ListAntennaShareMapData.Count);
    }

    [Fact]
    public void BlockTheParserDoesNotKnowIsSteppedOver()
    {
        byte[] hub = ASHConfigTool_Helper.GetBufferForAntShareDataObject(false, Config((1, 1, FULL_ACCESS), (2, 4, READ_ONLY)), Bands(2));

        // The extended module block (0x0A, len 3, first extended RET 2, "Y2") ahead of the others
        byte[] extBlock = hub.Skip(hub.Length - 5).ToArray();
        Assert.Equal(new byte[] { 0x0A, 3, 2, (byte)'Y', (byte)'2' }, extBlock);
        // The new buffer keeps the key byte first, then the moved block, then everything between
        // the key and the block. Length - 6 leaves out the one key byte and the five block bytes.
        byte[] reordered = hub.Take(1).Concat(extBlock).Concat(hub.Skip(1).Take(hub.Length - 6)).ToArray();

        // The name, the map and the port B mode still come back, so the parser does not depend on
        // where that block sits.
        var read = Parse(reordered, false);
        Assert.Equal("AM-4455-18", read.AntennaModelName);
        Assert.Equal("1A=FULL_ACCESS 2D=READ_ONLY", Map(read));
        Assert.False(read.arrayAISGProtoModeData[1]);
    }

    [Fact]
    public void PreferencesRuleReadOnlyCellsSeveralPortsAndEmptyMaps()
    {
        var config = Config((1, 1, FULL_ACCESS));

        // With the fifth argument false, a read-only value is refused for a RET that holds no port
        // yet.
        Assert.False(ASHConfigTool_Helper.IsShareMapValueAllowed(config, 2, 1, READ_ONLY, false, true));
        // With the fifth argument true and the sixth false, read-only is accepted for RET2. RET1
        // cannot take port B while it holds port A, but it can change value on port A.
        Assert.True(ASHConfigTool_Helper.IsShareMapValueAllowed(config, 2, 1, READ_ONLY, true, false));
        Assert.False(ASHConfigTool_Helper.IsShareMapValueAllowed(config, 1, 2, READ_ONLY, true, false));    // RET1 is on port A
        Assert.True(ASHConfigTool_Helper.IsShareMapValueAllowed(config, 1, 1, READ_ONLY, true, false));     // same port changes
        // With the sixth argument true, RET1 may hold port B as well as port A.
        Assert.True(ASHConfigTool_Helper.IsShareMapValueAllowed(config, 1, 2, FULL_ACCESS, true, true));

        Assert.False(ASHConfigTool_Helper.IsAntShareMapEmpty(config));
        // The map's only set cell goes to NO_ACCESS, so no cell has access left and the map counts
        // as empty.
        config.ListAntennaShareMapData[0].MapAccessValue = NO_ACCESS;
        Assert.True(ASHConfigTool_Helper.IsAntShareMapEmpty(config));
    }
}
