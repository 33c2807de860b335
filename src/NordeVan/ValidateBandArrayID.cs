/*
 * Validates a band's array ID of the form letter plus digit, such as "G2", where the letter is one
 * of R, G, B, Y, V, P, O in any case and the digit is 1 to 9. It rejects an ID that occurs more
 * than once in the list set through AllArrayIDList. The four-argument Validate also retargets the
 * low- and high-frequency validators in validateDataDict to the band's bounds once the format
 * passes. The single-argument Validate runs the same checks and messages but leaves those
 * validators untouched.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateBandArrayID : NGCRDataValidate
    {
        //For Surface
        private List<String> _allArrayIDList;
        public List<String> AllArrayIDList
        {
            set { _allArrayIDList = value; }
        }

        /// <summary>
        /// Constructor with Label Control initialization.
        /// </summary>
        /// <param name="_labelControl"></param>
        public ValidateBandArrayID(Label _labelControl)
        {
            labelControl = _labelControl;
            labelTextContent = (null != _labelControl) ? ((String)labelControl.Content) : String.Empty;
        }

        /// <summary>
        /// Validation of the Array ID and update of the frequency ranges for its band.
        /// </summary>
        /// <param name="dataObj"></param>
        /// <returns></returns>
        public override bool Validate(Object dataObj, Dictionary<eNGCRDataID, NGCRDataValidate> validateDataDict, Label lbl_lowF, Label lbl_highF)
        {
            Boolean retVal = true;
            this.isValid = false;

            String strData = (dataObj as String);
            // Null covers both a missing value and a non-string object, since as returns null for
            // the wrong type.
            if ((null == strData) || ((null != strData) && (String.IsNullOrEmpty(strData))))
            {
                errorString = "Array ID is empty";
                retVal = false;
            }

            // Longer values stop here; a one-character value passes this check but fails the digit
            // check below because it yields 0.
            if ((retVal) && (strData.Length > 2))
            {
                errorString = "Array ID should not exceed 2 characters";
                retVal = false;
            }

            if (retVal)
            {
                //Valid Band label chars
                char[] arrBandChars = new char[] { 'R', 'G', 'B', 'Y', 'V', 'P', 'O' };
                String upperStr = strData.ToUpper();
                // IndexOfAny accepts the value if any character, not only the first, is a band
                // letter; a value like "3R" then fails the digit test, since 'R' − '0' is 34.
                if (upperStr.IndexOfAny(arrBandChars) < 0)
                {
                    this.errorString = string.Format("Invalid Array ID <format>: XN (X->[R|G|B|Y|V|P|O], N->[1-9])");
                    retVal = false;
                }
                if (retVal)
                {
                    // The digit comes from the second character of the original string: "G2" gives
                    // '2' − '0' = 2, while a letter such as 'A' gives 17, outside 1 to 9.
                    int arrNum = (strData.Length > 1) ? (Convert.ToInt32(strData[1]) - Convert.ToInt32('0')) : 0;
                    if (arrNum < 1 || arrNum > 9)
                    {
                        this.errorString = string.Format("Invalid Array ID <format>: XN (X->[R|G|B|Y|V|P|O], N->[1-9])");
                        retVal = false;
                    }
                }
                if (retVal)
                {
                    // validateDataDict must hold ID_LOW_FREQ and ID_HIG_FREQ entries of type
                    // ValidateNumRangeData; a missing key makes the indexer throw
                    // KeyNotFoundException, and an entry of another type leaves the local null.
                    ValidateNumRangeData freqQueryLowObj = validateDataDict[eNGCRDataID.ID_LOW_FREQ] as ValidateNumRangeData;
                    ValidateNumRangeData freqQueryHighObj = validateDataDict[eNGCRDataID.ID_HIG_FREQ] as ValidateNumRangeData;
                    // Once the checks pass, the second character is a digit, so the band letter
                    // found above is this first character; the upper-cased form lets "g2" select
                    // G.
                    char initial = upperStr[0];

                    // Each band sets the same message suffix on both validators and passes them
                    // its bounds; e.g. "B4" gives the low-frequency validator 380 and 2300 and the
                    // high-frequency one 1701 and 2300, with the suffix "for B band".
                    switch (initial)
                    {
                        case 'R':
                            freqQueryLowObj.SupplementMessage = freqQueryHighObj.SupplementMessage = "for R band";
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 1000, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(380, 1000, true);
                            break;
                        case 'G':
                            freqQueryLowObj.SupplementMessage = freqQueryHighObj.SupplementMessage = "for G band";
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 1700, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(1001, 1700, true);
                            break;
                        case 'B':
                            freqQueryLowObj.SupplementMessage = freqQueryHighObj.SupplementMessage = "for B band";
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 2300, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(1701, 2300, true);
                            break;
                        case 'Y':
                            freqQueryLowObj.SupplementMessage = freqQueryHighObj.SupplementMessage = "for Y band";
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 3000, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(2301, 3000, true);
                            break;
                        case 'P':
                            freqQueryLowObj.SupplementMessage = freqQueryHighObj.SupplementMessage = "for P band";
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 5000, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(3001, 5000, true);
                            break;
                        case 'O':
                            freqQueryLowObj.SupplementMessage = freqQueryHighObj.SupplementMessage = "for O band";
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 6000, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(5001, 6000, true);
                            break;
                        // V passes the same 380 to 6000 bounds to both validators as the default
                        // case does.
                        case 'V':
                            freqQueryLowObj.SupplementMessage = freqQueryHighObj.SupplementMessage = "for V band";
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 6000, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(380, 6000, true);
                            break;
                        default:
                            freqQueryLowObj.UpdateValidateNumRangeData(380, 6000, false);
                            freqQueryHighObj.UpdateValidateNumRangeData(380, 6000, true);
                            break;
                    }
                }
            }

            // The duplicate check runs only when a list was supplied. It compares the original
            // text exactly and case-sensitively and allows a single occurrence, so the list R1,
            // G1, R1 rejects "R1" but not "r1" or "G1".
            if ((retVal) && (null != this._allArrayIDList) && (this._allArrayIDList.Count > 0))
            {
                List<String> allArrList = this._allArrayIDList.FindAll(s => s.Equals(strData));
                if ((null != allArrList) && (allArrList.Count > 1))
                {
                    this.errorString = "This Array ID already available in other bands!";
                    retVal = false;
                }
            }
            isValid = retVal;
            UpdateLabelContent();

            return retVal;
        }

        public override bool Validate(Object dataObj)
        {
            // Same checks and messages as the four-argument overload, without touching any
            // frequency validator.
            Boolean retVal = true;
            this.isValid = false;

            String strData = (dataObj as String);
            if ((null == strData) || ((null != strData) && (String.IsNullOrEmpty(strData))))
            {
                errorString = "Array ID is empty";
                retVal = false;
            }

            if ((retVal) && (strData.Length > 2))
            {
                errorString = "Array ID should not exceed 2 characters";
                retVal = false;
            }

            if (retVal)
            {
                //Valid Band label chars
                char[] arrBandChars = new char[] { 'R', 'G', 'B', 'Y', 'V', 'P', 'O' };
                String upperStr = strData.ToUpper();
                if (upperStr.IndexOfAny(arrBandChars) < 0)
                {
                    this.errorString = string.Format("Invalid Array ID <format>: XN (X->[R|G|B|Y|V|P|O], N->[1-9])");
                    retVal = false;
                }
                if (retVal)
                {
                    int arrNum = (strData.Length > 1) ? (Convert.ToInt32(strData[1]) - Convert.ToInt32('0')) : 0;
                    if (arrNum < 1 || arrNum > 9)
                    {
                        this.errorString = string.Format("Invalid Array ID <format>: XN (X->[R|G|B|Y|V|P|O], N->[1-9])");
                        retVal = false;
                    }
                }
            }

            if ((retVal) && (null != this._allArrayIDList) && (this._allArrayIDList.Count > 0))
            {
                List<String> allArrList = this._allArrayIDList.FindAll(s => s.Equals(strData));
                if ((null != allArrList) && (allArrList.Count > 1))
                {
                    this.errorString = "This Array ID already available in other bands!";
                    retVal = false;
                }
            }
            isValid = retVal;

            UpdateLabelContent();

            return retVal;
        }
    }
}
