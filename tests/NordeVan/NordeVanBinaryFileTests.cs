/*
 * Builds a .bin image in memory in the order the save path uses and checks that the header reader
 * gets every part of it back. BuildFile serializes three blocks from the shared band fixture in
 * NordeVanModelTests. It puts the band's four-byte frequency word and the control data into the
 * header's user data. Only after that does it set the CRC and file size from the finished block
 * bytes, because the header is serialized with both. The tests deserialize that image, validate
 * it, and compare fields, user data, blocks and checksums, or expect a changed byte or length to
 * be rejected.
 */
using System;
using System.Linq;
using System.Text;
using NordeVan;
using Xunit;

namespace NordeVanTests
{
    // The .bin container: LCAC header with user data, CRC-32 over the block payloads, and blocks with a mod-251 checksum.
    public class NordeVanBinaryFileTests
    {
        // One block as the Save_* builders of the configuration file class write it.
        private static byte[] Block(Block_Header.STRUCT_ID id, int seq, byte[] payload)
        {
            // The checksum is computed over the payload before Serialize, because the serialized
            // header carries crc16; the header is followed directly by its payload.
            var header = new Block_Header { db_struct_id = (ushort)id, sequenc_ID = (ushort)seq, block_size = (uint)payload.Length, buff_index = 1 };
            header.Calc_CRC16(payload);
            return header.Serialize().Concat(payload).ToArray();
        }

        /// <summary>
        /// Shared by BuildFile and by the read-back assertion, so both sides start from the same
        /// control values.
        /// </summary>
        private static NGCRControlDataModel IniControl()
        {
            return new NGCRControlDataModel
            {
                PosSensorAvail = 1, SbtPort = 2, ShipOffsetTilt = "2;0", RetMap = "1,2;3", SbtMap = "ns;ds", AilpMap = "io;i",
                BeamMaster = "1;0", PN_Str = "PN1;PN2", Type_Str = "T1",
            };
        }

        // As SaveToBinaryFile puts the file together, without the obfuscation.
        private static byte[] BuildFile(out byte[] blocks)
        {
            // Filled by SerializeAsAnnexB with the band's frequency word, which then becomes the
            // header's user data.
            byte[] freq = null;
            var band = NordeVanModelTests.NewBand();
            band.LowFreq = 791; // 3GPP band 20: the frequency word 7910821 holds 0xA5, the control data's tag
            band.HighFreq = 821;
            blocks = Block(Block_Header.STRUCT_ID.ST_DB_RET_CONFIG, 1, band.SerializeAsRET_COnfig("HDRMODEL"))
                .Concat(Block(Block_Header.STRUCT_ID.ST_DB_FREQ, 2, band.SerializeAsAnnexB(ref freq)))
                .Concat(Block(Block_Header.STRUCT_ID.ST_DB_CONNECTOR, 3, new NGCRHeaderDataModel { NumConnectors = 1 }.SerializeAsConnectorSt())).ToArray();
            // numberBlocks must match the three blocks concatenated above; Validate_ACF_Header
            // later checks the header against the real bytes.
            var lcac = new LCAC_BinayFileHeader { UserData_Bytes = freq, numberBlocks = 3 };
            lcac.SetUserData_NumSBTPorts(2);
            lcac.SetUserData_FromControlData(IniControl());
            // CRC and file size are set last, after the user data, and are taken from the complete
            // block bytes; setting them earlier would miss bytes added later.
            lcac.UpdateCRCForBytes(LCAC_BinayFileHeader.GetStructDataBytesFromAllDataBytes(blocks));
            lcac.UpdateFileSize(blocks.Length);
            return lcac.SerializeData().Concat(blocks).ToArray();
        }

