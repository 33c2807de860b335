/*
 * Builds an XML report of an antenna sharing hub in memory, then returns it as text or saves it to
 * disk. Add_ASHInformation must run first. It resets the document through SetupXMLDocument, which
 * creates the declaration, the ASH_Report root and its two section elements, and then fills the
 * hub information section. AddReportAntennaConfigInfo can then be called once per antenna model.
 * Each call appends an AntennaModel element holding flags, a RET-by-AISG-port access grid built
 * from the model's band file and share map, and rows for connected devices. All methods share one
 * XmlDocument and the section element fields, so calling Add_ASHInformation again discards every
 * earlier model.
 */
using System.Collections.Generic;
using System.Linq;
using NORROTIAAntennSharingConfigurationFileHandler;

namespace AntennaSharingHub_ConfigurationTool
{    
    public class ASH_ReportXMLDcoument
    {
        public ASH_ReportXMLDcoument()
        { }

        /// <summary>
        /// The one document every method writes into. It lives as long as this object and is
        /// cleared, not replaced, on each reset.
        /// </summary>
        System.Xml.XmlDocument mXMLDocument = new System.Xml.XmlDocument();
        /// <summary>
        /// Section elements are created by SetupXMLDocument and stay null until Add_ASHInformation
        /// has run. AddReportAntennaConfigInfo appends to mAntModelConfigElem without checking it,
        /// so it depends on that call order.
        /// </summary>
        System.Xml.XmlElement mReportElement = null;
        System.Xml.XmlElement mAshInfoElement = null;
        System.Xml.XmlElement mAntModelConfigElem = null;

        private void SetupXMLDocument()
        {
            // RemoveAll clears every child node, so a second report built with the same object
            // starts from an empty tree instead of gaining a second root.
            mXMLDocument.RemoveAll();
            
            System.Xml.XmlDeclaration xmldecl = mXMLDocument.CreateXmlDeclaration("1.0", "UTF-8", null);

            //Add declaration node to the document
            System.Xml.XmlElement root = mXMLDocument.DocumentElement;
            // After RemoveAll the document element is null, so InsertBefore with a null reference
            // node appends the declaration. That puts it first, ahead of the root added next.
            mXMLDocument.InsertBefore(xmldecl, root);

            //Create report element and add it to the document
            mReportElement = mXMLDocument.CreateElement(string.Empty, "ASH_Report", string.Empty);
            mXMLDocument.AppendChild(mReportElement);

            //Create Ash Information element and add it to report element
            mAshInfoElement = mXMLDocument.CreateElement(string.Empty, "ASH_Information", string.Empty);
            mReportElement.AppendChild(mAshInfoElement);

            //Create  Antenna and configuration information element and add it to report element
            mAntModelConfigElem = mXMLDocument.CreateElement(string.Empty, "ASH_AntennaConfigInfo", string.Empty);
            mReportElement.AppendChild(mAntModelConfigElem);
        }

