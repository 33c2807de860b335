/*
 * Checks a single int or float against an inclusive low/high pair. It can also require the value
 * to be greater than the inherited CompareValue and, when compareRange is positive, to exceed it
 * by no more than compareRange. Each call sets isValid and errorString and then calls
 * UpdateLabelContent.
 */
using System.Windows.Controls;

namespace NordeVan
{
    public class ValidateNumRangeData : NGCRDataValidate
    {
        /// <summary>
        /// Only one of the int pair or the float pair is filled, depending on the boxed types
        /// passed in. The other pair stays at zero.
        /// </summary>
        int nLowValue;
        int nHighValue;
        float fLowValue;
        float fHighValue;
        /// <summary>
        /// A compareRange of zero or below turns off the maximum-difference test.
        /// </summary>
        float compareRange;
        bool isCompareValid;

        public string SupplementMessage { get; set; }

        /// <summary>
        /// This overload passes a compareRange of 0, so only the greater-than comparison applies
        /// when _isCompare is true.
        /// </summary>
        public ValidateNumRangeData(Label _labelControl, object _lowValue, object _highValue, bool _isCompare)
        {
            Initialize(_labelControl, _lowValue, _highValue, _isCompare,0);
        }
        public ValidateNumRangeData(Label _labelControl, object _lowValue, object _highValue, bool _isCompare,float _CompareRange)
        {
            Initialize(_labelControl, _lowValue, _highValue, _isCompare,_CompareRange);
        }
        /// <summary>
        /// This updates the bounds and the compare flag only. The label, labelTextContent and
        /// compareRange keep their earlier values.
        /// </summary>
        public void UpdateValidateNumRangeData(object _lowValue, object _highValue, bool _isCompare)
        {
            isCompareValid = _isCompare;
            if (_lowValue is int && _highValue is int)
            {
                nLowValue = (int)_lowValue;
                nHighValue = (int)_highValue;
            }
            else if (_lowValue is float && _highValue is float)
            {
                fLowValue = (float)_lowValue;
                fHighValue = (float)_highValue;
            }
        }
        void Initialize(Label _labelControl, object _lowValue, object _highValue, bool _isCompare,float _CompareRange)
        {
            labelControl = _labelControl;
            labelTextContent = (_labelControl != null) ? labelControl.Content as string : string.Empty;
            isCompareValid = _isCompare;
            // Both bounds must be the same boxed type. A mixed pair, or a pair of another type
            // such as double, sets neither pair and leaves the previous or default bounds in
            // place.
            if (_lowValue is int && _highValue is int)
            {
                nLowValue = (int)_lowValue;
                nHighValue = (int)_highValue;
            }
            else if (_lowValue is float && _highValue is float)
            {
                fLowValue = (float)_lowValue;
                fHighValue = (float)_highValue;
            }
            compareRange = _CompareRange;
        }
        public override bool Validate(object dataObj)
        {
            bool validationSuccess = true;
            isValid = false;
            // Only int and float inputs are tested. Any other type, including double or null,
            // skips both branches and is reported as valid.
            if (dataObj is int)
            {
                int _intVal = (int)dataObj;
                if (_intVal < nLowValue || _intVal > nHighValue)
                {
                    // SupplementMessage is appended after a newline. When it is empty the message
                    // simply ends with that newline.
                    errorString = string.Format("Value should be in the range ({0} - {1})\n{2}", nLowValue, nHighValue, !string.IsNullOrEmpty(SupplementMessage) ? SupplementMessage : string.Empty );
                    validationSuccess = false;
                }
                // The comparison runs only after the range test passes, so a range error message
                // is never replaced by a comparison message.
                if(validationSuccess && isCompareValid)
                {
                    int nCompVal = (int)CompareValue;
                    // Equality fails. For example, with CompareValue 10, an input of 10 is
                    // rejected and 11 passes this step.
                    if(_intVal <= nCompVal)
                    {
                        errorString = string.Format("Input value must be greater than Minimum Value: {0}", nCompVal);
                        validationSuccess = false;
                    }
                    else if(compareRange > 0)
                    {
                        // compareRange is truncated to int before comparing. With compareRange
                        // 5.7, CompareValue 10 and input 16, the difference 6 exceeds 5 and fails,
                        // while 15 passes.
                        if((_intVal - nCompVal) > (int)compareRange)
                        {
                            errorString = string.Format("Difference of Min and Max values must be lesser than {0}", (int)compareRange);
                            validationSuccess = false;
                        }
                    }
                }
            }
            else if (dataObj is float)
            {
                float _floatVal = (float)dataObj;
                if (_floatVal < fLowValue || _floatVal > fHighValue)
                {
                    // Unlike the int branch, this message does not include SupplementMessage.
                    errorString = string.Format("Value should be in the range ({0:F1} - {1:F1})", fLowValue, fHighValue);
                    validationSuccess = false;
                }
                if (validationSuccess && isCompareValid)
                {
                    float nCompVal = (float)CompareValue;
                    if (_floatVal <= nCompVal)
                    {
                        errorString = string.Format("input must be greater than Minimum Value: {0:F1}", nCompVal);
                        validationSuccess = false;
                    }
                    else if (compareRange > 0)
                    {
                        // This is the float counterpart of the difference test, without
                        // truncation. With compareRange 2.5, CompareValue 1.0 and input 3.6, the
                        // difference 2.6 exceeds 2.5 and fails.
                        if ((_floatVal - nCompVal) > compareRange)
                        {
                            errorString = string.Format("Difference of Min and Max values must be lesser than {0:F1}", compareRange);
                            validationSuccess = false;
                        }
                    }
                }
            }
            isValid = validationSuccess;
            UpdateLabelContent();
            return validationSuccess;
        }
    }
}
