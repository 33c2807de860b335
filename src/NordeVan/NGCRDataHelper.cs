/*
 * Static helpers for the WPF screens. They build small visual pieces: an icon beside a caption,
 * and wrapped text blocks whose markers become bold or underlined runs. They also collect controls
 * of one type from the logical tree, test a keystroke against a pattern, read an enum ID packed
 * into a control's Tag, and recolour tilt and sensor grid cells. BandRangeVal turns a sensor
 * length and screw pitch into edge-count limits rounded to tens, and packs them into eight
 * little-endian bytes that DeSerializeData reads back. The validators use
 * GetTextBlockTextWithStyles to render their error tooltips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NordeVan
{
    public class NGCRDataHelper
    {
        /// <summary>
        /// Method to Get stackpanel with textblock and image
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public static StackPanel GetStackPanelWithtextImage(String headerText, String imageName, int _width, int _height)
        {
            // A null or empty caption yields null rather than a panel, so callers must check the
            // result before adding it to a tree.
            if (String.IsNullOrEmpty(headerText))
            {
                return null;
            }
            StackPanel retSP = new StackPanel() { Orientation = Orientation.Horizontal };

            // imageName is appended as is to the relative path Resources\Images\, e.g.
            // "cancel.png" becomes Resources\Images\cancel.png.
            Image img = new Image()
            {
                Source = new BitmapImage(new Uri(string.Format("Resources\\Images\\{0}", imageName), UriKind.Relative))
            };
            img.Width = _width;
            img.Height = _height;
            // UniformToFill fills the whole width-by-height box while keeping the aspect ratio,
            // cropping the image if its proportions differ.
            img.Stretch = System.Windows.Media.Stretch.UniformToFill;

            retSP.Children.Add(img);

            Thickness tb_thick = new Thickness(3, 0, 0, 0);

            retSP.Children.Add(new TextBlock()
            {
                Text = headerText,
                Margin = tb_thick
            });

            return retSP;
        }

        /// <summary>
        /// Method to Get stackpanel with textblock and image
        /// default width, height: 12,12
        /// </summary>
        /// <param name="headerText"></param>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public static StackPanel GetStackPanelWithtextImage(String headerText, String imageName)
        {
            return GetStackPanelWithtextImage(headerText, imageName, 12, 12);
        }

        /// <summary>
        /// Child Collection form Logical Tree
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <returns>List of typeDependency Objects</returns>
        public static List<T> GetLogicalChildCollection<T>(object parent) where T : DependencyObject
        {
            // A parent that is not a DependencyObject reaches the recursive overload as null
            // through the as cast.
            List<T> logicalCollection = new List<T>();
            GetLogicalChildCollection<T>(parent as DependencyObject, logicalCollection);
            return logicalCollection;
        }

        /// <summary>
        /// Method to get Logical Child Controls of type DependencyObject
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parent"></param>
        /// <param name="logicalCollection"></param>
        private static void GetLogicalChildCollection<T>(DependencyObject parent, List<T> logicalCollection) where T : DependencyObject
        {
            // Depth-first walk: each child that is a DependencyObject is added if it is a T and
            // then searched itself, so a parent always precedes its descendants in the list;
            // children that are plain objects, such as string content, are skipped.
            IEnumerable children = LogicalTreeHelper.GetChildren(parent);
            foreach (object child in children)
            {
                if (child is DependencyObject)
                {
                    DependencyObject depChild = child as DependencyObject;
                    if (child is T)
                    {
                        logicalCollection.Add(child as T);
                    }
                    GetLogicalChildCollection(depChild, logicalCollection);
                }
            }
        }

        /// <summary>
        /// Method is to form the string for regular expression and return boolean value to update InputTextBox
        /// </summary>
        /// <param name="tbCtrl"></param>
        /// <param name="eChar"></param>
        /// <param name="regExpression"></param>
        /// <returns></returns>
        public static Boolean GetTextBoxValidatedThruRegExp(TextBox tbCtrl, string eChar, string regExpression)
        {
            Boolean retVal = false;

            if ((null == tbCtrl) || (string.IsNullOrEmpty(regExpression)))
            {
                return retVal;
            }

            Regex objValidation = new Regex(@regExpression);
            string strText = string.Empty;

            // The candidate text is what the box would hold once eChar is applied: with a
            // selection, eChar replaces it; without one, eChar is inserted at the caret.
            if (!string.IsNullOrEmpty(tbCtrl.SelectedText))
            {
                string preStr = tbCtrl.Text.Substring(0, tbCtrl.SelectionStart);
                // Example: Text "12345", SelectionStart 1, SelectionLength 2 gives preStr "1" and
                // postStr "45", and with eChar "9" the candidate "1945".
                string postStr = tbCtrl.Text.Substring((tbCtrl.SelectionStart + tbCtrl.SelectionLength), (tbCtrl.Text.Length - (tbCtrl.SelectionStart + tbCtrl.SelectionLength)));
                strText = preStr + eChar + postStr;
            }
            else
            {
                string preStr = tbCtrl.Text.Substring(0, tbCtrl.SelectionStart);
                // Example: Text "12", caret at 1, eChar "a" gives "1" + "a" + "2" = "1a2".
                string postStr = tbCtrl.Text.Substring(tbCtrl.SelectionStart, (tbCtrl.Text.Length - tbCtrl.SelectionStart));
                strText = preStr + eChar + postStr;
            }

            // The result is true when the candidate does not match the pattern; e.g. with pattern
            // ^[0-9]*$ the candidate "1a2" returns true and "192" returns false.
            retVal = !objValidation.IsMatch(strText);
            
            return retVal;
        }

        /// <summary>
        /// Method to get GetNGCRenumDataIDFromUIElement form Tag
        /// </summary>
        /// <param name="controlElement"></param>
        /// <returns></returns>
        public static eNGCRDataID GetNGCRenumDataIDFromUIElement(FrameworkElement controlElement)
        {
            // Stays ID_NONE when neither the element's Tag nor its templated parent's Tag yields a
            // second field.
            eNGCRDataID retValue = eNGCRDataID.ID_NONE;

            string strVal = GetTagValueForUIElement(controlElement);
            if (!string.IsNullOrEmpty(strVal))
            {
                // The Tag text is read as fields separated by '|', and the second field must be an
                // integer string; e.g. "Freq|7" yields (eNGCRDataID)7, and any further fields are
                // ignored.
                string[] retValStr = strVal.Split(new char[] { '|' });
                if ((retValStr != null) && (retValStr.Length > 1))
                    retValue = (eNGCRDataID)Convert.ToInt32(retValStr[1]);
            }
            return retValue;
        }

        /// <summary>
        /// Method to get Tag value for UIElement
        /// </summary>
        /// <param name="uiElement"></param>
        /// <returns></returns>
        public static String GetTagValueForUIElement(FrameworkElement uiElement)
        {
            String retStr = String.Empty;

            if (null == uiElement)
            {
                return retStr;
            }

            // The TemplatedParent is consulted only when the element's own Tag is null, so parts
            // inside a control template can report the Tag of the templated control; a non-null
            // own Tag always wins.
            if (null == uiElement.Tag)
            {
                FrameworkElement parent = null;
                if (null != uiElement.TemplatedParent)
                {
                    parent = uiElement.TemplatedParent as FrameworkElement;
                }

                if ((null != parent) && (null != parent.Tag))
                {
                    retStr = parent.Tag.ToString();
                }
            }
            else
            {
                retStr = uiElement.Tag.ToString();
            }
            return retStr;
        }

        /// <summary>
        /// method to get Tooltip string for the eNGCRDataID from Dictionary
        /// </summary>
        /// <param name="dataDict"></param>
        /// <param name="enumDataID"></param>
        /// <returns></returns>
        public static String GetToolTipTextString(Dictionary<eNGCRDataID, NGCRDataItem> dataDict, eNGCRDataID enumDataID)
        {
            String retString = String.Empty;

            // An empty string is returned for a missing or empty dictionary, for ID_NONE and,
            // below, for IDs that are not keys.
            if ((dataDict == null) || ((dataDict != null) && (dataDict.Count == 0)) || (enumDataID == eNGCRDataID.ID_NONE))
            {
                //Ideally Should not Happen.
                return retString;
            }

            // The > ID_NONE test relies on the enum's underlying numeric order, so IDs whose value
            // is below ID_NONE also yield an empty string.
            if ((enumDataID > eNGCRDataID.ID_NONE) && (dataDict.ContainsKey(enumDataID)))
            {
                retString = dataDict[enumDataID].input_toolTipString;
            }
            return retString;
        }

        /// <summary>
        /// Method to get Textblock control with given string with styles.
        /// => Replace Heading indicator "!" with bold.
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static Grid GetTextBlockWithStylesForString(string strText)
        {
            Grid retGrid = new Grid();

            if (String.IsNullOrEmpty(strText))
            {
                return retGrid;
            }

            TextBlock retTB = new TextBlock();
            retTB.Width = 150;
            retTB.TextWrapping = System.Windows.TextWrapping.Wrap;
            // Colons act only as separators and are dropped from the output; RemoveEmptyEntries
            // discards the empty pieces left by leading, trailing or doubled colons.
            string[] retArr = strText.Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
            // With two or more pieces, each piece starting with '!' is shown bold without the '!';
            // e.g. "!Range:380 to 1000" gives a bold "Range" followed directly by "380 to 1000".
            if (retArr.Length > 1)
            {
                foreach (string retStr in retArr)
                {
                    if (retStr[0] == '!')
                    {
                        string newStr = retStr.Substring(1, (retStr.Length - 1));
                        retTB.Inlines.Add(new Run(newStr) { FontWeight = System.Windows.FontWeights.Bold });
                    }
                    else
                    {
                        retTB.Inlines.Add(retStr);
                    }
                }
            }
            else if (retArr.Length == 1)
            {
                // A single piece is added verbatim, so text with no colon keeps a leading '!' and
                // nothing is bolded.
                retTB.Inlines.Add(retArr[0]);
            }

            retGrid.Children.Add(retTB);
            return retGrid;
        }

        /// <summary>
        /// Method to get Text with styles {, <u> to <bold>}.
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static TextBlock GetTextBlockTextWithStyles(string strText)
        {
            TextBlock retTB = new TextBlock();

            // A blank TextBlock, not null, is returned for empty input or when nothing remains
            // after splitting.
            if (String.IsNullOrEmpty(strText))
            {
                return retTB;
            }

            retTB.Width = 150;
            retTB.TextWrapping = System.Windows.TextWrapping.Wrap;
            // Splitting on the opening tags <b>, <bu> and <u> removes them, so the opening tag
            // that was used is lost; each segment's style depends only on the closing marker it
            // contains.
            string[] retArr = strText.Split(new string[] {"<b>", "<bu>", "<u>"}, System.StringSplitOptions.RemoveEmptyEntries);
            if ((null == retArr) || (retArr.Length == 0))
            {
                return retTB;
            }

            // Example: "Set <b>High<\b> limit" splits into "Set " and "High<\b> limit", giving
            // plain "Set ", bold "High" and plain " limit".
            foreach (string retStr in retArr)
            {
                string processStr = string.Empty;
                if (retStr.Contains(@"<\b>"))
                {
                    processStr = retStr.Substring(0, retStr.IndexOf(@"<\b>"));
                    retTB.Inlines.Add(new Run(processStr) { FontWeight = System.Windows.FontWeights.Bold });
                    // 4 skips the length of "<\b>"; when the marker ends the segment, no trailing
                    // run is added.
                    int postIndex = retStr.IndexOf(@"<\b>") + 4;
                    if (postIndex < retStr.Length)
                    {
                        processStr = retStr.Substring(postIndex, retStr.Length - postIndex);
                        retTB.Inlines.Add(processStr);
                    }
                }
                else if (retStr.Contains(@"<\u>"))
                {
                    processStr = retStr.Substring(0, retStr.IndexOf(@"<\u>"));
                    retTB.Inlines.Add(new Underline(new Run(processStr)));
                    int postIndex = retStr.IndexOf(@"<\u>") + 4;
                    if (postIndex < retStr.Length)
                    {
                        processStr = retStr.Substring(postIndex, retStr.Length - postIndex);
                        retTB.Inlines.Add(processStr);
                    }
                }
                else if (retStr.Contains(@"<\bu>"))
                {
                    processStr = retStr.Substring(0, retStr.IndexOf(@"<\bu>"));
                    // <\bu> gives a run that is both bold and underlined, and the 5 below is the
                    // length of that marker.
                    retTB.Inlines.Add(new Underline(new Run(processStr) { FontWeight = System.Windows.FontWeights.Bold }));
                    int postIndex = retStr.IndexOf(@"<\bu>") + 5;
                    if (postIndex < retStr.Length)
                    {
                        processStr = retStr.Substring(postIndex, retStr.Length - postIndex);
                        retTB.Inlines.Add(processStr);
                    }
                }
                else
                {
                    // Segments without a closing marker, such as text before the first opening
                    // tag, are added as plain text.
                    retTB.Inlines.Add(retStr);
                }
            }
            return retTB;
        }

        /// <summary>
        /// Method to update bgColor of the Matching Datagrid Cell.
        /// </summary>
        /// <param name="sensorTiltList"></param>
        /// <param name="valueStr"></param>
        /// <param name="newBrushObj"></param>
        public static void ChangeDataGridCellBackground(List<TiltSensorDataRow> sensorTiltList, String valueStr, Brush newBrushObj)
        {
            if ((sensorTiltList == null) || ((sensorTiltList != null) && (sensorTiltList.Count == 0)))
            {
                return;
            }

            // Rows are scanned in order and only the first match is recoloured; within a row the
            // tilt cell is tested before the sensor cell.
            for (int i = 0; i < sensorTiltList.Count; i++)
            {
                // The tilt value is compared after formatting with one decimal in the current
                // culture, so 2.5 matches "2.5" but not "2.50".
                if (sensorTiltList[i].TiltValue.Value.ToString("F1") == valueStr)
                {
                    sensorTiltList[i].TiltBrush = newBrushObj;
                    return;
                }
                else if (sensorTiltList[i].SensorValue.ToString() == valueStr)
                {
                    sensorTiltList[i].SensorBrush = newBrushObj;
                    return;
                }
            }
        }

        /// <summary>
        /// Method to update bgColor of the given Datagrid column.
        /// </summary>
        /// <param name="sensorTiltList"></param>
        /// <param name="columnNum"></param>
        /// <param name="newBrushObj"></param>
        public static void ChangeDataGridColumnBackground(List<TiltSensorDataRow> sensorTiltList, Int32 columnNum, Brush newBrushObj)
        {
            if ((sensorTiltList == null) || ((sensorTiltList != null) && (sensorTiltList.Count == 0)))
            {
                return;
            }
            for (int i = 0; i < sensorTiltList.Count; i++)
            {
                // Column 0 maps to the tilt cell and 1 to the sensor cell; any other number leaves
                // every row unchanged.
                if (columnNum == 0)
                {
                    sensorTiltList[i].TiltBrush = newBrushObj;
                }
                else if (columnNum == 1)
                {
                    sensorTiltList[i].SensorBrush = newBrushObj;
                }
            }
        }

        /// <summary>
        /// Method to refresh row color of DataGridColumns to White
        /// </summary>
        /// <param name="sensorTiltList"></param>
        public static void ResetDataGridBackground(List<TiltSensorDataRow> sensorTiltList)
        {
            if ((sensorTiltList == null) || ((sensorTiltList != null) && (sensorTiltList.Count == 0)))
            {
                return;
            }
            for (int i = 0; i < sensorTiltList.Count; i++)
            {
                sensorTiltList[i].TiltBrush = Brushes.White;
                sensorTiltList[i].SensorBrush = Brushes.White;
            }
        }

        /// <summary>
        /// Method to create BandRangeVal object
        /// </summary>
        /// <param name="SensorLength"></param>
        /// <returns></returns>
        public static BandRangeVal GetRangeValuesForSensorLength(int SensorLength, float screwPitch)
        {
            BandRangeVal retObj = new BandRangeVal();
            // Only sensor lengths 105 and 88 get computed limits; every other length, including
            // the cases listed explicitly, falls through to the all-zero default object.
            switch (SensorLength)
            {
                case 105:
                case 88:
                    retObj = new BandRangeVal(SensorLength, screwPitch);
                    break;
                case 0:
                case 80:
                case 48:
                case 68:
                default:
                    break;
            }
            return retObj;
        }

        public struct TiltMinMax
        {
            public float minTilt;
            public float maxTilt;
            public TiltMinMax(float _min, float _max)
            {
                minTilt = _min;
                maxTilt = _max;
            }
        }

        /// <summary>
        /// The numeric constructor derives the limits from length and screw pitch,
        /// GetActualRangeValue adjusts the travel limit, and SerilaizeData and DeSerializeData
        /// carry the four limit fields as eight bytes.
        /// </summary>
        public class BandRangeVal
        {
            private static float GearRatio = 103.073f;
            private static float EdgesPerRevolution = 4.0f;
            public int SensorLength;
            public int minValue;
            public int maxValue;
            public int TravelRangeLimit;
            public int BufferRetractSide;
            public int BufferExtendSide;
            public float ScrewPitch;
            private float EdgesPerMM;   // Number of edges per mm of actuator travel.

            /// <summary>
            /// COnstructor to Initialize the Range values based on the Sensor Length.
            /// </summary>
            /// <param name="sLen"></param>
            public BandRangeVal(int sLen, float screwPitch)
            {
                SensorLength = sLen;
                ScrewPitch = screwPitch;
                // Edges per mm = GearRatio × EdgesPerRevolution / ScrewPitch; e.g. pitch 2.0 gives
                // 103.073 × 4 / 2 = 206.146.
                EdgesPerMM = (GearRatio * EdgesPerRevolution) / ScrewPitch;

                // Half the edges per mm plus 5 percent; with pitch 2.0 this is 103.073 × 1.05 =
                // 108.22665.
                float tempCalc = (EdgesPerMM / 2.0f) * 1.05f;

                // With pitch 2.0: floor(206.146) = 206, rounded up to 210.
                BufferExtendSide = RoundUp((int)Math.Floor(EdgesPerMM));    //an estimate of 1mm buffer
                // With pitch 2.0: floor(108.22665 + 100) = 208, rounded up to 210.
                minValue = RoundUp((int)Math.Floor(tempCalc + 100.0f));
                // The span covers SensorLength minus 5 mm above minValue, truncated and then
                // rounded down; e.g. length 105, pitch 2.0: 206.146 × 100 + 210 = 20824.6, cast to
                // 20824, rounded down to 20820.
                maxValue = RoundDown((int)(EdgesPerMM * (SensorLength - 5) + minValue));
                TravelRangeLimit = maxValue;        //defaulting to maxValue. can be changed later.
                // Same expression as minValue, so both hold the same number after this
                // constructor.
                BufferRetractSide = RoundUp((int)Math.Floor(tempCalc + 100.0f));

                System.Diagnostics.Trace.WriteLine(String.Format("BandRangeVal-SL[{0}] Pitch[{1:F4}]: minValue[{2}] maxValue[{3}]  BufferRetract[{4}] BufferExtend[{5}] ",
                                        sLen, screwPitch, minValue, maxValue, BufferRetractSide, BufferExtendSide));
            }

            /// <summary>
            /// default constructor
            /// </summary>
            public BandRangeVal()
            {
                // Every limit starts at zero and ScrewPitch keeps its field default of 0;
                // GetRangeValuesForSensorLength returns this object for unsupported lengths.
                SensorLength = 0;
                minValue = 0;
                maxValue = 0;
                TravelRangeLimit = 0;
                BufferRetractSide = 0;
                BufferExtendSide = 0;
                EdgesPerMM = 0.0f;
            }

            /// <summary>
            /// method to get user configured maxValue
            /// NOTE: Max value is stored in property so that we need not iterate all the Node again.
            /// </summary>
            /// <param name="travelRange"></param>
            /// <returns></returns>
            public int GetActualRangeValue(int travelRange)
            {
                // A travel range of 0 restores the computed maxValue; any other value, even one
                // above maxValue, is stored as given and returned.
                TravelRangeLimit = (travelRange == 0) ? maxValue : travelRange;
                return TravelRangeLimit;
            }

            /// <summary>
            /// Minimum position:
            /// COunts per MM requires gearRatio, edgesPerRev and ScrewPitch 
            /// </summary>
            /// <returns></returns>
            public static float GetCountsPerMM(float ScrewPitchValue)
            {
                // Same formula as EdgesPerMM in the constructor, available without an instance;
                // e.g. pitch 4.0 gives 412.292 / 4 = 103.073.
                return (GearRatio * EdgesPerRevolution) / ScrewPitchValue;
            }

            /// <summary>
            /// Serialized 8bytes of data 2bytes for minVal, maxVal and extend, retract sides.
            /// </summary>
            /// <returns></returns>
            public byte[] SerilaizeData()
            {
                // The layout is little-endian 16-bit pairs in the order minValue, maxValue,
                // BufferRetractSide, BufferExtendSide; only the low 16 bits of each int are kept,
                // e.g. 20820 becomes 0x54, 0x51.
                byte[] tableData = new byte[8];
                int iCount = 0;

                tableData[iCount++] = (byte)(minValue & 0xFF);
                tableData[iCount++] = (byte)((minValue >> 8) & 0xFF);

                tableData[iCount++] = (byte)(maxValue & 0xFF);
                tableData[iCount++] = (byte)((maxValue >> 8) & 0xFF);

                tableData[iCount++] = (byte)(BufferRetractSide & 0xFF);
                tableData[iCount++] = (byte)((BufferRetractSide >> 8) & 0xFF);

                tableData[iCount++] = (byte)(BufferExtendSide & 0xFF);
                tableData[iCount++] = (byte)((BufferExtendSide >> 8) & 0xFF);
                return tableData;
            }

            /// <summary>
            /// DeSerialize Data to BandRanveVal
            /// </summary>
            /// <param name="data_bytes"></param>
            public void DeSerializeData(byte[] data_bytes)
            {
                if ((null == data_bytes) || ((null != data_bytes) && (data_bytes.Length == 0)))
                {
                    return;
                }
                int tIndex = 0;
                short val = 0;
                // Fields are read in the SerilaizeData order, each only while bytes remain, so a
                // shorter array updates the leading fields and leaves the rest as they were.
                if (tIndex < data_bytes.Length)
                {
                    val = data_bytes[tIndex++];
                    // The value is rebuilt as a signed short, so a pair with the high bit set,
                    // such as 0x00, 0x80, comes back as -32768.
                    val |= (short)(data_bytes[tIndex++] << 8);
                    this.minValue = val;
                }

                if (tIndex < data_bytes.Length)
                {
                    val = data_bytes[tIndex++];
                    val |= (short)(data_bytes[tIndex++] << 8);
                    // TravelRangeLimit and SensorLength are not touched, so they keep their
                    // earlier values after a new maxValue is read.
                    this.maxValue = val;
                }

                if (tIndex < data_bytes.Length)
                {
                    val = data_bytes[tIndex++];
                    val |= (short)(data_bytes[tIndex++] << 8);
                    this.BufferRetractSide = val;
                }

                if (tIndex < data_bytes.Length)
                {
                    val = data_bytes[tIndex++];
                    val |= (short)(data_bytes[tIndex++] << 8);
                    this.BufferExtendSide = val;
                }
            }

            /// <summary>
            /// Round up the value to 10's Value.
            /// </summary>
            /// <param name="toRound"></param>
            /// <returns></returns>
            private int RoundUp(int toRound)
            {
                if ((toRound % 10) == 0)
                {
                    return toRound;
                }
                // Multiples of ten are returned unchanged; otherwise e.g. 208 becomes 208 + (10 −
                // 8) = 210.
                return (10 - (toRound % 10)) + toRound;
            }

            /// <summary>
            /// Round down the value to 10's Value.
            /// </summary>
            /// <param name="toRound"></param>
            /// <returns></returns>
            private int RoundDown(int toRound)
            {
                // Drops the ones digit, e.g. 20824 − 4 = 20820.
                return (toRound - (toRound % 10));
            }
        }
    }
}
