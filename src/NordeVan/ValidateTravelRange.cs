/*
 * Checks a travel range, passed to Validate as a boxed int, against the tilt/sensor table in
 * listTiltSensor and against the upper sensor bound derived from SensorLength and ScrewPitch. The
 * travel range must be at least the largest positive sensor value in the table and no more than
 * that bound. The first failing check sets errorString and skips the rest.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateTravelRange : NGCRDataValidate
    {
        /// <summary>
        /// Stays 0 until SensorLength is set, and while it is 0 any positive travel range fails the
        /// upper check.
        /// </summary>
        float minSensorVal;    // calculated based on sensor length;
        float maxSensorVal;    // to calculate the minimum and maximum sensor count (based on sensor length and screw pitch)
        int sensorLength;
        
        public float ScrewPitch { get; set; }
        public List<TiltSensorDataRow> listTiltSensor { get; set; }

        public int SensorLength
        {
            get
            {
                return sensorLength;
            }

            // Uses ScrewPitch as it is now, so set ScrewPitch before SensorLength.
            set
            {
                sensorLength = value;
                NGCRDataHelper.BandRangeVal retBandRange = NGCRDataHelper.GetRangeValuesForSensorLength(sensorLength, ScrewPitch);
                minSensorVal = retBandRange.minValue;
                maxSensorVal = retBandRange.maxValue;
            }
        }

        public ValidateTravelRange(Label _labelControl)
        {
            labelControl = _labelControl;
            if (_labelControl != null)
                labelTextContent = (string)labelControl.Content;
            else
                labelTextContent = string.Empty;
        }

        /// <summary>
        /// listTiltSensor must be assigned before this call. dataObj must be a boxed int, because
        /// it is unboxed with a direct cast.
        /// </summary>
        public override bool Validate(object dataObj)
        {
            bool ret = true;
            isValid = false;

            int actTravelRange = 0;
            int lastSensorCountInSensorLengthTable = 0;

            // if data is empty, no need to proceed
            if (listTiltSensor == null || (listTiltSensor != null && listTiltSensor.Count == 0))
            {
                errorString = string.Format("<u>Tilt and Sensor<\\u> values are <b>empty!<\\b>.  travel range needs last sensor value.");
                ret = false;
            }

            // retrive travel range and last sensor count
            if (ret == true)
            {
                actTravelRange = (int)dataObj;

                foreach (TiltSensorDataRow data in listTiltSensor)
                {
                    // Zero and negative sensor values are ignored, so a table holding only zeros
                    // fails with the empty-sensor message.
                    if (data.SensorValue > 0 && data.SensorValue > lastSensorCountInSensorLengthTable)
                        lastSensorCountInSensorLengthTable = (int)data.SensorValue;
                }

                if (lastSensorCountInSensorLengthTable == 0)
                {
                    errorString = string.Format("<u>Sensor values<\\u> in Tilt-Sensor table is empty");
                    ret = false;
                }
            }

            // Equal values pass: with a sensor maximum of 500, a travel range of 500 is accepted
            // and 499 is rejected.
            if (ret == true && actTravelRange < lastSensorCountInSensorLengthTable)
            {
                errorString = string.Format("<u>Travel Range<\\u> should be greater than largest sensor count[{0}]", lastSensorCountInSensorLengthTable);
                ret = false;
            }

            // The int travel range is compared with the float bound, so a bound of, say, 1000.5
            // still accepts 1000.
            if (ret == true && actTravelRange > maxSensorVal)
            {
                errorString = string.Format("<u>Travel Range<\\u> should be lesser than maximum value:{0} (sensor length: {1})", maxSensorVal, sensorLength);
                ret = false;
            }

            isValid = ret;
            UpdateLabelContent();

            return ret;
        }

    }
}
