/*
 * Holds one antenna configuration in memory and moves it between a sectioned key/value text file
 * and a binary file made of typed data blocks. Text loading reads the header and control keys
 * first, then one section per band, then the OEM keys, using the key names held in the three
 * dictionaries built by the constructor; SaveNGCRData writes the same groups back in that order.
 * Binary loading optionally reverses a keyed byte transform, reads a file header, then walks the
 * data blocks and dispatches each one by its struct id into the header, control, band,
 * antenna-sharing and OEM models. Binary saving builds each block type in a fixed order with one
 * shared running sequence counter, concatenates them, prepends a file header carrying a CRC and
 * size, and transforms the result with a fresh random key unless the file name matches a listed
 * model prefix. The model fields are shared state that every load and save path reads or
 * overwrites, so the order of calls within each path matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace NordeVan
{
    /// <summary>
    /// The load methods clear ngcrBandData and reset ngcrNumBands before filling them, so one
    /// instance can be loaded more than once; the header, control, antenna-sharing and OEM model
    /// objects are created once in the constructor and are reused across loads and saves, with each
    /// load overwriting their fields one at a time.
    /// </summary>
    public class NORROTIAAntennaConfigurationFileClass
    {
        /// <summary>
        /// Maps each header ID to an NGCRDataItem whose data_KeyString gives the key looked up
        /// under the "header" section of the text file; load and save both index this dictionary by
        /// ID, so an ID with no entry here makes the indexer throw KeyNotFoundException.
        /// </summary>
        public Dictionary<eNGCRDataID, NGCRDataItem> ngcrHeaderDataDict;
        /// <summary>
        /// Same role as the header dictionary, but for keys in the "control" section; filled once
        /// in the constructor and only read afterwards.
        /// </summary>
        public Dictionary<eNGCRDataID, NGCRDataItem> ngcrControlDataDict;
        /// <summary>
        /// Key names for the "OEM" section; the eight string fields are read and written through
        /// it, while the configuration mask flags use literal key names in LoadOEMDataFromFile and
        /// SaveOEMDataToFile.
        /// </summary>
        public Dictionary<eNGCRDataID, NGCRDataItem> ngcrOemDataDict;        

        /// <summary>
        /// Band count used to size the text-file band loops; text loading takes it from the
        /// header's NumBands before the band sections are read, while binary loading sets it from
        /// ngcrBandData.Count after all blocks are processed.
        /// </summary>
        public int ngcrNumBands;
        /// <summary>
        /// One model per band, in file order: list position i matches text section "band{i+1}", the
        /// 1-based numbers used in the RET map, and the buff_index i+1 given to that band's blocks
        /// on a binary save.
        /// </summary>
        public List<NGCRBandDataModel> ngcrBandData;
        public NGCRHeaderDataModel ngcrHeaderData;
        public NGCRControlDataModel ngcrControlData;
        public NGCRBandDataItemGroup bandGroup;
        public NGCRAntennaSharingDataModel ngcrAntennaSharing;
        public NGCRnokiaOEMdataModel ngcrNokiaOemData;
        public static readonly string DB_VERSION = "8";

        /// <summary>
        /// Must be set before LoadNGCR2SData or Load_ACFBinData is called; LoadNGCR2SData replaces
        /// it with its combined full path, and every text read helper passes this field as the file
        /// to read.
        /// </summary>
        public string NGCRDataFileName = String.Empty;
        /// <summary>
        /// Pair of tilt limits; the constructor takes the minimum first and the maximum second.
        /// </summary>
        public struct TiltMinMax
        {
            public float minTilt;
            public float maxTilt;
            public TiltMinMax(float _min, float _max)
            {
                this.minTilt = _min;
                this.maxTilt = _max;
            }
        }
        public struct BandRangeVal
        {
            public int minValue;
            public int maxValue;
        }
        /// <summary>
        /// Creates empty models and registers every known text-file key. Dictionary.Add throws
        /// ArgumentException on a duplicate key, so each ID may appear at most once per dictionary;
        /// the fourth argument of each item is a default whose type (string or int) matches the
        /// kind of value the field holds, and the fifth is a hint string.
        /// </summary>
        public NORROTIAAntennaConfigurationFileClass()
        {
            bandGroup = new NGCRBandDataItemGroup();
            this.ngcrBandData = new List<NGCRBandDataModel>();
            this.ngcrHeaderData = new NGCRHeaderDataModel();
            this.ngcrControlData = new NGCRControlDataModel();
            this.ngcrAntennaSharing = new NGCRAntennaSharingDataModel();
            this.ngcrNokiaOemData = new NGCRnokiaOEMdataModel();
            this.ngcrHeaderDataDict = new Dictionary<eNGCRDataID, NGCRDataItem>();
            this.ngcrControlDataDict = new Dictionary<eNGCRDataID, NGCRDataItem>();
            this.ngcrOemDataDict = new Dictionary<eNGCRDataID, NGCRDataItem>();
            // Header items: the model name and screw pitch are carried as strings, the counts and
            // power levels as integers, defaulting to 0.
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_ANT_MODEL, new NGCRDataItem(eNGCRDataID.ID_ANT_MODEL, "model", "header", String.Empty, "Max 15 Characters"));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_NUM_BANDS, new NGCRDataItem(eNGCRDataID.ID_NUM_BANDS, "number of bands", "header", 0, "Valid Range (1-6)"));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_NUM_CONNS, new NGCRDataItem(eNGCRDataID.ID_NUM_CONNS, "number of connectors", "header", 0, ""));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_DR_PWR_LEVEL, new NGCRDataItem(eNGCRDataID.ID_DR_PWR_LEVEL, "Drive Power Level", "header", 0, "Valid Range 100-500"));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_NDX_PWR_LEVEL, new NGCRDataItem(eNGCRDataID.ID_NDX_PWR_LEVEL, "Index Power Level", "header", 0, "Valid Range 100-500"));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_BOOST_TEMP, new NGCRDataItem(eNGCRDataID.ID_BOOST_TEMP, "Boost Temperature", "header", 0, "Valid Range -40.0 - 0.0"));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_DR_BOOST_PWR_LEVEL, new NGCRDataItem(eNGCRDataID.ID_DR_PWR_LEVEL, "Drive Boost Power Level", "header", 0, "Valid Range 100-700"));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_NDX_BOOST_PWR_LEVEL, new NGCRDataItem(eNGCRDataID.ID_NDX_PWR_LEVEL, "Index Boost Power Level", "header", 0, "Valid Range 100-700"));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_PROT_MODE, new NGCRDataItem(eNGCRDataID.ID_PROT_MODE, "Protocol Mode", "header", String.Empty, ""));
            this.ngcrHeaderDataDict.Add(eNGCRDataID.ID_SCREW_PITCH, new NGCRDataItem(eNGCRDataID.ID_SCREW_PITCH, "Screw Pitch", "header", String.Empty, "valid Range 1 - 5"));
           
            // Control items: the two numeric entries default to 0 and the map and list entries
            // default to empty strings, which later methods split on ',', ';' or '|'.
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_POS_SENSOR_AVAIL, new NGCRDataItem(eNGCRDataID.ID_POS_SENSOR_AVAIL, "position sensing", "control", 0, "Position Sensor Available"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_SBT_PORT, new NGCRDataItem(eNGCRDataID.ID_SBT_PORT, "sbt port", "control", 0, "Number of Available Smart BiasT Ports"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_SHP_OFST, new NGCRDataItem(eNGCRDataID.ID_SHP_OFST, "ship offset tilt", "control", 0, "Offset Tilt Value (Min + Offset Tilt < Max Tilt) for all bands"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_RET_MAP, new NGCRDataItem(eNGCRDataID.ID_RET_MAP, "ret map", "control", String.Empty, "List of Bands e.g.,1,2,3"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_SBT_MAP, new NGCRDataItem(eNGCRDataID.ID_SBT_MAP, "sbt map", "control", String.Empty, "Smart BiasT Ports separated by ;"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_AILP_MAP, new NGCRDataItem(eNGCRDataID.ID_AILP_MAP, "ailp map", "control", String.Empty, "Ailp Map values separated by ; \ne.g., io"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_CAL_PORT, new NGCRDataItem(eNGCRDataID.ID_CAL_PORT, "cal port", "control", String.Empty, "Cal Port values separated by ; \ne.g., PCS1"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_BM_AVAIL, new NGCRDataItem(eNGCRDataID.ID_BM_AVAIL, "beam master", "control", String.Empty, "Beam Master values separated by ; \ne.g., 1"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_CTRL_PN, new NGCRDataItem(eNGCRDataID.ID_CTRL_PN, "pn", "control", String.Empty, "pn values"));
            this.ngcrControlDataDict.Add(eNGCRDataID.ID_CTRL_TYPE, new NGCRDataItem(eNGCRDataID.ID_BM_AVAIL, "type", "control", String.Empty, "type values"));
            
            // OEM items; the "cfg mask" entry has no single file key behind it, since the mask is
            // rebuilt from five separate flag keys on load and split back into them on save.
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_VENDOR_CODE, new NGCRDataItem(eNGCRDataID.ID_OEM_VENDOR_CODE, "vendor code", "OEM", 0, "Vendor code(2 Chars) like NK, CP"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_PROD_NUMBER, new NGCRDataItem(eNGCRDataID.ID_OEM_PROD_NUMBER, "product number", "OEM", 0, "OEM Product Number(Max 20 Chars)"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_UID_PREFIX, new NGCRDataItem(eNGCRDataID.ID_OEM_UID_PREFIX, "prefix", "OEM", 0, "UID prefix(Max 4 Chars) like FIA"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_FACT_CODE, new NGCRDataItem(eNGCRDataID.ID_OEM_FACT_CODE, "factory code", "OEM", 0, "Factory Code(Max 4 Chars) A4-CN10, B3-US46"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_MFG_YEAR, new NGCRDataItem(eNGCRDataID.ID_OEM_MFG_YEAR, "mfg year", "OEM", 0, "Mfg Year(Max 4 Chars) like 20"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_MFG_WEEK, new NGCRDataItem(eNGCRDataID.ID_OEM_MFG_WEEK, "mfg week", "OEM", 0, "Mfg week number(2 Chars) like 44"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_AISG_PROD_NUM, new NGCRDataItem(eNGCRDataID.ID_OEM_AISG_PROD_NUM, "AISG Product Number", "OEM", 0, "AISG Product Number(Max 20 Chars)"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_SEQ_NUM, new NGCRDataItem(eNGCRDataID.ID_OEM_SEQ_NUM, "sequence number", "OEM", 0, "Sequence Number(5 Chars) like 00001"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_UID_SUFFIX, new NGCRDataItem(eNGCRDataID.ID_OEM_UID_SUFFIX, "suffix", "OEM", 0, "UID suffix(Max 4 Chars) like '-'"));
            this.ngcrOemDataDict.Add(eNGCRDataID.ID_OEM_CFG_MASK, new NGCRDataItem(eNGCRDataID.ID_OEM_CFG_MASK, "cfg mask", "OEM", 0, "Select from list"));
            
            
        }
        /// <summary>
        /// Text load entry point. The order is required: header and control values come first
        /// because the header's NumBands sets ngcrNumBands, which drives the band-section loop;
        /// bands come before OEM because the OEM loader indexes ngcrBandData by band number. Throws
        /// when no file name is set or the file does not exist.
        /// </summary>
        public void LoadNGCR2SData()
        {
            if (string.IsNullOrEmpty(NGCRDataFileName))
            {
                throw new Exception(string.Format("No File Name provided in NGCRDataFileName"));
            }

            // Path.Combine returns the second argument unchanged when it is already rooted, so an
            // absolute name passes through and a relative one is resolved against the current
            // directory; the field is overwritten so every later read, and any repeat call, uses
            // the full path.
            NGCRDataFileName = Path.Combine(Directory.GetCurrentDirectory(), NGCRDataFileName);
            if (!File.Exists(NGCRDataFileName))
            {
                throw new Exception(string.Format("File name:[{0}] does not exists", NGCRDataFileName));
            }

            // Reset before reading so a second load does not append new bands to those from an
            // earlier load.
            ngcrNumBands = 0;
            ngcrBandData.Clear();
            // Load Header Data From NRCR file

            LoadDataFromHeaderControlinFile();
            // Only a positive NumBands is copied; zero or a negative value leaves ngcrNumBands at
            // 0, so LoadBandDataFromFile reads no band sections and the list stays empty.
            if (ngcrHeaderData.NumBands > 0)
            {
                ngcrNumBands = (int)ngcrHeaderData.NumBands;
                
            }


            // load Band data
            // Band data will have data items from Band<range> as keys.
            // for each band create a object for NGCRBandDataModel type... each band will have separate header for each band.
            // for band number in 1 to number of band's specified.
            //      create a object of NGCRBandDataModel
            //      load the data items that are not null into the items for NGCRBandDataModel
            //      add this object to list. (list of bands)
            LoadBandDataFromFile();
            // Screw pitch is a single header value pushed down to every band, and a band with no
            // model name of its own inherits the header model; LoadOEMDataFromFile runs afterwards
            // and can still replace a band's model from its "Band n model" key.
            foreach (NGCRBandDataModel bandData in ngcrBandData)
            {
                bandData.ScrewPitch = (float)ngcrHeaderData.ScrewPitch;

                // update the model value from header...
                if (string.IsNullOrEmpty(bandData.AntennaModel) && !string.IsNullOrEmpty(this.ngcrHeaderData.AntennaModel))
                {
                    bandData.AntennaModel = this.ngcrHeaderData.AntennaModel;
                }
            }

            // load OEM Data.
            LoadOEMDataFromFile();
            
        }

        /// <summary>
        /// Loads the name list from ACF.dat in the current directory (throwing with the returned
        /// message if that fails), validates the header, then validates bands in list order and
        /// stops at the first failure. validateErrorStr names the failing section, for example
        /// "Band 3 error: ..." when bands 1 and 2 pass and band 3 fails. A header failure skips the
        /// band checks; with no bands the result is the header result alone.
        /// </summary>
        public bool ValidateLoadedConfigData(out string validateErrorStr)
        {
            bool isValid = false;
            string message = String.Empty;
            if (!NameList.Initial(Environment.CurrentDirectory + "\\ACF.dat", ref message))
            {
                throw new Exception(message);
            }
            validateErrorStr = String.Empty;
            string errorStr = string.Empty;
            // Starts at 1 and is incremented only after a band passes, so when the loop breaks it
            // holds the 1-based position of the failing band.
            int bandIndex = 1;
            isValid = ngcrHeaderData.ValidateHeaderData(out errorStr);
            if (!isValid)
            {
                validateErrorStr = String.Format("Header section errors: {0}", errorStr);
            }
            if (isValid)
            {
                foreach (NGCRBandDataModel bandData in ngcrBandData)
                {
                    // Each band is checked against the header screw pitch and the whole band list,
                    // so a band's rules can depend on the other bands.
                    isValid = bandData.ValidateBandData(out errorStr, (float)ngcrHeaderData.ScrewPitch, ngcrBandData);
                    if (!isValid)
                    {
                        break;
                    }
                    bandIndex++;
                }
                if (!isValid)
                {
                    validateErrorStr = String.Format("Band {0} error: {1}", bandIndex, errorStr);
                }
            }
            return isValid;
        }
        
        /// <summary>
        /// Binary load entry point; returns silently when no file name is set, and reads the file
        /// name exactly as given, without combining it with the current directory. Fills the header
        /// and control models from the file header's user data, then builds one band per RET config
        /// block and fills the connector, protocol-mode, antenna-sharing and OEM data from their
        /// blocks.
        /// </summary>
        public void Load_ACFBinData()
        {
            if (string.IsNullOrEmpty(this.NGCRDataFileName))
            {
                return;
            }

            // Files whose base name starts with a listed model prefix are always read as plain
            // bytes, matching SaveToBinaryFile, which skips the transform for the same names.
            bool isSpecialCaseModelNoEncryptionNeed = IsCheckForSpecialModelNames(this.NGCRDataFileName);
            ngcrNumBands = 0;
            ngcrBandData.Clear();
            byte[] data_processBytes = null;
            byte[] file_bytes = File.ReadAllBytes(this.NGCRDataFileName);
            // Plain input is accepted when the bytes start with the signature tested by
            // IsValid_oldACFFile or the name matches a listed prefix; otherwise the first six
            // bytes are the key and the rest is decoded in place. Example: a 106-byte file gives a
            // 6-byte key and 100 bytes of data. A file shorter than six bytes gives a negative
            // array length, and the allocation throws.
            if (!IsValid_oldACFFile(file_bytes) && !isSpecialCaseModelNoEncryptionNeed)
            {
                byte[] encryption_key_bytes = new byte[6];
                data_processBytes = new byte[file_bytes.Length - 6];
                Buffer.BlockCopy(file_bytes, 0, encryption_key_bytes, 0, 6);
                Buffer.BlockCopy(file_bytes, 6, data_processBytes, 0, file_bytes.Length - 6);
                // false selects the decode direction, which undoes the subtraction and XOR applied
                // when the file was written.
                this.EncryptDecryptData(data_processBytes, encryption_key_bytes, false);
            }
            else
            {
                data_processBytes = file_bytes;
            }
            LCAC_BinayFileHeader lcf_binHeaderData = new LCAC_BinayFileHeader();
            // The header is deserialized and then validated against the same byte buffer before
            // any of its user data is used.
            lcf_binHeaderData.DeSerializeData(data_processBytes);
            lcf_binHeaderData.Validate_ACF_Header(data_processBytes);
            // The SBT port count comes from the file header's user data and becomes the fallback
            // value for the control model's SbtPort below.
            this.ngcrHeaderData.SBTPortNumSelect = lcf_binHeaderData.GetUserData_NumSBTPorts();
            // Control Data
            lcf_binHeaderData.UpdateControlData_FromUserData(ref this.ngcrControlData);
            // A zero port count from the control user data is replaced by the header's selection,
            // so a zero value in the control data does not override the count read from the file
            // header.
            if (this.ngcrControlData.SbtPort == 0)
            {
                this.ngcrControlData.SbtPort = this.ngcrHeaderData.SBTPortNumSelect;
            }
            
            // Process Data
            Block_Header[] dataBlocks = Block_Header.GetBlockHeaderDataArray(lcf_binHeaderData.DataProcess_Bytes);
            string bandModelName = string.Empty;
            int bandCount = 0;
            // Cleared so that the first RET config block supplies the header pitch; later bands do
            // not overwrite it.
            this.ngcrHeaderData.ScrewPitch = 0;
            foreach (Block_Header item in dataBlocks)
            {
                switch (item.db_struct_id)
                {
                    
                    case (ushort)Block_Header.STRUCT_ID.ST_DB_RET_CONFIG:
                        // buff_index is the 1-based per-type block number written by the save
                        // methods, and the band's frequency block carries the same buff_index,
                        // which is how the two are paired below.
                        int startSeq = item.buff_index;
                        // this should always be the first data block with user data RET Config section 
                        // everything else Header and Protocol mode seciton already has data populated
                        NGCRBandDataModel bandData = new NGCRBandDataModel();
                        bandData.DeSerializeAsRET_Config(item.buff_payload, ref bandModelName);
                        // Every RET config block sets the header model name, so the last band's
                        // model is the one left in the header.
                        this.ngcrHeaderData.AntennaModel = bandModelName;
                        // Only the first band sets the pitch; the counts-per-mm text is formatted
                        // with one decimal from the helper's conversion of that pitch.
                        if (this.ngcrHeaderData.ScrewPitch == 0)
                        {
                            this.ngcrHeaderData.ScrewPitch = bandData.ScrewPitch;
                            this.ngcrHeaderData.EdgesPerMMValue = String.Format("Counts per mm: {0:F1}", NGCRDataHelper.BandRangeVal.GetCountsPerMM((float)this.ngcrHeaderData.ScrewPitch));
                        }
                        bandCount++;
                        Block_Header annexDataBlock = null;
                        // The search for the matching FREQ block starts at array position
                        // startSeq, which works because the save path writes all RET blocks before
                        // any FREQ block. Example with two bands, blocks [RET1, RET2, FREQ1,
                        // FREQ2, ...]: RET1 has startSeq 1, so the scan starts at RET2 and matches
                        // FREQ1; RET2 has startSeq 2, so it skips FREQ1 (buff_index 1) and matches
                        // FREQ2.
                        int m = startSeq;
                        while (m < dataBlocks.Length)
                        {
                            if (dataBlocks[m].db_struct_id == (ushort)Block_Header.STRUCT_ID.ST_DB_FREQ && dataBlocks[m].buff_index == startSeq)
                            {
                                annexDataBlock = dataBlocks[m];
                                break;
                            }
                            m += 1;
                        }
                        // A band with no matching FREQ block is still added, with only its RET
                        // config values set; the low and high frequency values passed in come from
                        // the file header, looked up by the band's buff_index.
                        if (annexDataBlock != null)
                        {
                            bandData.DeSerializeAsAnnexB(annexDataBlock.buff_payload, lcf_binHeaderData.GetLowHighFreqValueForBandNum(item.buff_index));
                        }
                        ngcrBandData.Add(bandData);
                        break;
                    case (ushort)Block_Header.STRUCT_ID.ST_DB_CONNECTOR:
                        // NumBands is taken from how many RET config blocks were seen so far, so
                        // it is only the full count when the connector block follows every RET
                        // block, as the save path writes it.
                        this.ngcrHeaderData.NumBands = bandCount;
                        this.ngcrHeaderData.DeSerializeAsConnectorSt(item.buff_payload);
                        break;
                    case (ushort)Block_Header.STRUCT_ID.ST_DB_MFG:
                        this.ngcrHeaderData.DeSerializeAsProtocolMode(item.buff_payload);
                        break;
                    case (ushort)Block_Header.STRUCT_ID.ST_DB_TILT_RANGE:
                        NGCRDataHelper.BandRangeVal tiltRangeVal = new NGCRDataHelper.BandRangeVal();
                        tiltRangeVal.DeSerializeData(item.buff_payload);
                        break;
                    // The band count and daisy-chain flag are read from the header at this point,
                    // so they hold whatever the earlier connector and protocol-mode blocks set;
                    // the save path writes this block after both.
                    case (ushort)Block_Header.STRUCT_ID.ST_DB_ANTENNA_SHARING:
                        this.ngcrAntennaSharing.DeSerializeAntennaSharing(item.buff_payload, (byte)this.ngcrHeaderData.NumBands, this.ngcrHeaderData.IsFWDaisyChain);          
                        break;
                    case (ushort)Block_Header.STRUCT_ID.ST_DB_OEM_DATA:
                        this.ngcrNokiaOemData.DeSerialize_Oem_Data(item.buff_payload);
                        break;
                    // FREQ blocks are consumed while handling their RET config block, so they need
                    // nothing here.
                    case (ushort)Block_Header.STRUCT_ID.ST_DB_FREQ:
                        // handled in RET_Config struct read process above.
                        break;
                    default:
                        // do Nothing...
                        break;
                }
            }
            // The band count on this path is the number of RET config blocks found, not a value
            // stored in the file.
            ngcrNumBands = ngcrBandData.Count;
            // set is OEM enabled if all values are not empty...
            if (!String.IsNullOrEmpty(this.ngcrNokiaOemData.OEM_ProductNum)
                && !String.IsNullOrEmpty(this.ngcrNokiaOemData.OEM_MfgYear)
                && !String.IsNullOrEmpty(this.ngcrNokiaOemData.OEM_MfgWeek)
                && !String.IsNullOrEmpty(this.ngcrNokiaOemData.OEM_SequenceNo)
                && !String.IsNullOrEmpty(this.ngcrNokiaOemData.OEM_UIDPrefix)
                && !String.IsNullOrEmpty(this.ngcrNokiaOemData.OEM_UIDSuffix))
            {
                this.ngcrBandData.ForEach(delegate(NGCRBandDataModel bandData)
                {
                    bandData.IsOEMEnabled = true;
                });
            }
        }

        /// <summary>
        /// Reads every header and control value through the section name, the key string from the
        /// matching dictionary, a default and the current file name; each default has the same type
        /// as the cast applied to the result, integer 0, float 0f or string.Empty.
        /// </summary>
        private void LoadDataFromHeaderControlinFile()
        {
            // Load Header Data:
            this.ngcrHeaderData.AntennaModel = (string)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_ANT_MODEL].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrHeaderData.NumBands = (int)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NUM_BANDS].data_KeyString, 0, NGCRDataFileName));
            this.ngcrHeaderData.NumConnectors = (int)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NUM_CONNS].data_KeyString, 0, NGCRDataFileName));
            this.ngcrHeaderData.DrivePowerLevel = (int)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_DR_PWR_LEVEL].data_KeyString, 0, NGCRDataFileName));
            this.ngcrHeaderData.IndexPowerLevel = (int)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NDX_PWR_LEVEL].data_KeyString, 0, NGCRDataFileName));
            this.ngcrHeaderData.BoostTemp = (float)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_BOOST_TEMP].data_KeyString, 0f, NGCRDataFileName));
            this.ngcrHeaderData.DriveBoostPowerLevel = (int)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_DR_BOOST_PWR_LEVEL].data_KeyString, 0, NGCRDataFileName));
            this.ngcrHeaderData.IndexBoostPowerLevel = (int)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NDX_BOOST_PWR_LEVEL].data_KeyString, 0, NGCRDataFileName));
            this.ngcrHeaderData.ProtoMode = (string)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_PROT_MODE].data_KeyString, string.Empty, NGCRDataFileName));

            // Screw pitch is stored as text and parsed with decimal.TryParse under the current
            // culture; for example "2.5" becomes 2.5f, and unparsable or missing text leaves
            // ScrewPitch at its previous value.
            string dataStr = (string)(NGCRFileHandle.LoadNGCRDataFromFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_SCREW_PITCH].data_KeyString, string.Empty, NGCRDataFileName));
            decimal conversionVal = 0;
            if (decimal.TryParse(dataStr, out conversionVal))
            {
                this.ngcrHeaderData.ScrewPitch = (float)conversionVal;
            }
            // Load Control Data:
            this.ngcrControlData.PosSensorAvail = (int)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_POS_SENSOR_AVAIL].data_KeyString, 0, NGCRDataFileName));
            this.ngcrControlData.SbtPort = (int)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_SBT_PORT].data_KeyString, 0, NGCRDataFileName));
            // The header's SBT port selection mirrors the control count just read, narrowed to a
            // byte for the binary file header.
            this.ngcrHeaderData.SBTPortNumSelect = (byte)this.ngcrControlData.SbtPort;
            this.ngcrControlData.ShipOffsetTilt = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_SHP_OFST].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrControlData.RetMap = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_RET_MAP].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrControlData.SbtMap = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_SBT_MAP].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrControlData.AilpMap = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_AILP_MAP].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrControlData.CalPort = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_CAL_PORT].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrControlData.BeamMaster = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_BM_AVAIL].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrControlData.PN_Str = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_CTRL_PN].data_KeyString, string.Empty, NGCRDataFileName));
            this.ngcrControlData.Type_Str = (string)(NGCRFileHandle.LoadNGCRDataFromFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_CTRL_TYPE].data_KeyString, string.Empty, NGCRDataFileName));
            
        }
       
        /// <summary>
        /// Reads ngcrNumBands sections named "band1", "band2" and so on; for 3 bands it reads
        /// band1, band2 and band3. Nothing happens when the count is 0, and each band is appended
        /// after the existing contents of ngcrBandData, which LoadNGCR2SData has cleared.
        /// </summary>
        private void LoadBandDataFromFile()
        {
            if (ngcrNumBands > 0)
            {
                // A local item group supplies the per-band key names; every band section uses the
                // same key names, and only the section name changes.
                NGCRBandDataItemGroup bandGroup = new NGCRBandDataItemGroup();
                for (int i = 0; i < ngcrNumBands; i++)
                {
                    NGCRBandDataModel bandModel = new NGCRBandDataModel();
                    string bandName = string.Format("band{0}", i + 1);
                    bandModel.ArrayID = (string)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_ARRAY_ID].data_KeyString, string.Empty, NGCRDataFileName));
                    bandModel.DriveRodID = (string)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_DRIVE_ROD].data_KeyString, string.Empty, NGCRDataFileName));
                    bandModel.ConnNum = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_CONN_NUM].data_KeyString, 0, NGCRDataFileName));
                    bandModel.SensorLen = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_SNSR_LEN].data_KeyString, 0, NGCRDataFileName));
                    bandModel.NumberPoints = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_NUM_PTS].data_KeyString, 0, NGCRDataFileName));
                    bandModel.OvershootDir = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_OVRSHT_DIR].data_KeyString, 0, NGCRDataFileName));
                    bandModel.OvershootAmt = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_OVRSHT_AMT].data_KeyString, 0, NGCRDataFileName));
                    // Tilt limits are read as floats with 0f defaults, so a missing key gives a 0
                    // tilt rather than an error.
                    bandModel.MinTilt = (float)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_MIN_TLT].data_KeyString, 0f, NGCRDataFileName));
                    bandModel.MaxTilt = (float)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_MAX_TLT].data_KeyString, 0f, NGCRDataFileName));
                    bandModel.LowFreq = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_LOW_FREQ].data_KeyString, 0, NGCRDataFileName));
                    bandModel.HighFreq = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_HIG_FREQ].data_KeyString, 0, NGCRDataFileName));
                    bandModel.BeamWidth = (string)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_BEAM_WIDTH].data_KeyString, String.Empty, NGCRDataFileName));
                    bandModel.Gain = (string)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_GAIN].data_KeyString, String.Empty, NGCRDataFileName));
                    bandModel.TravelRange = (int)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_TRAVEL_RANGE].data_KeyString, 0, NGCRDataFileName));
                    bandModel.TiltValues = (string)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_TILT].data_KeyString, string.Empty, NGCRDataFileName));
                    bandModel.SensorValues = (string)(NGCRFileHandle.LoadNGCRDataFromFile(bandName, bandGroup.dataDict[eNGCRDataID.ID_SENSORS].data_KeyString, string.Empty, NGCRDataFileName));
                    // Must stay after the TiltValues and SensorValues reads, because it works from
                    // those two strings just loaded.
                    bandModel.GenerateTiltSensorList();
                    ngcrBandData.Add(bandModel);
                }
            }
        }
        /// <summary>
        /// Clears the OEM model, reads its eight string fields, rebuilds the configuration mask
        /// from five flag keys, and then updates each band's OEM flag, model override and frequency
        /// list. It indexes ngcrBandData by band number, so LoadBandDataFromFile must have run
        /// first.
        /// </summary>
        private void LoadOEMDataFromFile()
        {
            ngcrNokiaOemData.ClearAllData();
            ngcrNokiaOemData.OEM_VendorCode = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_VENDOR_CODE].data_KeyString, string.Empty, NGCRDataFileName));
            ngcrNokiaOemData.OEM_UIDPrefix = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_UID_PREFIX].data_KeyString, string.Empty, NGCRDataFileName));
            ngcrNokiaOemData.OEM_FactoryCode = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_FACT_CODE].data_KeyString, string.Empty, NGCRDataFileName));
            ngcrNokiaOemData.OEM_UIDSuffix = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_UID_SUFFIX].data_KeyString, string.Empty, NGCRDataFileName));
            ngcrNokiaOemData.OEM_ProductNum = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_PROD_NUMBER].data_KeyString, string.Empty, NGCRDataFileName));
            ngcrNokiaOemData.OEM_MfgYear = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_MFG_YEAR].data_KeyString, string.Empty, NGCRDataFileName));
            ngcrNokiaOemData.OEM_MfgWeek = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_MFG_WEEK].data_KeyString, string.Empty, NGCRDataFileName));
            ngcrNokiaOemData.OEM_SequenceNo = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", this.ngcrOemDataDict[eNGCRDataID.ID_OEM_SEQ_NUM].data_KeyString, string.Empty, NGCRDataFileName));

            // Each flag key with a value above 0 sets one bit: prefix 0x8000, suffix 0x4000, array
            // id 0x2000, beamwidth 0x0800, gain 0x0400; no other bit is set here. Example: prefix
            // 1 and gain 1 with the rest 0 gives 32768 | 1024 = 33792.
            UInt16 cfgMask = 0;
            int cfgMaskBit = (int)NGCRFileHandle.LoadNGCRDataFromFile("OEM", "ant serial num uses prefix", 0, NGCRDataFileName);
            cfgMask |= (UInt16)((cfgMaskBit > 0) ? 32768 : 0);
            cfgMaskBit = (int)NGCRFileHandle.LoadNGCRDataFromFile("OEM", "ant serial num uses suffix", 0, NGCRDataFileName);
            cfgMask |= (UInt16)((cfgMaskBit > 0) ? 16384 : 0);
            cfgMaskBit = (int)NGCRFileHandle.LoadNGCRDataFromFile("OEM", "ant serial num uses array id", 0, NGCRDataFileName);
            cfgMask |= (UInt16)((cfgMaskBit > 0) ? 8192 : 0);
            cfgMaskBit = (int)NGCRFileHandle.LoadNGCRDataFromFile("OEM", "beamwidth is write enabled", 0, NGCRDataFileName);
            cfgMask |= (UInt16)((cfgMaskBit > 0) ? 2048 : 0);
            cfgMaskBit = (int)NGCRFileHandle.LoadNGCRDataFromFile("OEM", "gain is write enabled", 0, NGCRDataFileName);
            cfgMask |= (UInt16)((cfgMaskBit > 0) ? 1024 : 0);
            ngcrNokiaOemData.OEM_CfgMask = cfgMask;

            // Loops up to ngcrNumBands and indexes ngcrBandData[i], relying on
            // LoadBandDataFromFile having added exactly that many bands earlier in the same load.
            if (ngcrNumBands > 0)
            {
                
                for (int i = 0; i < ngcrNumBands; i++)
                {
                    NGCRBandDataModel ngcrBand = ngcrBandData[i];
                    if (ngcrBand != null)
                    {
                        // Reset first so the flag reflects only the current OEM values; the
                        // six-field test is the same one the binary loader uses.
                        ngcrBand.IsOEMEnabled = false;
                        if (!string.IsNullOrEmpty(ngcrNokiaOemData.OEM_ProductNum)
                            && !string.IsNullOrEmpty(ngcrNokiaOemData.OEM_MfgYear)
                            && !string.IsNullOrEmpty(ngcrNokiaOemData.OEM_MfgWeek)
                            && !string.IsNullOrEmpty(ngcrNokiaOemData.OEM_SequenceNo)
                            && !string.IsNullOrEmpty(ngcrNokiaOemData.OEM_UIDPrefix)
                            && !string.IsNullOrEmpty(ngcrNokiaOemData.OEM_UIDSuffix))
                        {
                            ngcrBand.IsOEMEnabled = true;
                        }
                        // A non-empty "Band n model" replaces the band's model name, while "Band n
                        // freqs" is always assigned and becomes empty when the key is absent.
                        string oemBandModel = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", String.Format("Band {0} model", i + 1), string.Empty, NGCRDataFileName));
                        if (!string.IsNullOrEmpty(oemBandModel))
                        {
                            ngcrBand.AntennaModel = oemBandModel;
                        }
                        ngcrBand.FreqBandsList = (string)(NGCRFileHandle.LoadNGCRDataFromFile("OEM", String.Format("Band {0} freqs", i + 1), string.Empty, NGCRDataFileName));
                    }
                }
            }
        }
        
        
        /// <summary>
        /// Text save: the header and control groups, then one section per band, then the OEM group,
        /// each followed by a blank line appended to the file. This is the same section layout the
        /// text loader reads.
        /// </summary>
        public void SaveNGCRData(string saveFileName)
        {
            // first Header fields
            SaveHeaderDataToFile(saveFileName);
            // Then all the bands...
            SaveBandDataToFile(saveFileName);
            SaveOEMDataToFile(saveFileName);
        }

        private void SaveOEMDataToFile(string saveFileName)
        {
            // The OEM group is written only when Serialize_Oem_Data returns non-null, the same
            // test Save_OEM_Data uses, so the text and binary outputs include OEM data under the
            // same condition.
            if (this.ngcrNokiaOemData.Serialize_Oem_Data() == null)
            {
                return;
            }
            NGCRnokiaOEMdataModel oem = this.ngcrNokiaOemData;
            // values and ids are parallel arrays: entry i of one must stay at the same position as
            // entry i of the other, or a value is written under another field's key.
            string[] values = { oem.OEM_VendorCode, oem.OEM_UIDPrefix, oem.OEM_FactoryCode, oem.OEM_UIDSuffix, oem.OEM_ProductNum, oem.OEM_MfgYear, oem.OEM_MfgWeek, oem.OEM_SequenceNo };
            eNGCRDataID[] ids = { eNGCRDataID.ID_OEM_VENDOR_CODE, eNGCRDataID.ID_OEM_UID_PREFIX, eNGCRDataID.ID_OEM_FACT_CODE, eNGCRDataID.ID_OEM_UID_SUFFIX,
                                  eNGCRDataID.ID_OEM_PROD_NUMBER, eNGCRDataID.ID_OEM_MFG_YEAR, eNGCRDataID.ID_OEM_MFG_WEEK, eNGCRDataID.ID_OEM_SEQ_NUM };
            for (int i = 0; i < ids.Length; i++)
            {
                NGCRFileHandle.WriteNGCRDataToFile("OEM", this.ngcrOemDataDict[ids[i]].data_KeyString, values[i], saveFileName);
            }
            // Reverses the mask build in LoadOEMDataFromFile: each bit is written as 1 or 0 under
            // its flag key. Example: mask 33792 writes prefix 1, suffix 0, array id 0, beamwidth
            // 0, gain 1. The key and bit arrays must stay aligned.
            string[] maskKeys = { "ant serial num uses prefix", "ant serial num uses suffix", "ant serial num uses array id", "beamwidth is write enabled", "gain is write enabled" };
            int[] maskBits = { 32768, 16384, 8192, 2048, 1024 };
            for (int i = 0; i < maskKeys.Length; i++)
            {
                NGCRFileHandle.WriteNGCRDataToFile("OEM", maskKeys[i], (oem.OEM_CfgMask & maskBits[i]) != 0 ? 1 : 0, saveFileName);
            }
            // Band model and frequency keys are numbered from 1 in list order, matching how
            // LoadOEMDataFromFile reads them back.
            for (int i = 0; i < ngcrBandData.Count; i++)
            {
                NGCRFileHandle.WriteNGCRDataToFile("OEM", String.Format("Band {0} model", i + 1), ngcrBandData[i].AntennaModel, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile("OEM", String.Format("Band {0} freqs", i + 1), ngcrBandData[i].FreqBandsList, saveFileName);
            }
        }
        /// <summary>
        /// Builds the blocks in a fixed order with one counter passed by ref, so sequence ids are
        /// consecutive across the whole file. Example with two bands plus sharing and OEM data: RET
        /// 1-2, FREQ 3-4, connector 5, protocol mode 6, tilt range 7, sharing 8, OEM 9; seqId ends
        /// at 10 and numberBlocks is 9. Errors are shown in a message box and not rethrown, so
        /// callers get no failure signal.
        /// </summary>
        public void SaveToBinaryFile(string binFileName)
        {
            int seqId = 1;
            try
            {
                // FileMode.Create creates the file or truncates an existing one, before any block
                // has been built.
                using (FileStream writeStream = new FileStream(binFileName, FileMode.Create))
                {
                    byte[] userData = null;
                    byte[] retConigData = Save_RET_config_Data(ref seqId);
                    // Also fills userData with the per-band frequency bytes, which become the file
                    // header's user data further down, so this call must come before that
                    // assignment.
                    byte[] annexbData = Save_AnnexB_Data(ref seqId, ref userData);
                    byte[] connectorData = Save_Connecor_Data(ref seqId);
                    byte[] protocolModeData = Save_ProtocolModeData(ref seqId);
                    byte[] tiltRangeData = Save_Tilt_range_data(ref seqId);
                    // The antenna-sharing and OEM builders return null when their model has
                    // nothing to serialize; those blocks are then left out and take no sequence
                    // id.
                    byte[] antennasharingData = Save_AntennaSharing_Data(ref seqId);
                    byte[] oemdata = Save_OEM_Data(ref seqId);

                    // Sum of all block buffers, with a null sharing or OEM buffer counted as 0
                    // bytes; the copies below fill it in the same order the blocks were built.
                    byte[] fullDataBytes = new byte[retConigData.Length + annexbData.Length + connectorData.Length + protocolModeData.Length + tiltRangeData.Length +
                        (antennasharingData == null ? 0 : antennasharingData.Length) +
                        (oemdata == null ? 0 : oemdata.Length)];
                    int index = 0;
                    Buffer.BlockCopy(retConigData, 0, fullDataBytes, index, retConigData.Length);
                    index += retConigData.Length;
                    Buffer.BlockCopy(annexbData, 0, fullDataBytes, index, annexbData.Length);
                    index += annexbData.Length;
                    Buffer.BlockCopy(connectorData, 0, fullDataBytes, index, connectorData.Length);
                    index += connectorData.Length;
                    Buffer.BlockCopy(protocolModeData, 0, fullDataBytes, index, protocolModeData.Length);
                    index += protocolModeData.Length;
                    Buffer.BlockCopy(tiltRangeData, 0, fullDataBytes, index, tiltRangeData.Length);
                    index += tiltRangeData.Length;
                    if (antennasharingData != null && antennasharingData.Length > 0)
                    {
                        Buffer.BlockCopy(antennasharingData, 0, fullDataBytes, index, antennasharingData.Length);
                        index += antennasharingData.Length;
                    }
                    if (oemdata != null && oemdata.Length > 0)
                    {
                        Buffer.BlockCopy(oemdata, 0, fullDataBytes, index, oemdata.Length);
                        index += oemdata.Length;
                    }

                    // The file header is filled after the blocks exist because it needs the
                    // frequency user data, the final block count and a CRC over the block bytes.
                    LCAC_BinayFileHeader lcf_binHeaderData = new LCAC_BinayFileHeader();
                    lcf_binHeaderData.UserData_Bytes = userData;
                    lcf_binHeaderData.SetUserData_NumSBTPorts((byte)this.ngcrHeaderData.SBTPortNumSelect);
                    lcf_binHeaderData.SetUserData_FromControlData(this.ngcrControlData);
                    // seqId has been advanced once per block written, so one less than its final
                    // value is the number of blocks.
                    lcf_binHeaderData.numberBlocks = (short)(seqId - 1);
                    byte[] dataBlockBytes = LCAC_BinayFileHeader.GetStructDataBytesFromAllDataBytes(fullDataBytes);
                    lcf_binHeaderData.UpdateCRCForBytes(dataBlockBytes);
                    // The recorded size is the length of the block data only, not counting the
                    // file header or any key bytes.
                    lcf_binHeaderData.UpdateFileSize(fullDataBytes.Length);
                    // Serialized last, so the CRC, size and block count set above are included in
                    // the header bytes.
                    byte[] lcfHeaderBytes = lcf_binHeaderData.SerializeData();
                    // Transformed layout: six plain key bytes followed by the transformed header
                    // and blocks, which is the layout Load_ACFBinData splits apart. Names with a
                    // listed model prefix are written as a plain header followed by the blocks.
                    if (!IsCheckForSpecialModelNames(binFileName))
                    {
                        byte[] keyBytes = this.GetEncryptDecryptKeyBytes();
                        byte[] encBytes = new byte[lcfHeaderBytes.Length + fullDataBytes.Length];
                        Buffer.BlockCopy(lcfHeaderBytes, 0, encBytes, 0, lcfHeaderBytes.Length);
                        Buffer.BlockCopy(fullDataBytes, 0, encBytes, lcfHeaderBytes.Length, fullDataBytes.Length);
                        // The header and blocks are joined into one buffer and transformed
                        // together, so the key cycle starts at the first header byte; the loader
                        // relies on this when it decodes everything after the six key bytes as one
                        // run.
                        this.EncryptDecryptData(encBytes, keyBytes, true);

                        writeStream.Write(keyBytes, 0, keyBytes.Length);
                        writeStream.Write(encBytes, 0, encBytes.Length);
                    }
                    else
                    {
                        writeStream.Write(lcfHeaderBytes, 0, lcfHeaderBytes.Length);
                        writeStream.Write(fullDataBytes, 0, fullDataBytes.Length);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception from building or writing is reported with its message and stack
                // trace and then swallowed.
                MessageBox.Show(string.Format("SaveToBinaryFile ERROR:\n{0} \nStack Trace:\n{1}", ex.Message, ex.StackTrace), "cRETv2S ACF Builder Validate Tool");
            }
        }
        
        /// <summary>
        /// Transforms dataBytes in place and returns without changing anything when the data is
        /// null or empty or the key is not exactly six bytes long. The six key bytes are padded
        /// with three zero characters into a 9-entry cycle, so positions where i % 9 is 6, 7 or 8
        /// get only the position offset.
        /// </summary>
        private void EncryptDecryptData(byte[] dataBytes, byte[] keyCharBytes, bool isEncrypt)
        {
            if (dataBytes == null || (dataBytes != null && dataBytes.Length == 0) || (keyCharBytes == null || (keyCharBytes != null && keyCharBytes.Length != 6)))
            {
                return;
            }
                char[] kchar = { (char)keyCharBytes[0], (char)keyCharBytes[1], (char)keyCharBytes[2], (char)keyCharBytes[3],   
                                 (char)keyCharBytes[4], (char)keyCharBytes[5], (char)0x00, (char)0x00, (char)0x00  };
                
                for (int i = 0; i < dataBytes.Length; i++)
                {
                    if (isEncrypt)
                    {

                        // Encode: XOR with the key entry, then add i % 255, keeping the low eight
                        // bits. Example: i = 7 uses a zero key entry, so 0x41 becomes 0x41 + 7 =
                        // 0x48; at i = 260 the added offset is 5.
                        dataBytes[i] = (byte)((dataBytes[i] ^ kchar[i % 9]) + i % 255);
                    }
                    else
                    {
                        // Decode reverses the encode steps in the opposite order: subtract i %
                        // 255, then XOR with the same key entry; in the example, 0x48 - 7 = 0x41,
                        // and XOR with 0 leaves 0x41.
                        dataBytes[i] = (byte)((dataBytes[i] - i % 255) ^ kchar[i % 9]);
                    }
                }
        }
        /// <summary>
        /// Returns six bytes drawn with Random.Next(127, 256), whose upper bound is exclusive, so
        /// each byte is from 127 to 255; a new Random is created on each call.
        /// </summary>
        private byte[] GetEncryptDecryptKeyBytes()
        {
            byte[] keyBytes = new byte[6];
            Random random = new Random();
            for (int i = 0; i < 6; i++)
            {
                keyBytes[i] = Convert.ToByte(random.Next(127, 256));
            }
            return keyBytes;
        }
        /// <summary>
        /// True when the file name, stripped of folder and extension, begins with either listed
        /// prefix; StartsWith(string) is case-sensitive and uses the current culture. A base name
        /// that continues after a listed prefix with extra characters still matches.
        /// </summary>
        private bool IsCheckForSpecialModelNames(string currentFileName)
        {
            string fileNameToCheck = Path.GetFileNameWithoutExtension(currentFileName);
            return Array.Exists<string>(new string[] { "NHHSS-65", "NHHSS-45" }, delegate(string modelName)
            {
                return fileNameToCheck.StartsWith(modelName);
            });
        }

        /// <summary>
        /// True only when the data has more than five bytes and begins with the ASCII letters C, A,
        /// C, M followed by byte 0xFE; null, empty or five-byte input returns false even if it
        /// holds that signature.
        /// </summary>
        private bool IsValid_oldACFFile(byte[] data_bytes)
        {
            bool isValidFile = false;
            if (data_bytes == null || (data_bytes != null && data_bytes.Length == 0))
            {
                return isValidFile;
            }
            if( data_bytes.Length > 5 && 
                data_bytes[0] == (byte)'C' &&  data_bytes[1] == (byte)'A' && data_bytes[2] == (byte)'C'
                && data_bytes[3] == (byte)'M' && data_bytes[4] == (byte)'\xfe')
            {
                isValidFile = true;
            }
            return isValidFile;
        }

        // Special case: one binary file per PN, each holding the bands mapped to it.
        public bool SaveToBinaryFileOnPNRetmapValues()
        {
            // Writes one plain binary file per PN entry, each holding only the bands that the
            // matching RET map group lists. Returns false, and writes nothing, when PN or RET map
            // is blank or when the RET map entries do not add up to the header band count;
            // otherwise it returns true if at least one file was written.
            bool bSaveMultipleFiles = false;

            // If PN or RET Map are blank we can not do anything just return false to save only one file.
            if (string.IsNullOrEmpty(this.ngcrControlData.PN_Str))
            {
                return bSaveMultipleFiles;
            }
            if (string.IsNullOrEmpty(this.ngcrControlData.RetMap))
            {
                return bSaveMultipleFiles;
            }

            // If Number of Ret is not equal to number of bands listed we will NOT able to do any processing... we will just save single binary file.
            int numbers_ofRetMapValuesCount = this.ngcrControlData.RetMap.Split(new char[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries).Length;
            if (numbers_ofRetMapValuesCount != this.ngcrHeaderData.NumBands)
            {
                return bSaveMultipleFiles;
            }

            // Both strings are split on ';' and '|' without dropping empty parts, so group
            // positions stay aligned: PN i pairs with RET map group i. Example: PN "A;B" with RET
            // map "1,2;3" writes A.bin with bands 1 and 2 and B.bin with band 3.
            string[] pns_forAllRbsMapped = this.ngcrControlData.PN_Str.Split(new char[] { ';', '|' });
            string[] retMaps = this.ngcrControlData.RetMap.Split(new char[] { ';', '|' });
            for(int i = 0; i < pns_forAllRbsMapped.Length; i++)
            {
                string inCurrentPathBinFileName = string.Empty;
                List<NGCRBandDataModel> retBindData_list = new List<NGCRBandDataModel>();
                // When there is no Entry in PN please skip mapping for it.
                if (string.IsNullOrEmpty(pns_forAllRbsMapped[i]))
                {
                    continue;
                }

                // The output name is the PN text plus ".bin", a relative path resolved against the
                // current directory.
                inCurrentPathBinFileName = string.Format("{0}.bin", pns_forAllRbsMapped[i]);

                string[] retNumStrs = null;
                // A PN with no RET map group at its position, or with an empty group, is skipped
                // without writing a file.
                if (i < retMaps.Length && !string.IsNullOrEmpty(retMaps[i]))
                {
                    retNumStrs = retMaps[i].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (retNumStrs == null || retNumStrs.Length == 0)
                {
                    continue;
                }

                foreach (string retNumStr in retNumStrs)
                {
                    // RET numbers are 1-based band positions; non-numeric text, 0, negatives and
                    // numbers beyond the band count are ignored, and a repeated number adds the
                    // same band again.
                    int retNum = -1;
                    if (int.TryParse(retNumStr, out retNum))
                        if (retNum > 0 && retNum - 1 < ngcrBandData.Count)
                        {
                            retBindData_list.Add(ngcrBandData[retNum - 1]);
                        }
                }

                // The && short-circuits, so no file is created for a PN whose group resolved to no
                // valid bands.
                if (retBindData_list.Count > 0 && SaveToBinaryFile(inCurrentPathBinFileName, retBindData_list))
                {
                    bSaveMultipleFiles = true;
                }

            }
            return bSaveMultipleFiles;
        }
        /// <summary>
        /// Same block layout as the public SaveToBinaryFile, but the RET, FREQ and tilt-range
        /// blocks come from the given band subset, while the connector, protocol-mode,
        /// antenna-sharing and OEM blocks come from the whole configuration. The output is always
        /// written plain, without a key, and the method returns false after showing the error
        /// message.
        /// </summary>
        private bool SaveToBinaryFile(string binFileName, List<NGCRBandDataModel> bandDataList)
        {
            int seqId = 1;
            try
            {
                using (FileStream writeStream = new FileStream(binFileName, FileMode.Create))
                {
                    byte[] userData = null;
                    // The subset overloads number buff_index from 1 within the subset, so each
                    // file's RET and FREQ blocks still pair up when Load_ACFBinData reads it back.
                    byte[] retConigData = Save_RET_config_Data(ref seqId, bandDataList);
                    byte[] annexbData = Save_AnnexB_Data(ref seqId, ref userData, bandDataList);
                    byte[] connectorData = Save_Connecor_Data(ref seqId);
                    byte[] protocolModeData = Save_ProtocolModeData(ref seqId);
                    byte[] tiltRangeData = Save_Tilt_range_data(ref seqId, bandDataList);
                    byte[] antennasharingData = Save_AntennaSharing_Data(ref seqId);
                    byte[] oemdata = Save_OEM_Data(ref seqId);

                    byte[] fullDataBytes = new byte[retConigData.Length + annexbData.Length + connectorData.Length + protocolModeData.Length + tiltRangeData.Length  +
                        (antennasharingData == null ? 0 : antennasharingData.Length) +
                        (oemdata == null ? 0 : oemdata.Length)];
                    int index = 0;
                    Buffer.BlockCopy(retConigData, 0, fullDataBytes, index, retConigData.Length);
                    index += retConigData.Length;
                    Buffer.BlockCopy(annexbData, 0, fullDataBytes, index, annexbData.Length);
                    index += annexbData.Length;
                    Buffer.BlockCopy(connectorData, 0, fullDataBytes, index, connectorData.Length);
                    index += connectorData.Length;
                    Buffer.BlockCopy(protocolModeData, 0, fullDataBytes, index, protocolModeData.Length);
                    index += protocolModeData.Length;
                    Buffer.BlockCopy(tiltRangeData, 0, fullDataBytes, index, tiltRangeData.Length);
                    index += tiltRangeData.Length;
                    if (antennasharingData != null && antennasharingData.Length > 0)
                    {
                        Buffer.BlockCopy(antennasharingData, 0, fullDataBytes, index, antennasharingData.Length);
                        index += antennasharingData.Length;
                    }
                    if (oemdata != null && oemdata.Length > 0)
                    {
                        Buffer.BlockCopy(oemdata, 0, fullDataBytes, index, oemdata.Length);
                        index += oemdata.Length;
                    }

                    LCAC_BinayFileHeader lcf_binHeaderData = new LCAC_BinayFileHeader();
                    lcf_binHeaderData.UserData_Bytes = userData;
                    lcf_binHeaderData.SetUserData_NumSBTPorts((byte)this.ngcrHeaderData.SBTPortNumSelect);
                    lcf_binHeaderData.SetUserData_FromControlData(this.ngcrControlData);
                    lcf_binHeaderData.numberBlocks = (short)(seqId - 1);
                    byte[] dataBlockBytes = LCAC_BinayFileHeader.GetStructDataBytesFromAllDataBytes(fullDataBytes);
                    lcf_binHeaderData.UpdateCRCForBytes(dataBlockBytes);
                    lcf_binHeaderData.UpdateFileSize(fullDataBytes.Length);
                    byte[] lcfHeaderBytes = lcf_binHeaderData.SerializeData();
                    writeStream.Write(lcfHeaderBytes, 0, lcfHeaderBytes.Length);
                    writeStream.Write(fullDataBytes, 0, fullDataBytes.Length);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("SaveToBinaryFile ERROR:\n{0} \nStack Trace:\n{1}", ex.Message, ex.StackTrace), "cRETv2S ACF Builder Validate Tool");
                return false;
            }
        }

        /// <summary>
        /// Writes the header group and then the control group, each followed by an appended blank
        /// line. Screw pitch is written with ToString() and read back with decimal.TryParse, both
        /// using the current culture, so the text round-trips under the same culture settings.
        /// </summary>
        private void SaveHeaderDataToFile(string saveFileName)
        {
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_ANT_MODEL].data_KeyString, this.ngcrHeaderData.AntennaModel, saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NUM_BANDS].data_KeyString, (this.ngcrHeaderData.NumBands), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NUM_CONNS].data_KeyString, (this.ngcrHeaderData.NumConnectors), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_DR_PWR_LEVEL].data_KeyString, (this.ngcrHeaderData.DrivePowerLevel), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NDX_PWR_LEVEL].data_KeyString, (this.ngcrHeaderData.IndexPowerLevel), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_BOOST_TEMP].data_KeyString, (this.ngcrHeaderData.BoostTemp), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_DR_BOOST_PWR_LEVEL].data_KeyString, (this.ngcrHeaderData.DriveBoostPowerLevel), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_NDX_BOOST_PWR_LEVEL].data_KeyString, (this.ngcrHeaderData.IndexBoostPowerLevel), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_PROT_MODE].data_KeyString, (this.ngcrHeaderData.ProtoMode), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("header", this.ngcrHeaderDataDict[eNGCRDataID.ID_SCREW_PITCH].data_KeyString, this.ngcrHeaderData.ScrewPitch.ToString(), saveFileName);
            this.AddStringMessageToFile(saveFileName, "");

            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_POS_SENSOR_AVAIL].data_KeyString, (this.ngcrControlData.PosSensorAvail), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_SBT_PORT].data_KeyString, (this.ngcrControlData.SbtPort), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_SHP_OFST].data_KeyString, (this.ngcrControlData.ShipOffsetTilt), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_RET_MAP].data_KeyString, (this.ngcrControlData.RetMap), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_SBT_MAP].data_KeyString, (this.ngcrControlData.SbtMap), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_AILP_MAP].data_KeyString, (this.ngcrControlData.AilpMap), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_CAL_PORT].data_KeyString, (this.ngcrControlData.CalPort), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_BM_AVAIL].data_KeyString, (this.ngcrControlData.BeamMaster), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_CTRL_PN].data_KeyString, (this.ngcrControlData.PN_Str), saveFileName);
            NGCRFileHandle.WriteNGCRDataToFile("control", this.ngcrControlDataDict[eNGCRDataID.ID_CTRL_TYPE].data_KeyString, (this.ngcrControlData.Type_Str), saveFileName);
            this.AddStringMessageToFile(saveFileName, "");
        }
        
       
        /// <summary>
        /// Writes one section per band named "band1", "band2" and so on, in list order, followed by
        /// a blank line. GenerateTiltSensorData runs before the TiltValues and SensorValues strings
        /// are written, the counterpart of GenerateTiltSensorList on load.
        /// </summary>
        private void SaveBandDataToFile(string saveFileName)
        {
            int bandNo = 1;
           
            NGCRBandDataItemGroup bandGroup = new NGCRBandDataItemGroup();
            foreach (NGCRBandDataModel ngcrBndData in ngcrBandData)
            {
                ngcrBndData.GenerateTiltSensorData();
                string bandNameStr = string.Format("band{0}", bandNo);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_ARRAY_ID].data_KeyString, ngcrBndData.ArrayID, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_DRIVE_ROD].data_KeyString, ngcrBndData.DriveRodID, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_CONN_NUM].data_KeyString, ngcrBndData.ConnNum, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_SNSR_LEN].data_KeyString, ngcrBndData.SensorLen, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_NUM_PTS].data_KeyString, ngcrBndData.NumberPoints, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_OVRSHT_DIR].data_KeyString, ngcrBndData.OvershootDir, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_OVRSHT_AMT].data_KeyString, ngcrBndData.OvershootAmt, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_MIN_TLT].data_KeyString, ngcrBndData.MinTilt, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_MAX_TLT].data_KeyString, ngcrBndData.MaxTilt, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_LOW_FREQ].data_KeyString, ngcrBndData.LowFreq, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_HIG_FREQ].data_KeyString, ngcrBndData.HighFreq, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_BEAM_WIDTH].data_KeyString, ngcrBndData.BeamWidth, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_GAIN].data_KeyString, ngcrBndData.Gain, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_TILT].data_KeyString, ngcrBndData.TiltValues, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_SENSORS].data_KeyString, ngcrBndData.SensorValues, saveFileName);
                NGCRFileHandle.WriteNGCRDataToFile(bandNameStr, bandGroup.dataDict[eNGCRDataID.ID_TRAVEL_RANGE].data_KeyString, ngcrBndData.TravelRange, saveFileName);
                this.AddStringMessageToFile(saveFileName, "");
                bandNo++;
            }
            
        }
        
        /// <summary>
        /// Appends one line to the file through FileInfo.AppendText, which creates the file if it
        /// does not exist, and closes the writer straight away; the save methods call it with "" to
        /// separate groups with blank lines.
        /// </summary>
        private void AddStringMessageToFile(string filePath, string dataMessage)
        {
            StreamWriter writer = null;
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo != null)
            {
                writer = fileInfo.AppendText();
            }
            if (writer != null)
            {
                writer.WriteLine(dataMessage);
                writer.Close();
                writer = null;
            }
        }
        
        
        /// <summary>
        /// Emits one RET config block per band: a block header with the struct id, the next shared
        /// sequence id, the payload size, a CRC16 of the payload and a buff_index from 1 to n,
        /// followed by the payload. The buffer holds 112 bytes per band, and Buffer.BlockCopy
        /// throws if a band's header plus payload overruns it. Example: three bands give a 336-byte
        /// buffer, and a seqID of 1 on entry leaves 4.
        /// </summary>
        private byte[] Save_RET_config_Data(ref int seqID)
        {
            int blockID = 1;
            byte[] retConfigBytes = new byte[112 * this.ngcrBandData.Count];
            int index = 0;
            foreach (NGCRBandDataModel item in this.ngcrBandData)
            {
                Block_Header dataBlockHeader = new Block_Header();
                dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_RET_CONFIG);
                dataBlockHeader.sequenc_ID = (byte)(seqID++);
                // Each band's payload is serialized with the header model name passed in.
                byte[] data_bytes = item.SerializeAsRET_COnfig(this.ngcrHeaderData.AntennaModel);
                dataBlockHeader.block_size = (uint)(data_bytes.Length);
                dataBlockHeader.Calc_CRC16(data_bytes);
                dataBlockHeader.buff_index = (byte)(blockID++);
                byte[] headerBytes = dataBlockHeader.Serialize();
                Buffer.BlockCopy(headerBytes, 0, retConfigBytes, index, headerBytes.Length);
                index += headerBytes.Length;
                Buffer.BlockCopy(data_bytes, 0, retConfigBytes, index, data_bytes.Length);
                index += data_bytes.Length;
            }
            return retConfigBytes;
        }
        /// <summary>
        /// Subset form of Save_RET_config_Data; buff_index restarts at 1 for the subset rather than
        /// keeping each band's position in the full list.
        /// </summary>
        private byte[] Save_RET_config_Data(ref int seqID, List<NGCRBandDataModel> bandDataList)
        {
            int blockID = 1;
            byte[] retConfigBytes = new byte[112 * bandDataList.Count];
            int index = 0;
            foreach (NGCRBandDataModel item in bandDataList)
            {
                Block_Header dataBlockHeader = new Block_Header();
                dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_RET_CONFIG);
                dataBlockHeader.sequenc_ID = (byte)(seqID++);
                byte[] data_bytes = item.SerializeAsRET_COnfig(this.ngcrHeaderData.AntennaModel);
                dataBlockHeader.block_size = (uint)(data_bytes.Length);
                dataBlockHeader.Calc_CRC16(data_bytes);
                dataBlockHeader.buff_index = (byte)(blockID++);
                byte[] headerBytes = dataBlockHeader.Serialize();
                Buffer.BlockCopy(headerBytes, 0, retConfigBytes, index, headerBytes.Length);
                index += headerBytes.Length;
                Buffer.BlockCopy(data_bytes, 0, retConfigBytes, index, data_bytes.Length);
                index += data_bytes.Length;
            }
            return retConfigBytes;
        }

        /// <summary>
        /// Emits one FREQ block per band, in the same order and with the same buff_index values as
        /// the RET config blocks, which lets Load_ACFBinData pair them. It also collects each
        /// band's frequency bytes into a user data buffer of 4 bytes per band; two bands give a
        /// 104-byte block buffer and 8 bytes of user data.
        /// </summary>
        private byte[] Save_AnnexB_Data(ref int seqID,ref byte[] userdata_FreqBytes)
        {
            int blockID = 1;
            byte[] freqDataBytes = new byte[52 * this.ngcrBandData.Count];
            int index = 0;
            userdata_FreqBytes = new byte[this.ngcrBandData.Count * 4];
            int freq_byteIndex = 0;
            foreach (NGCRBandDataModel item in this.ngcrBandData)
            {
                Block_Header dataBlockHeader = new Block_Header();
                dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_FREQ);
                dataBlockHeader.sequenc_ID = (byte)(seqID++);
                byte[] freqBytes = null;
                byte[] data_bytes = item.SerializeAsAnnexB(ref freqBytes);
                // Bands that return no frequency bytes add nothing, and their 4 bytes of user data
                // stay zero.
                if (freqBytes != null && freqBytes.Length > 0)
                {
                    Buffer.BlockCopy(freqBytes, 0, userdata_FreqBytes, freq_byteIndex, freqBytes.Length);
                    freq_byteIndex += freqBytes.Length;
                }
                dataBlockHeader.block_size = (uint)(data_bytes.Length);
                dataBlockHeader.Calc_CRC16(data_bytes);
                dataBlockHeader.buff_index = (byte)(blockID++);
                byte[] headerBytes = dataBlockHeader.Serialize();
                Buffer.BlockCopy(headerBytes, 0, freqDataBytes, index, headerBytes.Length);
                index += headerBytes.Length;
                Buffer.BlockCopy(data_bytes, 0, freqDataBytes, index, data_bytes.Length);
                index += data_bytes.Length;
            }
            return freqDataBytes;
        }
        /// <summary>
        /// Subset form of Save_AnnexB_Data; the user data holds frequency bytes only for the bands
        /// in the subset.
        /// </summary>
        private byte[] Save_AnnexB_Data(ref int seqID, ref byte[] userdata_FreqBytes, List<NGCRBandDataModel> bandDataList)
        {
            int blockID = 1;
            byte[] freqDataBytes = new byte[52 * bandDataList.Count];
            int index = 0;
            userdata_FreqBytes = new byte[bandDataList.Count * 4];
            int freq_byteIndex = 0;
            foreach (NGCRBandDataModel item in bandDataList)
            {
                Block_Header dataBlockHeader = new Block_Header();
                dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_FREQ);
                dataBlockHeader.sequenc_ID = (byte)(seqID++);
                byte[] freqBytes = null;
                byte[] data_bytes = item.SerializeAsAnnexB(ref freqBytes);
                if (freqBytes != null && freqBytes.Length > 0)
                {
                    Buffer.BlockCopy(freqBytes, 0, userdata_FreqBytes, freq_byteIndex, freqBytes.Length);
                    freq_byteIndex += freqBytes.Length;
                }
                dataBlockHeader.block_size = (uint)(data_bytes.Length);
                dataBlockHeader.Calc_CRC16(data_bytes);
                dataBlockHeader.buff_index = (byte)(blockID++);
                byte[] headerBytes = dataBlockHeader.Serialize();
                Buffer.BlockCopy(headerBytes, 0, freqDataBytes, index, headerBytes.Length);
                index += headerBytes.Length;
                Buffer.BlockCopy(data_bytes, 0, freqDataBytes, index, data_bytes.Length);
                index += data_bytes.Length;
            }
            return freqDataBytes;
        }
        /// <summary>
        /// Emits the single connector block into a fixed 23-byte buffer. Before serializing, it
        /// derives each connector's active flag from the antenna-sharing model and the daisy-chain
        /// setting and stores them in the header model, so calling it changes ngcrHeaderData.
        /// </summary>
        private byte[] Save_Connecor_Data(ref int seqID)
        {
            int blockID = 1;
            byte[] connectorBytes = new byte[23];
            int index = 0;
            Block_Header dataBlockHeader = new Block_Header();
            dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_CONNECTOR);
            dataBlockHeader.sequenc_ID = (byte)(seqID++);


            bool isConn1Active = false;
            bool isConn2Active = false;
            bool isConn3Active = false;
            this.ngcrAntennaSharing.GetIsActiveForConnectors(ref isConn1Active, ref isConn2Active, ref isConn3Active, this.ngcrHeaderData.IsFWDaisyChain);
            this.ngcrHeaderData.SetupIsConnectorActive(isConn1Active, isConn2Active, isConn3Active);
            byte[] data_bytes = this.ngcrHeaderData.SerializeAsConnectorSt();
            dataBlockHeader.block_size = (uint)(data_bytes.Length);
            dataBlockHeader.Calc_CRC16(data_bytes);
            dataBlockHeader.buff_index = (byte)(blockID++);
            byte[] headerBytes = dataBlockHeader.Serialize();
            Buffer.BlockCopy(headerBytes, 0, connectorBytes, index, headerBytes.Length);
            index += headerBytes.Length;
            Buffer.BlockCopy(data_bytes, 0, connectorBytes, index, data_bytes.Length);
            index += data_bytes.Length;
            return connectorBytes;
        }
        /// <summary>
        /// Returns null without consuming a sequence id when the sharing model serializes to null;
        /// otherwise returns a block header followed by the payload, in a buffer 12 bytes longer
        /// than the payload.
        /// </summary>
        private byte[] Save_AntennaSharing_Data(ref int seqID)
        {
            int blockID = 1;
            int index = 0;
            byte[] antsharingBytes = null;
            byte[] antsharingProcessBytes = this.ngcrAntennaSharing.SerializeAntennaSharingconfig();
            if (antsharingProcessBytes == null)
            {
                return antsharingBytes;
            }
            antsharingBytes = new byte[12 + antsharingProcessBytes.Length];
            Block_Header dataBlockHeader = new Block_Header();
            dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_ANTENNA_SHARING);
            dataBlockHeader.sequenc_ID = (byte)(seqID++);
            dataBlockHeader.block_size = (uint)(antsharingProcessBytes.Length);
            dataBlockHeader.Calc_CRC16(antsharingProcessBytes);
            dataBlockHeader.buff_index = (byte)(blockID++);
            byte[] headerBytes = dataBlockHeader.Serialize();
            Buffer.BlockCopy(headerBytes, 0, antsharingBytes, index, headerBytes.Length);
            index += headerBytes.Length;
            Buffer.BlockCopy(antsharingProcessBytes, 0, antsharingBytes, index, antsharingProcessBytes.Length);
            index += antsharingProcessBytes.Length;
            return antsharingBytes;
        }
        /// <summary>
        /// Same pattern as the antenna-sharing block: null when the OEM model serializes to null,
        /// with no sequence id consumed, and otherwise a header and payload in a buffer 12 bytes
        /// longer than the payload.
        /// </summary>
        private byte[] Save_OEM_Data(ref int seqID)
        {
            int blockID = 1;
            int index = 0;
            byte[] oemdataBytes = null;
            byte[] oemdata_ProcessBytes = this.ngcrNokiaOemData.Serialize_Oem_Data();
            if (oemdata_ProcessBytes == null)
            {
                return oemdataBytes;
            }
            oemdataBytes = new byte[12 + oemdata_ProcessBytes.Length];
            Block_Header dataBlockHeader = new Block_Header();
            dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_OEM_DATA);
            dataBlockHeader.sequenc_ID = (byte)(seqID++);
            dataBlockHeader.block_size = (uint)(oemdata_ProcessBytes.Length);
            dataBlockHeader.Calc_CRC16(oemdata_ProcessBytes);
            dataBlockHeader.buff_index = (byte)(blockID++);
            byte[] headerBytes = dataBlockHeader.Serialize();
            Buffer.BlockCopy(headerBytes, 0, oemdataBytes, index, headerBytes.Length);
            index += headerBytes.Length;
            Buffer.BlockCopy(oemdata_ProcessBytes, 0, oemdataBytes, index, oemdata_ProcessBytes.Length);
            index += oemdata_ProcessBytes.Length;
            return oemdataBytes;
        }

        /// <summary>
        /// Emits the protocol-mode block, the only one marked with the NORROTIA_DATA block type.
        /// Each port's protocol mode starts at 1, is overwritten from the antenna-sharing model and
        /// is stored in the header model before serialization, so this call changes ngcrHeaderData;
        /// the buffer is sized exactly to header plus payload.
        /// </summary>
        private byte[] Save_ProtocolModeData(ref int seqID)
        {
            int blockID = 1;
            byte[] data_bytesAll = null;
            int index = 0;
            Block_Header dataBlockHeader = new Block_Header();
            dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_MFG);
            dataBlockHeader.sequenc_ID = (byte)(seqID++);
            dataBlockHeader.block_type = (byte)Block_Header.BlockType.NORROTIA_DATA;  // to identify process data is formatted as Input/Output/Config for protocol mode Accessory BUS
            byte port1Proto = (byte)1, port2Proto = (byte)1, port3Proto = (byte)1;
            this.ngcrAntennaSharing.GetEachPortPortocolModes(ref port1Proto, ref port2Proto, ref port3Proto);
            this.ngcrHeaderData.SetupEachPortProtoMode(port1Proto, port2Proto, port3Proto);
            byte[] data_bytes = this.ngcrHeaderData.SerilaizeForProtocolMode();
            dataBlockHeader.block_size = (uint)(data_bytes.Length);
            dataBlockHeader.Calc_CRC16(data_bytes);
            dataBlockHeader.buff_index = (byte)(blockID++);
            byte[] headerBytes = dataBlockHeader.Serialize();
            data_bytesAll = new byte[headerBytes.Length + data_bytes.Length];
            Buffer.BlockCopy(headerBytes, 0, data_bytesAll, index, headerBytes.Length);
            index += headerBytes.Length;
            Buffer.BlockCopy(data_bytes, 0, data_bytesAll, index, data_bytes.Length);
            index += data_bytes.Length;
            return data_bytesAll;
        }
        /// <summary>
        /// Emits one tilt-range block marked NORROTIA_STRUCT. Its values come from the helper using
        /// the first band's sensor length, or 105 when there are no bands, together with the header
        /// screw pitch; the other bands' sensor lengths are not used.
        /// </summary>
        private byte[] Save_Tilt_range_data(ref int seqID)
        {
            int blockID = 1;
            byte[] data_bytesAll = null;
            int index = 0;
            Block_Header dataBlockHeader = new Block_Header();
            dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_TILT_RANGE);
            dataBlockHeader.sequenc_ID = (byte)(seqID++);
            dataBlockHeader.block_type = (byte)Block_Header.BlockType.NORROTIA_STRUCT;
            int travelSensorLength = 105;
            if (this.ngcrBandData.Count > 0)
            {
                travelSensorLength = (int)ngcrBandData[0].SensorLen;
            }
            byte[] data_bytes = NGCRDataHelper.GetRangeValuesForSensorLength(travelSensorLength, (float)this.ngcrHeaderData.ScrewPitch).SerilaizeData();
            dataBlockHeader.block_size = (uint)(data_bytes.Length);
            dataBlockHeader.Calc_CRC16(data_bytes);
            dataBlockHeader.buff_index = (byte)(blockID++);
            byte[] headerBytes = dataBlockHeader.Serialize();
            data_bytesAll = new byte[headerBytes.Length + data_bytes.Length];
            Buffer.BlockCopy(headerBytes, 0, data_bytesAll, index, headerBytes.Length);
            index += headerBytes.Length;
            Buffer.BlockCopy(data_bytes, 0, data_bytesAll, index, data_bytes.Length);
            index += data_bytes.Length;
            return data_bytesAll;
        }
        /// <summary>
        /// Subset form of Save_Tilt_range_data: the sensor length comes from the first band of the
        /// subset, so two per-PN files can carry different tilt ranges when their first bands
        /// differ.
        /// </summary>
        private byte[] Save_Tilt_range_data(ref int seqID, List<NGCRBandDataModel> bandDataList)
        {
            int blockID = 1;
            byte[] data_bytesAll = null;
            int index = 0;
            Block_Header dataBlockHeader = new Block_Header();
            dataBlockHeader.db_struct_id = (ushort)(Block_Header.STRUCT_ID.ST_DB_TILT_RANGE);
            dataBlockHeader.sequenc_ID = (byte)(seqID++);
            dataBlockHeader.block_type = (byte)Block_Header.BlockType.NORROTIA_STRUCT;
            int travelSensorLength = 105;
            if (bandDataList.Count > 0)
            {
                travelSensorLength = (int)bandDataList[0].SensorLen;
            }
            byte[] data_bytes = NGCRDataHelper.GetRangeValuesForSensorLength(travelSensorLength, (float)this.ngcrHeaderData.ScrewPitch).SerilaizeData();
            dataBlockHeader.block_size = (uint)(data_bytes.Length);
            dataBlockHeader.Calc_CRC16(data_bytes);
            dataBlockHeader.buff_index = (byte)(blockID++);
            byte[] headerBytes = dataBlockHeader.Serialize();
            data_bytesAll = new byte[headerBytes.Length + data_bytes.Length];
            Buffer.BlockCopy(headerBytes, 0, data_bytesAll, index, headerBytes.Length);
            index += headerBytes.Length;
            Buffer.BlockCopy(data_bytes, 0, data_bytesAll, index, data_bytes.Length);
            index += data_bytes.Length;
            return data_bytesAll;
        }
    }
}
