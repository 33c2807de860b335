/*
 * Validates a table of tilt and sensor value pairs through a chain of rules, and each rule runs
 * only while every earlier one has passed. The rules are: the table must be non-empty and its
 * sensor column fully filled; tilts must move strictly in one direction and sensor values must
 * strictly increase; the sensor extremes must fit the bounds derived from SensorLength and
 * ScrewPitch and the optional travel range; neighbouring tilts must differ by multiples of 0.5 up
 * to 3.0; each tilt step must span enough sensor counts; and the table's tilt end points must
 * equal MinTiltValue and MaxTiltValue. A failed rule sets errorString and asks NGCRDataHelper to
 * colour the offending column or cells.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NordeVan
{   
    public class ValidateTiltSensorValuesData : NGCRDataValidate
    {
        /// <summary>
        /// Receives its grid through HostDataGrid.
        /// </summary>
        NGCRDataGridHandle dataGridHandle = new NGCRDataGridHandle();

        /// <summary>
        /// Both bounds stay 0 until SensorLength is assigned, and Validate treats a zero bound as
        /// "sensor length not set".
        /// </summary>
        float minSensorVal;    // calculated based on sensor length;
        float maxSensorVal;    // to calculate the minimum and maximum sensor count (based on sensor length and screw pitch)
        int sensorLength;
        /// <summary>
        /// Stays 0 unless it is set, and 0 turns off the travel-range check.
        /// </summary>
        int travelRange;    // travel range value is furnished by 'Travel Range' Validate class

        public float ScrewPitch { get; set; }
        public int SensorLength
        {
            get {
                return sensorLength;
            }
            // The range is computed from ScrewPitch as it is at this moment, so assign ScrewPitch
            // first. Changing ScrewPitch later does not refresh these bounds.
            set {
                sensorLength = value;
                NGCRDataHelper.BandRangeVal retBandRange = NGCRDataHelper.GetRangeValuesForSensorLength(sensorLength, ScrewPitch);
                minSensorVal = retBandRange.minValue;
                maxSensorVal = retBandRange.maxValue;
            }
        }

        public int TravelRange
        {
            set
            {
                travelRange = value;
            }
        }

        public DataGrid HostDataGrid
        {
            set { dataGridHandle.HostDataGrid = value; }
        }

        public int OvershootAmount { get; set; }
        public int OvershootDirection { get; set; }

        public float MaxTiltValue { get; set; }
        public float MinTiltValue { get; set; }

        /// <summary>
        /// A null label is allowed, and then the label text starts out empty.
        /// </summary>
        public ValidateTiltSensorValuesData(Label _labelControl)
        {
            labelControl = _labelControl;
            if (_labelControl != null)
                labelTextContent = (string)labelControl.Content;
            else
                labelTextContent = string.Empty;
        }

        /// <summary>
        /// Expects a List&lt;TiltSensorDataRow&gt;, and any other object is handled like an empty
        /// table. Each rule block runs only while ret is still true, which is also what keeps the
        /// later blocks from reading Count on a null list.
        /// </summary>
        public override bool Validate(object dataObj)
        {
            bool ret = true;    // init with true
            isValid = false;

            List<TiltSensorDataRow> listTiltSensorData = dataObj as List<TiltSensorDataRow>;

            // first reset window color for data grid values
            NGCRDataHelper.ResetDataGridBackground(listTiltSensorData);

            // validity of data validation should go in the order, as specified inside ValidateData method
            // if data is empty, no need to proceed
            if (listTiltSensorData == null || (listTiltSensorData != null && listTiltSensorData.Count == 0))
            {
                errorString = string.Format("<u>Tilt and Sensor<\\u> values are <b>empty!<\\b>");
                ret = false;
            }

            // if data is empty, no need to proceed
            if (ret == true)
            {
                // A value of 0 counts as not provided.
                int sensorNullValues = 0,
                    tiltNullValues = 0;

                foreach (TiltSensorDataRow tsData in listTiltSensorData)
                {
                    if (tsData.SensorValue == 0)
                        sensorNullValues++;
                    if (tsData.TiltValue == 0)
                        tiltNullValues++;
                }
                // if all tilt values are not provided
                if (sensorNullValues == listTiltSensorData.Count && tiltNullValues == listTiltSensorData.Count)
                {
                    // Fires only when every sensor value and every tilt value is 0. A table with
                    // tilts but all-zero sensors passes this step.
                    errorString = string.Format("<u>Tilt and Sensor<\\u> values are <b>empty!<\\b>");
                    ret = false;
                }
                // if all tilt values are not provided
                if (sensorNullValues != listTiltSensorData.Count && sensorNullValues != 0)
                {
                    // Covers a partly filled sensor column: some zeros but not all. Column 1 is
                    // the sensor column.
                    errorString = string.Format("<u>Some Sensor<\\u> values are <b>empty!<\\b>");
                    ret = false;
                    NGCRDataHelper.ChangeDataGridColumnBackground(listTiltSensorData, 1, Brushes.DarkSalmon);
                }
            }          

            // check bit1:  1st Value of Tilt < 2nd Value of Tilt < 3rd Value of Tilt < nth Value of Tilt
            // check bit2:  1st Value of Tilt > 2nd Value of Tilt > 3rd Value of Tilt > nth Value of Tilt
            if (ret == true)
            {
                int count = listTiltSensorData.Count;
                // flg_descending_flipFlop holds the current pair's direction (1 rising, 2
                // falling). descending_flipFlop ends up holding the previous pair's direction, so
                // any change of direction makes the two differ.
                int flg_descending_flipFlop = 0;
                int descending_flipFlop = 0;

                for (int i = 1; i < count; i++)
                {
                    TiltSensorDataRow prevData = listTiltSensorData[i - 1];
                    TiltSensorDataRow currData = listTiltSensorData[i];

                    if (prevData.TiltValue > currData.TiltValue)
                    {
                        //[ [ 0 0 0 ] [ 5 0 0] [ 3 0 0 ] [ 2 0 0 ] ]             
                        if (descending_flipFlop != 0)
                            descending_flipFlop = flg_descending_flipFlop;
                        else
                            descending_flipFlop = 2;
                        flg_descending_flipFlop = 2;
                    }
                    else if (prevData.TiltValue < currData.TiltValue)
                    {
                        if (descending_flipFlop != 0)
                            descending_flipFlop = flg_descending_flipFlop;
                        else
                            descending_flipFlop = 1;
                        flg_descending_flipFlop = 1;
                    }
                    else
                    {
                        // Equal neighbours fail at once, so a flat step never counts as either
                        // direction.
                        errorString = string.Format("Subsequent Tilt values <b>cannot be same!<\\b>");
                        ret = false;
                        break;
                    }

                    // [ [ 0 0 0 ] [ 3 0 0 ] [ 5 0 0 ] [ 2 0 0 ] ]
                    if (descending_flipFlop != flg_descending_flipFlop)
                    {
                        // Worked example for tilts 0, 3, 5, 2: the pairs 0→3 and 3→5 both rise (1,
                        // 1), then 5→2 falls, so descending_flipFlop is 1 while
                        // flg_descending_flipFlop is 2, and the table is rejected.
                        errorString = string.Format("Subsequent Tilt values are <b>not in order<\\b> <u>(ascending or descending)<\\u>");
                        ret = false;
                        break;
                    }
                } // for (int i = 1; i < count; i++)

                if (ret == false)
                {
                    // Column 0 is the tilt column.
                    NGCRDataHelper.ChangeDataGridColumnBackground(listTiltSensorData, 0, Brushes.DarkSalmon);
                }
            }

            // one more check for sensor val
            // 1.  1st Value of Sensor < 2nd Value of Sensor < 3rd Value of Sensor < nth Value of Sensor
            if (ret == true)
            {
                // Sensor values must strictly increase whether the tilts rise or fall.
                int count = listTiltSensorData.Count;

                for (int i = 1; i < count; i++)
                {
                    TiltSensorDataRow prevData = listTiltSensorData[i - 1];
                    TiltSensorDataRow currData = listTiltSensorData[i];

                    // check if values are same
                    if (prevData.SensorValue == currData.SensorValue)
                    {
                        errorString = string.Format("Subsequent Sensor values <b>cannot be same<\\b>");
                        ret = false;
                        break;
                    }

                    if (prevData.SensorValue > currData.SensorValue)
                    {
                        errorString = string.Format("Subsequent Sensor values are should be in <b>ascending order<\\b>");
                        ret = false;
                        break;
                    }
                } // for (int i = 1; i < count; i++)

                if (ret == false)
                {
                    NGCRDataHelper.ChangeDataGridColumnBackground(listTiltSensorData, 1, Brushes.DarkSalmon);
                }
            }


            if (ret == true)
            {
                // A zero bound means SensorLength was never set or its range came back as zero.
                if ( minSensorVal == 0f || maxSensorVal == 0f )
                {
                    errorString = string.Format("<u>Sensor Length:<\\u> need to be set for validating the Minimum and Maximum range of Sensor values");
                    ret = false;
                }
            }

            // Minimum and maximum are gathered over all rows even when an earlier rule already
            // failed. Starting at int.MaxValue and 0 means any real value replaces them. With a
            // null or empty list the loop does nothing.
            float minSensorCount = int.MaxValue;
            float maxSensorCount = 0f;
            int recordCount = (listTiltSensorData != null) ? listTiltSensorData.Count : 0;

            for (int i = 0; i < recordCount; i++)
            {
                TiltSensorDataRow currData = listTiltSensorData[i];
                if (currData.SensorValue < minSensorCount)
                    minSensorCount = (float)currData.SensorValue;
                if (currData.SensorValue > maxSensorCount)
                    maxSensorCount = (float)currData.SensorValue;
            }

            if (ret == true && minSensorCount < minSensorVal)
            {
                errorString = string.Format("<u>Minimum Sensor Count<\\u> <(less) than allowed <b>minimum value: {0}<\\b>", minSensorVal);
                ret = false;
                // The cell is found by the value's text, made with the float's default ToString,
                // so 120 is passed as "120".
                NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, minSensorCount.ToString(), Brushes.DarkSalmon);
            }

            if (ret == true)
            {
                // A travel range of 0 or less skips this check. With travel range 800 and largest
                // sensor value 850 the table is rejected, and equal values pass.
                if (travelRange > 0 && maxSensorCount > (float)travelRange)
                {
                    errorString = string.Format("<u>Maximum Sensor Count<\\u> >(greater) than <b>travel range: {0}<\\b>", travelRange);
                    ret = false;
                    NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, maxSensorCount.ToString(), Brushes.DarkSalmon);
                }

                if (ret == true && maxSensorCount > maxSensorVal)
                {
                    errorString = string.Format("<u>Maximum Sensor Count<\\u> >(greater) than allowed <b>maximum value: {0}<\\b>", maxSensorVal);
                    ret = false;
                    NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, maxSensorCount.ToString(), Brushes.DarkSalmon);
                }
            }

            // difference between two Tilt betwen (0.5 and 3.0)
            if (ret == true)
            {
                int count = listTiltSensorData.Count;

                decimal prev1stdif = 0.0M;

                for (int i = 1; i < count; i++)
                {
                    TiltSensorDataRow prevData = listTiltSensorData[i - 1];
                    TiltSensorDataRow currData = listTiltSensorData[i];
                    decimal diff = 0.0M;

                    // Converting float to decimal keeps about seven significant digits, so 1.7f
                    // becomes exactly 1.7. That keeps the 0.5 remainder test below free of binary
                    // rounding noise.
                    if (prevData.TiltValue > currData.TiltValue)
                        diff = (decimal)prevData.TiltValue - (decimal)currData.TiltValue;
                    else
                        diff = (decimal)currData.TiltValue - (decimal)prevData.TiltValue;

                    if (i == 1 && prev1stdif != diff)
                        prev1stdif = diff;

                    // Both checks can fail on one pair, and then the multiple-of-0.5 message
                    // overwrites the range message. For example, 1.0 to 4.5 gives 3.5, which is
                    // too large, and 1.0 to 1.7 gives 0.7, which leaves a remainder of 0.2.
                    if (diff > 3.0M)
                    {
                        errorString = string.Format("<u>Difference between two Tilt values<\\u> cannot exceeds a value of {0}", "3.0");
                        ret = false;                     
                    }

                    if (diff % 0.5M != 0.0M)
                    {
                        errorString = string.Format("<u>Difference between two Tilt values<\\u> should be in multiples of 0.5");
                        ret = false;
                    }
               
                    if (ret == false)
                    {
                        // Both tilt cells of the failing pair are found by their text with one
                        // decimal place.
                        NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, prevData.TiltValue.Value.ToString("F1"), Brushes.DarkSalmon);
                        NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, currData.TiltValue.Value.ToString("F1"), Brushes.DarkSalmon);
                        break;
                    }
                } // for (int i = 1; i < count; i++)
            }

            // Step:15  each tilt increment should be measurable by the sensor
            if (ret == true)
            {
                int count = listTiltSensorData.Count;

                for (int i = 1; i < count; i++)
                {
                    TiltSensorDataRow prevData = listTiltSensorData[i - 1];
                    TiltSensorDataRow currData = listTiltSensorData[i];

                    // Absolute tilt step, independent of the table's direction.
                    decimal tiltDiff = 0.0M;
                    if (prevData.TiltValue > currData.TiltValue)
                        tiltDiff = (decimal)prevData.TiltValue - (decimal)currData.TiltValue;
                    else
                        tiltDiff = (decimal)currData.TiltValue - (decimal)prevData.TiltValue;

                    // Sensor values are truncated to int before subtracting.
                    int sensorDiff = 0;
                    if (prevData.SensorValue > currData.SensorValue)
                        sensorDiff = (int)prevData.SensorValue - (int)currData.SensorValue;
                    else
                        sensorDiff = (int)currData.SensorValue - (int)prevData.SensorValue;

                    // Requires at least 14 sensor counts per tenth of tilt. A 0.5 step gives a
                    // divisor of 5, so the sensor values must differ by 70 or more; a difference
                    // of 60 yields 12 and fails.
                    if ((((decimal)sensorDiff) / (tiltDiff * 10)) < 14.00M)
                    {
                        errorString = string.Format("Atleast one <u>tilt increment<\\u> is smaller than sensor can measure");
                        ret = false;
                        NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, prevData.SensorValue.Value.ToString(), Brushes.DarkSalmon);
                        NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, currData.SensorValue.Value.ToString(), Brushes.DarkSalmon);
                        break;
                    }

                } // for (int i = 1; i < count; i++)
            }
           
            // Step:17  SHOULD compare the “Min Tilt” & “Max Tilt” parameters of the [INFO] section with the minimum
            //          and maximum Tilt values specified in the table                        
            if (ret == true)
            {
                // The tilts were already shown to be monotonic, so the first and last rows hold
                // the extremes. The swap below puts them in order for a falling table.
                float minTilt = (float)listTiltSensorData[0].TiltValue;  // 1st element
                float maxTilt = (float)listTiltSensorData[listTiltSensorData.Count - 1].TiltValue; // last element

                if (minTilt > maxTilt)
                {
                    float temp = maxTilt;
                    maxTilt = minTilt;
                    minTilt = temp;
                }

                // Uses exact float equality with the configured limits. Only one mismatch is
                // reported, because the maximum is checked only when the minimum matches.
                if (minTilt != MinTiltValue)
                {
                    errorString = string.Format("<b>Minimum Tilt: {0:F1}<\\b> from table does not match with <b>input minimum Tilt: {1:F1}<\\b>", minTilt, MinTiltValue);
                    NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, minTilt.ToString("F1"), Brushes.DarkSalmon);
                    ret = false;
                }
                else if (maxTilt != MaxTiltValue)
                {
                    errorString = string.Format("<b>Maximum Tilt: {0:F1}<\\b> from table does not match with <b>input maximum Tilt: {1:F1}<\\b>", maxTilt, MaxTiltValue);
                    NGCRDataHelper.ChangeDataGridCellBackground(listTiltSensorData, maxTilt.ToString("F1"), Brushes.DarkSalmon);
                    ret = false;
                }
            }

            // isValid and errorString are final before UpdateLabelContent runs.
            isValid = ret;
            UpdateLabelContent();

            return ret;
        }

        // isRetract::=  true (retract degree), false (extended degree)
        private string GetValidValuesStrForRetractMotorCount(bool isRetract, float sensorVal, float invalidMotorCount)
        {
            // Tries the 24 counts invalidMotorCount ±1 to ±12, in the order +1, −1, +2, −2 and so
            // on. It keeps those that pass the retract or extend test and returns at most the
            // first two as text.
            List<int> retList = new List<int>();

            float currMotorCount = 0.0f;

            Trace.WriteLine(string.Format("  GetValuesRetract: isRetract[{0}] sensorVal[{1}] invalidMotorCount[{2}]", isRetract, sensorVal,invalidMotorCount) );

            for (int i = 1; i <= 12; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    currMotorCount = (j == 0) ? invalidMotorCount + i : invalidMotorCount - i;

                    bool isAddData = false;

                    // Retract keeps a candidate at or below sensorVal, less than 37 under it,
                    // whose quotient by 36.16 has a fractional part above 0.5. Extend mirrors
                    // this: at or above sensorVal, less than 37 over it, with a fractional part
                    // below 0.5.
                    if (isRetract)
                    {
                        if ((currMotorCount <= sensorVal) && ((sensorVal - currMotorCount) < 37f) && (((double)currMotorCount / 36.16) % 1 > 0.5f))
                        {
                            isAddData = true;
                        }
                    }
                    else
                    {
                        if ((currMotorCount >= sensorVal) && ((currMotorCount - sensorVal) < 37) && (((double)currMotorCount / 36.16) % 1 < 0.5f))
                        {
                            isAddData = true;
                        }
                    }

                    Trace.WriteLine(string.Format("  GetValuesRetract: currMotorCount[{0}] isAddData[{1}]", currMotorCount, isAddData));

                    if (isAddData)
                    {
                        // Convert.ToInt32 rounds the float to the nearest integer, with ties going
                        // to even.
                        retList.Add(System.Convert.ToInt32(currMotorCount));
                    }
                }
            }

            StringBuilder stats = new StringBuilder();
            int cutOffShowCount = 0;

            // No accepted candidates gives "No values". Accepted values 101, 99 and 103 give
            // "101,99".
            if (retList.Count() == 0)
            {
                stats.Append("No values");
            }
            else
            {           
                foreach (int val in retList)
                {
                    stats.Append(string.Format("{0}", val));
                    if (cutOffShowCount + 1 < 2)
                        stats.Append(",");

                    cutOffShowCount++;

                    if (cutOffShowCount >= 2)
                        break;
                }
            }

            return stats.ToString();
        }
    }
}
