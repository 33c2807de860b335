/*
 * Accepts a string only if it is an exact member of a fixed list of allowed values. On failure it
 * builds a message listing every allowed value. The outcome is stored in isValid and errorString,
 * and the label is refreshed.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateStringRangeData : NGCRDataValidate
    {
        string[] stringRange;
        public ValidateStringRangeData(Label _labelControl, string[] _stringRange)
        {
            labelControl = _labelControl;
            labelTextContent = (_labelControl != null) ? labelControl.Content as string : string.Empty;
            stringRange = _stringRange;
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            string validationString = dataObj as string;
            // A null or non-string input, or a null list, returns false with no message and no
            // label update.
            if (validationString == null || stringRange == null)
                return false;
            // LINQ Contains uses default string equality, so matching is exact and case-sensitive:
            // "abc" does not match "ABC".
            if (!(stringRange.Contains(validationString)))
            {
                StringBuilder _strBuilder = new StringBuilder();
                // This joins the allowed values with commas and no spaces, so { "A", "B", "C" }
                // becomes "A,B,C".
                foreach(string _str in stringRange)
                {
                    if (_strBuilder.Length > 0)
                        _strBuilder.Append(",");
                    _strBuilder.Append(_str);
                }
                errorString = string.Format("Invalid value, valid values: {0} ", _strBuilder.ToString());
                validationSuccess = false;
            }
            isValid = validationSuccess;
            UpdateLabelContent();
            return validationSuccess;
        }

    }
}