        public void Add_ASHInformation( string ash_ID,  string ash_ProdNr, string ash_Serial, string ash_HWVer, string ash_SWVer, 
                                        bool[] ash_CurPModes, bool[] ash_AppendArrayIDValues, int ash_ConfigModels, int ash_ConnectModels)
        {
            // Resetting here is what makes this the required first call. Hub fields are then
            // appended in a fixed order: ID, product number, serial, hardware version, software
            // version and the two model counts.
            this.SetupXMLDocument();

            //Create AshID element and add it to ash info element
            System.Xml.XmlElement infoElem = mXMLDocument.CreateElement(string.Empty, "ASH_ID", string.Empty);
            System.Xml.XmlText infoText = mXMLDocument.CreateTextNode(ash_ID);

            infoElem.AppendChild(infoText);
            mAshInfoElement.AppendChild(infoElem);

            //Create Ash product number element and add it to ash info element
            infoElem = mXMLDocument.CreateElement(string.Empty, "ASH_ProdNum", string.Empty);
            infoText = mXMLDocument.CreateTextNode(ash_ProdNr);

            infoElem.AppendChild(infoText);
            mAshInfoElement.AppendChild(infoElem);

            //Create Ash serial number element and add it to ash info element
            infoElem = mXMLDocument.CreateElement(string.Empty, "ASH_SerialNum", string.Empty);
            infoText = mXMLDocument.CreateTextNode(ash_Serial);

            infoElem.AppendChild(infoText);
            mAshInfoElement.AppendChild(infoElem);

            //Create Ash Hardware version element and add it to ash info element
            infoElem = mXMLDocument.CreateElement(string.Empty, "ASH_HardwareVer", string.Empty);
            infoText = mXMLDocument.CreateTextNode(ash_HWVer);

            infoElem.AppendChild(infoText);
            mAshInfoElement.AppendChild(infoElem);

            //Create Ash software version element and add it to ash info element
            infoElem = mXMLDocument.CreateElement(string.Empty, "ASH_SoftwareVer", string.Empty);
            infoText = mXMLDocument.CreateTextNode(ash_SWVer);

            infoElem.AppendChild(infoText);
            mAshInfoElement.AppendChild(infoElem);

            //Create Ash Config models element and add it to ash info element
            infoElem = mXMLDocument.CreateElement(string.Empty, "ASH_ConfigModels", string.Empty);
            // The counts are written as plain decimal text, for example 3 becomes "3".
            infoText = mXMLDocument.CreateTextNode(string.Format("{0}", ash_ConfigModels));

            infoElem.AppendChild(infoText);
            mAshInfoElement.AppendChild(infoElem);

            //Create Ash connect models element and add it to ash info element
            infoElem = mXMLDocument.CreateElement(string.Empty, "ASH_ConnectModels", string.Empty);
            infoText = mXMLDocument.CreateTextNode(string.Format("{0}", ash_ConnectModels));

            infoElem.AppendChild(infoText);
            mAshInfoElement.AppendChild(infoElem);

            //Create Protocol modes element and add it to ash info element
            System.Xml.XmlElement protoModesElem = mXMLDocument.CreateElement(string.Empty, "ASH_ActiveProtocolModes", string.Empty);

            mAshInfoElement.AppendChild(protoModesElem);

            // With a null array the ASH_ActiveProtocolModes element is still written, but it stays
            // empty.
            if (ash_CurPModes != null)
            {
                byte aisgCntr = 0;

                foreach (bool pModebool in ash_CurPModes)
                {
                    // Element names count up from AISG_A by array position, so entry 0 gives
                    // AISG_A and entry 2 gives AISG_C. True is written as SRET and false as MRET.
                    infoElem = mXMLDocument.CreateElement(string.Empty, string.Format("AISG_{0}", (char)(((int)'A') + aisgCntr)), string.Empty);
                    infoText = mXMLDocument.CreateTextNode(pModebool ? "SRET" : "MRET");

                    infoElem.AppendChild(infoText);

                    protoModesElem.AppendChild(infoElem);

                    aisgCntr++;
                }

            }

            // Append Array ID setting per AISG port: AISG_A..AISG_F, YES when the port's bit is set.
            System.Xml.XmlElement appendArrayIDElem = mXMLDocument.CreateElement(string.Empty, "ASH_AppendArrayID", string.Empty);
            mAshInfoElement.AppendChild(appendArrayIDElem);
            for (int aisgCntr = 0; ash_AppendArrayIDValues != null && aisgCntr < ash_AppendArrayIDValues.Length; aisgCntr++)
            {
                infoElem = mXMLDocument.CreateElement(string.Empty, string.Format("AISG_{0}", (char)('A' + aisgCntr)), string.Empty);
                infoElem.AppendChild(mXMLDocument.CreateTextNode(ash_AppendArrayIDValues[aisgCntr] ? "YES" : "NO"));
                appendArrayIDElem.AppendChild(infoElem);
            }
        }

