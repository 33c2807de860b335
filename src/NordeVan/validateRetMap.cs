/*
 * Checks a RET map made of semicolon-separated connector groups, each a comma-separated list of
 * band numbers. NumberOfBands must be set to a nonzero value first. Every number must lie in
 * 1..NumberOfBands, and the total count across all groups must equal NumberOfBands. NumConnectors
 * decides whether a trailing ';' is required or forbidden.
 */
using System;
using System.Windows.Controls;

namespace NordeVan
{
    public class validateRetMap : NGCRDataValidate
    {

        private bool _isAISGShared;
        private int _numConnectors;
        
        public bool IsAISGShared { set { this._isAISGShared = value; } }
        public int NumConnectors { get { return this._numConnectors; } set { this._numConnectors = value; } }

        public int NumberOfBands { get; set; }
        
        public validateRetMap(Label _labelControl)
        {
            this.labelControl = _labelControl;
            this.labelTextContent = (string)this.labelControl.Content;
            NumberOfBands = 0;
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string[] retmap = null;
            string retmpform = (dataObj as string);
            
            // Null and "" both fail here, so the Split below always runs on a non-empty string.
            if (string.IsNullOrEmpty(retmpform))
            {
                this.errorString = string.Format("RET map field is empty!");
                validationSuccess = false;
            }
            if (validationSuccess && NumberOfBands == 0)
            {
                this.errorString = string.Format("Number of Bands should be set!");
                validationSuccess = false;
            }
            if (validationSuccess)
            {
                // Empty entries are kept so the trailing-';' rules can see them. "1,2" yields one
                // group, "1,2;" yields { "1,2", "" }, and "1;2" yields two groups.
                retmap = retmpform.Split(new char[] { ';' });
                if(retmap == null || (retmap != null && retmap.Length == 0))
                {
                    errorString = string.Format("RET map is empty.");
                    validationSuccess = false;
                }
                else if(retmap != null && retmap.Length == 1)
                {
                    // With two connectors, a single group must be followed by ';'. For example,
                    // "1,2" fails while "1,2;" passes this step.
                    if(_numConnectors == 2)
                    {
                        errorString = string.Format("RET map should end with ; for 2 connectors");
                        validationSuccess = false;
                    }
                }
                else if(retmap != null && retmap.Length > 1)
                {
                    // Only an empty second element is checked. With one connector, "1,2;" fails
                    // here, but "1;2" is not rejected at this step.
                    if (retmap[1].Length == 0 && _numConnectors == 1)
                    {
                        errorString = string.Format("RET map should not end with ; for 1 connector");
                        validationSuccess = false;
                    }
                }
            }
            if (validationSuccess)
            {
                int countOfValues = 0;
                foreach(string entry in retmap)
                {
                    // Empty groups, such as the trailing one in "1,2;", contribute no values.
                    if (string.IsNullOrEmpty(entry))
                    {
                        continue;
                    }
                    // Blank items inside a group are removed, so "1,,2" gives two values.
                    string[] bandNums = entry.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                    if (bandNums == null)
                    {
                        errorString = string.Format("Invalid Retmap, valid format xx,xx,xx,xx");
                        validationSuccess = false;
                    }
                    else if (validationSuccess)
                    {
                            foreach (string value in bandNums)
                            {
                                decimal val;
                                // Each value must parse as a decimal in the current culture and
                                // lie in 1..NumberOfBands. With 4 bands, "0" and "5" both fail.
                                if (!decimal.TryParse(value, out val) || ((val < 1) || (val > this.NumberOfBands)))
                                {
                                    errorString = string.Format("Invalid Retmap, one of the value is out of range ({0} -{1})", 1, this.NumberOfBands);
                                    validationSuccess = false;
                                    break;
                                }
                                // The count runs across all groups. "1,2;3,4" gives 4, and
                                // repeated numbers are counted too, so "1,1,2,3" with 4 bands is
                                // accepted.
                                countOfValues++;
                            }
                    }
                    if (!validationSuccess)
                        break;
                }
                // This runs whether or not a range error occurred. After a break, countOfValues
                // holds only the values counted so far, and if that differs from NumberOfBands
                // this message replaces the range message.
                if(countOfValues != NumberOfBands)
                {
                    errorString = string.Format("Invalid Retmap, number of vlaues should match number of bands({0})", NumberOfBands);
                    validationSuccess = false;
                }
            }
            isValid = validationSuccess;
            UpdateLabelContent();
            return validationSuccess;
        }
    }
}
