/*
 * Checks a comma-separated list of gain values. It requires an exact count, at most one digit
 * after the decimal point, and an inclusive range for every nonzero value. The outcome goes into
 * the inherited isValid and errorString, and the label is refreshed through UpdateLabelContent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateGainData : NGCRDataValidate
    {
        decimal minValue = 0;
        decimal maxValue;
        int numberOfValues = 0;
        public ValidateGainData(Label _labelControl, decimal _minValue, decimal _maxValue, int _numValues)
        {
            labelControl = _labelControl;
            labelTextContent = (_labelControl != null) ? labelControl.Content as string : string.Empty;
            
            minValue = _minValue;
            maxValue = _maxValue;
            numberOfValues = _numValues;
        }

        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string validationStr = dataObj as string;
            // A null or non-string input returns false with no message and no label update.
            if (validationStr == null)
                return false;

            // Blank items are dropped, so "1.0,,2.0" counts as two values toward numberOfValues.
            string[] gainArray = validationStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (gainArray == null || (gainArray != null && gainArray.Length != numberOfValues))
            {
                errorString = string.Format("Invalid Gain, valid format xx.x,xx.x,xx.x,xx.x");
                validationSuccess = false;
            }
            else
            {
                foreach (string val in gainArray)
                {
                    decimal convValue = 0;
                    // Default number styles and the current culture are used here, so fractional
                    // values parse, and the culture decides which decimal separator is accepted.
                    if (!decimal.TryParse(val, out convValue))
                    {
                        errorString = string.Format("Invalid Gain, valid format xx.x,xx.x,xx.x,xx.x");
                        validationSuccess = false;
                        break;
                    }
                    // Zero skips both the digit-count test and the range test.
                    if (convValue != 0)
                    {
                        // decimal parsing keeps trailing zeros in its scale. "12.5" counts one
                        // digit and passes, but "12.50" counts two and is rejected even though it
                        // has the same numeric value.
                        if (CountDecimalDigits(convValue) > 1)
                        {
                            errorString = string.Format("Invalid Gain, each value should be xx.x (one digit after decimal) ");
                            validationSuccess = false;
                            break;
                        }
                        if ((convValue < this.minValue) || (convValue > this.maxValue))
                        {
                            errorString = string.Format("Invalid Gain, one of the value is out of range ({0:F1} -{1:F1})", this.minValue, this.maxValue);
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

        private int CountDecimalDigits(decimal n)
        {
            // The value is formatted with the invariant culture so the separator is always '.'.
            // The method then counts the characters after it. For example, 3.25 gives "3.25",
            // which yields 2, and 7 gives "7", which yields 0.
            return n.ToString(CultureInfo.InvariantCulture).SkipWhile(c => c != '.').Skip(1).Count();
        }
    }
}
