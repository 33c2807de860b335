/*
 * Configurable string validator: a value must be non-empty, no longer than FieldLength and, when
 * MinFieldLength is above zero, at least that long, with FieldName inserted into each message.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateGenericString : NGCRDataValidate
    {
        private String fieldName = String.Empty;
        /// <summary>
        /// FieldLength starts at 0, so it must be set before Validate; otherwise every non-empty
        /// value fails the maximum check.
        /// </summary>
        private Int32 fieldLength;
        /// <summary>
        /// 0 disables the minimum-length check.
        /// </summary>
        private Int32 minFieldLength;
        
        public Int32 FieldLength
        {
            get
            {
                return this.fieldLength;
            }
            set
            {
                this.fieldLength = value;
            }
        }

        public Int32 MinFieldLength
        {
            get
            {
                return this.minFieldLength;
            }
            set
            {
                this.minFieldLength = value;
            }
        }

        public String FieldName
        {
            get
            {
                return this.fieldName;
            }
            set
            {
                this.fieldName = value;
            }
        }

        /// <summary>
        /// Constructor with Label Control initialization.
        /// </summary>
        /// <param name="_labelControl"></param>
        public ValidateGenericString(Label _labelControl)
        {
            labelControl = _labelControl;
            // The label is dereferenced directly here, so this validator needs a label whose
            // Content is a string.
            labelTextContent = (String)(labelControl.Content);
        }

        /// <summary>
        /// Validation of string value with the based on given constrain
        /// </summary>
        /// <returns></returns>
        public override bool Validate(Object dataObj)
        {
            Boolean retVal = true;
            this.isValid = false;
            String strData = (dataObj as String);
            if ((null == strData) || ((null != strData) && (String.IsNullOrEmpty(strData))))
            {
                errorString = String.Format("{0} is empty", this.fieldName);
                retVal = false;
            }

            // Checks run in the order empty, too long, too short, and the first failure sets the
            // message; e.g. FieldName "Serial", FieldLength 8, MinFieldLength 4: "AB" gives
            // "Serial needs minimum 4 characters" and "ABCDEFGHI" gives "Serial exceeds 8
            // characters".
            if ((retVal) && (strData.Length > this.fieldLength))
            {
                errorString = String.Format("{0} exceeds {1} characters", this.fieldName, this.fieldLength);
                retVal = false;
            }
            // A MinFieldLength above FieldLength makes every value fail one of the two length
            // checks.
            if ((retVal) && (this.minFieldLength > 0) && (strData.Length < this.minFieldLength))
            {
                errorString = String.Format("{0} needs minimum {1} characters", this.fieldName, this.minFieldLength);
                retVal = false;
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
