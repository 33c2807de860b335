/*
 * Accepts a vendor code only if it is a non-empty string of at most two characters that equals CP
 * or NK, ignoring case. The first failing check sets errorString before isValid and the label are
 * updated.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateVendorCode : NGCRDataValidate
    {
        private List<string> vendorCodeList;

        /// <summary>
        /// The label must be non-null and hold string content.
        /// </summary>
        public ValidateVendorCode( Label _labelControl)
        {
            labelControl = _labelControl;
            labelTextContent = (string)labelControl.Content;
        }

        public override bool Validate(object dataObj)
        {
            bool ret = true;    // init with true
            isValid = false;

            string fieldValue = dataObj as string;

            
            if (fieldValue == null || ( fieldValue != null && string.IsNullOrEmpty(fieldValue) ))
            {
                errorString = "Vendor Code is empty";
                ret = false;
            }

            // The length check comes first, so "ABC" reports the length message rather than the
            // CP/NK one.
            if( ret == true && fieldValue.Length > 2 )
            {
                errorString = "Vendor Code exceeds 2 characters";
                ret = false;
            }

            // The comparison ignores case, so "cp" and "Nk" are accepted.
            if( ret == true && 
                ( string.Compare(fieldValue, "CP", true) != 0 && 
                  string.Compare(fieldValue, "NK", true) != 0
                )
              )
            {
                ret = false;
                errorString = "Vendor Code should be either CP or NK";
            }

            isValid = ret;
            UpdateLabelContent();

            return ret;
        }
    }
}
