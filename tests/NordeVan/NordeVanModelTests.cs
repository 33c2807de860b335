/*
 * Checks each configuration record that the .bin writer puts into blocks by serializing a model
 * and deserializing it into a fresh object. NewBand is the common band fixture, and
 * NordeVanBinaryFileTests reuses it, so changes to its values affect both classes. The records
 * covered are the RET config record, the Annex B record with its frequency word, the connector
 * struct, the protocol mode, antenna sharing and OEM blocks. The optional blocks serialize to null
 * when empty. One test runs under a comma-decimal culture, and one reaches a non-public
 * operating-band helper by reflection.
 */
using System.Linq;
using NordeVan;
using Xunit;

namespace NordeVanTests
{
    // The .bin record pairs of the configuration models (serialize, then deserialize into a new object).
    public class NordeVanModelTests
    {
        /// <summary>
        /// GenerateTiltSensorList is called last so that the four tilt and sensor text entries
        /// become the TiltSensorDataList rows the serializers read.
        /// </summary>
        internal static NGCRBandDataModel NewBand()
        {
            var band = new NGCRBandDataModel
            {
                AntennaModel = "BANDMODEL", ArrayID = "R1", DriveRodID = "B", SensorLen = 105, OvershootDir = 1, OvershootAmt = 300,
                MinTilt = -2.5F, MaxTilt = 12F, LowFreq = 1710, HighFreq = 2690, BeamWidth = "65,63", Gain = "17.5,18",
                TravelRange = 20000, ScrewPitch = 1.5F, TiltValues = "-2.5,0.0,6.5,12.0", SensorValues = "600,4000,12000,19000",
            };
            band.GenerateTiltSensorList();
            return band;
        }

        [Fact]
        public void RetConfigRecordRoundTripsAndCarriesTheHeaderModel()
        {
            // The RET config record has a fixed length of 100 bytes, the same length the .bin test
            // expects for its first block.
            byte[] ret = NewBand().SerializeAsRET_COnfig("HDRMODEL");
            Assert.Equal(100, ret.Length);

            var back = new NGCRBandDataModel();
            string model = null;
            // The header model is returned through model and also stored as AntennaModel; the
            // band's own "BANDMODEL" is not kept.
            back.DeSerializeAsRET_Config(ret, ref model);
            Assert.Equal("HDRMODEL", model);
            Assert.Equal("HDRMODEL", back.AntennaModel);
            // NumberPoints comes back as 4, one per tilt and sensor row written by NewBand.
            Assert.Equal(new object[] { 1, 300, -2.5F, 12F, 4, 1, 105, "R1", "B", 20000, 1.5F },
                new object[] { back.OvershootDir, back.OvershootAmt, back.MinTilt, back.MaxTilt, back.NumberPoints, back.ConnNum, back.SensorLen,
                               back.ArrayID, back.DriveRodID, back.TravelRange, back.ScrewPitch });
            Assert.Equal(new float?[] { -2.5F, 0F, 6.5F, 12F }, back.TiltSensorDataList.Select(r => r.TiltValue));
            Assert.Equal(new int?[] { 600, 4000, 12000, 19000 }, back.TiltSensorDataList.Select(r => r.SensorValue));
        }

        [Fact]
        public void RetConfigRecordFallsBackToTheBandModel()
        {
            var back = new NGCRBandDataModel();
            string model = null;
            // With an empty header model, model is filled from the band's own AntennaModel.
            back.DeSerializeAsRET_Config(NewBand().SerializeAsRET_COnfig(string.Empty), ref model);
            Assert.Equal("BANDMODEL", model);
        }

        [Fact]
        public void RetConfigRecordWithoutRowsKeepsItsLayout()
        {
            var band = NewBand();
            // Clearing the rows makes NumberPoints 0; the fields written after the rows must still
            // decode correctly.
            band.TiltSensorDataList.Clear();
            var back = new NGCRBandDataModel();
            string model = null;
            back.DeSerializeAsRET_Config(band.SerializeAsRET_COnfig("HDRMODEL"), ref model);
            Assert.Equal(new object[] { "HDRMODEL", 0, "R1", "B", 20000 }, new object[] { model, back.NumberPoints, back.ArrayID, back.DriveRodID, back.TravelRange });
        }

