/*
 * Validates a drive-rod ID against the fixed set of allowed strings passed to the constructor,
 * then rejects an ID that appears more than once in the list given through AllArrayIDList;
 * matching is exact and case-sensitive in both steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateBandDriveRodID : NGCRDataValidate
    {
        /// <summary>
        /// The set of acceptable IDs, kept as the same array reference, so later changes to the
        /// passed array affect validation.
        /// </summary>
        private String[] stringRange;

        //For Surface
        private List<String> _allArrayIDList;
        public List<String> AllArrayIDList
        {
            set { _allArrayIDList = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_labelControl"></param>
        /// <param name="_stringRange"></param>
        public ValidateBandDriveRodID(Label _labelControl, String[] _stringRange)
        {
            labelControl = _labelControl;
            labelTextContent = (null != _labelControl) ? ((String)labelControl.Content) : String.Empty;
            stringRange = _stringRange;
        }

        /// <summary>
        /// Validation of the Drive Rod ID against the valid values
        /// </summary>
        /// <param name="dataObj"></param>
        /// <returns></returns>
        public override bool Validate(Object dataObj)
        {
            Boolean retVal = true;
            this.isValid = false;
            String stringVal = (dataObj as String);

            // A non-string value or a missing allowed set returns false with isValid cleared, but
            // the label is left as it was.
            if ((null == stringVal) || (null == this.stringRange))
            {
                return false;
            }

            if (false == this.stringRange.Contains(stringVal))
            {
                // The message lists every allowed value joined by commas; e.g. allowed values "A"
                // and "B" give "Invalid value, valid values: A,B ".
                StringBuilder sb = new StringBuilder();
                foreach (String sVal in this.stringRange)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }
                    sb.Append(sVal);
                }
                this.errorString = String.Format("Invalid value, valid values: {0} ", sb.ToString());
                retVal = false;
            }

            // As with array IDs, one occurrence in the list is accepted and two or more fail.
            if ((retVal) && (null != this._allArrayIDList) && (this._allArrayIDList.Count > 0))
            {
                List<String> allArrList = this._allArrayIDList.FindAll(s => s.Equals(stringVal));
                if ((null != allArrList) && (allArrList.Count > 1))
                {
                    this.errorString = "This Drive Rod ID already available in other bands!";
                    retVal = false;
                }
            }

            isValid = retVal;
            UpdateLabelContent();
            return retVal;
        }

        public override bool Validate(object dataObj, Dictionary<eNGCRDataID, NGCRDataValidate> validateDataDict, Label lbl_highF, Label lbl_lowF)
        {
            throw new NotSupportedException();
        }
    }
}
