/*
 * Checks an antenna-sharing model in two stages. Once any of the three port columns holds drive
 * rods, the list of unassigned drive rods must be empty. Then every name in the columns and in the
 * unassigned list must appear in the names set through AllDriveRodNameList. Matching is exact,
 * case-sensitive string equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateAntennaSharing : NGCRDataValidate
    {
        //For Surface
        private List<String> _allDriveRodNameList;
        public List<String> AllDriveRodNameList
        {
            set { _allDriveRodNameList = value; }
        }

        public ValidateAntennaSharing(Label _labelControl)
        {
            labelControl = _labelControl;
            labelTextContent = (null != _labelControl) ? ((String)labelControl.Content) : String.Empty;
        }

        public override bool Validate(Object dataObj)
        {
            Boolean retVal = true;
            this.isValid = false;
            NGCRAntennaSharingDataModel antennaSharingObj = (dataObj as NGCRAntennaSharingDataModel);
            // A value that is not an NGCRAntennaSharingDataModel returns false with isValid
            // already cleared, but the label is not redrawn.
            if (null == antennaSharingObj)
            {
                return false;
            }

            //Once ports hold Drive Rods, no Drive Rod may be left unassigned.
            if (antennaSharingObj.Col1_DriveRodList.Count > 0 || antennaSharingObj.Col2_DriveRodList.Count > 0 ||
                antennaSharingObj.Col3_DriveRodList.Count > 0)
            {
                // Example: Col1 holds "A1" while DriveRodList still holds "A2", so validation
                // fails with the assignment message.
                if (antennaSharingObj.DriveRodList.Count != 0)
                {
                    this.errorString = "All Drive Rods should be assigned to ports!";
                    retVal = false;
                }
            }

            // The name check is skipped entirely when the reference list is empty, so any names
            // pass in that case.
            if ((retVal) && (_allDriveRodNameList.Count > 0))
            {
                // tempList keeps the list whose check failed, or the last one checked, and that is
                // the list the trace line below prints.
                List<String> tempList = null;
                if (antennaSharingObj.Col1_DriveRodList.Count > 0)
                {
                    tempList = antennaSharingObj.Col1_DriveRodList.ToList<String>();
                    // Every entry of the column must equal at least one reference name.
                    retVal = tempList.All(y => this._allDriveRodNameList.Any(x => y.Equals(x)));
                }
                if (retVal && (antennaSharingObj.Col2_DriveRodList.Count > 0))
                {
                    tempList = antennaSharingObj.Col2_DriveRodList.ToList<String>();
                    retVal = tempList.All(y => this._allDriveRodNameList.Any(x => y.Equals(x)));
                }
                if (retVal && (antennaSharingObj.Col3_DriveRodList.Count > 0))
                {
                    tempList = antennaSharingObj.Col3_DriveRodList.ToList<String>();
                    retVal = tempList.All(y => this._allDriveRodNameList.Any(x => y.Equals(x)));
                }
                // DriveRodList can only be non-empty here when all three columns are empty,
                // because the assignment rule above would have failed otherwise.
                if ((retVal) && (antennaSharingObj.DriveRodList.Count > 0))
                {
                    tempList = antennaSharingObj.DriveRodList.ToList<String>();
                    retVal = tempList.All(y => this._allDriveRodNameList.Any(x => y.Equals(x)));
                }

                if (false == retVal)
                {
                    System.Diagnostics.Trace.WriteLine(String.Format("  ValidateAntennaSharing: DriveRodList[{0}] DOES NOT MATCH with _allDriveRodNameList[{1}]", 
                                                        this.DumpDataFromList(tempList), this.DumpDataFromList(this._allDriveRodNameList)));
                    this.errorString = String.Format("Drive Rod names in Antenna Sharing does not match with Drive Rod names mentioned in the Bands!");
                    retVal = false;
                }
            }

            isValid = retVal;
            UpdateLabelContent();
            return retVal;
        }

        public override bool Validate(Object dataObj, Dictionary<eNGCRDataID, NGCRDataValidate> validateDataDict, Label lbl_highF, Label lbl_lowF)
        {
            throw new NotSupportedException();
        }

        private String DumpDataFromList(List<String> dataList)
        {
            if ((null == dataList) || ((null != dataList) && (dataList.Count == 0)))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            foreach (String str in dataList)
            {
                // Each name is followed by ", ", including the last; the result is used only in
                // the trace output.
                sb.Append(string.Format("{0}, ", str));
            }
            return sb.ToString();
        }
    }
}
