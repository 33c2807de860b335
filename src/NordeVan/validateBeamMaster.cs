/*
 * Checks a semicolon-separated list of beam master flags, each "0" or "1". Surrounding whitespace
 * is allowed. The number of entries is compared with the connector count from NumConnectors. Input
 * must be a non-null string, because Split is called on it directly.
 */
using System;
using System.Windows.Controls;

namespace NordeVan
{
    public class validateBeamMaster : NGCRDataValidate
    {
        private bool _isAISGShared;
        private int _numConnectors;
        private int _retConnectorsMatch;
        public bool IsAISGShared { set { this._isAISGShared = value; } }
        public int NumConnectors { set { this._numConnectors = value; } }
        /// <summary>
        /// The value set here is exposed again through the getter but is not used by Validate.
        /// </summary>
        public int RetNumConnectors { get { return this._retConnectorsMatch; } set { this._retConnectorsMatch = value; } }
        public int NumberOfBands { get; set; }
        
        public validateBeamMaster(Label _labelControl)
        {
            this.labelControl = _labelControl;            
            this.labelTextContent = (string)this.labelControl.Content;
            NumberOfBands = 0;
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string masterbeam = (dataObj as string);
            string[] masterbeam_val;

            if(validationSuccess)
            {
                // Empty entries are kept, so "1;" yields { "1", "" }. A non-empty or empty string
                // always yields at least one element.
                masterbeam_val = masterbeam.Split(new char[] { ';' });
                if(masterbeam_val != null && masterbeam_val.Length == 1)
                {
                    // A single entry with two connectors records an error. The value loop still
                    // runs, and an invalid value then replaces the message with the format
                    // message.
                    if(_numConnectors == 2)
                    {
                        errorString = string.Format("Beam master group numbers must match number of connectors if included in system");
                        validationSuccess = false;
                    }
                    // A lone empty entry, from input "", is rejected with the same format message.
                    if (!string.IsNullOrEmpty(masterbeam_val[0]))
                    {
                        foreach (string val in masterbeam_val)
                        {
                            // The value is trimmed, so " 1 " is accepted while "2" or "01" is
                            // rejected.
                            if(val.Trim() != "0" && val.Trim() != "1")
                            {
                                errorString = string.Format("Invalid BeamMaster, valid values are either 0(none installed) or 1(installed)");
                                validationSuccess = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        errorString = string.Format("Invalid BeamMaster, valid values are either 0(none installed) or 1(installed)");
                        validationSuccess = false;
                    }
                }
                else if(masterbeam_val != null && masterbeam_val.Length > 1)
                {
                    // With more than one entry, only a connector count of exactly 1 is rejected
                    // here.
                    if (_numConnectors == 1)
                    {
                        errorString = string.Format("Beam master group numbers must match number of connectors if included in system");
                        validationSuccess = false;
                    }
                    foreach (string val in masterbeam_val)
                    {
                        // An empty entry, such as the trailing one in "1;", fails the whole list.
                        if(string.IsNullOrEmpty(val))
                        {
                            errorString = string.Format("Invalid BeamMaster, valid values are either 0(none installed) or 1(installed)");
                            validationSuccess = false;
                            break;
                        }
                        else if(val.Trim() != "0" && val.Trim() != "1")
                        {
                            errorString = string.Format("Invalid BeamMaster, valid values are either 0(none installed) or 1(installed)");
                            validationSuccess = false;
                            break;
                        }
                        
                    }
                }
            }

            isValid = validationSuccess;
            UpdateLabelContent();
            return validationSuccess;
        }
    }
}
