/*
 * Checks ship offset tilt values for a single AISG port: a comma-separated list of numbers. Either
 * one offset is applied to every band, or there is one offset per band in band order. For each
 * band, the offset plus that band's minTilt must not exceed its maxTilt. listBandMinMax must be
 * assigned before Validate, and its count is the number of bands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using NordeVan;

namespace NordeVan
{
    public class validateShipOffsetTilt : NGCRDataValidate
    {
        private bool _isAISGShared;
        private int _numOfConnectors;
        public float MinTiltValue { get; set; }
        public float MaxTiltValue { get; set; }

        /// <summary>
        /// Each entry holds one band's minTilt and maxTilt, in band order. The error messages
        /// number bands from 1.
        /// </summary>
        public List<NGCRDataHelper.TiltMinMax> listBandMinMax { get; set; }
        public bool IsAISGShared { set { this._isAISGShared = value; } }
        public int NumOfConnectors { set { this._numOfConnectors = value; } }



        public validateShipOffsetTilt(Label _labelControl)
        {
            this.labelControl = _labelControl;
            labelTextContent = (_labelControl != null) ? labelControl.Content as string : string.Empty;
            MinTiltValue = MaxTiltValue = 0;
        }

        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            // Null input returns false with no message and no label update.
            if (dataObj == null)
                return false;
            string shipOffset = (dataObj as string);
            // A non-string input becomes null here and is reported as empty.
            if (string.IsNullOrEmpty(shipOffset))
            {
                this.errorString = string.Format("Ship offeset tilt value is empty!");
                validationSuccess = false;
            }
            string[] offSetPerPort = null;
            if (validationSuccess)
            {
                // Empty entries are removed, so "1,2;" and ";1,2" both count as one port, while
                // "1;2" is rejected as two ports.
                offSetPerPort = shipOffset.Split(new char[] { ';' },StringSplitOptions.RemoveEmptyEntries);
                if(offSetPerPort != null && offSetPerPort.Length > 1)
                {
                    errorString = string.Format("Ship Offset Tilt values can be assigned to only one AISG port");
                    validationSuccess = false;
                }
            }
            if (validationSuccess)
            {
                foreach(string offSetForEach in offSetPerPort)
                {
                    string[] offSets = offSetForEach.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    double parsedOffset;
                    // Every item must parse as a double in the current culture. For example, "1,x"
                    // fails the whole port.
                    if (offSets.Any(x => !double.TryParse(x, out parsedOffset)))
                    {
                        this.errorString = string.Format("Invalid Ship offset value, each value should be a number");
                        validationSuccess = false;
                    }
                    else if(listBandMinMax.Count == 0)
                    {                        
                        this.errorString = string.Format("Number of bands is not set ");
                        validationSuccess = false;
                    }
                    else if (listBandMinMax.Count !=0 && offSets.Length == 1)
                    {
                        double offSetVal = Convert.ToDouble(offSets[0]);
                        int i = 0;
                        foreach(NGCRDataHelper.TiltMinMax limits in listBandMinMax)
                        {
                            
                            // Worked example: with minTilt 2 and maxTilt 12, an offset of 10 gives
                            // exactly 12 and passes, while 10.5 gives 12.5 and fails.
                            if((offSetVal + limits.minTilt) > limits.maxTilt)
                            {
                                 errorString = string.Format("Ship offset value exceeds Maximum Tilt:{0:F1} for Band:{1} ", limits.maxTilt,(i+1));
                                 validationSuccess = false;
                                 break;
                            }
                            i++;
                        }
                    }
                    else if (listBandMinMax.Count != 0 && offSets.Length == listBandMinMax.Count)
                    {
                        int i = 0;
                        foreach (NGCRDataHelper.TiltMinMax limits in listBandMinMax)
                        {
                            double offSetVal = Convert.ToDouble(offSets[i]);
                            if ((offSetVal + limits.minTilt) > limits.maxTilt)
                            {
                                errorString = string.Format("Ship offset value exceeds Maximum Tilt:{0:F1} for Band:{1} ", limits.maxTilt, (i+1));
                                validationSuccess = false;
                                break;
                            }
                            i++;
                        }
                    }
                    else if(listBandMinMax.Count != 0)
                    {
                        this.errorString = string.Format("Ship offset values should match the number of bands ({0})", listBandMinMax.Count);
                        validationSuccess = false;
                    }
                    if (validationSuccess == false)
                        break;                    
                }
            }
            isValid = validationSuccess;
            UpdateLabelContent();
            return validationSuccess;
        }
    }
}
