/*
 * Checks an optional calibration port map. Empty input is valid. Otherwise, the connector count
 * set through NumConnectors must equal the one set through RetNumConnectors. Each non-empty entry
 * must equal the name of a calPortSetting member, and only the first semicolon position may hold a
 * value. Messages from the count checks are kept when later checks are skipped.
 */
using System;
using System.Windows.Controls;

namespace NordeVan
{
    public class validateCalPort : NGCRDataValidate
    {
        private bool _isAISGShared;
        private int _numConnectors;
        private int _retConnectorsMatch;

        public bool IsAISGShared { set { this._isAISGShared = value; } }
        public int NumConnectors { set { this._numConnectors = value; } }
        /// <summary>
        /// This count is compared with _numConnectors on every non-empty map. Both default to 0, so
        /// they match until either is set.
        /// </summary>
        public int RetNumConnectors { get { return this._retConnectorsMatch; } set { this._retConnectorsMatch = value; } }
        public int NumberOfBands { get; set; }
        
        public validateCalPort(Label _labelControl)
        {
            this.labelControl = _labelControl;
            this.labelTextContent = (string)this.labelControl.Content;
            NumberOfBands = 0;
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string cal = (dataObj as string);
            string[] cal_port;

            if(validationSuccess)
            {
                // Null or "" becomes an empty array and is accepted. Any other string is split
                // with empties kept, so "X;" yields { "X", "" }.
                cal_port = string.IsNullOrEmpty(cal) ? new string[0] : cal.Split(new char[] { ';' });
                if (cal_port == null || (cal_port != null && cal_port.Length == 0))
                {
                    validationSuccess = true;
                }
                else if (cal_port != null && cal_port.Length == 1)
                {
                    // Because the count check sets validationSuccess to false, the entry check
                    // below is skipped and the count message is kept.
                    if(_numConnectors != _retConnectorsMatch)
                    {
                        errorString = string.Format("Cal port group numbers must match Ret map group numbers");
                        validationSuccess = false;
                    }
                    if (validationSuccess)
                    {
                        foreach(string val in cal_port)
                        {
                            // In the single-entry form the value must be exactly four characters
                            // and equal a calPortSetting name.
                            if (!string.IsNullOrEmpty(val) && val.Length == 4)
                            {
                                string calport_chn = val.Substring(0, 2);
                                // Each non-matching member sets the error and false until a
                                // matching member sets true and stops the loop. The entry
                                // therefore passes only if some member's name equals it exactly,
                                // including case.
                                foreach (calPortSetting calPortVal in Enum.GetValues(typeof(calPortSetting)))
                                {
                                    if (val.Equals(calPortVal.ToString()))
                                    {
                                        validationSuccess = true;
                                        break;
                                    }
                                    else
                                    {
                                        errorString = string.Format("Enter valid Cal port values");
                                        validationSuccess = false;
                                    }
                                }
                            }
                            else
                            {
                                errorString = string.Format("Enter valid Cal port values");
                                validationSuccess = false;
                            }
                        }
                    }
                }
                else if(cal_port != null && cal_port.Length > 1)
                {
                    if (_numConnectors != _retConnectorsMatch)
                    {
                        errorString = string.Format("Cal port group numbers must match Ret map group numbers");
                        validationSuccess = false;
                    }
                    // Any text after the first ';' is rejected. For example, "X;Y" fails, while
                    // "X;" leaves an empty second element that is judged next.
                    if (cal_port[1].Length > 0)
                    {
                        errorString = string.Format("Cal Port can be assigned only to first AISG port.");
                        validationSuccess = false;
                    }   
                    else if (cal_port[1].Length == 0 && _numConnectors == 1)
                    {
                        errorString = string.Format("Cal port should not end with ; for 1 connector");
                        validationSuccess = false;
                    }
                    if (validationSuccess)
                    {
                        foreach (string val in cal_port)
                        {
                            // Empty elements, such as the trailing one in "X;", are skipped. Only
                            // the first port's value is matched against the enum.
                            if (string.IsNullOrEmpty(val))
                                continue;
                            // This branch has no four-character rule; the enum name match alone
                            // decides.
                            string calport_chn = val.Substring(0, Math.Min(2, val.Length));
                            foreach(calPortSetting calPortVal in Enum.GetValues(typeof(calPortSetting)))
                            {
                                if(val.Equals(calPortVal.ToString()))
                                {
                                    validationSuccess = true;
                                    break;
                                }
                                else
                                {
                                    errorString = string.Format("Enter valid Cal port values");
                                    validationSuccess = false;
                                }
                            }
                            // The loop stops at the first entry that matched no calPortSetting
                            // name.
                            if (!validationSuccess)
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
