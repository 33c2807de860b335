/*
 * Validates an antenna model string: it must be non-empty, at most 15 characters long and accepted
 * by NameList.IsInList, and the first failing check sets the message before the label is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateAntModel : NGCRDataValidate
    {
        //For Surface
        private List<String> _allBandAntModelList;
        public List<String> AllBandAntModelList
        {
            set { _allBandAntModelList = value; }
        }

        public ValidateAntModel(Label _labelControl)
        {
            labelControl = _labelControl;
            // The caption is captured here for later redraws; with no label it stays empty.
            labelTextContent = (null != _labelControl) ? ((String)labelControl.Content) : String.Empty;
        }

        public override bool Validate(Object dataObj)
        {
            Boolean retVal = true;
            this.isValid = false;
            String strData = (dataObj as String);
            if ((null == strData) || ((null != strData) && (String.IsNullOrEmpty(strData))))
            {
                errorString = "Antenna Model is empty";
                retVal = false;
            }

            // Each later check runs only while retVal is still true, so a null or empty value
            // never reaches the Length access.
            if ((retVal) && (strData.Length > 15))
            {
                errorString = "Antenna Model exceeds 15 characters";
                retVal = false;
            }

            if (retVal && !NameList.IsInList(strData))
            {
                errorString = "Antenna Model is not supported";
                retVal = false;
            }

            this.isValid = retVal;
            this.UpdateLabelContent();

            return retVal;
        }

        public override bool Validate(object dataObj, Dictionary<eNGCRDataID, NGCRDataValidate> validateDataDict, Label lbl_highF, Label lbl_lowF)
        {
            throw new NotSupportedException();
        }
    }
}