        [Fact]
        public void BinFileHeaderUserDataAndBlocksReadBack()
        {
            byte[] blocks;
            byte[] file = BuildFile(out blocks);
            // The first 16 bytes must equal this ASCII text except at index 4, which must hold
            // 0xFE instead of the text's character.
            Assert.Equal(Encoding.ASCII.GetBytes("CACM\u007FCPCOMMRET2S").Select((b, i) => i == 4 ? (byte)0xFE : b), file.Take(16));

            var lcac = new LCAC_BinayFileHeader();
            lcac.DeSerializeData(file);
            lcac.Validate_ACF_Header(file);
            Assert.Equal(3, lcac.NumberBlocks);
            // The word packs low and high frequency as low × 10000 + high: 791 × 10000 + 821 =
            // 7910821 (0x0078B6A5), whose lowest byte is the 0xA5 noted above.
            Assert.Equal(7910821, lcac.GetLowHighFreqValueForBandNum(1));
            Assert.Equal(2, lcac.GetUserData_NumSBTPorts());

            var control = new NGCRControlDataModel();
            lcac.UpdateControlData_FromUserData(ref control);
            var ini = IniControl();
            Assert.Equal(new object[] { ini.PosSensorAvail, ini.SbtPort, ini.ShipOffsetTilt, ini.RetMap, ini.SbtMap, ini.AilpMap, ini.BeamMaster, ini.PN_Str, ini.Type_Str },
                new object[] { control.PosSensorAvail, control.SbtPort, control.ShipOffsetTilt, control.RetMap, control.SbtMap, control.AilpMap, control.BeamMaster, control.PN_Str, control.Type_Str });

            // Blocks are read from DataProcess_Bytes in file order, so the ids 10, 11 and 12 and
            // the payload lengths 100, 40 and 11 follow BuildFile's order.
            Block_Header[] read = Block_Header.GetBlockHeaderDataArray(lcac.DataProcess_Bytes);
            Assert.Equal(new[] { 10, 11, 12 }, read.Select(b => (int)b.db_struct_id));
            Assert.Equal(new[] { 100, 40, 11 }, read.Select(b => b.buff_payload.Length));
            // The first block's payload starts after its 12-byte serialized header.
            Assert.Equal(blocks.Skip(12).Take(100), read[0].buff_payload);
            // Recomputing the checksum on the read payload must give the stored crc16, which shows
            // the stored value survived the round trip.
            var check = new Block_Header();
            check.Calc_CRC16(read[1].buff_payload);
            Assert.Equal(check.crc16, read[1].crc16);
        }

        [Fact]
        public void BinFileWithAlteredPayloadOrSizeIsRejected()
        {
            byte[] blocks;
            byte[] file = BuildFile(out blocks);
            // Flipping one bit in the last block's payload leaves the length unchanged, so only
            // the CRC check can catch it.
            file[file.Length - 1] ^= 0x01;
            var lcac = new LCAC_BinayFileHeader();
            lcac.DeSerializeData(file);
            Assert.Contains("CRC", Assert.Throws<Exception>(() => lcac.Validate_ACF_Header(file)).Message);

            // One extra trailing byte makes the real length disagree with the size stored in the
            // header.
            byte[] longer = BuildFile(out blocks).Concat(new byte[] { 0 }).ToArray();
            lcac = new LCAC_BinayFileHeader();
            lcac.DeSerializeData(longer);
            Assert.Contains("file size", Assert.Throws<Exception>(() => lcac.Validate_ACF_Header(longer)).Message);
        }

        [Fact]
        public void BinFileHeaderReadBackSerializesToTheSameLayout()
        {
            byte[] blocks;
            byte[] file = BuildFile(out blocks);
            var lcac = new LCAC_BinayFileHeader();
            lcac.DeSerializeData(file);
            byte[] again = lcac.SerializeData();
            // Bytes 34 to 43 are excluded from the comparison; every other header byte must
            // serialize exactly as it was read.
            Func<byte, int, bool> notDate = (b, i) => i < 34 || i >= 44;
            Assert.Equal(file.Take(again.Length).Where(notDate), again.Where(notDate));
        }

