/*
 * Checks a manufacturing week or year typed as text. The value must be non-empty, parse as an
 * integer, and fall in the range for the selected Mfg_Type. The first failing check writes
 * errorString and skips the rest. The outcome is stored in isValid before the label is refreshed.
 */
using System;

using System.Windows;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateMfgData: NGCRDataValidate
    {
        public enum MFG_TYPE
        {
            MFG_WEEK,
            MFG_YEAR
        }

        /// <summary>
        /// Reads the label's Content as a string, so the label must be non-null and hold text.
        /// </summary>
        public ValidateMfgData(Label _labelControl)
        {
            labelControl = _labelControl;
            labelTextContent = (string)labelControl.Content;
        }

        /// <summary>
        /// Defaults to MFG_WEEK, the enum's zero value, until it is set.
        /// </summary>
        public MFG_TYPE Mfg_Type { get; set; }

        private string GetMfgType()
        {
            if (Mfg_Type == MFG_TYPE.MFG_WEEK)
                return "Mfg Week";
            else if (Mfg_Type == MFG_TYPE.MFG_YEAR)
                return "Mfg Year";

            return string.Empty;
        }

        public override bool Validate(object dataObj)
        {
            bool ret = true;    // init with true
            // Stays false until the final assignment, so isValid reflects only a run that reached
            // the end.
            isValid = false;

            string fieldValue = dataObj as string;
            int fieldValue_Numeric = 0;

            // if data is empty, no need to proceed
            if (fieldValue == null || ( fieldValue != null && string.IsNullOrEmpty(fieldValue) ))
            {
                errorString = string.Format("{0} is empty", GetMfgType());
                ret = false;
            }

            // int.TryParse with its default style accepts a leading sign and surrounding
            // whitespace, so an input like " 7" passes this step.
            if (ret == true && !int.TryParse(fieldValue, out fieldValue_Numeric))
            {
                errorString = string.Format("{0} is invalid, numeric value only", GetMfgType());
                ret = false;
            }
            
            if (ret == true)
            {
                if (Mfg_Type == MFG_TYPE.MFG_WEEK)
                {
                    // Step:4.1a. MFGWEEK - 1-52
                    if (fieldValue_Numeric < 1 || fieldValue_Numeric > 52)
                    {
                        errorString = string.Format("{0} is invalid, value (1 - 52)", GetMfgType());
                        ret = false;
                    }
                }
                else if (Mfg_Type == MFG_TYPE.MFG_YEAR)
                {
                    // The upper bound follows the current clock year, so the accepted range moves
                    // over time.
                    int yearMax = DateTime.Now.Year;
                    
                    // Step:4.1b. MFGYEAR - 2 digits, 1-yearMax
                    if (fieldValue.Length == 2 )
                    {
                        // The branch is chosen by string length, not by value. Two characters mean
                        // a short year from 1 up to the current year minus 2000. Four characters
                        // mean a full year from 1900 to the current year. Any other length, such
                        // as "007", is rejected.
                        int yearMin = 1;

                        if (fieldValue_Numeric < yearMin || fieldValue_Numeric > yearMax - 2000)
                        {
                            errorString = string.Format("{0} is invalid, value (1 - {1})", GetMfgType(), yearMax - 2000);
                            ret = false;
                        }
                    }
                    else if (fieldValue.Length == 4)
                    {
                        int yearMin = 1900;

                        if (fieldValue_Numeric < yearMin || fieldValue_Numeric > yearMax)
                        {
                            errorString = string.Format("{0} is invalid, value ({1} - {2})", GetMfgType(), yearMin, yearMax);
                            ret = false;
                        }
                    }
                    else
                    {
                        errorString = string.Format("{0} is invalid, Enter year as XX(20) or XXXX(2020)", GetMfgType());
                        ret = false;
                    }
                }
            }
            
             
            // isValid and errorString are final before UpdateLabelContent runs.
            isValid = ret;
            UpdateLabelContent();

            return ret;
        }
    }
}
