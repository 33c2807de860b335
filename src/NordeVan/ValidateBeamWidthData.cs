/*
 * Checks a comma-separated list of whole numbers against an expected count and an inclusive range.
 * Each call sets the inherited isValid and errorString fields, then calls the inherited
 * UpdateLabelContent. The label's text is read once in the constructor into labelTextContent.
 */
using System;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateBeamWidthData : NGCRDataValidate
    {
        decimal minValue = 0;
        decimal maxValue;
        int numberOfValues = 0;
        string fieldName = string.Empty;
        public ValidateBeamWidthData(Label _labelControl, string _fieldName, decimal _minValue, decimal _maxValue,int _numValues)
        {
            labelControl = _labelControl;
            // A null label leaves labelTextContent empty, and a label whose Content is not a
            // string gives null.
            labelTextContent = (_labelControl != null) ? labelControl.Content as string : string.Empty;
            fieldName = _fieldName;
            minValue = _minValue;
            maxValue = _maxValue;
            numberOfValues = _numValues;
        }

        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string validationStr = dataObj as string;
            // A null or non-string input returns false at once. No message is set and the label is
            // not updated, though isValid has already been cleared.
            if (validationStr == null)
                return false;
            
            // RemoveEmptyEntries drops blank items, so "10,,20" counts as two values and a
            // trailing comma adds none.
            string[] bwArray = validationStr.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries);
            // This rejects on a count mismatch alone. For example, with numberOfValues 4,
            // "10,20,30" fails before any value is parsed.
            if (bwArray == null || (bwArray != null && bwArray.Length != numberOfValues))
            {
                errorString = string.Format("Invalid {0}, valid format xx,xx,xx,xx", fieldName);
                validationSuccess = false;
            }
            else
            {
                foreach (string val in bwArray)
                {
                    decimal convValue = 0;
                    // NumberStyles.Integer allows a leading sign and surrounding whitespace but no
                    // decimal point, so "12.5" fails here. The null provider means the current
                    // culture is used.
                    if (!decimal.TryParse(val, System.Globalization.NumberStyles.Integer, null, out convValue))
                    {
                        errorString = string.Format("Invalid {0}, valid format xx,xx,xx,xx", fieldName);
                        validationSuccess = false;
                        break;
                    }
                    // A zero value skips the range test, so 0 is accepted even when minValue is
                    // above zero.
                    if (convValue != 0)
                    {
                        if ((convValue < this.minValue) || (convValue > this.maxValue))
                        {
                            errorString = string.Format("Invalid {0}, one of the value is out of range ({1:F1} -{2:F1})", fieldName, this.minValue, this.maxValue);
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
