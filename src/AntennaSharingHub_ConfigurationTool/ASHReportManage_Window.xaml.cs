/*
 * Builds a PDF site report for a connected antenna sharing hub and shows it in an embedded
 * browser. When the window loads, the device table entry decides whether the report controls are
 * enabled. The saved PDF settings from App.toolConfiguration are copied into a settings object
 * that is bound as the DataContext. Clicking generate adds the hub's identity and antenna counts
 * to reportXMLDoc, then one entry per antenna model, turns that XML into HTML with an embedded
 * XSLT resource, and renders the HTML to a PDF file with HiQPdf, optionally adding a drawn header
 * and footer. On unload the edited settings are written back to App.toolConfiguration. Callers
 * must set DeviceTableEntry before the window loads, and the data lists before a report is
 * generated.
 */
using AntennaSharingHub_ConfigurationTool.Properties;
using HiQPdf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Xsl;

namespace AntennaSharingHub_ConfigurationTool
{
    /// <summary>
    /// Interaction logic for ASHReportManage_Window.xaml
    /// </summary>
    public partial class ASHReportManage_Window : Window
    {
        /// <summary>
        /// Device record for the hub. Its connection status decides on load whether reporting is
        /// enabled, and its serial number, IDs and versions feed the file name and the report's
        /// main information.
        /// </summary>
        private ThreeGPP_AISGStack.DeviceTableEntryBase _deviceTableEntry;
        /// <summary>
        /// True only when the device entry was non-null and reported CONNECTED at load time; it is
        /// not re-checked later, so the enabled state reflects that one moment.
        /// </summary>
        private bool _IsConnectedToASH;
        private List<AntennaSharingHub_ConfigData> list_AntModelConfigData;
        private List<AntennaSharingHub_DeviceInfoData> list_AntDevInfoData;
        private List<AntennaSharingHub_DeviceDetailsData> list_DevDetailData;
        /// <summary>
        /// Passed unchanged to each AddReportAntennaConfigInfo call, alongside the device info and
        /// device detail lists.
        /// </summary>
        private List<AntennaSharingHub_ConfigData> list_FilesViewAntModelConfigData;
        /// <summary>
        /// This array and appendArrayIDValues are handed as they are to Add_ASHInformation; this
        /// window never reads them or checks their length.
        /// </summary>
        private bool[] activeAISGModes;
        private bool[] appendArrayIDValues;
        /// <summary>
        /// Report XML document filled by the generate steps; this window never reassigns it, so the
        /// same instance is used for every click while the window is open.
        /// </summary>
        private ASH_ReportXMLDcoument reportXMLDoc = new ASH_ReportXMLDcoument();
        /// <summary>
        /// Bound as the DataContext on load, so the page size, orientation, header, footer and
        /// margin controls edit this object directly; Unloaded copies its values back to the
        /// configuration.
        /// </summary>
        private PDF_SettingData mPdf_SsettingData = new PDF_SettingData();

        /// <summary>
        /// Read in the Loaded handler to decide the connection state, so it must be assigned before
        /// the window loads; a null entry leaves the report controls disabled.
        /// </summary>
        public ThreeGPP_AISGStack.DeviceTableEntryBase DeviceTableEntry
        {
            get { return _deviceTableEntry; }
            set { _deviceTableEntry = value; }
        }
        /// <summary>
        /// Read when a report is generated; the generate handler replaces it with a copy sorted by
        /// AntennaModelName.
        /// </summary>
        public List<AntennaSharingHub_ConfigData> List_AntModelConfigData
        {
            get { return list_AntModelConfigData; }
            set { list_AntModelConfigData = value; }
        }
        public List<AntennaSharingHub_ConfigData> List_FilesViewAntModelConfigData
        {
            get { return list_FilesViewAntModelConfigData; }
            set { list_FilesViewAntModelConfigData = value; }
        }
        public List<AntennaSharingHub_DeviceInfoData> List_AntDevInfoData
        {
            get { return list_AntDevInfoData; }
            set { list_AntDevInfoData = value; }
        }
        public List<AntennaSharingHub_DeviceDetailsData> List_DevDetailData
        {
            get { return list_DevDetailData; }
            set { list_DevDetailData = value; }
        }
        public bool[] ActiveAISGModes
        {
            get { return activeAISGModes; }
            set { activeAISGModes = value; }
        }
        public bool[] AppendArrayIDValues
        {
            get { return appendArrayIDValues; }
            set { appendArrayIDValues = value; }
        }

