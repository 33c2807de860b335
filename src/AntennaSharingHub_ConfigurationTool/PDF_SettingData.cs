/*
 * Keeps the page settings for the PDF report as bindable properties: page size name, orientation,
 * header and footer switches and four margins. Each setter stores the value and raises
 * PropertyChanged only when the value differs from the current one. The constructor fills the two
 * choice lists and sets the defaults directly on the fields. GetPdfPageSizeValue turns the chosen
 * size name into the HiQPdf PdfPageSize value used for output.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using HiQPdf;

namespace AntennaSharingHub_ConfigurationTool
{
    public class PDF_SettingData : INotifyPropertyChanged
    {
        /// <summary>
        /// The size is kept as a name from PDF_PageSizeList, not as a PdfPageSize, and is converted
        /// only when GetPdfPageSizeValue is called.
        /// </summary>
        private string pdf_PageSize = null;

        public string PDF_SelectedPageSize
        {
            get { return pdf_PageSize; }
            set
            {
                // Raising the event only on a real change avoids repeat notifications when a
                // two-way binding writes back the value it just read.
                if (value != pdf_PageSize)
                {
                    pdf_PageSize = value;
                    this.NotifyPropertyChanged("PDF_SelectedPageSize");
                }
            }
        }
        private PdfPageOrientation pdf_PageOrient;
        public PdfPageOrientation PDF_SelectedPageOrient
        {
            get { return pdf_PageOrient; }
            set
            {
                // Any PdfPageOrientation value is accepted here, not only the two entries offered
                // in PDF_PageOrientationList.
                if (value != pdf_PageOrient)
                {
                    pdf_PageOrient = value;
                    this.NotifyPropertyChanged("PDF_SelectedPageOrient");
                }
            }
        }
        private bool pdf_AddHeader;
        public bool PDF_AddHeader
        {
            get { return pdf_AddHeader; }
            set
            {
                if (value != pdf_AddHeader)
                {
                    pdf_AddHeader = value;
                    this.NotifyPropertyChanged("PDF_AddHeader");
                }
            }
        }

        private bool pdf_AddFooter;
        public bool PDF_AddFooter
        {
            get { return pdf_AddFooter; }
            set
            {
                if (value != pdf_AddFooter)
                {
                    pdf_AddFooter = value;
                    this.NotifyPropertyChanged("PDF_AddFooter");
                }
            }
        }

        /// <summary>
        /// Margins are plain integers with no range check here, so any value, including a negative
        /// one, is stored and announced.
        /// </summary>
        private int pdf_MarginTop;
        public int PDF_MarginTop
        {
            get { return pdf_MarginTop; }
            set
            {
                if (value != pdf_MarginTop)
                {
                    pdf_MarginTop = value;
                    this.NotifyPropertyChanged("PDF_MarginTop");
                }
            }
        }

        private int pdf_MarginLeft;
        public int PDF_MarginLeft
        {
            get { return pdf_MarginLeft; }
            set
            {
                if (value != pdf_MarginLeft)
                {
                    pdf_MarginLeft = value;
                    this.NotifyPropertyChanged("PDF_MarginLeft");
                }
            }
        }

        private int pdf_MarginRight;
        public int PDF_MarginRight
        {
            get { return pdf_MarginRight; }
            set
            {
                if (value != pdf_MarginRight)
                {
                    pdf_MarginRight = value;
                    this.NotifyPropertyChanged("PDF_MarginRight");
                }
            }
        }

        private int pdf_MarginBottom;
        public int PDF_MarginBottom
        {
            get { return pdf_MarginBottom; }
            set
            {
                if (value != pdf_MarginBottom)
                {
                    pdf_MarginBottom = value;
                    this.NotifyPropertyChanged("PDF_MarginBottom");
                }
            }
        }

        /// <summary>
        /// The lists have getters only, so the same collection instance is always returned.
        /// ObservableCollection notifies bound lists about items added later.
        /// </summary>
        ObservableCollection<string> pdf_PageSizeList = new ObservableCollection<string>();
        public ObservableCollection<string> PDF_PageSizeList
        {
            get
            {
                return pdf_PageSizeList;
            }
        }

        ObservableCollection<PdfPageOrientation> pdf_PageOrientList = new ObservableCollection<PdfPageOrientation>();
        public ObservableCollection<PdfPageOrientation> PDF_PageOrientationList
        {
            get
            {
                return pdf_PageOrientList;
            }
        }

        /// <summary>
        /// Defaults go to the fields rather than the properties, so no PropertyChanged is raised
        /// during construction. The defaults are Portrait, Letter, header and footer on, and
        /// margins of 10.
        /// </summary>
        public PDF_SettingData()
        {
            pdf_PageOrientList.Add(PdfPageOrientation.Portrait);
            pdf_PageOrientList.Add(PdfPageOrientation.Landscape);

            pdf_PageOrient = PdfPageOrientation.Portrait;

            // These names must match the strings tested in GetPdfPageSizeValue exactly; a name
            // added here without a matching test maps to A4. The default "Letter" set below also
            // has to be one of them.
            pdf_PageSizeList.Add("A0");
            pdf_PageSizeList.Add("A1");
            pdf_PageSizeList.Add("A2");
            pdf_PageSizeList.Add("A3");
            pdf_PageSizeList.Add("A4");
            pdf_PageSizeList.Add("A5");
            pdf_PageSizeList.Add("A6");
            pdf_PageSizeList.Add("A7");
            pdf_PageSizeList.Add("A8");
            pdf_PageSizeList.Add("A9");
            pdf_PageSizeList.Add("A10");
            pdf_PageSizeList.Add("B0");
            pdf_PageSizeList.Add("B1");
            pdf_PageSizeList.Add("B2");
            pdf_PageSizeList.Add("B3");
            pdf_PageSizeList.Add("B4");
            pdf_PageSizeList.Add("B5");
            pdf_PageSizeList.Add("ArchA");
            pdf_PageSizeList.Add("ArchB");
            pdf_PageSizeList.Add("ArchC");
            pdf_PageSizeList.Add("ArchD");
            pdf_PageSizeList.Add("ArchE");
            pdf_PageSizeList.Add("Flsa");
            pdf_PageSizeList.Add("HalfLetter");
            pdf_PageSizeList.Add("Ledger");
            pdf_PageSizeList.Add("Legal");
            pdf_PageSizeList.Add("Letter");
            pdf_PageSizeList.Add("Letter11x17");

            pdf_PageSize = "Letter";

            pdf_AddHeader = pdf_AddFooter = true;

            pdf_MarginBottom = pdf_MarginLeft = pdf_MarginRight = pdf_MarginTop = 10;
        }

        /// <summary>
        /// Compares the stored name case-sensitively against each known name and returns on the
        /// first match. A null or unknown name falls through to A4. For example, "Legal" gives
        /// PdfPageSize.Legal, while "legal" gives A4.
        /// </summary>
        public PdfPageSize GetPdfPageSizeValue()
        {
            if (pdf_PageSize == "A0")
                return PdfPageSize.A0;

            if (pdf_PageSize == "A1")
                return PdfPageSize.A1;

            if (pdf_PageSize == "A2")
                return PdfPageSize.A2;

            if (pdf_PageSize == "A3")
                return PdfPageSize.A3;

            if (pdf_PageSize == "A4")
                return PdfPageSize.A4;

            if (pdf_PageSize == "A5")
                return PdfPageSize.A5;

            if (pdf_PageSize == "A6")
                return PdfPageSize.A6;

            if (pdf_PageSize == "A7")
                return PdfPageSize.A7;

            if (pdf_PageSize == "A8")
                return PdfPageSize.A8;

            if (pdf_PageSize == "A9")
                return PdfPageSize.A9;

            if (pdf_PageSize == "A10")
                return PdfPageSize.A10;

            if (pdf_PageSize == "B0")
                return PdfPageSize.B0;

            if (pdf_PageSize == "B1")
                return PdfPageSize.B1;

            if (pdf_PageSize == "B2")
                return PdfPageSize.B2;

            if (pdf_PageSize == "B3")
                return PdfPageSize.B3;

            if (pdf_PageSize == "B4")
                return PdfPageSize.B4;

            if (pdf_PageSize == "B5")
                return PdfPageSize.B5;
            
            if (pdf_PageSize == "ArchA")
                return PdfPageSize.ArchA;
            
            if (pdf_PageSize == "ArchB")
                return PdfPageSize.ArchB;

            if (pdf_PageSize == "ArchC")
                return PdfPageSize.ArchC;

            if (pdf_PageSize == "ArchD")
                return PdfPageSize.ArchD;

            if (pdf_PageSize == "ArchE")
                return PdfPageSize.ArchE;

            if (pdf_PageSize == "Flsa")
                return PdfPageSize.Flsa;

            if (pdf_PageSize == "HalfLetter")
                return PdfPageSize.HalfLetter;

            if (pdf_PageSize == "Ledger")
                return PdfPageSize.Ledger;

            if (pdf_PageSize == "Legal")
                return PdfPageSize.Legal;

            if (pdf_PageSize == "Letter")
                return PdfPageSize.Letter;

            if (pdf_PageSize == "Letter11x17")
                return PdfPageSize.Letter11x17;

            return PdfPageSize.A4;
        }

        /// <summary>
        /// Raises the event only when at least one handler is attached. The name passed must match
        /// the property name exactly for WPF bindings to refresh.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Every setter raises this after updating its field, so handlers read the new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
