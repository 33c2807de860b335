/*
 * Checks an overshoot amount using three properties that must be set before Validate:
 * OvershootDir, SensorLength and ScrewPitch. Direction 0 accepts any amount. Directions 1 and 2
 * require one of five listed sensor lengths and an amount between 1 and four times the counts per
 * millimetre for the screw pitch. Any other direction is rejected.
 */
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateOverShootAmt : NGCRDataValidate
    {
        public float ScrewPitch { get; set; }
        public int SensorLength { get; set; }
        public int OvershootDir { get; set; }
        public ValidateOverShootAmt(Label _labelControl)
        {
            labelControl = _labelControl;
            labelTextContent = (_labelControl != null) ? labelControl.Content as string : string.Empty;
            
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            // dataObj must be a boxed int. Any other type, or null, makes this cast throw.
            int validationInt = (int)dataObj;
            if ((OvershootDir == 1) || (OvershootDir == 2))
            {
                if((SensorLength == 48) || (SensorLength == 105) || (SensorLength == 88) || (SensorLength == 47) || (SensorLength == 68))
                {
                    float countsPerMM = NGCRDataHelper.BandRangeVal.GetCountsPerMM(ScrewPitch);
                    // Worked example: if GetCountsPerMM returns 50, the valid range is 1 to 200,
                    // so 0 and 201 are both rejected.
                    if ((validationInt < 1) || (validationInt > (countsPerMM * 4)))
                    {
                       // The f0 format rounds the upper bound to a whole number in the message.
                       errorString = string.Format("Invalid Overshoot Amount value for Sensor Length {0} mm, valid range 1 - {1:f0}", SensorLength, (countsPerMM * 4));
                       validationSuccess = false;
                    }
                }
                else
                {
                    errorString = string.Format("Invalid Overshoot Amount value, Invalid Sensor Length value.");
                    validationSuccess = false;
                }
            }
            else if(OvershootDir != 0)
            {
                errorString = string.Format("Invalid Overshoot Direction value of {0}.",OvershootDir);
                
                validationSuccess = false;
            }
            isValid = validationSuccess;
            UpdateLabelContent();
            return validationSuccess;
        }
    }
}
