/*
 * Checks an SBT map against SbtPorts. The constructor sets SbtPorts to -1, and it must be set
 * before Validate. With 0, the map must be ";" for two connectors or empty for one. With 1, it
 * needs one or two non-empty entries, each equal to an sbtSetting name. Other SbtPorts values
 * accept any non-empty map.
 */
using System;
using System.Windows.Controls;

namespace NordeVan
{
    public class validateSbtMap : NGCRDataValidate
    {
        private bool _isAISGShared;
        public bool IsAISGShared { set { this._isAISGShared = value; } }

        public int SbtPorts { get; set; }
        public int NumConnectors { get; set; }

        public validateSbtMap(Label _labelControl)
        {
            this.labelControl = _labelControl;
            this.labelTextContent = (string)this.labelControl.Content;
            this.SbtPorts = -1;
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string sbtpform = (dataObj as string);        
            
            // When SbtPorts is 0, an empty map is allowed through. When SbtPorts is still -1,
            // empty input reports this message rather than the unset-SbtPorts message.
            if (SbtPorts != 0 && string.IsNullOrEmpty(sbtpform))
            {
                this.errorString = string.Format("Sbtmap value empty!");                
                validationSuccess = false;
            }
            if (validationSuccess)
            {
                // Empty entries are removed, so ";" yields none, and "A;B;" yields two.
                string[] sbtMapEntries = sbtpform.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (SbtPorts == -1)
                {
                    errorString = string.Format("SbtPorts value should be set");
                    validationSuccess = false;                    
                }
                else if (SbtPorts == 0)
                {
                    // With two connectors the map must be exactly ";". With one connector it must
                    // be empty. Any other connector count accepts whatever is entered.
                    if(NumConnectors == 2 && sbtpform != ";")
                    {
                        errorString = string.Format("Invalid sbtmap, should be ; ");
                        validationSuccess = false;
                    }
                    else if(NumConnectors == 1 && !(string.IsNullOrEmpty(sbtpform)))
                    {
                        errorString = string.Format("Invalid sbtmap, should be empty");
                        validationSuccess = false;
                    }
                }
                else if(SbtPorts == 1)
                {
                    // More than two entries fails, and so does a map like ";" that leaves no
                    // entries.
                    if(sbtMapEntries != null && sbtMapEntries.Length > 2)
                    {
                        errorString = string.Format("Only 2 SBT ports mapping allowed");
                        validationSuccess = false;                        
                    }
                    else if(sbtMapEntries == null  || (sbtMapEntries != null && sbtMapEntries.Length == 0))
                    {
                        errorString = string.Format("Enter valid SBT map values");
                        validationSuccess = false;
                    }
                    if (validationSuccess)
                    {
                        foreach (string value in sbtMapEntries)
                        {
                            string sbtPortNum = value.Substring(0, 1);

                            // Each non-matching member sets the error and false until an exact,
                            // case-sensitive name match sets true. The outer loop stops at the
                            // first entry that matched nothing.
                            foreach (sbtSetting setting in Enum.GetValues(typeof(sbtSetting)))
                            {
                                if (value.Equals(setting.ToString()))
                                {
                                    validationSuccess = true;
                                    break;
                                }
                                else
                                {
                                    errorString = string.Format("Enter valid SBT map values");
                                    validationSuccess = false;
                                }
                            }
                            if (!validationSuccess)
                                break;
                        }
                    }
                    isValid = validationSuccess;
                    UpdateLabelContent();
                    return validationSuccess;
                }
            }
            isValid = validationSuccess;
            UpdateLabelContent();
            return validationSuccess;
        }
    }
}