        /// <summary>
        /// Appends one AntennaModel element under the configuration section and needs
        /// Add_ASHInformation to have run first. The lists are only read, and listFilesViewData is
        /// consulted only when no band file is found by model name alone.
        /// </summary>
        public void AddReportAntennaConfigInfo( AntennaSharingHub_ConfigData antConfigData, 
                                                List<AntennaSharingHub_DeviceInfoData> listDeviceInfo, 
                                                List<AntennaSharingHub_DeviceDetailsData> listDeviceDetails,
                                                List<AntennaSharingHub_ConfigData> listFilesViewData)
        {
            //If the antenna Config data is null then there is no data to add return
            if (antConfigData == null)
                return;

            //Create Antenna Model element and add it to antenna config info element
            System.Xml.XmlElement AntModelName_elem = mXMLDocument.CreateElement(string.Empty, "AntennaModel", string.Empty);
            // The model element is attached before its children are built, so it is present in the
            // report even when later sections come out empty.
            mAntModelConfigElem.AppendChild(AntModelName_elem);

            System.Xml.XmlElement childElem = mXMLDocument.CreateElement(string.Empty, "AntennaModelName", string.Empty);
            System.Xml.XmlText childText = mXMLDocument.CreateTextNode(antConfigData.AntennaModelName);

            childElem.AppendChild(childText);
            AntModelName_elem.AppendChild(childElem);
            
            bool isConfigAvailable = false, isConnectedToASH = false;

            // Config_Available is YES only when the model has at least one share map entry, and
            // the grid below is written only in that case.
            if (antConfigData != null && antConfigData.ListAntennaShareMapData != null && antConfigData.ListAntennaShareMapData.Count > 0)
                isConfigAvailable = true;

            // ConnectedToASH is YES only when the device list is non-empty and the database lookup
            // by model name returns a device. This flag later decides whether any ConnectedRET
            // rows are written.
            if (listDeviceInfo != null && listDeviceInfo.Count > 0 && AntennaSharingHub_DataBase.GetDeviceInfoForAntennaModel(listDeviceInfo,
                                                                        antConfigData.AntennaModelName) != null)
                isConnectedToASH = true;

            childElem = mXMLDocument.CreateElement(string.Empty, "Config_Available", string.Empty);
            childText = mXMLDocument.CreateTextNode(isConfigAvailable ? "YES" : "NO");

            childElem.AppendChild(childText);
            AntModelName_elem.AppendChild(childElem);

            childElem = mXMLDocument.CreateElement(string.Empty, "ConnectedToASH", string.Empty);
            childText = mXMLDocument.CreateTextNode(isConnectedToASH ? "YES" : "NO");

            childElem.AppendChild(childText);
            AntModelName_elem.AppendChild(childElem);

            // Load Band Data
            string acfFileName = AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(
                                            string.Format(".\\{0}", AntennConfigDataFileHandler.ACF_FOLDER_NAME),
                                            antConfigData.AntennaModelName);

            // If no file name found check if any file was imported with the different list of frequency bands than the original antenna
            if (string.IsNullOrEmpty(acfFileName))
            {
                // A second lookup that also searches listFilesViewData, for models whose band file
                // was imported with a different band list. If this finds nothing too, the empty or
                // null name is passed on to the loader as it is.
                acfFileName = AntennConfigDataFileHandler.GetDataFileNameForAntennaModel(listFilesViewData,
                                            string.Format(".\\{0}", AntennConfigDataFileHandler.ACF_FOLDER_NAME),
                                            antConfigData.AntennaModelName);
            }
                    
            // The band data sets how many RET rows the grid gets. If it is null or empty, no rows
            // are written even when a share map exists.
            AntennaModelBandData[] bandData = AntennaModelBandData.LoadBandDataFromFile(acfFileName);

            //Create Antenna share mapping element and add it to antenna model element
            System.Xml.XmlElement AntMappingElem = mXMLDocument.CreateElement(string.Empty, "AntennaShareMapping", string.Empty);
            // The AntennaShareMapping element is always added, so a model without configuration or
            // band data still has it, just empty.
            AntModelName_elem.AppendChild(AntMappingElem);

            // Add map data if config is available
            if (isConfigAvailable && bandData != null && bandData.Length > 0)
            {  
                // The grid is indexed from 1 in both directions: row 0 and column 0 stay unused so
                // band and port numbers index it directly. For example, band 2 on port 3 lands at
                // [2,3]. Cells that are never set keep the default 0.
                int[,] antShareMapArray = new int[bandData.Length + 1, ASHConfigTool_Helper.AISG_PORTS_MAX + 1];

                foreach (AntennaShareMapData mapData in antConfigData.ListAntennaShareMapData)
                {
                    // Entries with a band number above the band file's RET count are skipped. The rest
                    // overwrite any earlier entry for the same band and port, so the last duplicate wins.
                    if(mapData.RETBandNum <= bandData.Length)
                        antShareMapArray[mapData.RETBandNum, mapData.AISGPortNum] = (int)mapData.MapAccessValue;
                }

                // One RET row is written per band in the file, whatever the share map holds.
                // bandData is zero-based, hence retCntr - 1.
                for (int retCntr = 1; retCntr <= bandData.Length; retCntr++)
                {
                    //Next row in view
                    System.Xml.XmlElement RET_Row = mXMLDocument.CreateElement(string.Empty, "RET", string.Empty);
                    AntMappingElem.AppendChild(RET_Row);
                    
                    //The first cell always show the band/array ID for the row
                    childElem = mXMLDocument.CreateElement(string.Empty, "BAND", string.Empty);
                    
                    // The label shows the array ID only when one is present. For example, band 2
                    // without an ID and frequencies 690 to 960 gives "RET2 (690 - 960 MHz)".
                    if (!string.IsNullOrEmpty(bandData[retCntr - 1].array_id))
                        childText = mXMLDocument.CreateTextNode(string.Format("RET{0}({1}) ({2} - {3} MHz)", new object[] { retCntr,
                                                                                bandData[retCntr - 1].array_id,
                                                                                bandData[retCntr - 1].low_Freq, bandData[retCntr - 1].high_Freq}));
                    else childText = mXMLDocument.CreateTextNode(string.Format("RET{0} ({1} - {2} MHz)", new object[] { retCntr,
                                                                                bandData[retCntr - 1].low_Freq, bandData[retCntr - 1].high_Freq}));

                    childElem.AppendChild(childText);
                    RET_Row.AppendChild(childElem);

                    // Create columns fill with the relevant access values
                    for (int aisgPortCntr = 1; aisgPortCntr < ASHConfigTool_Helper.AISG_PORTS_MAX + 1; aisgPortCntr++)
                    {
                        childElem = mXMLDocument.CreateElement(string.Empty, string.Format("AISG_{0}",
                                                                                        new object[] { (char)(((int)'A') + (aisgPortCntr - 1)) }), string.Empty);
                        string mapAccessValue = string.Empty;
                        // Access codes become single characters: 0 becomes a space (this includes
                        // any cell the map never set), 1 becomes F, 2 becomes R, and anything else
                        // becomes U.
                        switch (antShareMapArray[retCntr, aisgPortCntr])
                        {
                            case 0:
                                mapAccessValue = " ";
                                break;
                            case 1:
                                mapAccessValue = "F";
                                break;
                            case 2:
                                mapAccessValue = "R";
                                break;
                            default:
                                mapAccessValue = "U";
                                break;
                        }

                        childText = mXMLDocument.CreateTextNode(mapAccessValue);
                        childElem.AppendChild(childText);

                        RET_Row.AppendChild(childElem);
                    }
                }
            }

            //Create connected RET info element and add it to antenna model element
            System.Xml.XmlElement connectInfoElem = mXMLDocument.CreateElement(string.Empty, "ConnectedRET_Info", string.Empty);
            AntModelName_elem.AppendChild(connectInfoElem);

            // Add connected RET info if device is connected
            if (isConnectedToASH)
            {
                // Sorts by device ID without its last two characters, or by the whole ID when it
                // has two or fewer, then by array weight. This keeps IDs with the same stem
                // together, ordered by weight; for example, the stem of ABC123 is ABC1. ToList
                // builds a new list, so the caller's list is left unchanged.
                listDeviceInfo = listDeviceInfo.OrderBy(f => f.AntennaDeviceID.Substring(0, f.AntennaDeviceID.Length > 2 ? f.AntennaDeviceID.Length - 2 : f.AntennaDeviceID.Length))
                                                            .ThenBy(f => f.AntennaArrayIDWeight).ToList();
                // The sorted list holds devices of every model, and only those whose model name
                // matches exactly produce a ConnectedRET row.
                foreach (AntennaSharingHub_DeviceInfoData d_info in listDeviceInfo)
                {
                    //Next row in view
                    if (d_info.AntennaModelName == antConfigData.AntennaModelName)
                    {
                        System.Xml.XmlElement connectInfoRowElem = mXMLDocument.CreateElement(string.Empty,
                                                                    "ConnectedRET", string.Empty);
                        connectInfoElem.AppendChild(connectInfoRowElem);
                        
                         // Details are looked up by device ID and may be missing. In that case the
                         // HW_Version and SW_Version elements are left out of the row.
                         AntennaSharingHub_DeviceDetailsData deviceDetail = AntennaSharingHub_DataBase.GetDeviceDetailForDeviceID(listDeviceDetails, d_info.AntennaDeviceID);

                        // Device ID
                        childElem = mXMLDocument.CreateElement(string.Empty, "Device_ID", string.Empty);
                        childText = mXMLDocument.CreateTextNode(d_info.AntennaDeviceID);
                        childElem.AppendChild(childText);
                        connectInfoRowElem.AppendChild(childElem);

                        // Product number
                        childElem = mXMLDocument.CreateElement(string.Empty, "ProductNum", string.Empty);
                        childText = mXMLDocument.CreateTextNode(d_info.AntennaProductNumber);
                        childElem.AppendChild(childText);
                        connectInfoRowElem.AppendChild(childElem);

                        // Current Protocol mode
                        childElem = mXMLDocument.CreateElement(string.Empty, "ProtocolMode", string.Empty);
                        // Any protocol mode byte other than the SRET or MRET value is written as
                        // Unknown.
                        childText = mXMLDocument.CreateTextNode(
                                                                            d_info.AntennaProtocolMode == (byte)ASHConfigTool_Helper.EnumProtocolModes.SRETMode ?"SRET":
                                                                            d_info.AntennaProtocolMode == (byte)ASHConfigTool_Helper.EnumProtocolModes.MRETMode ?"MRET" : "Unknown");
                        childElem.AppendChild(childText);
                        connectInfoRowElem.AppendChild(childElem);

                        // Number of sub units
                        childElem = mXMLDocument.CreateElement(string.Empty, "SubUnits", string.Empty);
                        childText = mXMLDocument.CreateTextNode(string.Format("{0}", d_info.AntennaSubUnitsCount));
                        childElem.AppendChild(childText);
                        connectInfoRowElem.AppendChild(childElem);

                        if (deviceDetail != null)
                        {
                            // Hardware version
                            childElem = mXMLDocument.CreateElement(string.Empty, "HW_Version", string.Empty);
                            childText = mXMLDocument.CreateTextNode(deviceDetail.AntennaHWVersion);
                            childElem.AppendChild(childText);
                            connectInfoRowElem.AppendChild(childElem);

                            // Software version
                            childElem = mXMLDocument.CreateElement(string.Empty, "SW_Version", string.Empty);
                            childText = mXMLDocument.CreateTextNode(deviceDetail.AntennaSWVersion);
                            childElem.AppendChild(childText);
                            connectInfoRowElem.AppendChild(childElem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the whole document as one XML string, declaration included. Before
        /// Add_ASHInformation has run, the string is empty.
        /// </summary>
        public override string ToString()
        {
            return mXMLDocument.OuterXml;
        }

        /// <summary>
        /// Writes the current tree to the given path through XmlDocument.Save. It does not reset
        /// anything, so it can be called after all models have been added.
        /// </summary>
        public void SaveXMLDocument(string filePath)
        {
            mXMLDocument.Save(filePath);
        }
    }
}