        [Fact]
        public void BinFileWithoutUserDataIsRead()
        {
            // No user data is set here, so the header is serialized without any and the number of
            // SBT ports reads back as 0.
            byte[] blocks = Block(Block_Header.STRUCT_ID.ST_DB_CONNECTOR, 1, new NGCRHeaderDataModel { NumConnectors = 1 }.SerializeAsConnectorSt());
            var lcac = new LCAC_BinayFileHeader { numberBlocks = 1 };
            lcac.UpdateCRCForBytes(LCAC_BinayFileHeader.GetStructDataBytesFromAllDataBytes(blocks));
            lcac.UpdateFileSize(blocks.Length);
            byte[] file = lcac.SerializeData().Concat(blocks).ToArray();

            var read = new LCAC_BinayFileHeader();
            read.DeSerializeData(file);
            read.Validate_ACF_Header(file);
            Assert.Equal(0, read.GetUserData_NumSBTPorts());
            Assert.Single(Block_Header.GetBlockHeaderDataArray(read.DataProcess_Bytes));
        }

        [Fact]
        public void DataBufferTakesDataAgainAfterReset()
        {
            // With capacity 2, "ab" fills the buffer. Reset must clear both bytes and the write
            // position, so 'c' lands at index 0 and index 1 reads 0.
            var buffer = new DataBuffer(2);
            buffer.AddData("ab");
            buffer.ResetData();
            buffer.AddData((byte)'c');
            Assert.Equal(new byte[] { (byte)'c', 0 }, buffer.Data_Buffer);
        }

        [Fact]
        public void BlockChecksumIsFletcherModulo251()
        {
            // Pins the exact checksum for two inputs; {250, 250} checks values that lie just below
            // the modulus 251.
            var header = new Block_Header();
            header.Calc_CRC16(new byte[] { 1, 2 });
            Assert.Equal(0x0604, header.crc16);
            header.Calc_CRC16(new byte[] { 250, 250 });
            Assert.Equal(0xFAFA, header.crc16);
        }

        [Fact]
        public void Crc32IsTheReflectedIeeeCrc()
        {
            // 0xCBF43926 is the standard check value of the reflected IEEE CRC-32 for the ASCII
            // digits 1 to 9.
            Assert.Equal(0xCBF43926u, CRCHandler.CalcCRC32(Encoding.ASCII.GetBytes("123456789")));
        }

        [Fact]
        public void BeamMasterAndSbtPortsKeepTheirTextFormsThroughTheBinForms()
        {
            // Only the binary forms BeamMasterAvail and SBTPortsPresent are copied. The text forms
            // on the new object must therefore be rebuilt from them.
            var control = new NGCRControlDataModel { BeamMaster = "0;1;0", SbtPort = 3 };
            var back = new NGCRControlDataModel { BeamMasterAvail = control.BeamMasterAvail, SBTPortsPresent = control.SBTPortsPresent };
            Assert.Equal("0;1;0", back.BeamMaster);
            Assert.Equal(3, back.SbtPort);
            // A single "0" entry gives a BeamMasterAvail of 0.
            Assert.Equal(0, new NGCRControlDataModel { BeamMaster = "0" }.BeamMasterAvail);
        }

        [Fact]
        public void TiltRangeBlockRoundTrips()
        {
            // The range comes from a sensor length of 105 and a pitch of 1.5, the same values as
            // the band fixture. All four values must survive serialize and deserialize.
            var range = NGCRDataHelper.GetRangeValuesForSensorLength(105, 1.5F);
            var back = new NGCRDataHelper.BandRangeVal();
            back.DeSerializeData(range.SerilaizeData());
            Assert.Equal(new[] { range.minValue, range.maxValue, range.BufferRetractSide, range.BufferExtendSide },
                new[] { back.minValue, back.maxValue, back.BufferRetractSide, back.BufferExtendSide });
        }
    }
}
