/*
 * Checks a semicolon-separated map whose entries must each be exactly "i" or "io". The entry count
 * must equal the connector count set through numConnectors. Each stage runs only if the previous
 * one passed, so the first failure's message is the one kept.
 */
using System;
using System.Windows.Controls;

namespace NordeVan
{
    public class validateAilpMap : NGCRDataValidate
    {
        private bool _isAISGShared;
        private int _numConnectors;
        
        public bool IsAISGShared  { set { this._isAISGShared = value; } }
        public int numConnectors { set { this._numConnectors = value; } }
        public validateAilpMap(Label _labelControl)
        {
            this.labelControl = _labelControl;
            // Unlike the range validators, this constructor reads Content without a null check, so
            // the label must not be null.
            this.labelTextContent = (string)this.labelControl.Content;
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string[] ailpmap = null;
            string ailpform = (dataObj as string);        
            
            // Both null and "" take this branch, so the Split below always has a non-empty string.
            if (string.IsNullOrEmpty(ailpform))
            {
                this.errorString = string.Format("AILp map field is empty!");                
                validationSuccess = false;
            }
            if (validationSuccess)
            {
                // Empty entries are removed. "io;" yields one entry, and ";;" yields none, which
                // the next check rejects.
                ailpmap = ailpform.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                if(ailpmap == null || (ailpmap != null && ailpmap.Length == 0))
                {
                    errorString = string.Format("Invalid ailp map, valid format io;io");
                    validationSuccess = false;
                }
            }
            if (validationSuccess)
            {
                // _numConnectors stays 0 until numConnectors is assigned, and in that state every
                // non-empty map fails this check.
                if(ailpmap.Length != _numConnectors)
                {
                    errorString = string.Format("Invalid ailp map, There should {0} entries for each connector",_numConnectors);
                    validationSuccess = false;
                }
                else if(ailpmap.Length == _numConnectors)
                {
                    foreach (string value in ailpmap)
                    {
                        // Matching is exact and case-sensitive, so " io", "IO" and "o" all fail.
                        // The first bad entry ends the loop.
                        if(value != "io" && value != "i" || string.IsNullOrEmpty(value))
                        {
                            errorString = string.Format("Invalid ailp map, values should be i or io (No space chars in between)");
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