        // Tilt and gain text keeps its dots on a machine whose decimal separator is a comma.
        [Fact]
        public void TiltAndGainTextIgnoreACommaDecimalCulture()
        {
            // The culture is set on the thread and restored in finally, so later tests on the same
            // thread keep their original culture even if an assertion fails.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var band = NewBand();
                // The tilt text is rebuilt from the rows; under de-DE it must still use dots and
                // one decimal place.
                band.GenerateTiltSensorData();
                Assert.Equal("-2.5,0.0,6.5,12.0", band.TiltValues);
                band.GenerateTiltSensorList();
                Assert.Equal(new float?[] { -2.5F, 0F, 6.5F, 12F }, band.TiltSensorDataList.Select(r => r.TiltValue));

                byte[] freq = null;
                var back = new NGCRBandDataModel();
                // The frequency word is passed back as an int read from the four bytes, in the
                // machine's byte order.
                back.DeSerializeAsAnnexB(band.SerializeAsAnnexB(ref freq), System.BitConverter.ToInt32(freq, 0));
                // Gain reads back padded to four entries with zeros, and with dots.
                Assert.Equal("17.5,18,0,0", back.Gain);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        // Band 28 is coded in field 0x8 and band 40 in field 0x9, each flagged in field 0x3.
        [Theory]
        [InlineData(28, 703, 803)]
        [InlineData(40, 2300, 2400)]
        public void OperatingBandFieldsGiveTheBandsFrequencyLimits(int band, double low, double high)
        {
            // The type is looked up by name in the model's assembly and called through reflection.
            var type = typeof(NGCRBandDataModel).Assembly.GetType("NordeVan.ThreeGPPOperatingBand");
            var fields = new object[] { (double)band, (ushort)0, (ushort)0, (ushort)0, (ushort)0, (ushort)0 };
            // The out parameters of the invoked method are written back into the fields array, so
            // fields[1] to fields[4] hold the coded band fields afterwards.
            type.GetMethod("GetOperaBandFieldsForFreqBandValues").Invoke(null, fields);
            var args = new object[] { fields[1], fields[2], fields[3], fields[4], null, null };
            // The four coded fields go in; args[4] and args[5] receive the low and high frequency
            // limits.
            type.GetMethod("GetLowHighFreqForOperatingBand").Invoke(null, args);
            Assert.Equal(new[] { low, high }, new[] { (double)args[4], (double)args[5] });
        }

        [Fact]
        public void AnnexBRecordRoundTripsWithItsFrequencyWord()
        {
            byte[] freq = null;
            byte[] annexB = NewBand().SerializeAsAnnexB(ref freq);
            // The Annex B record is 40 bytes. Its frequency word is 1710 × 10000 + 2690 = 17102690
            // = 0x0104F762, which is stored lowest byte first.
            Assert.Equal(40, annexB.Length);
            Assert.Equal(new byte[] { 0x62, 0xF7, 0x04, 0x01 }, freq);

            var back = new NGCRBandDataModel();
            back.DeSerializeAsAnnexB(annexB, System.BitConverter.ToInt32(freq, 0));
            Assert.Equal(1710, back.LowFreq);
            Assert.Equal(2690, back.HighFreq);
            // BeamWidth reads back padded to four entries with zeros.
            Assert.Equal("65,63,0,0", back.BeamWidth);
            Assert.Equal(new[] { 17.5F, 18F, 0F, 0F }, back.Gain.Split(',').Select(float.Parse));
        }

        [Fact]
        public void AnnexBRecordInOemModeCarriesTheFrequencyBandList()
        {
            var band = NewBand();
            // Only when IsOEMEnabled is set does the frequency band list travel in the record and
            // come back unchanged.
            band.IsOEMEnabled = true;
            band.FreqBandsList = "1,3,7";
            byte[] freq = null;
            byte[] annexB = band.SerializeAsAnnexB(ref freq);
            var back = new NGCRBandDataModel();
            back.DeSerializeAsAnnexB(annexB, System.BitConverter.ToInt32(freq, 0));
            Assert.Equal("1,3,7", back.FreqBandsList);
        }

        [Fact]
        public void ConnectorStructIsElevenBytesAndRoundTrips()
        {
            var header = new NGCRHeaderDataModel
            {
                NumConnectors = 2, DrivePowerLevel = 450, IndexPowerLevel = 120, DriveBoostPowerLevel = 700, IndexBoostPowerLevel = 650,
                BoostTemp = -12.5F, IsFWDaisyChain = true,
            };
            // Sets the active flags of connectors 1, 2 and 3 in that order.
            header.SetupIsConnectorActive(true, false, true);
            byte[] st = header.SerializeAsConnectorSt();
            // The connector struct is 11 bytes, the length the .bin test expects for its third
            // block.
            Assert.Equal(11, st.Length);

            var back = new NGCRHeaderDataModel();
            back.DeSerializeAsConnectorSt(st);
            // A negative fractional BoostTemp and the daisy-chain flag must survive alongside the
            // power levels and the three connector flags.
            Assert.Equal(new object[] { 2, 450, 120, 700, 650, -12.5F, true, true, false, true },
                new object[] { back.NumConnectors, back.DrivePowerLevel, back.IndexPowerLevel, back.DriveBoostPowerLevel, back.IndexBoostPowerLevel,
                               back.BoostTemp, back.IsFWDaisyChain, back.IsConn1Active, back.IsConn2Active, back.IsConn3Active });
        }

        [Fact]
        public void ProtocolModeBlockRoundTrips()
        {
            var header = new NGCRHeaderDataModel { ProtoMode = "2" };
            // Port modes 2, 1 and 3 are set for ports 1 to 3 and must come back per port, together
            // with the ProtoMode text.
            header.SetupEachPortProtoMode(2, 1, 3);
            var back = new NGCRHeaderDataModel();
            back.DeSerializeAsProtocolMode(header.SerilaizeForProtocolMode());
            Assert.Equal("2", back.ProtoMode);
            Assert.Equal(new byte[] { 2, 1, 3 }, new[] { back.Port1ProtoMode, back.Port2ProtoMode, back.Port3ProtoMode });
        }

        [Fact]
        public void AntennaSharingBlockIsOmittedWithoutSharingAndRoundTripsWithIt()
        {
            var sharing = new NGCRAntennaSharingDataModel();
            bool c1 = false, c2 = true, c3 = true;
            // With no drive rods in any column, the flags passed in are overwritten so that only
            // connector 1 is active.
            sharing.GetIsActiveForConnectors(ref c1, ref c2, ref c3, false);
            // An empty sharing model serializes to null, so no block is written for it.
            Assert.Null(sharing.SerializeAntennaSharingconfig());
            Assert.Equal(new[] { true, false, false }, new[] { c1, c2, c3 });

            sharing.Col1_DriveRodList.Add("A");
            sharing.Col1_DriveRodList.Add("B");
            sharing.Col3_DriveRodList.Add("C");
            sharing.Port3ProtoMode = 2;
            var back = new NGCRAntennaSharingDataModel();
            // Deserializing must clear DriveRodList, which holds "A" beforehand.
            back.DriveRodList.Add("A");
            back.DeSerializeAntennaSharing(sharing.SerializeAntennaSharingconfig(), 3, false);
            Assert.Equal(new[] { "A", "B" }, back.Col1_DriveRodList);
            Assert.Empty(back.Col2_DriveRodList);
            Assert.Equal(new[] { "C" }, back.Col3_DriveRodList);
            Assert.Empty(back.DriveRodList);
            byte p1 = 0, p2 = 0, p3 = 0;
            back.GetEachPortPortocolModes(ref p1, ref p2, ref p3);
            // Only Port3ProtoMode was set, to 2; ports 1 and 2 read back as 1.
            Assert.Equal(new byte[] { 1, 1, 2 }, new[] { p1, p2, p3 });
            back.GetIsActiveForConnectors(ref c1, ref c2, ref c3, false);
            // Connectors 1 and 3 have drive rods and report active; column 2 is empty and reports
            // inactive.
            Assert.Equal(new[] { true, false, true }, new[] { c1, c2, c3 });
        }

        [Fact]
        public void OemBlockIsOmittedWhenEmptyAndRoundTripsWhenSet()
        {
            var oem = new NGCRnokiaOEMdataModel();
            // An OEM model with nothing set serializes to null, so the block is omitted.
            Assert.Null(oem.Serialize_Oem_Data());
            oem.OEM_VendorCode = "NK"; oem.OEM_ProductNum = "PN-123456789"; oem.OEM_UIDPrefix = "FIA"; oem.OEM_FactoryCode = "A4";
            oem.OEM_MfgYear = "2024"; oem.OEM_MfgWeek = "44"; oem.OEM_SequenceNo = "00001"; oem.OEM_UIDSuffix = "-"; oem.OEM_CfgMask = 0xA400;

            var back = new NGCRnokiaOEMdataModel();
            back.DeSerialize_Oem_Data(oem.Serialize_Oem_Data());
            Assert.Equal(new object[] { "NK", "PN-123456789", "FIA", "A4", "2024", "44", "00001", "-", (ushort)0xA400 },
                new object[] { back.OEM_VendorCode, back.OEM_ProductNum, back.OEM_UIDPrefix, back.OEM_FactoryCode, back.OEM_MfgYear,
                               back.OEM_MfgWeek, back.OEM_SequenceNo, back.OEM_UIDSuffix, back.OEM_CfgMask });
            // After ClearAllData the model again serializes to null, as a new one does.
            back.ClearAllData();
            Assert.Null(back.Serialize_Oem_Data());
        }
    }
}
