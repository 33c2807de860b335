/*
 * Drives the tool's hub conversations through the protocol engine. Each test opens a HubRig
 * configured by key=value settings and connects to the hub before sending anything. rig.Send
 * builds a message around the engine's callback and hands the message back. Its GetThreeGPPData
 * then gives null, the data object the message carries, or a FailureData. rig.Wait and rig.All
 * watch the notifications the engine raises. The helpers at the end repeat the application's own
 * sequences: unlock before reads, a count then first and next reads, and a download posted to the
 * bus manager with a poll for completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ThreeGPP_AISGStack.Protocol;
using ThreeGPP_AISGStack.Protocol.ASHMessage;
using ThreeGPPEngine.Tasks;
using AntennaSharingHub_ConfigurationTool;
using Xunit;
using FailureData = ThreeGPP_AISGStack.Protocol.ThreeGPPData.FailureData;
using N = ThreeGPPEngine.Tasks.NotificationMessage;
using ThreeGPPType = ThreeGPP_AISGStack.Protocol.ThreeGPPType;

// The hub jobs of ASHConfigTool_AISGComm, with its calls, through the engine and the serial bus
// against the stand-in hub (stubs/AshHub). One class: the engine's task table is process-wide.
public class HubJobTests
{
    [Fact]
    public void ConnectAssignsTheHubWithItsUniqueIdInfoAndProductionDate()
    {
        // Only the unique ID, software version and production date are set here. The other info
        // values asserted below are what the hub reports without settings.
        using (var rig = new HubRig("unique_id=ASH4711", "sw_version=6.31.2", "production_date=2021-11-05"))
        {
            var hub = rig.Connect();
            Assert.Equal("ASH4711", hub.hdlcLink.DeviceID);
            Assert.Equal(HDLCLink.Status_t.CONNECTED, hub.hdlcLink.Status);
            Assert.Equal(1, hub.hdlcLink.Address);
            Assert.Equal(new[] { "ASH-6P", "SN000123", "HW1.0", "6.31.2" },
                new[] { hub.infoData.ProdNr, hub.infoData.SerialNr, hub.infoData.HwVer, hub.infoData.SwVer });
            Assert.Equal("2021-11-05", hub.ASHProductionSWDate);
        }
    }

    [Fact]
    public void ReadOutGivesSystemConfigAndTheDataObjectsOfTheAttachedDevices()
    {
        using (var rig = new HubRig("protocol_modes=0x05", "append_array_id=0x12"))
        {
            string id = rig.Connect().hdlcLink.DeviceID;
            // Each system config value comes back as the single byte set in the rig, selected by
            // its parameter identifier.
            Assert.Equal((byte)0x05, GetSystemConfig(rig, id, ASH_SYSTEM_CONFIG_DATA_PI.CURRENT_AISG_PROTOCOL_MODES));
            Assert.Equal((byte)0x12, GetSystemConfig(rig, id, ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL));

            var configs = ReadObjects(rig, id, ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION);
            Assert.Equal(new[] { "MODEL-A65", "MODEL-M8" }, configs.Select(Describe));   // not configured: no RET rows
            var m8 = new AntennaSharingHub_ConfigData();
            // configs[1] is MODEL-M8's configuration. Parsing it without a header still yields its
            // protocol modes, although it has no map rows.
            ASHConfigTool_Helper.UpdateAntShareDataObjectFromBuffer(configs[1], false, m8);
            Assert.Equal(new[] { true, true, false, true, true, true }, m8.arrayAISGProtoModeData);   // MRET on port C
            var info = ReadObjects(rig, id, ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_INFO).Select(AntennaSharingHub_DeviceInfoData.GetDeviceInfoDataFromBuffer);
            // Each line joins model, ID, product number, protocol mode, sub-unit count, array ID
            // weight and hub port. Mode 17 is 0x11 printed in decimal.
            Assert.Equal(new[] { "MODEL-A65 AN00000011 A65-180 1 1 0 0", "MODEL-M8 AN00000012 M8-270 17 4 2 2" }, info.Select(d => string.Join(" ",
                d.AntennaModelName, d.AntennaDeviceID, d.AntennaProductNumber, d.AntennaProtocolMode, d.AntennaSubUnitsCount, d.AntennaArrayIDWeight, d.AntennaHubPort)));
            var details = ReadObjects(rig, id, ASH_DATAOBJECT_TYPE.ASH_DATA_DEVICE_DETAILS).Select(AntennaSharingHub_DeviceDetailsData.GetDeviceDetailDataFromBuffer);
            // Details come back in the same device order as the info objects, one per device.
            Assert.Equal(new[] { "AN00000011 1.0 2.4.1", "AN00000012 3.1 5.0.7" }, details.Select(d => string.Join(" ", d.AntennaDeviceID, d.AntennaHWVersion, d.AntennaSWVersion)));
        }
    }

    [Fact]
    public void ConfigurationsSentAreReadBackOnePerModelAndDeleted()
    {
        using (var rig = new HubRig())
        {
            string id = rig.Connect().hdlcLink.DeviceID;
            // Two band entries make the writer emit rows for RET1 and RET2, the two cells that
            // Config sets.
            var bands = new[] { new AntennaModelBandData { array_id = "R1" }, new AntennaModelBandData { array_id = "Y2" } };
            var a = Config("MODEL-A65", ANT_SHARE_MAP_VALUE.FULL_ACCESS);
            var b = Config("MODEL-M8", ANT_SHARE_MAP_VALUE.READ_ONLY);
            var a2 = Config("MODEL-A65", ANT_SHARE_MAP_VALUE.READ_ONLY);
            // Every set returns null, so the hub accepted all three, including the third, for a
            // model it already holds.
            foreach (var config in new[] { a, b, a2 })
                Assert.Null(SetConfig(rig, id, ASHConfigTool_Helper.GetBufferForAntShareDataObject(false, config, bands)));
            // Traced: a2 replaced a rather than adding a second MODEL-A65 entry, and the
            // replacement is now listed after MODEL-M8. Only a2's READ_ONLY remains for that
            // model.
            Assert.Equal(new[] { "MODEL-M8 READ_ONLY", "MODEL-A65 READ_ONLY" }, ReadConfigs(rig, id));

            // With null band data, the configuration sent for MODEL-M8 reads back with no RET
            // rows, and that model moves to the end of the list.
            Assert.Null(SetConfig(rig, id, ASHConfigTool_Helper.GetBufferForAntShareDataObject(false, b, null)));    // delete, as the Window sends it
            Assert.Equal(new[] { "MODEL-A65 READ_ONLY", "MODEL-M8" }, ReadConfigs(rig, id));
        }
    }

    [Fact]
    public void AppendArrayIdSetIsReadBack()
    {
        using (var rig = new HubRig())
        {
            string id = rig.Connect().hdlcLink.DeviceID;
            SetASHSystemConfigMessage set;
            // The set carries the parameter identifier and a one-byte value, which the following
            // get must return unchanged.
            rig.Send(cb => new SetASHSystemConfigMessage(id, cb)
            {
                ASH_SystemConfigData = new ThreeGPPData.ASHSystemConfigDataClass
                {
                    SystemDataType = (byte)ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL,
                    SystemDataBuffer = new byte[] { 0x21 }
                }
            }, out set);
            Assert.Null(set.GetThreeGPPData());
            Assert.Equal((byte)0x21, GetSystemConfig(rig, id, ASH_SYSTEM_CONFIG_DATA_PI.APPEND_ARRAY_ID_ANT_MODEL));
        }
    }

    [Fact]
    public void FirmwareDownloadsTwiceInOneRunWithProgressAndTheHubGetsEveryByte()
    {
        string file = Path.GetTempFileName();
        // The file holds 150 bytes of i * 7 cut to a byte: 0, 7, 14 and so on, wrapping past 255.
        File.WriteAllBytes(file, Enumerable.Range(0, 150).Select(i => (byte)(i * 7)).ToArray());
        try
        {
            using (var rig = new HubRig())
            {
                string id = rig.Connect().hdlcLink.DeviceID;
                // Two runs in one session check that a second download also completes. rig.All
                // counts every notification so far, hence the expected counts of run and 3 * run.
                for (int run = 1; run <= 2; run++)
                {
                    Download(rig, id, file);
                    var done = rig.All<N.AISGDownload_Complete>();
                    Assert.Equal(run, done.Count);
                    Assert.Null(done.Last().FailureData);
                    Assert.Equal(3 * run, rig.All<N.AISGDownload_Progress>().Count);   // 69 + 69 + 12 octets
                }
                // The hub's log records all 150 bytes once for each run.
                Assert.Equal(2, File.ReadAllLines(rig.Log).Count(l => l == "download end: 150 bytes"));
            }
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void DownloadOfAnUnreadableFileFailsAndTheLinkStaysUp()
    {
        using (var rig = new HubRig())
        {
            var hub = rig.Connect();
            // The path does not exist, and the single completion notification carries FailureData.
            Download(rig, hub.hdlcLink.DeviceID, "/nonexistent/firmware.bin");
            Assert.NotNull(rig.All<N.AISGDownload_Complete>().Single().FailureData);
            Assert.Equal(HDLCLink.Status_t.CONNECTED, hub.hdlcLink.Status);
        }
    }

    [Fact]
    public void DisconnectLocksFactoryModeAndEndsTheLink()
    {
        using (var rig = new HubRig())
        {
            var hub = rig.Connect();
            string id = hub.hdlcLink.DeviceID;
            LockFactoryMode lockMsg;
            // The lock must succeed first, so the log below holds its frame before the disconnect.
            rig.Send(cb => new LockFactoryMode(id, cb), out lockMsg);
            Assert.Null(lockMsg.GetThreeGPPData());

            // Disconnect is posted to the engine without a callback, so the test waits for the
            // completion notification for this device ID.
            rig.Post(new ProtocolMessage.Disconnect(id));
            Assert.NotNull(rig.Wait<N.DeviceDisConnect_Complete>(n => n.DeviceID == id));
            Assert.Equal(HDLCLink.Status_t.IDLE, hub.hdlcLink.Status);
            // Only lines starting with RX 01-, frames for the hub's address 1, are kept in log
            // order, so the last one is the final frame the hub received.
            var rx = File.ReadAllLines(rig.Log).Where(l => l.StartsWith("RX 01-")).ToList();
            Assert.Contains(rx, l => l.Contains("-90-04-00-41-4E-41-41-"));     // lock carries its parameter octet
            Assert.StartsWith("RX 01-53", rx.Last());                            // then DISC
        }
    }

    [Fact]
    public void HubThatStopsAnsweringGoesNotResponding()
    {
        using (var rig = new HubRig())
        {
            string id = rig.Connect().hdlcLink.DeviceID;
            // After KillHub no reply comes, so Send returns null, and the engine then raises a
            // status change to NOT_RESPONDING for this device.
            rig.KillHub();
            GetASHSystemConfigData get;
            var args = rig.Send(cb => new GetASHSystemConfigData(id, cb) { GetDataPICode = ASH_SYSTEM_CONFIG_DATA_PI.CURRENT_AISG_PROTOCOL_MODES }, out get);
            Assert.Null(args);
            Assert.NotNull(rig.Wait<N.DeviceStatusChanged>(n => n.DeviceID == id && n.Status_t == HDLCLink.Status_t.NOT_RESPONDING));
        }
    }

    [Fact]
    public void VendorFailureReplyReachesTheCallerAsFailureData()
    {
        using (var rig = new HubRig())
        {
            string id = rig.Connect().hdlcLink.DeviceID;
            LockFactoryMode lockMsg;
            rig.Send(cb => new LockFactoryMode(id, cb), out lockMsg);
            // The refused set hands back FailureData from GetThreeGPPData, and the test reads the
            // code at index 1 of FailCodes.
            var failure = Assert.IsType<FailureData>(SetConfig(rig, id, ASHConfigTool_Helper.GetBufferForAntShareDataObject(false, Config("ANT-A", ANT_SHARE_MAP_VALUE.FULL_ACCESS), null)));   // factory mode is locked
            Assert.Equal(FailureData.FAILURE_CODE.FAIL, failure.FailCodes[1]);
        }
    }

    [Fact]
    public void BusScanFindsAndCommissionsTheHub()
    {
        using (var rig = new HubRig("unique_id=ASH0815"))
        {
            // The scanner task is created and started directly. The test waits up to 20 s for a
            // found device, then for the end of the scan and the info update.
            var scanner = TaskFactory.CreateTask(TaskFactory.TASK_ID.THREEGPP_SCANNER, 0);
            scanner.TaskQPost(new TaskMessage.ScanStart(0, 0, null));
            var found = rig.Wait<N.ScanOnUpdate>(ms: 20000);
            Assert.Equal("ASH0815", found.DeviceID);
            Assert.Equal(ThreeGPPType.THREEGPPDEVICE_TYPE.ASH, found.DeviceType);
            Assert.NotNull(rig.Wait<N.ScanEnd>(ms: 10000));
            Assert.Equal("6.30.88", rig.Wait<N.DeviceGetInfo_Update>(n => n.DeviceID == "ASH0815").DeviceInfoData.SwVer);
        }
    }

    [Fact]
    public void AlarmRaisedByTheHubIsReportedWithItsCode()
    {
        using (var rig = new HubRig("alarms=1B"))
        {
            string id = rig.Connect().hdlcLink.DeviceID;
            // The rig's alarms setting makes the hub raise an alarm unasked after connect. The
            // engine reports it against the hub's ID with the mapped status flag.
            var alarm = rig.Wait<N.DeviceOnAutomonousAlarmResponse>();
            Assert.NotNull(alarm);
            Assert.Equal(id, alarm.DeviceID);
            Assert.Equal(ThreeGPPType.ALARM_STATUS_FLAGS.MAJOR_TMA_FAULT, alarm.AlarmStateData.AlarmStatus);
        }
    }

    [Fact]
    public void AfterAPortSwitchTheOldBusDevicesStayOffTheNewBus()
    {
        // The first rig connects a hub and is disposed at once, and the second opens a new bus
        // with a hub of another ID.
        using (var rig = new HubRig())
            rig.Connect();
        using (var rig = new HubRig("unique_id=ASH0002"))
        {
            System.Threading.Thread.Sleep(6000);       // past the old hub's keep-alive
            // No frame may be logged as received by the new hub, so nothing meant for the old
            // device reaches the new bus.
            Assert.DoesNotContain(File.ReadAllLines(rig.Log), l => l.StartsWith("RX"));
        }
    }

    [Fact]
    public void TiltFieldKeepsItsHighOctet()
    {
        // Traced: 30.0 is written as 300, which is 0x012C, after the leading 0x06. The low octet
        // 0x2C comes first, then the high octet 0x01.
        Assert.Equal(new byte[] { 0x06, 0x2C, 0x01 }, new ThreeGPPData.FieldData.FieldMaxTiltType(30.0).Serialize());
    }

    // ---- the app's calls ----

    static object GetSystemConfig(HubRig rig, string id, ASH_SYSTEM_CONFIG_DATA_PI pi)
    {
        GetASHSystemConfigData get;
        // The reply value lands in ASHSystemData and is returned as an object, which callers
        // compare with a byte.
        rig.Send(cb => new GetASHSystemConfigData(id, cb) { GetDataPICode = pi, ASHSystemData = new object() }, out get);
        Assert.Null(get.GetThreeGPPData());
        return get.ASHSystemData;
    }

    // GetAntennaDataObjectsFromHub: unlock, count, first, next ...
    static List<byte[]> ReadObjects(HubRig rig, string id, ASH_DATAOBJECT_TYPE type)
    {
        UnlockFactoryMode unlock;
        rig.Send(cb => new UnlockFactoryMode(id, cb), out unlock);
        Assert.Null(unlock.GetThreeGPPData());
        GetCountOfASHDataMessage count;
        rig.Send(cb => new GetCountOfASHDataMessage(id, cb) { ASH_Data = new ThreeGPPData.ASHDataObjectCount { ASHDataObjectType = type } }, out count);
        // On success, GetThreeGPPData hands back the same count object that was sent, and its
        // ASHDataCount is read next.
        Assert.Same(count.ASH_Data, count.GetThreeGPPData());
        var list = new List<byte[]>();
        // A count of zero gives an empty list. Each read after the first asks for the next object.
        for (int i = 0; i < count.ASH_Data.ASHDataCount; i++)
        {
            GetASHDataMessage get;
            // The first constructor argument is true only when i is 0, which picks the first read
            // over a next read.
            rig.Send(cb => new GetASHDataMessage(i == 0, id, cb) { ASH_Data = new ThreeGPPData.ASHDataClass { ASHDataObjectType = type } }, out get);
            Assert.Same(get.ASH_Data, get.GetThreeGPPData());
            list.Add(get.ASH_Data.ASHDataBuffer);
        }
        return list;
    }

    // SendASHConfigData after the unlock: the result of the set, null when it succeeded
    static object SetConfig(HubRig rig, string id, byte[] blob)
    {
        SetASHDataMessage set;
        rig.Send(cb => new SetASHDataMessage(id, cb)
        {
            ASH_Data = new ThreeGPPData.ASHDataClass { ASHDataObjectType = ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION, ASHDataBuffer = blob }
        }, out set);
        return set.GetThreeGPPData();
    }

    // DoFWFileBuffDownLoadToHub, waiting for AISGDownload_Complete
    static void Download(HubRig rig, string id, string file)
    {
        int before = rig.All<N.AISGDownload_Complete>().Count;
        // The request goes to the bus manager's queue. The helper then polls every 20 ms, for at
        // most 10 s, until one more completion has arrived. On timeout it simply returns, and the
        // caller's count assertions fail.
        rig.DevMgr.TaskQPost(new TaskMessage.AISGDownloadTask(TaskFactory.TASK_ID.THREEGPP_BUS_MANAGER, 0, null) { HubDeviceID = id, FWFileName = file });
        var end = DateTime.UtcNow.AddSeconds(10);
        while (rig.All<N.AISGDownload_Complete>().Count == before && DateTime.UtcNow < end)
            System.Threading.Thread.Sleep(20);
    }

    // RET1 on port B, RET2 on port E
    static AntennaSharingHub_ConfigData Config(string model, ANT_SHARE_MAP_VALUE access)
    {
        var config = new AntennaSharingHub_ConfigData { AntennaModelName = model };
        config.ListAntennaShareMapData.Add(new AntennaShareMapData(ASHConfigTool_Helper.UI_ROW_START, 2) { RETBandNum = 1, AISGPortNum = 2, MapAccessValue = access });
        config.ListAntennaShareMapData.Add(new AntennaShareMapData(ASHConfigTool_Helper.UI_ROW_START + 1, 5) { RETBandNum = 2, AISGPortNum = 5, MapAccessValue = access });
        return config;
    }

    static IEnumerable<string> ReadConfigs(HubRig rig, string id)
    {
        return ReadObjects(rig, id, ASH_DATAOBJECT_TYPE.ASH_DATA_CONFIGURATION).Select(Describe).ToList();
    }

    // a configuration as GetAntennaDataObjectsFromHub parses it: model, and the access of RET1 on port B where it has RET rows
    static string Describe(byte[] buffer)
    {
        var config = new AntennaSharingHub_ConfigData();
        ASHConfigTool_Helper.UpdateAntShareDataObjectFromBuffer(buffer, false, config);
        // A configuration without map rows is described by its model alone. Otherwise Single
        // requires exactly one cell for RET1 on port B and appends its access value.
        return config.ListAntennaShareMapData.Count == 0 ? config.AntennaModelName
            : config.AntennaModelName + " " + config.ListAntennaShareMapData.Single(m => m.RETBandNum == 1 && m.AISGPortNum == 2).MapAccessValue;
    }
}