        public ASHReportManage_Window()
        {
            InitializeComponent();
        }

        private void ASHReportManager_Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = mPdf_SsettingData;
            _IsConnectedToASH = false;
            // Both the null check and a CONNECTED status are required; any other status, or no
            // entry, leaves _IsConnectedToASH false, which clears and disables the ID box, the
            // file name box and the generate button.
            if ((_deviceTableEntry != null) &&
                 (_deviceTableEntry.GetThreeGPPDeviceStatusTypeForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.STATUS_TYPE) ==
                                                                           ThreeGPP_AISGStack.Protocol.HDLCLink.Status_t.CONNECTED))
            {
                _IsConnectedToASH = true;
                // Update ASH ID to  the control
                tb_ASH_IDName.Text = _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.SERIAL_NUMBER);
                // The suggested file name is derived from the serial number just placed in the ID
                // box, so an empty serial number gives an empty name, which the generate handler
                // rejects.
                tb_Report_FileName.Text = GenerateReportFileName(tb_ASH_IDName.Text);
            }

            EnableReportUIComponents(_IsConnectedToASH);

            // Initialize the UI WebBrowser control with default content.
            WebBrowserViewCtrl.NavigateToString(
                string.Format("<html>" +
                               "<body oncontextmenu=\"return false; \" " +
                               // body style
                               "style=\"background-color:#E6E6FA\"> " +
                               "<h1 align=\"center\">PDF Viewer</h1>" +
                               "</body>" +
                               "</html>"));
            // update gui wth the last updated control values
            mPdf_SsettingData.PDF_SelectedPageSize = App.toolConfiguration.PDF_Setting_PageSize;
            // select the matching orientaion
            string pageOrientation = App.toolConfiguration.PDF_Setting_PageOrient;
            // Only the exact strings Portrait and Landscape are recognised; any other stored
            // value, including an empty one, falls back to Portrait. Unloaded writes the reverse
            // mapping.
            mPdf_SsettingData.PDF_SelectedPageOrient = (pageOrientation == "Portrait") ?
                                                                HiQPdf.PdfPageOrientation.Portrait :
                                                                (pageOrientation == "Landscape") ? HiQPdf.PdfPageOrientation.Landscape : HiQPdf.PdfPageOrientation.Portrait;
            mPdf_SsettingData.PDF_AddHeader        = App.toolConfiguration.PDF_Setting_AddHeader;
            mPdf_SsettingData.PDF_AddFooter        = App.toolConfiguration.PDF_Setting_AddFooter;
            mPdf_SsettingData.PDF_MarginLeft       = App.toolConfiguration.PDF_Setting_LeftMargin;
            mPdf_SsettingData.PDF_MarginRight      = App.toolConfiguration.PDF_Setting_RightMargin;
            mPdf_SsettingData.PDF_MarginTop        = App.toolConfiguration.PDF_Setting_TopMargin;
            mPdf_SsettingData.PDF_MarginBottom     = App.toolConfiguration.PDF_Setting_BottomMargin;
        }

        /// <summary>
        /// Validates the file name and confirms any overwrite. It then builds the report XML,
        /// transforms it to HTML, writes the PDF and finally points the browser at the new file.
        /// Any exception from these steps is shown in a message box, and the wait cursor is
        /// restored in the finally block.
        /// </summary>
        private void Btn_GenerateReport_Click(object sender, RoutedEventArgs e)
        {
            // Redirect Web Browser content to default page.
            WebBrowserViewCtrl.NavigateToString(
                string.Format("<html>" +
                               "<body oncontextmenu=\"return false; \" " +
                               // body style
                               "style=\"background-color:#E6E6FA\"> " +
                               "<h1 align=\"center\">PDF Viewer</h1>" +
                               "</body>" +
                               "</html>"));

            // Whitespace-only names pass this check; only null or empty text is rejected.
            if (string.IsNullOrEmpty(tb_Report_FileName.Text))
            {
                MessageBox.Show(string.Format("Invalid Report File Name, enter a valid name!"), "ASH Report",
                                          MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // validate file name control before save file
            MessageBoxResult msgResult = MessageBoxResult.Yes;
            string reportFilenamePath = string.Empty;
            // The extension test is case-sensitive: site1 becomes <folder>\site1.pdf, site1.pdf is
            // kept as it is, and site1.PDF becomes <folder>\site1.PDF.pdf.
            if (tb_Report_FileName.Text.EndsWith(".pdf"))
                reportFilenamePath = string.Format("{0}\\{1}", ASHConfigTool_Helper.ASH_REPORT_FILE_FOLDER, tb_Report_FileName.Text);
            else
                reportFilenamePath = string.Format("{0}\\{1}.pdf", ASHConfigTool_Helper.ASH_REPORT_FILE_FOLDER, tb_Report_FileName.Text);
            
            // When no file exists, msgResult stays Yes, so generation goes ahead without asking.
            if (File.Exists(reportFilenamePath))
            {
                msgResult = MessageBox.Show(string.Format("File name: {0} already exists! \nDo you want to overwrite the existing file?", tb_Report_FileName.Text),
                                       "ASH Report", MessageBoxButton.YesNo, MessageBoxImage.Question);
            }
            // Declining the overwrite returns before any report data is built and before the
            // cursor changes.
            if (msgResult == MessageBoxResult.No) return;

            // Show system busy cursor
            var old = Mouse.OverrideCursor;
            // The previous override cursor is saved first so that the finally block can restore it
            // after either success or an exception.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                // add the ASH main information to create XML report then add the Antenna configuration desription, report details and files 
                ReportAdd_ASHMainInformation();

                // With a null or empty list no antenna entries are added, but the report still
                // holds the main hub information. The sort below replaces the field with a new
                // list ordered by AntennaModelName, so later reads see that order.
                if (list_AntModelConfigData != null && list_AntModelConfigData.Count > 0)
                {
                    // Get all the model indexes without empty entries order by model name
                    list_AntModelConfigData = (from f in list_AntModelConfigData orderby f.AntennaModelName select f).ToList();

                    // Iterate the model configuration, add to the report document.
                    foreach (AntennaSharingHub_ConfigData ash_modelconfig in list_AntModelConfigData)
                    {
                        // Each model is added in sorted order and receives the full device info,
                        // detail and files-view lists, so the document matches entries for that
                        // model itself.
                        reportXMLDoc.AddReportAntennaConfigInfo(ash_modelconfig, list_AntDevInfoData, list_DevDetailData, list_FilesViewAntModelConfigData);
                    }
                }
                // XSLT to be used for this ASH data
                string inputXsltString = Properties.Resources.ASH_ReportTransform1;
                // xml string to be converted to the 3rd party PDF file type
                string inputXmlString = reportXMLDoc.ToString();
                // An empty embedded stylesheet or an empty XML string aborts here with an
                // exception, which the catch block below shows to the user.
                if (string.IsNullOrEmpty(inputXsltString) ||
                    string.IsNullOrEmpty(inputXmlString))
                    throw new Exception("Something went wrong during processing, Either XSLT access or XML generation failed!");

                // Apply XSLT transformation
                string htmlStr = TransformXMLToHTML(inputXmlString, inputXsltString);
                if (string.IsNullOrEmpty(htmlStr))
                    throw new Exception("Something went wrong during processing, XSLT tranformation to HTML failed!");

                // Create the HTML to PDF converter and document control
                HtmlToPdf htmlToPdfConverter = new HtmlToPdf();
                // The converter's licence serial number is read from the embedded resources.
                htmlToPdfConverter.SerialNumber = Properties.Resources.iHQPDF_SerialKey;
                PdfDocumentControl pdfDocumentCtrl = htmlToPdfConverter.Document;
                // Page size comes from the settings object's conversion helper. Orientation and
                // the four margins are taken directly from the current selections, with the
                // margins cast to float for PdfMargins.
                pdfDocumentCtrl.PageSize = mPdf_SsettingData.GetPdfPageSizeValue();
                pdfDocumentCtrl.PageOrientation = mPdf_SsettingData.PDF_SelectedPageOrient;
                // pdf document Setting
                pdfDocumentCtrl.PdfStandard = PdfStandard.Pdf;
                pdfDocumentCtrl.Margins = new PdfMargins((float)mPdf_SsettingData.PDF_MarginLeft,
                                                         (float)mPdf_SsettingData.PDF_MarginRight,
                                                         (float)mPdf_SsettingData.PDF_MarginTop,
                                                         (float)mPdf_SsettingData.PDF_MarginBottom);
                // Header and footer are configured only after page size, orientation and margins
                // have been set, because SetHeader and SetFooter compute the usable page width
                // from those values.
                pdfDocumentCtrl.FontEmbedding = true;

                // Header and Footer Setting
                if (mPdf_SsettingData.PDF_AddHeader)
                {
                    // add the logo and the report title to the page header
                    SetHeader(pdfDocumentCtrl);
                }
                if (mPdf_SsettingData.PDF_AddFooter)
                {
                    // add the report title, the page number of the total number of pages and the logo to the page footer
                    SetFooter(pdfDocumentCtrl);
                }

                // set security options, encrypt without password
                pdfDocumentCtrl.Security.OpenPassword = string.Empty;
                // An empty open password means the file opens without one, and printing is
                // explicitly allowed.
                pdfDocumentCtrl.Security.AllowPrinting = true;

                // Convert the generated HTML file content to a PDF then save the file
                htmlToPdfConverter.ConvertHtmlToFile(htmlStr, string.Empty, reportFilenamePath);

                // Notify somce OK when done!
                MessageBox.Show(string.Format("File: {0} generated successfully", Path.GetFileName(reportFilenamePath)), "ASH Report",
                           MessageBoxButton.OK, MessageBoxImage.Asterisk);

                // Directly show it in WebView viewer for the mean time.
                string pdfFileViewerPath = string.Format(@"{0}\{1}\{2}", Directory.GetCurrentDirectory(), ASHConfigTool_Helper.ASH_REPORT_FILE_FOLDER, Path.GetFileName(reportFilenamePath));
                // The viewer path joins the current working directory, the report folder and the
                // file name, which matches the relative path the PDF was written to. The
                // Navigating handler lets this navigation through.
                WebBrowserViewCtrl.Navigate(pdfFileViewerPath);
            }
            catch (Exception ex)
            {
                // The message, stack trace and inner exception message (empty when there is none)
                // are all shown; the exception is not rethrown.
                MessageBox.Show(string.Format("Error during generate report!\nError Message:\n{0}" +
                                                        "\nStack Trace:\n{1} \nInner Exception:\n{2}\n", ex.Message,
                                ex.StackTrace, ((ex.InnerException != null) ? ex.InnerException.Message : string.Empty)),
                                                                               "ASH Report", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // Restore previous cursor
                Mouse.OverrideCursor = old;
            }
        }

        /// <summary>
        /// Draws the header band: a logo on the left, the report title with the current file name
        /// beside it, and a thin navy border. All positions are in header coordinates.
        /// </summary>
        private void SetHeader(PdfDocumentControl htmlToPdfDocument)
        {
            // enable header
            htmlToPdfDocument.Header.Enabled = true;
            if (htmlToPdfDocument.Header.Enabled == false)
                return;

            // set header height
            htmlToPdfDocument.Header.Height = 40;

            // Usable width is the page dimension that runs across the page in the chosen
            // orientation, minus the left and right margins. For example, a portrait page 595 wide
            // with margins of 20 and 20 gives 555.
            float pdfPageWidth = (htmlToPdfDocument.PageOrientation == PdfPageOrientation.Portrait ?
                            htmlToPdfDocument.PageSize.Width : htmlToPdfDocument.PageSize.Height) -
                            htmlToPdfDocument.Margins.Left - htmlToPdfDocument.Margins.Right;

            float headerHeight = htmlToPdfDocument.Header.Height;

            // set header background color
            htmlToPdfDocument.Header.BackgroundColor = System.Drawing.Color.White;

            // GarleTra Images
            System.Drawing.Image comScopeImage = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri(
                                               "pack://application:,,,/AntennaSharingHub_ConfigurationTool;component/Resources/Images/GarleTra_logo.bmp")).Stream);
            // add image to the header on the left
            PdfImage comScopeHTMLImage = new PdfImage(new System.Drawing.RectangleF(5, 5, 75, 40), true, comScopeImage);
            // The logo is placed in the 75 by 40 rectangle starting at (5, 5), so its right edge
            // is at x 80; the title below starts at x 85, leaving a 5-unit gap.
            htmlToPdfDocument.Header.Layout(comScopeHTMLImage);

            // add content as an HTML string on the header in the middle
            string htmlHeaderText = string.Format("<span style=\"color:Navy; font-family:Calibri;font-size:20 \">\r\n" +
                                                  "                            Antenna Sharing Hub (ASH) Site Report File: {0}", tb_Report_FileName.Text);
            // The title shows the file name box text as it stands at generation time, which may
            // lack the .pdf suffix that the saved file has.
            PdfHtml htmlText = new PdfHtml(85, 5, htmlHeaderText, null);
            htmlText.FitDestHeight = true;
            htmlText.FontEmbedding = true;
            htmlToPdfDocument.Header.Layout(htmlText);

            // add a rectangle around the header
            PdfRectangle htmlRectR = new PdfRectangle(1, 1, pdfPageWidth - 2, headerHeight - 2);
            htmlRectR.LineStyle.LineWidth = 0.50f;
            htmlRectR.ForeColor = System.Drawing.Color.Navy;
            // The border is inset by 1 on each side, so with the 40-high header it is 38 high and
            // spans the usable width computed above, less 2.
            htmlToPdfDocument.Header.Layout(htmlRectR);
        }

        /// <summary>
        /// Draws the footer band: an italic title at the left, a centred page counter, the logo at
        /// the right edge and a dark green border. It uses the same width calculation as SetHeader.
        /// </summary>
        private void SetFooter(PdfDocumentControl htmlToPdfDocument)
        {
            // enable footer
            htmlToPdfDocument.Footer.Enabled = true;
            if (htmlToPdfDocument.Footer.Enabled == false)
                return;

            // set footer height
            htmlToPdfDocument.Footer.Height = 40;
            htmlToPdfDocument.Footer.BackgroundColor = System.Drawing.Color.White;
            float pdfPageWidth = (htmlToPdfDocument.PageOrientation == PdfPageOrientation.Portrait ?
                                htmlToPdfDocument.PageSize.Width : htmlToPdfDocument.PageSize.Height) -
                                htmlToPdfDocument.Margins.Left - htmlToPdfDocument.Margins.Right;

            float footerHeight = htmlToPdfDocument.Footer.Height;

            // add the report title as an HTML string
            PdfHtml footerHeaderHtml = new PdfHtml(5, 5,
                                                   "<span style=\"color:Navy; font-family:Calibri; font-style:italic; font-size:20\">\r\n" +
                                                   "                            Antenna Sharing Hub (ASH) Site Report", null);
            footerHeaderHtml.FitDestHeight = true;
            footerHeaderHtml.FontEmbedding = true;
            // show the report title in the pdf footer
            htmlToPdfDocument.Footer.Layout(footerHeaderHtml);

            // Page number text with {PageCount} and {CrtPage} tags
            System.Drawing.Font pageNumFont = new System.Drawing.Font(new System.Drawing.FontFamily("Times New Roman"), 8, System.Drawing.GraphicsUnit.Point);
            // The page counter sits 12 units above the footer bottom, at y 28 for the 40-high
            // footer; the converter fills in {CrtPage} and {PageCount} on each page, giving text
            // such as Page 2 of 5.
            PdfText pdfHTMLPageNumText = new PdfText(5, footerHeight - 12, "Page {CrtPage} of {PageCount}", pageNumFont);
            // can align the footer to left, center or right
            pdfHTMLPageNumText.HorizontalAlign = PdfTextHAlign.Center;
            // embed the system font to the pdf text
            pdfHTMLPageNumText.EmbedSystemFont = true;
            // change the color of text
            pdfHTMLPageNumText.ForeColor = System.Drawing.Color.DarkGreen;
            htmlToPdfDocument.Footer.Layout(pdfHTMLPageNumText);

            // GarleTra Images
            System.Drawing.Image comScopeImage = System.Drawing.Image.FromStream(System.Windows.Application.GetResourceStream(new Uri(
                               "pack://application:,,,/AntennaSharingHub_ConfigurationTool;component/Resources/Images/GarleTra_logo.bmp")).Stream);

            // add image to the footer on the right
            PdfImage comScopeHTMLImage = new PdfImage(pdfPageWidth - 40 - 5, 5, 40, comScopeImage);
            // The logo's x is the usable width minus its 40-unit width and a 5-unit gap, so with a
            // usable width of 555 it starts at 510 and ends 5 units from the right edge.
            htmlToPdfDocument.Footer.Layout(comScopeHTMLImage);

            // add a rectangle around the footer
            PdfRectangle htmlRectR = new PdfRectangle(1, 1, pdfPageWidth - 2, footerHeight - 2);
            htmlRectR.LineStyle.LineWidth = 0.50f;
            htmlRectR.ForeColor = System.Drawing.Color.DarkGreen;
            htmlToPdfDocument.Footer.Layout(htmlRectR);
        }

        /// <summary>
        /// Disabling also clears the ID and file name boxes, so no stale values are shown while the
        /// hub is not connected; enabling leaves the current text unchanged.
        /// </summary>
        private void EnableReportUIComponents(bool isEnable)
        {
            if (!isEnable)
            {
                tb_ASH_IDName.Text         = string.Empty;
                tb_Report_FileName.Text = string.Empty;
            }
            tb_ASH_IDName.IsEnabled         = isEnable;
            tb_Report_FileName.IsEnabled = isEnable;
            Btn_GenerateReport.IsEnabled    = isEnable;
        }

        /// <summary>
        /// Produces ASH_Report-&lt;id&gt;_&lt;yyMMdd&gt;.pdf from the local date. For example, id
        /// ABC123 gives ASH_Report-ABC123_ followed by six date digits and .pdf. An empty or null
        /// id returns an empty name.
        /// </summary>
        private string GenerateReportFileName(string ashUnitIDName)
        {
            // Add the PDF extentions to the file otherwise, the biult-in WebBroserview viewer wont work.
            string reportFileName = string.Empty;
            if (!string.IsNullOrEmpty(ashUnitIDName))
                reportFileName = string.Format("ASH_Report-{0}_{1}.pdf", ashUnitIDName, DateTime.Now.ToString("yyMMdd"));
            return reportFileName;
        }

        /// <summary>
        /// Plain-text form of the main information. It appends the file name heading, then the
        /// hub's ID, product number, serial number, hardware and software versions as
        /// CRLF-terminated lines, and ends with the protocol modes heading. It reads
        /// _deviceTableEntry directly, so the entry must be set.
        /// </summary>
        private void ReportAdd_ASHMainInformation(ref StringBuilder reportDataStr, string strFilePath)
        {
            reportDataStr.Append(string.Format("Site Report: {0}\r\n\r\n", Path.GetFileName(strFilePath)));
            reportDataStr.Append("[Antenna Sharing Hub Information]\r\n");
            reportDataStr.Append(string.Format("ASH ID: {0}\r\n", _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.DEVICE_ID)));
            reportDataStr.Append(string.Format("Product Number: {0}\r\n", _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.PRODUCT_NUMBER)));
            reportDataStr.Append(string.Format("Serial Number: {0}\r\n", _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.SERIAL_NUMBER)));
            reportDataStr.Append(string.Format("Hardware Version: {0}\r\n", _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.HW_VERSION)));
            reportDataStr.Append(string.Format("Software Version: {0}\r\n", _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.SW_VERSION)));
            reportDataStr.Append(string.Format("Active AISG Protocol Modes: \r\n"));
        }

        /// <summary>
        /// Gathers the hub's identity fields and two counts, then passes them with the AISG mode
        /// and array ID flags to Add_ASHInformation. The generate handler calls it before adding
        /// antenna entries. It needs a non-null _deviceTableEntry, which holds whenever the
        /// generate button is enabled.
        /// </summary>
        private void ReportAdd_ASHMainInformation()
        {
            // constructor needs ASH info
            string ashid_Str        = _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.DEVICE_ID);
            string ashproductnum    = _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.PRODUCT_NUMBER);
            string ashsn            = _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.SERIAL_NUMBER);
            string ashHardVersion   = _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.HW_VERSION);
            string ashSoftVersion   = _deviceTableEntry.GetStringValueForKey(ThreeGPP_AISGStack.DeviceTableEntryBase.RECORD_ID.SW_VERSION);

            // Antenna Configuration
            int numberOfConfiguredAnt = 0;
            int numberOfUpdatedRetunitWithDDinfo = 0;
            // A model counts as configured when its share map list is non-empty, and as updated
            // when any device info entry has the same AntennaModelName. For example, three models,
            // two with share maps and one named in the device info list, give counts of 2 and 1;
            // several device info entries for one model still count it once.
            if (list_AntModelConfigData != null && list_AntModelConfigData.Count > 0)
            {
                // Count number of antennas with valid antena share data on ASH and retunits on antennas.
                foreach (AntennaSharingHub_ConfigData ash_config in list_AntModelConfigData)
                {
                    if (ash_config.ListAntennaShareMapData != null && ash_config.ListAntennaShareMapData.Count > 0)
                        numberOfConfiguredAnt++;
                    if (list_AntDevInfoData != null && list_AntDevInfoData.Count > 0 &&
                        list_AntDevInfoData.Find(x => x.AntennaModelName == ash_config.AntennaModelName) != null)
                        numberOfUpdatedRetunitWithDDinfo++;
                }
            }

            // add the ASH report general information
            reportXMLDoc.Add_ASHInformation(ashid_Str, ashproductnum, ashsn, ashHardVersion, ashSoftVersion, activeAISGModes, appendArrayIDValues,
                                                                                                   numberOfConfiguredAnt, numberOfUpdatedRetunitWithDDinfo);
        }

        /// <summary>
        /// Transforms the XML to HTML.
        /// </summary>
        /// <param name="inputXml">The input XML.</param>
        /// <param name="xsltString">The string of XSLT file.</param>
        /// <returns>transformed HTML.</returns>
        public static string TransformXMLToHTML(string inputXml, string xsltString)
        {
            // set xslt settings
            XsltSettings setting = new XsltSettings();
            // Scripting is enabled because XslCompiledTransform rejects stylesheets with embedded
            // script blocks otherwise. The stylesheet is compiled before any input is read, and
            // XmlUrlResolver lets it resolve relative imports and includes. Malformed stylesheet
            // or input text throws, and the generate handler catches it.
            setting.EnableScript = true;

            //initialize XslCompiledTransform instance
            XslCompiledTransform transform = new XslCompiledTransform();

            // extract string to xml reader
            using (XmlReader reader = XmlReader.Create(new StringReader(xsltString)))
            {
                //load the XSLT file as style sheet, using the given XSLT settings
                transform.Load(reader, setting, new XmlUrlResolver());
            }

            // extract the input xml string data
            StringWriter writer = new StringWriter();
            using (XmlReader reader = XmlReader.Create(new StringReader(inputXml)))
            {
                // add parmater
                XsltArgumentList parmList = new XsltArgumentList();
                // The stylesheet receives a parameter named path, in the empty namespace, set to
                // .\<folder>\ and relative to the working directory.
                parmList.AddParam("path", string.Empty, string.Format(".\\{0}\\", ASHConfigTool_Helper.ASH_REPORT_FILE_FOLDER));
                transform.Transform(reader, parmList, writer);
            }

            // The whole HTML result is returned as one string; the caller treats an empty result
            // as a failure.
            return writer.ToString();
        }

        /// <summary>
        /// Web Browser Embedding Code, to work in Application context
        /// </summary>
        private void WebBrowserViewCtrl_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only navigations whose path contains navcancl.htm are cancelled; every other URI is
            // allowed, including the generated PDF file and the placeholder page.
            if (e.Uri != null && e.Uri.AbsolutePath.Contains("navcancl.htm")) // prevent web browser for opeing an external file
            {
                e.Cancel = true; // abort navigation
                return;
            }
            else
            {
                e.Cancel = false; // initiate navigation
                return;
            }
        }

        private void WebBrowserViewCtrl_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
        }

        /// <summary>
        /// Shows the same lavender PDF Viewer placeholder, with the context menu suppressed, that
        /// is also used on window load, before each generation and on unload.
        /// </summary>
        private void WebBrowserViewCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // Initialize web browser
            WebBrowserViewCtrl.NavigateToString(
                string.Format("<html>" +
                               "<body oncontextmenu=\"return false; \" " +
                               // body style
                               "style=\"background-color:#E6E6FA\"> " +
                               "<h1 align=\"center\">PDF Viewer</h1>" +
                               "</body>" +
                               "</html>"));
        }

        /// <summary>
        /// Resets the browser to the placeholder and saves the current PDF settings into
        /// App.toolConfiguration, so the next window starts with them. Orientation is stored as the
        /// string Portrait or Landscape, and any other value is saved as Portrait.
        /// </summary>
        private void ASHReportManager_Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Initialize web browser
            WebBrowserViewCtrl.NavigateToString(
                string.Format("<html>" +
                               "<body oncontextmenu=\"return false; \" " +
                               // body style
                               "style=\"background-color:#E6E6FA\"> " +
                               "<h1 align=\"center\">PDF Viewer</h1>" +
                               "</body>" +
                               "</html>"));
            // Save the PDF setting in App.toolConfiguration
            App.toolConfiguration.PDF_Setting_PageSize = mPdf_SsettingData.PDF_SelectedPageSize;
            App.toolConfiguration.PDF_Setting_PageOrient = mPdf_SsettingData.PDF_SelectedPageOrient == HiQPdf.PdfPageOrientation.Portrait ?
                                                                   "Portrait" : mPdf_SsettingData.PDF_SelectedPageOrient == HiQPdf.PdfPageOrientation.Landscape ? "Landscape" : "Portrait";
            App.toolConfiguration.PDF_Setting_AddHeader = mPdf_SsettingData.PDF_AddHeader;
            App.toolConfiguration.PDF_Setting_AddFooter = mPdf_SsettingData.PDF_AddFooter;
            App.toolConfiguration.PDF_Setting_LeftMargin = mPdf_SsettingData.PDF_MarginLeft;
            App.toolConfiguration.PDF_Setting_RightMargin = mPdf_SsettingData.PDF_MarginRight;
            App.toolConfiguration.PDF_Setting_TopMargin = mPdf_SsettingData.PDF_MarginTop;
            App.toolConfiguration.PDF_Setting_BottomMargin = mPdf_SsettingData.PDF_MarginBottom;
        }

        /// <summary>
        /// Accepts a keystroke only if the resulting text is one to three digits. The new text
        /// replaces the current selection or is inserted at the caret. With 120 and the 2 selected,
        /// typing 5 checks 150 and is accepted. Typing 7 after 999 checks 9997 and is rejected, as
        /// is any non-digit. Setting Handled to true suppresses the input.
        /// </summary>
        private void txtb_marginT_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            bool isInvalid = false;
            // Get the control
            TextBox marginTextBox = e.Source as TextBox;
            // Events not raised by a TextBox are left unhandled, so their input passes through.
            if (marginTextBox == null)
                return;
            // get the string of selected control
            string newText = e.Text;
            // compile the format
            System.Text.RegularExpressions.Regex regexObj = new System.Text.RegularExpressions.Regex(@"^\d{1,3}?$");

            // construct the merged string for verification
            string mergedText = string.Empty;
            if (!string.IsNullOrEmpty(marginTextBox.SelectedText))
            {
                string firstPart     = marginTextBox.Text.Substring(0, marginTextBox.SelectionStart);
                string lastPart     = marginTextBox.Text.Substring(marginTextBox.SelectionStart + marginTextBox.SelectionLength,
                                               marginTextBox.Text.Length - (marginTextBox.SelectionStart + marginTextBox.SelectionLength));
                mergedText = firstPart + newText + lastPart;
            }
            else
            {
                // With no selection the text is split only at the caret, so the typed text is
                // inserted between the two parts.
                string firstPart = marginTextBox.Text.Substring(0, marginTextBox.SelectionStart);
                string lastPart = marginTextBox.Text.Substring(marginTextBox.SelectionStart,
                                               marginTextBox.Text.Length - marginTextBox.SelectionStart);
                mergedText = firstPart + newText + lastPart;
            }
            isInvalid = !regexObj.IsMatch(mergedText);

            // inform the sytem that it has handled the control itself if the input is invalid.
            e.Handled = isInvalid;
        }
    }
}
