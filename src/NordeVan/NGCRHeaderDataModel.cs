/*
 * Holds the values of an antenna header, checks them against fixed ranges, and converts them to
 * and from two byte blocks: an 11-byte connector block and a variable-length protocol-mode block.
 * ValidateHeaderData runs its checks in a fixed order and reports only the first one that fails.
 * The serializers read the public fields as they stand. The deserializers write those fields back,
 * and return without changing anything when the input is null or too short.
 * DeSerializeAsProtocolMode stores the three port modes through SetupEachPortProtoMode, and
 * SerilaizeForProtocolMode writes them out again.
 */
using System;
using System.Text;

namespace NordeVan
{
    /// <summary>
    /// Values of the [header] section, and their .bin forms.
    /// CONNECTOR block (11 bytes): [0] bit 7 firmware daisy chain, bits 4-6 connectors 1-3 active,
    /// bits 0-3 number of connectors; [1-2] drive, [3-4] index, [5-6] drive boost, [7-8] index boost
    /// power level (u16 LE); [9-10] boost temperature x10 (s16 LE).
    /// MFG block (protocol mode): [0-2] protocol mode of AISG ports 1-3, then the Protocol Mode text (ASCII).
    /// </summary>
    public class NGCRHeaderDataModel
    {
        /// <summary>
        /// One flag byte plus five 2-byte values (four power levels and the temperature) makes 11.
        /// SerializeAsConnectorSt allocates exactly this size, and DeSerializeAsConnectorSt ignores
        /// any shorter input.
        /// </summary>
        public const int CONNECTOR_ST_SIZE = 11;

        public string AntennaModel = string.Empty;
        public int NumBands;
        public int NumConnectors;
        public int DrivePowerLevel;
        public int IndexPowerLevel;
        public float BoostTemp;
        public int DriveBoostPowerLevel;
        public int IndexBoostPowerLevel;
        public string ProtoMode = string.Empty;
        public float ScrewPitch;
        public byte SBTPortNumSelect;
        public string EdgesPerMMValue = string.Empty;
        public bool IsFWDaisyChain;

        public bool IsConn1Active;
        public bool IsConn2Active;
        public bool IsConn3Active;
        /// <summary>
        /// Each port mode stays 1 until SetupEachPortProtoMode or DeSerializeAsProtocolMode sets
        /// it.
        /// </summary>
        public byte Port1ProtoMode = 1;
        public byte Port2ProtoMode = 1;
        public byte Port3ProtoMode = 1;

        /// <summary>
        /// The checks run in this order: antenna model, bands 1–6, drive and index power 100–500,
        /// boost temperature −40 to 0, boost powers 100–700, then screw pitch 1–5. Each check runs
        /// only while every earlier one passed. NumConnectors and ProtoMode are not checked here.
        /// </summary>
        public bool ValidateHeaderData(out string errorStr)
        {
            errorStr = string.Empty;
            NGCRDataValidate validator = new ValidateAntModel(null);
            string entryName = "Antenna model";
            bool isValid = validator.Validate(this.AntennaModel);
            if (isValid)
            {
                validator = new ValidateNumRangeData(null, 1, 6, false);
                isValid = validator.Validate(this.NumBands);
                entryName = "Number of bands";
            }
            if (isValid)
            {
                validator = new ValidateNumRangeData(null, 100, 500, false);
                isValid = validator.Validate(this.DrivePowerLevel);
                entryName = "Drive Power Level";
            }
            if (isValid)
            {
                validator = new ValidateNumRangeData(null, 100, 500, false);
                isValid = validator.Validate(this.IndexPowerLevel);
                entryName = "Index Power Level";
            }
            if (isValid)
            {
                validator = new ValidateNumRangeData(null, -40F, 0F, false);
                isValid = validator.Validate(this.BoostTemp);
                entryName = "Boost Temperature";
            }
            if (isValid)
            {
                validator = new ValidateNumRangeData(null, 100, 700, false);
                isValid = validator.Validate(this.DriveBoostPowerLevel);
                entryName = "Drive Boost Power Level";
            }
            if (isValid)
            {
                validator = new ValidateNumRangeData(null, 100, 700, false);
                isValid = validator.Validate(this.IndexBoostPowerLevel);
                entryName = "Index Boost Power Level";
            }
            if (isValid)
            {
                validator = new ValidateNumRangeData(null, 1F, 5F, false);
                isValid = validator.Validate(this.ScrewPitch);
                entryName = "Screw Pitch";
            }
            // On failure, validator and entryName still refer to the step that failed, because
            // neither is replaced once isValid turns false. The message therefore names that entry
            // and uses that validator's ErrorString.
            if (!isValid)
            {
                errorStr = string.Format("{0}: {1}", entryName, validator.ErrorString);
            }
            return isValid;
        }

