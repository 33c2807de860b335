/*
 * Base for field validators that tie a check to a WPF Label. The validators in these files clear
 * isValid, run their checks in order and store the first failing message in errorString. They then
 * set isValid and call UpdateLabelContent so the label shows the outcome. Only the single-argument
 * Validate is abstract; the four-argument form throws unless overridden.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NordeVan
{
    public abstract class NGCRDataValidate
    {
        /// <summary>
        /// Holds the label's original caption, captured by the subclass constructor, so it can be
        /// restored after an error icon was shown.
        /// </summary>
        protected String labelTextContent = String.Empty;
        protected Boolean isValid;
        protected String errorString;
        protected Label labelControl;
        public Object CompareValue;

        public NGCRDataValidate()
        {
            isValid = false;
            errorString = String.Empty;
        }

        public String ErrorString
        {
            get
            {
                return errorString;
            }
        }

        public Boolean IsValid
        {
            get
            {
                return isValid;
            }
        }

        public abstract bool Validate(Object dataObj);

        public virtual bool Validate(Object dataObj, Dictionary<eNGCRDataID, NGCRDataValidate> validateDataDict,
                                        Label lbl_highF, Label lbl_lowF) { throw new NotSupportedException(); }

        public void UpdateLabelContent()
        {
            // Nothing is redrawn when there is no label or it is not currently visible, so a
            // hidden label keeps whatever it showed before.
            if ((null != labelControl) && (labelControl.IsVisible))
            {
                if (false == isValid)
                {
                    // An invalid result replaces the label content with a 9×9 cancel icon plus the
                    // original caption. The icon's tooltip renders errorString through
                    // GetTextBlockTextWithStyles, so style markers in messages appear formatted,
                    // and stays open for 12 seconds.
                    StackPanel simpleStackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
                    Image img = new Image()
                    {
                        Source = new BitmapImage(new Uri(string.Format("Resources\\Images\\{0}", "cancel.png"), UriKind.Relative))
                    };
                    img.Width = 9;
                    img.Height = 9;
                    img.Stretch = System.Windows.Media.Stretch.UniformToFill;
                    ToolTip customisedToolTip = new ToolTip();
                    img.ToolTip = customisedToolTip;
                    customisedToolTip.Content = NGCRDataHelper.GetTextBlockTextWithStyles(this.ErrorString);
                    customisedToolTip.Style = System.Windows.Application.Current.TryFindResource("ToolTipStyle_Base3") as Style;

                    simpleStackPanel.Children.Add(img);

                    ToolTipService.SetShowDuration(img, 12000);     //12Secs

                    Thickness tb_thick = new Thickness(3, 0, 0, 0);

                    simpleStackPanel.Children.Add(new TextBlock()
                    {
                        Text = labelTextContent,
                        Margin = tb_thick,
                        FontSize = 12
                    });
                    labelControl.Content = simpleStackPanel;
                }
                else
                {
                    // A valid result puts back the plain caption, removing any icon.
                    labelControl.Content = labelTextContent;
                }
            }
        }

        public void ResetValidity()
        {
            // Marks the field valid without running any checks and redraws the label.
            isValid = true;
            UpdateLabelContent();
        }
    }
}
