/*
 * Holds one band's antenna settings as change-notifying properties, typically bound to a WPF
 * editor, and converts them to and from two fixed binary records: a 100-byte RET configuration
 * record and a 40-byte Annex B operating-band record with a separate 4-byte low/high frequency
 * word. The tilt/sensor calibration points exist in three forms: comma strings, the observable row
 * list, and 4-byte little-endian pairs. The Generate methods move data between these forms, and
 * the row list is the one the serializers and the validator read. ValidateBandData runs the field
 * validators in a fixed order and stops at the first failure. GetReqDataFromBandList collects the
 * IDs of every band so that uniqueness checks can see them.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Globalization;

namespace NordeVan
{
    /// <summary>
    /// Provides the class with all the Antenna parameteres applicable for a single band, as defined in Hardware Config Doc v0.27.
    /// This class also includes functionality for serialization and de-serialization of the data.
    /// </summary>
    public class NGCRBandDataModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Text fields start as empty strings so the serializers and validators can read Length or
        /// Split without a null check; _antennaModel and _freqBandsList are set to empty by the
        /// constructor instead.
        /// </summary>
        private string _arrayID = string.Empty;
        private string _driveRodID = string.Empty;
        private string _antennaModel;
        private int _connNum;
        private int _sensorLen;
        private int _numberPoints;
        private int _overshootDir;
        private int _overshootAmt;
        private float _minTilt;
        private float _maxTilt;
        private int _lowFreq;
        private int _highFreq;
        /// <summary>
        /// Comma-separated beamwidth values; Annex B serialization stores up to four of them as
        /// 16-bit words.
        /// </summary>
        private string _beamWidth = string.Empty;
        /// <summary>
        /// Comma-separated gain values in dB; each is stored as tenths in one byte, so 17.5 becomes
        /// 175.
        /// </summary>
        private string _gain = string.Empty;
        /// <summary>
        /// Comma-separated tilt and sensor strings whose entries pair by position;
        /// GenerateTiltSensorList turns them into rows only when both strings have the same number
        /// of entries.
        /// </summary>
        private string _tiltValues = string.Empty;
        private string _sensorValues = string.Empty;
        private int _travelRange;
        /// <summary>
        /// Chooses how SerializeAsAnnexB builds the operating-band fields: from LowFreq/HighFreq
        /// when false, or from FreqBandsList when true.
        /// </summary>
        private bool _isOEmEnabled;
        private string _freqBandsList;

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties
        public string AntennaModel { get { return _antennaModel; } set { if (value != _antennaModel) { _antennaModel = value; NotifyPropertyChanged("AntennaModel"); } } }
        public string ArrayID { get { return _arrayID; } set { if (value != _arrayID) { _arrayID = value; NotifyPropertyChanged("ArrayID"); } } }
        public string DriveRodID { get { return _driveRodID; } set { if (value != _driveRodID) { _driveRodID = value; NotifyPropertyChanged("DriveRodID"); } } }
        /// <summary>
        /// Assigning null stores 0 without raising PropertyChanged, so the getter never returns
        /// null; the same holds for every other int?/float? property here.
        /// </summary>
        public int? ConnNum { get { return _connNum; } set { if (value != null) { if (value.Value != this._connNum) { _connNum = value.Value; NotifyPropertyChanged("ConnNum"); } } else this._connNum = 0; } }
        public int? SensorLen { get { return _sensorLen; } set { if (value != null) { if (value.Value != this._sensorLen) { _sensorLen = value.Value; NotifyPropertyChanged("SensorLen"); } } else this._sensorLen = 0; } }
        public int? NumberPoints { get { return _numberPoints; } set { if (value != null) { if (value.Value != this._numberPoints) { _numberPoints = value.Value; NotifyPropertyChanged("NumberPoints"); } } else this._numberPoints = 0; } }
        public int OvershootDir { get { return _overshootDir; } set { if (value != _overshootDir) { _overshootDir = value; NotifyPropertyChanged("OvershootDir"); } } }
        public int? OvershootAmt { get { return _overshootAmt; } set { if (value != null) { if (value.Value != this._overshootAmt) { _overshootAmt = value.Value; NotifyPropertyChanged("OvershootAmt"); } } else this._overshootAmt = 0; } }
        public float? MinTilt { get { return _minTilt; } set { if (value != null) { if (value.Value != this._minTilt) { _minTilt = value.Value; NotifyPropertyChanged("MinTilt"); } } else this._minTilt = 0.0F; } }
        public float? MaxTilt { get { return _maxTilt; } set { if (value != null) { if (value.Value != this._maxTilt) { _maxTilt = value.Value; NotifyPropertyChanged("MaxTilt"); } } else this._maxTilt = 0.0F; } }
        public int? LowFreq { get { return _lowFreq; } set { if (value != null) { if (value.Value != this._lowFreq) { _lowFreq = value.Value; NotifyPropertyChanged("LowFreq"); } } else this._lowFreq = 0; } }
        public int? HighFreq { get { return _highFreq; } set { if (value != null) { if (value.Value != this._highFreq) { _highFreq = value.Value; NotifyPropertyChanged("HighFreq"); } } else this._highFreq = 0; } }
        public string BeamWidth { get { return _beamWidth; } set { if (value != _beamWidth) { _beamWidth = value; NotifyPropertyChanged("BeamWidth"); } } }
        public string Gain { get { return _gain; } set { if (value != _gain) { _gain = value; NotifyPropertyChanged("Gain"); } } }
        public string TiltValues { get { return _tiltValues; } set { if (value != _tiltValues) { _tiltValues = value; NotifyPropertyChanged("TiltValues"); } } }
        public string SensorValues { get { return _sensorValues; } set { if (value != _sensorValues) { _sensorValues = value; NotifyPropertyChanged("SensorValues"); } } }
        public int TravelRange { get { return _travelRange; } set { if (value != _travelRange) { _travelRange = value; NotifyPropertyChanged("TravelRange"); } } }
        /// <summary>
        /// Unlike the notifying properties, ScrewPitch, the option lists and IsOEMEnabled raise no
        /// PropertyChanged, so a bound view won't refresh when they are reassigned.
        /// </summary>
        public float ScrewPitch { get; set; }
        public ObservableCollection<int> ConnNumList { get; set; }
        public List<int> SensorLenList { get; set; }
        public List<int> NumPointsList { get; set; }
        public List<string> OverShootDirList { get; set; }
        public List<string> DriveRodIdList { get; set; }
        /// <summary>
        /// The authoritative calibration points for serialization and validation; the comma strings
        /// only follow it after GenerateTiltSensorData runs.
        /// </summary>
        public ObservableCollection<TiltSensorDataRow> TiltSensorDataList { get; set; }

        public bool IsOEMEnabled { get { return _isOEmEnabled; } set { this._isOEmEnabled = value; } }

        //Overall band model can be serialized as - RET_CONFIG & AnnexB types.
        //For Annex B, the band parameteres are combination of both FreqBandsList and LowFreq & HighFreq param.
        //When the band data is generated for a RET Config serialization, the FreqBandsList would be empty.
        //A custom/OEM mode would have the Freq bands field populated, while on a non-custom/OEM mode, this field would be empty,
        //and the value would be populated using the LowFreq & HighFreq param.
        public string FreqBandsList { get { return _freqBandsList; } set { if (value != _freqBandsList) { _freqBandsList = value; NotifyPropertyChanged("FreqBandsList"); } } }

        #endregion

        /// <summary>
        /// The option lists feed selection controls, and the defaults of connector 1 and sensor
        /// length 105 go through the setters; no handler can be attached yet, so no notification is
        /// seen.
        /// </summary>
        public NGCRBandDataModel()
        {
            ConnNumList = new ObservableCollection<int>() { 1 };
            SensorLenList = new List<int>() { 88, 105 };
            NumPointsList = new List<int>() { 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            OverShootDirList = new List<string>() { "0 - No Overshoot", "1 - Overshoot Extend", "2 - Overshoot Retract" };
            TiltSensorDataList = new ObservableCollection<TiltSensorDataRow>();
            DriveRodIdList = new List<string>() { "A", "B", "C", "D", "E", "F" };

            this.ConnNum = 1;
            this.SensorLen = 105;
            this.AntennaModel = string.Empty;
            this.FreqBandsList = string.Empty;
        }


        /// <summary>
        /// Checks for null first because PropertyChanged has no subscribers until a binding or
        /// listener attaches.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Generates individual tilt & sensor values lists from the string based serial values
        /// </summary>
        public void GenerateTiltSensorList()
        {
            // The rows are cleared first, so any early return below leaves an empty list rather
            // than stale rows.
            TiltSensorDataList.Clear();
            if (string.IsNullOrEmpty(this._tiltValues) || string.IsNullOrEmpty(this._sensorValues) )
            {
                return;
            }

            string[] tiltVals = this._tiltValues.Split(new char[] { ',' } ,System.StringSplitOptions.RemoveEmptyEntries);
            string[] sensorVals = this._sensorValues.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            // A count mismatch, for example tilts "2.5,10.0" against sensors "1000", yields no
            // rows at all rather than a partial pairing.
            if (tiltVals.Length != sensorVals.Length)
                return;

            for (int ii = 0; ii < tiltVals.Length; ii++)
            {
                TiltSensorDataRow row = new TiltSensorDataRow();
                // The tilt goes through decimal before float and is parsed with a dot as decimal
                // separator whatever the machine's culture, as the comma separates the entries.
                row.TiltValue = Convert.ToSingle(Convert.ToDecimal(tiltVals[ii], CultureInfo.InvariantCulture));
                row.SensorValue = Convert.ToInt32(sensorVals[ii]);
                TiltSensorDataList.Add(row);
            }
        }

        /// <summary>
        /// Generates string based tilt & sensor value lists from the actual list of values.
        /// This final string list of sensor & tilt will be used in serialization/de-serialization.
        /// </summary>
        public void GenerateTiltSensorData()
        {
            // With no rows, TiltValues and SensorValues keep their previous text instead of being
            // emptied.
            if (TiltSensorDataList.Count > 0)
            {
                StringBuilder stringTilts= new StringBuilder();
                StringBuilder stringSensors = new StringBuilder();

                foreach (TiltSensorDataRow tsDataRow in TiltSensorDataList)
                {
                    if (stringTilts.Length > 0)
                        stringTilts.Append(",");
                    // Tilts are written with one decimal place, so rows (2.5, 1000) and (10, 2000)
                    // give "2.5,10.0" and "1000,2000"; assigning through the properties raises
                    // PropertyChanged.
                    stringTilts.Append((tsDataRow.TiltValue.Value).ToString("F1", CultureInfo.InvariantCulture));

                    if (stringSensors.Length > 0)
                        stringSensors.Append(",");
                    stringSensors.Append(tsDataRow.SensorValue.ToString());
                }
                if (stringTilts.Length > 0)
                    TiltValues = stringTilts.ToString();

                if (stringSensors.Length > 0)
                    SensorValues = stringSensors.ToString();
            }
        }

        /// <summary>
        /// Generates a byte based tilt & sensor values list from the actual list of values.
        /// This final byte list of sensor & tilt will be used in serialization of the data
        /// </summary>
        /// <returns></returns>
        public byte[] GenerateTitlSensorDataBytes()
        {
            // Returns null for zero rows or more than 16, since the RET record reserves exactly 16
            // four-byte slots.
            byte[] tiltSensorDataBytes = null;

            if (TiltSensorDataList.Count == 0 || TiltSensorDataList.Count > 16)
                return tiltSensorDataBytes;

            tiltSensorDataBytes = new byte[TiltSensorDataList.Count * 4];
            int index = 0;
            foreach (TiltSensorDataRow tsDataRow in TiltSensorDataList)
            {
                // The tilt is stored as signed tenths of a degree, with the float-to-short cast
                // cutting off anything below a tenth; 2.5 becomes 25, and -1.5 becomes -15, stored
                // as 0xF1 0xFF.
                short tiltValue = (short)(tsDataRow.TiltValue.Value * 10.0F);
                short sensorValue = (short)(tsDataRow.SensorValue.Value);
                // Each row takes four little-endian bytes: tilt low, tilt high, sensor low, sensor
                // high. Row (2.5, 1000) gives 0x19 0x00 0xE8 0x03.
                tiltSensorDataBytes[index++] = (byte)(tiltValue & 0xFF);
                tiltSensorDataBytes[index++] = (byte)((tiltValue >> 8) & 0xFF);
                tiltSensorDataBytes[index++] = (byte)(sensorValue & 0xFF);
                tiltSensorDataBytes[index++] = (byte)((sensorValue >> 8) & 0xFF);
            }

            return tiltSensorDataBytes;
        }

        /// <summary>
        /// Generates individual tilt & sensor values lists from the byte array
        /// </summary>
        /// <param name="data_bytes"></param>
        public void GenerateTitlSensorListfromBytes(byte[] data_bytes)
        {
            // The inverse of GenerateTitlSensorDataBytes: each 4-byte group becomes one row, so
            // the input length should be a multiple of 4.
            TiltSensorDataList.Clear();
            if (data_bytes == null || (data_bytes != null && data_bytes.Length == 0))
                return;
            
            int index = 0;
            while (index < data_bytes.Length)
            {

                // The two bytes are combined and cast to short before dividing, which restores
                // negative tilts: 0xF1 0xFF gives -15, then -1.5.
                float tilt = (float)((short)(data_bytes[index++] | (data_bytes[index++] << 8)) / 10.0);
                int sensor = (short)(data_bytes[index++] | (data_bytes[index++] << 8));

                var row = new TiltSensorDataRow();
                row.TiltValue = tilt;
                row.SensorValue = sensor;
                TiltSensorDataList.Add(row);
            }
        }

        /// <summary>
        ///  This function undertakes the task of control data serialization  
        /// </summary>
        /// <param name="antennaModelName"></param>
        /// <returns></returns>
        public byte[] SerializeAsRET_COnfig(string antennaModelName)
        {
            // The RET record is always 100 bytes: a 10-byte header at 0, 64 bytes of tilt/sensor
            // slots at 10, a 16-byte model at 74, connector and sensor length at 90 and 91, array
            // ID at 92, drive rod at 95, travel range at 96 and screw pitch at 98.
            byte[] data_bytes = new byte[100];
            int index = 0;

            // Byte 0 is always 0x01; DeSerializeAsRET_Config starts reading at index 1 and skips
            // it.
            data_bytes[index++] = (byte)(0x01);
            data_bytes[index++] = (byte)(this.OvershootDir);
            data_bytes[index++] = (byte)(this.OvershootAmt.Value & 0xFF);
            data_bytes[index++] = (byte)((this.OvershootAmt.Value >> 8) & 0xFF);
            // The point count written here is the actual row count, not NumberPoints, so it always
            // matches the slots that follow.
            data_bytes[index++] = (byte)(this.TiltSensorDataList.Count & 0xFF);
            data_bytes[index++] = (byte)((this.TiltSensorDataList.Count >> 8) & 0xFF);

            // Going through decimal keeps a float such as 2.3 at exactly 23 tenths before the cast
            // to short; -1.5 is stored as -15 in two's complement.
            short tiltValue = (short)((decimal)(this.MinTilt.Value) * 10);
            data_bytes[index++] = (byte)(tiltValue & 0xFF);
            data_bytes[index++] = (byte)((tiltValue >> 8) & 0xFF);
            tiltValue = (short)((decimal)(this.MaxTilt.Value) * 10);
            data_bytes[index++] = (byte)(tiltValue & 0xFF);
            data_bytes[index++] = (byte)((tiltValue >> 8) & 0xFF);

            // The helper returns null for no rows or more than 16; then the slots stay zero.
            byte[] tiltSensor_data_bytes = GenerateTitlSensorDataBytes();
            if (tiltSensor_data_bytes != null)
                Array.Copy(tiltSensor_data_bytes, 0, data_bytes, index, tiltSensor_data_bytes.Length);
            // The index always advances by the full 64 bytes whatever the row count, so the fields
            // after it keep fixed offsets; unused slots stay zero.
            index += (16 * 4);

            // The model given (the header's), else the band's own, is written as one byte per
            // char, cut at 16 chars and zero-padded; the reader trims those trailing zeros.
            string modelName = string.IsNullOrEmpty(antennaModelName) ? this.AntennaModel : antennaModelName;
            for (int jj = 0; jj < 16; jj++)
            {
                if (jj < modelName.Length)
                {
                    data_bytes[index + jj] = (byte)modelName[jj];
                }
            }
            index += 16;
            // Connector number and sensor length are each cast to a single byte, so only values 0
            // to 255 survive the round trip.
            data_bytes[index++] = (byte)(this.ConnNum.Value);
            data_bytes[index++] = (byte)(this.SensorLen.Value);

            for (int jj = 0; jj < 3; jj++)
            {
                if (jj < this.ArrayID.Length)
                {
                    data_bytes[index + jj] = (byte)this.ArrayID[jj];
                }
            }

            index += 3;
            // Only the first char of DriveRodID is stored, so it must be non-empty.
            data_bytes[index++] = (byte)(this.DriveRodID[0]);
            // The travel range is stored as a signed 16-bit little-endian value at offsets 96 to
            // 97.
            short travelRange = (short)this.TravelRange;
            data_bytes[index++] = (byte)(travelRange & 0xFF);
            data_bytes[index++] = (byte)((travelRange >> 8) & 0xFF);
            // The screw pitch is stored in ten-thousandths, and only the low 16 bits are written:
            // 1.5 becomes 15000, which is 0x98 0x3A. The reader divides the unsigned value back by
            // 10000.
            int screwPitch = Convert.ToInt32(this.ScrewPitch * 10000.0F);
            data_bytes[index++] = (byte)(screwPitch & 0xFF);
            data_bytes[index++] = (byte)((screwPitch >> 8) & 0xFF);
            return data_bytes;
        }


        /// <summary>
        /// This function undertakes the task of serialize the antenna configuration data as per ANNEX-B 
        /// as specified in Hardware Config document v0.27
        /// Currently, there are 3 fields represented as Special, User_Data_Slot_133 & User_Data_Slot_145.
        /// Special field are expected to be padded with 0xFF, always.
        /// User_Data_Slot_133 represents Operating band as specified in Annex-B as in Hardware config doc.
        /// User_Data_Slot_145 has 2 components - first being the internal freq band  and then the beamwidth & gains of each of the Freq bands of Operating band.
        /// User_Data_Slot_145 is proposed to be used for roadmap to be later used as the represent the precise operating band.
        /// Currently user_data_slot_134 & user_data_slot_135 are not used in the calculation or generation of specified tests mode commands.
        /// </summary>
        /// <param name="userData_highLowFreq"></param>
        /// <returns></returns>
        public byte[] SerializeAsAnnexB(ref byte[] userData_highLowFreq )
        {
            // The Annex B record is 40 bytes. Offsets 0 to 17 are not written here and stay zero.
            // Fields 0x3, 0x8, 0x9 and 0xA sit at 18 to 25, beamwidths at 26 to 33, gains at 34 to
            // 37 and field 0xB at 38 to 39.
            byte[] data_bytes = new byte[40];
            int index = 18;

            ushort Operating_Band_Field_0x3 = 0;
            ushort Operating_Band_Field_0x8 = 0;
            ushort Operating_Band_Field_0x9 = 0;
            ushort Operating_Band_Field_0xA = 0;
            ushort Operating_Band_Field_0xB = 0;

            // In non-OEM mode all five fields come from the LowFreq/HighFreq pair. In OEM mode
            // they start at zero and each band number in FreqBandsList is merged in through the
            // ref parameters.
            if (!this._isOEmEnabled)
            {
                ThreeGPPOperatingBand.GetOperatingBandBitValue(this.LowFreq.Value,
                this.HighFreq.Value, out Operating_Band_Field_0x3, out Operating_Band_Field_0x8, out Operating_Band_Field_0x9, out Operating_Band_Field_0xA, out Operating_Band_Field_0xB);
            }
            else
            {
                int[] FreqBandValueArray = ThreeGPPOperatingBand.GetFreqBandValueArrayFromString(this.FreqBandsList);
                if (FreqBandValueArray != null)
                {
                    foreach(var freqBandValue in FreqBandValueArray)
                    {
                        ThreeGPPOperatingBand.GetOperaBandFieldsForFreqBandValues(freqBandValue,
                            ref Operating_Band_Field_0x3, ref Operating_Band_Field_0x8, ref Operating_Band_Field_0x9, ref Operating_Band_Field_0xA, ref Operating_Band_Field_0xB);
                    }
                }
            }

            Trace.WriteLine(string.Format("  SerializeAsAnnexB: Operating band calculations\nOperating Band[0x03]:{0:X4} Operating Band[0x08]:{1:X4} Operating Band[0x09]:{2:X4} Operating Band[0x0A]:{3:X4} ",
                          Operating_Band_Field_0x3, Operating_Band_Field_0x8, Operating_Band_Field_0x9, Operating_Band_Field_0xA));
            // Each 16-bit field is written little-endian in the order 0x3, 0x8, 0x9, 0xA; field
            // 0xB is written after the gains, at the end of the record.
            data_bytes[index++] = (byte)(Operating_Band_Field_0x3 & 0xFF);
            data_bytes[index++] = (byte)((Operating_Band_Field_0x3 >> 8));
            data_bytes[index++] = (byte)(Operating_Band_Field_0x8 & 0xFF);
            data_bytes[index++] = (byte)((Operating_Band_Field_0x8 >> 8));
            data_bytes[index++] = (byte)(Operating_Band_Field_0x9 & 0xFF);
            data_bytes[index++] = (byte)((Operating_Band_Field_0x9 >> 8));
            data_bytes[index++] = (byte)(Operating_Band_Field_0xA & 0xFF);
            data_bytes[index++] = (byte)((Operating_Band_Field_0xA >> 8));

            userData_highLowFreq = new byte[4];
            // Both frequencies are packed into one integer as Low*10000+High, so HighFreq must
            // stay below 10000. Low 1710 and high 2690 give 17102690 (0x0104F762), written as 0x62
            // 0xF7 0x04 0x01.
            int freqvalue = ((this.LowFreq.Value * 10000) + this.HighFreq.Value);
            userData_highLowFreq[0] = (byte)(freqvalue & 0xFF);
            userData_highLowFreq[1] = (byte)((freqvalue >> 8) & 0xFF);
            userData_highLowFreq[2] = (byte)((freqvalue >> 16) & 0xFF);
            userData_highLowFreq[3] = (byte)((freqvalue >> 24) & 0xFF);

            //Finalize Beam width and gain 
            byte[] beamwidth = new byte[8]; //2 bytes per bandwidth value.... allow a Max of 4 components in the string
            byte[] gain = new byte[4];      //1 byte for each gain value

            // Beamwidth entries that don't parse as an unsigned 16-bit number are skipped, so
            // later ones move forward. "65,65" fills 0x41 0x00 0x41 0x00 and leaves the other four
            // bytes zero.
            string[] beamwidthList = this.BeamWidth.Split(',');

            int bIdx = 0;
            ushort value_uint16 = 0;
            foreach (string bmw in beamwidthList)
            {
                if (ushort.TryParse(bmw, out value_uint16))
                {
                    beamwidth[bIdx++] = (byte)(value_uint16 & 0xFF);
                    beamwidth[bIdx++] = (byte)((value_uint16 >> 8) & 0xFF);
                }
            }

            string[] gainList = this.Gain.Split(',');
            float gainvalue = 0;

            bIdx = 0;
            foreach (string gain_val in gainList)
            {
                // Gain entries that don't parse as floats are skipped the same way, and the
                // remaining ones fill the bytes in order.
                if (float.TryParse(gain_val, NumberStyles.Float, CultureInfo.InvariantCulture, out gainvalue))
                {
                    // Convert.ToByte rounds to the nearest whole tenth and throws above 255; the
                    // validator's gain range of 4 to 22 dB maps to 40 to 220, which fits.
                    gain[bIdx++] = Convert.ToByte(gainvalue * 10);
                }
            }

            // The fixed 8-byte and 4-byte blocks are copied whole, so fewer than four entries
            // leave zero-valued slots that deserialize as "0".
            Buffer.BlockCopy(beamwidth, 0, data_bytes, index, beamwidth.Length);
            index += 8;

            Buffer.BlockCopy(gain, 0, data_bytes, index, gain.Length);
            index += 4;
            //End  - Finalize Beam width and gain 
            
            data_bytes[index++] = (byte)(Operating_Band_Field_0xB & 0xFF);
            data_bytes[index++] = (byte)((Operating_Band_Field_0xB >> 8) & 0xFF);

            return data_bytes;
        }

        /// <summary>
        ///  This function undertakes the task of control data de-serialization  
        /// </summary>
        /// <param name="data_bytes"></param>
        /// <param name="antennaModel"></param>
        public void DeSerializeAsRET_Config(byte[] data_bytes,ref string antennaModel)
        {
            // Reading begins at 1 to skip the 0x01 marker, and follows the same offsets
            // SerializeAsRET_COnfig writes, so the input must be at least 100 bytes.
            int index = 1;
            short shortValue = 0;

            this.OvershootDir = data_bytes[index++];

            shortValue = data_bytes[index++];
            shortValue |= (short)(data_bytes[index++] << 8);
            this.OvershootAmt = shortValue;

            // The point count is read here but applied only after the tilt limits, because it also
            // sizes the slot copy below.
            shortValue = data_bytes[index++];
            shortValue |= (short)(data_bytes[index++] << 8);
            int numPoints = shortValue;


            shortValue = data_bytes[index++];
            shortValue |= (short)(data_bytes[index++] << 8);
            // Tenths are divided back to degrees; 0xF1 0xFF gives -15, then -1.5.
            this.MinTilt = (float)(shortValue / 10.0);

            shortValue = data_bytes[index++];
            shortValue |= (short)(data_bytes[index++] << 8);
            this.MaxTilt = (float)(shortValue / 10.0);

            // NumberPoints is taken from the stored count, so after loading it matches the number
            // of rebuilt rows.
            this.NumberPoints = numPoints;

            // Only count*4 bytes of the 64-byte slot area are decoded; the index still skips all
            // 64 to reach the model at offset 74.
            byte[] tiltSensorBytes = new byte[numPoints * 4];
            Buffer.BlockCopy(data_bytes, index, tiltSensorBytes, 0, numPoints * 4);
            GenerateTitlSensorListfromBytes(tiltSensorBytes);

            index += (16 * 4);
            // The model string comes back through the ref parameter as well as the property, with
            // the zero padding trimmed.
            antennaModel = Encoding.ASCII.GetString(data_bytes, index, 16).TrimEnd('\0');
            this.AntennaModel = antennaModel;
            index += 16;

            this.ConnNum = (int)data_bytes[index++];
            this.SensorLen = (int)data_bytes[index++];

            this.ArrayID = Encoding.ASCII.GetString(data_bytes, index, 3).TrimEnd('\0');
            index += 3;
            // The drive rod ID is one ASCII char; a zero byte becomes an empty string after
            // trimming.
            this.DriveRodID = Encoding.ASCII.GetString(data_bytes, index, 1).TrimEnd('\0');
            index++;

            shortValue = data_bytes[index++];
            shortValue |= (short)(data_bytes[index++] << 8);
            this.TravelRange = shortValue;

            ushort ushortValue = 0;
            // The pitch is read as unsigned, so stored values up to 65535 map back to at most
            // 6.5535.
            ushortValue = (ushort)(data_bytes[index++]);
            ushortValue |= (ushort)(data_bytes[index++] << 8);
            this.ScrewPitch = ushortValue / 10000.0F;

        }


        /// <summary>
        /// This function undertakes the task of de-serialize the antenna configuration data as per ANNEX-B 
        /// as specified in Hardware Config document v0.27
        /// Currently, there are 3 fields represented as Special, User_Data_Slot_133 & User_Data_Slot_145.
        /// Special field are expected to be padded with 0xFF, always.
        /// User_Data_Slot_133 represents Operating band as specified in Annex-B as in Hardware config doc.
        /// User_Data_Slot_145 has 2 components - first being the internal freq band  and then the beamwidth & gains of each of the Freq bands of Operating band.
        /// User_Data_Slot_145 is proposed to be used for roadmap to be later used as the represent the precise operating band.
        /// Currently user_data_slot_134 & user_data_slot_135 are not used in the calculation or generation of specified tests mode commands.
        /// </summary>
        /// <param name="data_bytes"></param>
        /// <param name="lowHighFreqData"></param>
        public void DeSerializeAsAnnexB(byte[] data_bytes, int lowHighFreqData)
        {
            // The layout matches SerializeAsAnnexB: reading starts at 18, and the first 18 bytes
            // are ignored.
            int index = 0;
            index += 18;

            ushort Operating_Band_Field_0x3 = 0;
            ushort Operating_Band_Field_0x8 = 0;
            ushort Operating_Band_Field_0x9 = 0;
            ushort Operating_Band_Field_0xA = 0;
            ushort Operating_Band_Field_0xB = 0;
            Operating_Band_Field_0x3 = (ushort)(data_bytes[index++] | (data_bytes[index++] << 8));
            Operating_Band_Field_0x8 = (ushort)(data_bytes[index++] | (data_bytes[index++] << 8));
            Operating_Band_Field_0x9 = (ushort)(data_bytes[index++] | (data_bytes[index++] << 8));
            Operating_Band_Field_0xA = (ushort)(data_bytes[index++] | (data_bytes[index++] << 8));

            // The frequency word is unpacked as Low*10000+High; 17102690 gives LowFreq 1710 and
            // HighFreq 2690.
            this.LowFreq = lowHighFreqData / 10000;
            this.HighFreq = lowHighFreqData % 10000;

            StringBuilder beamWidths = new StringBuilder();

            // All four beamwidth slots are always emitted, including zero ones, so "65,65" comes
            // back as "65,65,0,0".
            for(int components =0; components < 4; components++)
            {
                short beamwidth = (short)data_bytes[index++];
                beamwidth |= (short)(data_bytes[index++] << 8);
                beamWidths.Append(string.Format("{0}", beamwidth));
                if (components + 1 < 4)
                {
                    beamWidths.Append(",");
                }
            }
            this.BeamWidth = beamWidths.ToString();

            StringBuilder gains = new StringBuilder();
            // Each gain byte is divided by 10 and formatted with a dot whatever the culture, so 175
            // becomes "17.5" and an empty slot "0".
            for (int components = 0; components < 4; components++)
            {
                gains.Append(string.Format(CultureInfo.InvariantCulture, "{0}", data_bytes[index++] / 10.0F));
                if (components + 1 < 4)
                {
                    gains.Append(",");
                }
            }
            this.Gain = gains.ToString();


            // Field 0xB is read only when two more bytes remain, so a 38-byte record is accepted
            // and leaves that field at zero.
            if (index + 2 <= data_bytes.Length)
            {
                Operating_Band_Field_0xB = (ushort)(data_bytes[index++] | (data_bytes[index++] << 8));
            }

            // FreqBandsList is rebuilt from all five fields on every load, replacing any earlier
            // value, and stays empty when the lookup returns null.
            FreqBandsList = string.Empty;
            int[] FreqBandValueArray = ThreeGPPOperatingBand.GetFreqBandValuesForOperaBandFields(Operating_Band_Field_0x3, Operating_Band_Field_0x8,
                Operating_Band_Field_0x9, Operating_Band_Field_0xA, Operating_Band_Field_0xB);
            if (FreqBandValueArray != null)
            {
                StringBuilder freqBands = new StringBuilder();

                foreach (var freqBand in FreqBandValueArray)
                {
                    if (freqBands.Length > 0)
                        freqBands.Append(",");

                    freqBands.Append(string.Format("{0}", freqBand));
                }

                FreqBandsList = freqBands.ToString();
            }

            Trace.WriteLine(string.Format("  DeSerializeAsAnnexB: Operating Band Field_0x3:{0:X4} Field_0x8]:{1:X4} Field_0x9:{2:X4} Field_0xA:{3:X4}  Field_0xB:{4:X4}; FreqBands[{5}] ",
                         Operating_Band_Field_0x3, Operating_Band_Field_0x8, Operating_Band_Field_0x9, Operating_Band_Field_0xA, Operating_Band_Field_0xB, FreqBandsList));
        }

        /// <summary>
        /// Function to perform band param data validation.
        /// This is an utility function leveraging the NGCR_Data extensions of validate().
        /// It loops through all the NGCR_data extensions to validate the serialized data  before sending it to the Hardware.
        /// </summary>
        /// <param name="errorString"></param>
        /// <returns></returns>
        public bool ValidateBandData(out string errorString, float ScrewPitchValue, List<NGCRBandDataModel> bandDataList)
        {
            // Each check runs only if all earlier ones passed, and entryName always names the
            // last check run. On failure the error reads, for example, "Min Tilt: " followed by
            // that validator's ErrorString.
            bool isBandValid = false;
            NGCRDataValidate curValidator = null;
            errorString = string.Empty;

            curValidator = new ValidateAntModel(null);
            isBandValid = curValidator.Validate(this.AntennaModel);
            string entryName = "Antenna model";
            if (isBandValid)
            {
                // Array IDs are gathered from every band in bandDataList, with empty ones left
                // out, so the validator can compare this band's ID against the others.
                curValidator = new ValidateBandArrayID(null) as NGCRDataValidate;
                (curValidator as ValidateBandArrayID).AllArrayIDList = NGCRBandDataModel.GetReqDataFromBandList(bandDataList,
                   eNGCRDataID.ID_ARRAY_ID);
                isBandValid = curValidator.Validate(this.ArrayID);
                entryName = "Array_ID";
            }
            if (isBandValid)
            {
                // The allowed drive rod letters here are the same as DriveRodIdList in the
                // constructor, so the two lists must be changed together.
                curValidator = new ValidateBandDriveRodID(null, new string[] { "A", "B", "C", "D", "E", "F" }) as NGCRDataValidate;
                (curValidator as ValidateBandDriveRodID).AllArrayIDList = NGCRBandDataModel.GetReqDataFromBandList(bandDataList,
                   eNGCRDataID.ID_DRIVE_ROD);
                isBandValid = curValidator.Validate(this.DriveRodID);
                entryName = "Drive Rod_ID";
            }
            if (isBandValid)
            {
                // Connector number is checked against the range 1 to 1, so only connector 1
                // passes.
                curValidator = new ValidateNumRangeData(null, 1, 1, false);
                isBandValid = curValidator.Validate(this.ConnNum);
                entryName = "Connector Num";
            }
            if (isBandValid)
            {
                // Sensor length is compared as text against a fixed set of lengths, so SensorLen
                // is turned into a string first.
                curValidator = new ValidateStringRangeData(null, new string[] { "47", "48", "68", "88", "105" });
                isBandValid = curValidator.Validate(this.SensorLen.ToString());
                entryName = "Sensor Len";
            }
            if (isBandValid)
            {
                curValidator = new ValidateNumRangeData(null, 4, 16, false);
                isBandValid = curValidator.Validate(this.NumberPoints);
                entryName = "Number of Points";
            }
            if (isBandValid)
            {
                curValidator = new ValidateNumRangeData(null, 0, 2, false);
                isBandValid = curValidator.Validate(this.OvershootDir);
                entryName = "Overshoot Dir";
            }
            if (isBandValid)
            {
                // The overshoot amount check is given the screw pitch passed in by the caller, not
                // this band's ScrewPitch property, plus this band's sensor length and overshoot
                // direction.
                curValidator = new ValidateOverShootAmt(null);
                (curValidator as ValidateOverShootAmt).ScrewPitch = ScrewPitchValue;
                (curValidator as ValidateOverShootAmt).SensorLength = this.SensorLen.Value;
                (curValidator as ValidateOverShootAmt).OvershootDir = this.OvershootDir;
                isBandValid = curValidator.Validate(this.OvershootAmt);
                entryName = "Overshoot Amount";
            }
            if (isBandValid)
            {
                curValidator = new ValidateNumRangeData(null, -10F, 35F, false);
                isBandValid = curValidator.Validate(this.MinTilt);
                entryName = "Min Tilt";
            }
            if (isBandValid)
            {
                // Max tilt is checked against 0 to 80 with a comparison enabled, an extra 45
                // argument and MinTilt as the compare value; MinTilt has already passed its own
                // check by this point.
                curValidator = new ValidateNumRangeData(null, 0F, 80F, true, 45F) as NGCRDataValidate;
                (curValidator as ValidateNumRangeData).CompareValue = this.MinTilt.Value;
                isBandValid = curValidator.Validate(this.MaxTilt);
                entryName = "Max Tilt";
            }
            if (isBandValid)
            {
                curValidator = new ValidateNumRangeData(null, 380, 6000, false);
                isBandValid = curValidator.Validate(this.LowFreq);
                entryName = "Low Frequency";
            }
            if (isBandValid)
            {
                // High frequency uses the same 380 to 6000 range as low frequency, with the
                // comparison enabled against LowFreq.
                curValidator = new ValidateNumRangeData(null, 380, 6000, true);
                (curValidator as ValidateNumRangeData).CompareValue = this.LowFreq.Value;
                isBandValid = curValidator.Validate(this.HighFreq);
                entryName = "High Frequency";
            }
            if (isBandValid)
            {
                // The beamwidth and gain strings are checked with an entry limit of 4, matching
                // the four slots SerializeAsAnnexB reserves for each.
                curValidator = new ValidateBeamWidthData(null, "Beamwidth", 10M, 360M, 4);
                isBandValid = curValidator.Validate(this.BeamWidth);
                entryName = "Beamwidth";
            }
            if (isBandValid)
            {
                curValidator = new ValidateGainData(null, 4M, 22M, 4);
                isBandValid = curValidator.Validate(this.Gain);
                entryName = "Gain";
            }
            if (isBandValid)
            {

                // The tilt/sensor rows are checked as a snapshot list together with the other band
                // limits; no grid is attached, so only ErrorString carries the failure text.
                curValidator = new ValidateTiltSensorValuesData(null) as NGCRDataValidate;
                (curValidator as ValidateTiltSensorValuesData).ScrewPitch =  ScrewPitchValue;
                (curValidator as ValidateTiltSensorValuesData).SensorLength =  this.SensorLen.Value;
                (curValidator as ValidateTiltSensorValuesData).OvershootAmount = this.OvershootAmt.Value;
                (curValidator as ValidateTiltSensorValuesData).MinTiltValue = (float)this.MinTilt.Value;
                (curValidator as ValidateTiltSensorValuesData).MaxTiltValue = (float)this.MaxTilt.Value;
                (curValidator as ValidateTiltSensorValuesData).OvershootDirection = this.OvershootDir;
                (curValidator as ValidateTiltSensorValuesData).HostDataGrid = null;
                (curValidator as ValidateTiltSensorValuesData).TravelRange = this.TravelRange;
                isBandValid = curValidator.Validate(this.TiltSensorDataList.ToList<TiltSensorDataRow>());
                entryName = "Tilt Sensor Values";
            }
            if (isBandValid)
            {
                // Travel range is checked last, against the screw pitch, sensor length and the
                // same row snapshot.
                curValidator = new ValidateTravelRange(null);
                (curValidator as ValidateTravelRange).ScrewPitch = ScrewPitchValue;
                (curValidator as ValidateTravelRange).SensorLength = this.SensorLen.Value;
                (curValidator as ValidateTravelRange).listTiltSensor = this.TiltSensorDataList.ToList<TiltSensorDataRow>();
                isBandValid = curValidator.Validate(this.TravelRange);
                entryName = "Travel Range";
            }

            // curValidator is never null here, because the antenna model check always runs first.
            if (!isBandValid)
            {
                errorString = $"{entryName}: {curValidator.ErrorString}";
            }

            return isBandValid;
        }

        /// <summary>
        /// The utility is to get list of antenna models or ARRAY_ID or DRIVE_ROD IDs from the available band data
        /// the list will be used later during validation of ARRAY_ID or DRIVE_ROD IDs
        /// </summary>
        /// <param name="bandDataList"></param>
        /// <param name="dataID"></param>
        /// <returns></returns>
        public static List<string> GetReqDataFromBandList(List<NGCRBandDataModel> bandDataList, eNGCRDataID dataID)
        {
            // Returns an empty list for a null or empty band list; duplicates are kept, and values
            // equal to string.Empty are skipped.
            List<string> allValueList = new List<string>();
            if (bandDataList != null && bandDataList.Count > 0)
            {
                foreach (NGCRBandDataModel curBandData in bandDataList)
                {
                    string curValue = string.Empty;
                    // Any dataID other than these three leaves curValue empty, so nothing is added
                    // for it.
                    if (dataID == eNGCRDataID.ID_ARRAY_ID)
                        curValue = curBandData.ArrayID;
                    else if (dataID == eNGCRDataID.ID_DRIVE_ROD)
                        curValue = curBandData.DriveRodID;
                    else if (dataID == eNGCRDataID.ID_ANT_MODEL)
                        curValue = curBandData.AntennaModel;

                    if (!string.IsNullOrEmpty(curValue))
                        allValueList.Add(curValue);
                }
            }
            return allValueList;
        }
    }
}