        public void SetupIsConnectorActive(bool isConn1Active, bool isConn2Active, bool isConn3Active)
        {
            IsConn1Active = isConn1Active;
            IsConn2Active = isConn2Active;
            IsConn3Active = isConn3Active;
        }

        public void SetupEachPortProtoMode(byte port1Proto, byte port2Proto, byte port3Proto)
        {
            Port1ProtoMode = port1Proto;
            Port2ProtoMode = port2Proto;
            Port3ProtoMode = port3Proto;
        }

        public byte[] SerializeAsConnectorSt()
        {
            byte[] data_bytes = new byte[CONNECTOR_ST_SIZE];
            int index = 0;
            // Example: daisy chain on, connectors 1 and 3 active, NumConnectors 3 gives 0x80 |
            // 0x40 | 0x10 | 0x03 = 0xD3. NumConnectors is masked to its low 4 bits, so 18 would be
            // stored as 2.
            data_bytes[index++] = (byte)((IsFWDaisyChain ? 0x80 : 0) | (IsConn3Active ? 0x40 : 0) | (IsConn2Active ? 0x20 : 0)
                                    | (IsConn1Active ? 0x10 : 0) | (NumConnectors & 0x0F));
            // Each value is written low byte first. The temperature goes in tenths through a
            // short, so −12.5 becomes −125, written as 0x83 0xFF. Power levels above 0xFFFF lose
            // their high bits.
            foreach (int value in new int[] { DrivePowerLevel, IndexPowerLevel, DriveBoostPowerLevel, IndexBoostPowerLevel, (short)Math.Round(BoostTemp * 10) })
            {
                data_bytes[index++] = (byte)(value & 0xFF);
                data_bytes[index++] = (byte)((value >> 8) & 0xFF);
            }
            return data_bytes;
        }

        public void DeSerializeAsConnectorSt(byte[] data_bytes)
        {
            // Null or short input leaves every field unchanged.
            if (data_bytes == null || data_bytes.Length < CONNECTOR_ST_SIZE)
            {
                return;
            }
            IsFWDaisyChain = (data_bytes[0] & 0x80) != 0;
            IsConn3Active = (data_bytes[0] & 0x40) != 0;
            IsConn2Active = (data_bytes[0] & 0x20) != 0;
            IsConn1Active = (data_bytes[0] & 0x10) != 0;
            NumConnectors = data_bytes[0] & 0x0F;
            DrivePowerLevel = data_bytes[1] | (data_bytes[2] << 8);
            IndexPowerLevel = data_bytes[3] | (data_bytes[4] << 8);
            DriveBoostPowerLevel = data_bytes[5] | (data_bytes[6] << 8);
            IndexBoostPowerLevel = data_bytes[7] | (data_bytes[8] << 8);
            // The cast to short restores the sign before scaling: bytes 0x83 0xFF give −125, which
            // becomes −12.5.
            BoostTemp = (short)(data_bytes[9] | (data_bytes[10] << 8)) / 10.0F;
        }

        public byte[] SerilaizeForProtocolMode()
        {
            // A null ProtoMode is treated as empty, which yields a block of just the three port
            // bytes.
            string protoMode = ProtoMode ?? string.Empty;
            byte[] data_bytes = new byte[3 + protoMode.Length];
            data_bytes[0] = Port1ProtoMode;
            data_bytes[1] = Port2ProtoMode;
            data_bytes[2] = Port3ProtoMode;
            // ASCII encoding gives one byte per character, so the text fills exactly the bytes
            // after offset 3.
            Encoding.ASCII.GetBytes(protoMode, 0, protoMode.Length, data_bytes, 3);
            return data_bytes;
        }

        public void DeSerializeAsProtocolMode(byte[] data_bytes)
        {
            // Input shorter than 3 bytes changes nothing. Exactly 3 bytes sets the port modes and
            // leaves ProtoMode empty.
            if (data_bytes == null || data_bytes.Length < 3)
            {
                return;
            }
            SetupEachPortProtoMode(data_bytes[0], data_bytes[1], data_bytes[2]);
            ProtoMode = Encoding.ASCII.GetString(data_bytes, 3, data_bytes.Length - 3);
        }
    }
}
