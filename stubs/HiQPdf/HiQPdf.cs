/*
 * STAND-IN for HiQPdf, the commercial HTML-to-PDF renderer, which no package registry serves here.
 * It is not that product: it holds only the members that the report window and PDF_SettingData
 * call. ConvertHtmlToFile writes a real PDF file: the text of the HTML (tags stripped, one line per
 * block or table row, cells split by "|", wrapped to the page) in Helvetica, on pages of the chosen
 * size, orientation and margins, with the header and footer layout objects (text, HTML text,
 * images, rectangles) drawn on every page.
 * Licence: this stand-in knows no valid serial number, so whatever SerialNumber holds, every page
 * is marked as an unlicensed evaluation copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace HiQPdf
{
    /// <summary>
    /// Converts HTML into a PDF by layout arithmetic rather than rendering. ConvertHtmlToFile reads
    /// the settings held in Document to find the body area between the margins, header and footer.
    /// It wraps the HtmlToLines text to a character count derived from an average glyph width, then
    /// splits it into pages with one line reserved for the mark. For each page a fresh PdfCanvas
    /// gathers content operators given in top-down coordinates and flips them to PDF's bottom-up
    /// ones, while the shared PdfFile collects the pages and stores each distinct Image once. Save
    /// then numbers the objects, writes them and builds the cross-reference table from their byte
    /// offsets.
    /// </summary>
    public enum PdfPageOrientation { Portrait, Landscape }

    public enum PdfStandard { Pdf }

    public enum PdfTextHAlign { Left, Center, Right }

    /// <summary>A page size in points (1/72 inch), portrait.</summary>
    public class PdfPageSize
    {
        public float Width { get; private set; }
        public float Height { get; private set; }

        public PdfPageSize(float width, float height) { Width = width; Height = height; }

        private static PdfPageSize Mm(float w, float h) { return new PdfPageSize(w * 72f / 25.4f, h * 72f / 25.4f); }
        private static PdfPageSize Inch(float w, float h) { return new PdfPageSize(w * 72f, h * 72f); }

        public static readonly PdfPageSize A0 = Mm(841, 1189), A1 = Mm(594, 841), A2 = Mm(420, 594), A3 = Mm(297, 420),
            A4 = Mm(210, 297), A5 = Mm(148, 210), A6 = Mm(105, 148), A7 = Mm(74, 105), A8 = Mm(52, 74), A9 = Mm(37, 52),
            A10 = Mm(26, 37), B0 = Mm(1000, 1414), B1 = Mm(707, 1000), B2 = Mm(500, 707), B3 = Mm(353, 500),
            B4 = Mm(250, 353), B5 = Mm(176, 250), ArchA = Inch(9, 12), ArchB = Inch(12, 18), ArchC = Inch(18, 24),
            ArchD = Inch(24, 36), ArchE = Inch(36, 48), Flsa = Inch(8.5f, 13), HalfLetter = Inch(5.5f, 8.5f),
            Ledger = Inch(17, 11), Legal = Inch(8.5f, 14), Letter = Inch(8.5f, 11), Letter11x17 = Inch(11, 17);
    }

    public class PdfMargins
    {
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }

        public PdfMargins(float left, float right, float top, float bottom)
        {
            Left = left; Right = right; Top = top; Bottom = bottom;
        }
    }

    public class PdfSecurity
    {
        public string OpenPassword { get; set; }
        public bool AllowPrinting { get; set; } = true;
    }

    public class PdfLineStyle
    {
        public float LineWidth { get; set; } = 1f;
    }

    /// <summary>An object laid out in a header or footer; X and Y are points from the box's top-left corner.</summary>
    public abstract class PdfLayoutObject
    {
        protected float X, Y;
        public Color ForeColor { get; set; } = Color.Black;

        internal abstract void Draw(PdfCanvas canvas, float boxX, float boxY, float boxWidth);
    }

    public class PdfText : PdfLayoutObject
    {
        private readonly string text;
        private readonly float size;
        public PdfTextHAlign HorizontalAlign { get; set; }
        public bool EmbedSystemFont { get; set; }

        public PdfText(float x, float y, string text, Font font)
        {
            X = x; Y = y; this.text = text; size = (font != null) ? font.SizeInPoints : 10f;
        }

        internal override void Draw(PdfCanvas canvas, float boxX, float boxY, float boxWidth)
        {
            string s = canvas.ReplacePageTags(text);
            float x = boxX + X;
            if (HorizontalAlign == PdfTextHAlign.Center) x = boxX + (boxWidth - PdfCanvas.TextWidth(s, size)) / 2;
            else if (HorizontalAlign == PdfTextHAlign.Right) x = boxX + boxWidth - X - PdfCanvas.TextWidth(s, size);
            canvas.Text(x, boxY + Y, size, s, ForeColor);
        }
    }

    public class PdfHtml : PdfLayoutObject
    {
        private readonly string html;
        public bool FitDestHeight { get; set; }
        public bool FontEmbedding { get; set; }

        /// <summary>
        /// Unlike the real PdfHtml, which renders the HTML fragment, this stub prints only its text
        /// lines at a fixed 12 points and ignores baseUrl.
        /// </summary>
        public PdfHtml(float x, float y, string html, string baseUrl)
        {
            X = x; Y = y; this.html = html;
        }

        internal override void Draw(PdfCanvas canvas, float boxX, float boxY, float boxWidth)
        {
            float y = boxY + Y;
            foreach (string line in PdfCanvas.HtmlToLines(html))
            {
                canvas.Text(boxX + X, y, 12f, canvas.ReplacePageTags(line), ForeColor);
                y += 14f;
            }
        }
    }

    public class PdfImage : PdfLayoutObject
    {
        internal readonly Image Picture;
        private readonly float width, height;

        public PdfImage(RectangleF destRect, bool keepAspectRatio, Image image)
        {
            X = destRect.X; Y = destRect.Y; Picture = image; width = destRect.Width; height = destRect.Height;
            if (keepAspectRatio && image != null && image.Width > 0 && image.Height > 0)
                height = Math.Min(height, width * image.Height / image.Width);
        }

        public PdfImage(float x, float y, float width, Image image)
        {
            X = x; Y = y; Picture = image; this.width = width;
            height = (image != null && image.Width > 0) ? width * image.Height / image.Width : width;
        }

        internal override void Draw(PdfCanvas canvas, float boxX, float boxY, float boxWidth)
        {
            if (Picture != null) canvas.Image(this, boxX + X, boxY + Y, width, height);
        }
    }

    public class PdfRectangle : PdfLayoutObject
    {
        private readonly float width, height;
        public PdfLineStyle LineStyle { get; private set; } = new PdfLineStyle();

        public PdfRectangle(float x, float y, float width, float height)
        {
            X = x; Y = y; this.width = width; this.height = height;
        }

        internal override void Draw(PdfCanvas canvas, float boxX, float boxY, float boxWidth)
        {
            canvas.Rectangle(boxX + X, boxY + Y, width, height, LineStyle.LineWidth, ForeColor, false);
        }
    }

    /// <summary>The page header or footer: a box of Height points across the page inside the margins.</summary>
    public class PdfHeaderFooter
    {
        internal readonly List<PdfLayoutObject> Objects = new List<PdfLayoutObject>();
        public bool Enabled { get; set; }
        public float Height { get; set; } = 50f;
        public Color BackgroundColor { get; set; } = Color.White;

        public void Layout(PdfLayoutObject layoutObject) { Objects.Add(layoutObject); }

        internal void Draw(PdfCanvas canvas, float x, float y, float width)
        {
            canvas.Rectangle(x, y, width, Height, 0, BackgroundColor, true);
            foreach (PdfLayoutObject obj in Objects) obj.Draw(canvas, x, y, width);
        }
    }

    public class PdfDocumentControl
    {
        public PdfPageSize PageSize { get; set; } = PdfPageSize.A4;
        public PdfPageOrientation PageOrientation { get; set; }
        public PdfStandard PdfStandard { get; set; }
        public PdfMargins Margins { get; set; } = new PdfMargins(0, 0, 0, 0);
        public bool FontEmbedding { get; set; }
        /// <summary>
        /// The stub never reads Security, so the output gets no open password or printing
        /// restriction, unlike HiQPdf, which applies these settings.
        /// </summary>
        public PdfSecurity Security { get; private set; } = new PdfSecurity();
        public PdfHeaderFooter Header { get; private set; } = new PdfHeaderFooter();
        public PdfHeaderFooter Footer { get; private set; } = new PdfHeaderFooter();
    }

    public class HtmlToPdf
    {
        private const string EvaluationMark = "Unlicensed evaluation copy - HiQPdf stand-in, no valid serial number";
        private const float BodyFontSize = 10f, LineHeight = 12f, Gap = 5f;

        public string SerialNumber { get; set; }
        public PdfDocumentControl Document { get; private set; } = new PdfDocumentControl();

        /// <summary>
        /// The real HiQPdf lays out the HTML with its rendering engine, including styles and
        /// images, and resolves relative URLs against baseUrl; this stub keeps only the plain text
        /// and ignores baseUrl.
        /// </summary>
        public void ConvertHtmlToFile(string html, string baseUrl, string outputPdfFile)
        {
            PdfDocumentControl doc = Document;
            bool landscape = doc.PageOrientation == PdfPageOrientation.Landscape;
            float pageW = landscape ? doc.PageSize.Height : doc.PageSize.Width;
            float pageH = landscape ? doc.PageSize.Width : doc.PageSize.Height;
            float left = doc.Margins.Left, width = pageW - doc.Margins.Left - doc.Margins.Right;
            float bodyTop = doc.Margins.Top + (doc.Header.Enabled ? doc.Header.Height + Gap : 0);
            float bodyBottom = pageH - doc.Margins.Bottom - (doc.Footer.Enabled ? doc.Footer.Height + Gap : 0);

            // Wrap the text to the body width, then cut it into pages (one line kept for the mark).
            int maxChars = Math.Max(10, (int)(width / (BodyFontSize * PdfCanvas.AverageCharWidth)));
            List<string> lines = new List<string>();
            foreach (string line in PdfCanvas.HtmlToLines(html))
            {
                string rest = line;
                while (rest.Length > maxChars)
                {
                    int cut = rest.LastIndexOf(' ', maxChars);
                    if (cut <= 0) cut = maxChars;
                    lines.Add(rest.Substring(0, cut));
                    rest = rest.Substring(cut).TrimStart();
                }
                lines.Add(rest);
            }
            int linesPerPage = Math.Max(1, (int)((bodyBottom - bodyTop) / LineHeight) - 1);
            int pageCount = Math.Max(1, (lines.Count + linesPerPage - 1) / linesPerPage);

            PdfFile file = new PdfFile();
            for (int page = 0; page < pageCount; page++)
            {
                PdfCanvas canvas = new PdfCanvas(file, pageH, page + 1, pageCount);
                if (doc.Header.Enabled) doc.Header.Draw(canvas, left, doc.Margins.Top, width);
                if (doc.Footer.Enabled) doc.Footer.Draw(canvas, left, pageH - doc.Margins.Bottom - doc.Footer.Height, width);
                canvas.Text(left, bodyTop, 8f, EvaluationMark, Color.Red);
                for (int i = 0; i < linesPerPage && page * linesPerPage + i < lines.Count; i++)
                    canvas.Text(left, bodyTop + (i + 1) * LineHeight, BodyFontSize, lines[page * linesPerPage + i], Color.Black);
                file.AddPage(pageW, pageH, canvas.Content.ToString());
            }
            file.Save(outputPdfFile);
        }
    }

    /// <summary>Drawing operators of one page; callers give top-down coordinates.</summary>
    internal class PdfCanvas
    {
        internal const float AverageCharWidth = 0.55f;
        internal readonly StringBuilder Content = new StringBuilder();
        private readonly PdfFile file;
        private readonly float pageHeight;
        private readonly int pageNumber, pageCount;

        internal PdfCanvas(PdfFile file, float pageHeight, int pageNumber, int pageCount)
        {
            this.file = file; this.pageHeight = pageHeight; this.pageNumber = pageNumber; this.pageCount = pageCount;
        }

        internal static float TextWidth(string s, float size) { return s.Length * size * AverageCharWidth; }

        internal string ReplacePageTags(string s)
        {
            return s.Replace("{CrtPage}", pageNumber.ToString()).Replace("{PageCount}", pageCount.ToString());
        }

        internal void Text(float x, float top, float size, string s, Color color)
        {
            string escaped = Regex.Replace(s, @"[\\()]", @"\$0");
            Content.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 {0:0.##} Tf {1} rg {2:0.##} {3:0.##} Td ({4}) Tj ET\n",
                size, Rgb(color), x, pageHeight - top - size, escaped);
        }

        internal void Rectangle(float x, float top, float w, float h, float lineWidth, Color color, bool fill)
        {
            Content.AppendFormat(CultureInfo.InvariantCulture, fill ? "{0} rg {2:0.##} {3:0.##} {4:0.##} {5:0.##} re f\n"
                : "{0} RG {1:0.##} w {2:0.##} {3:0.##} {4:0.##} {5:0.##} re S\n", Rgb(color), lineWidth, x, pageHeight - top - h, w, h);
        }

        internal void Image(PdfImage image, float x, float top, float w, float h)
        {
            Content.AppendFormat(CultureInfo.InvariantCulture, "q {0:0.##} 0 0 {1:0.##} {2:0.##} {3:0.##} cm /{4} Do Q\n",
                w, h, x, pageHeight - top - h, file.ImageName(image.Picture));
        }

        private static string Rgb(Color c)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###}", c.R / 255f, c.G / 255f, c.B / 255f);
        }

        /// <summary>The text of an HTML string: one entry per block or table row, cells split by "|".</summary>
        internal static List<string> HtmlToLines(string html)
        {
            RegexOptions opt = RegexOptions.IgnoreCase | RegexOptions.Singleline;
            string s = Regex.Replace(html ?? string.Empty, @"<(head|style|script)\b.*?</\1\s*>", string.Empty, opt);
            s = Regex.Replace(Regex.Replace(s, @"\s+", " "), @"</t[dh]\s*>", " | ", opt);
            s = Regex.Replace(s, @"<br\s*/?>|</(p|div|tr|h[1-6]|li|table|caption)\s*>", "\n", opt);
            s = WebUtility.HtmlDecode(Regex.Replace(s, "<[^>]*>", string.Empty));
            List<string> lines = new List<string>();
            foreach (string raw in s.Split('\n'))
            {
                string line = raw.Trim().TrimEnd('|').TrimEnd();
                if (line.Length > 0 || (lines.Count > 0 && lines[lines.Count - 1].Length > 0))
                    lines.Add(line);
            }
            return lines;
        }
    }

    /// <summary>The PDF objects: catalog, page tree, one Helvetica font, images, and pages with their content.</summary>
    internal class PdfFile
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly List<byte[]> images = new List<byte[]>();
        private readonly Dictionary<Image, string> imageNames = new Dictionary<Image, string>();
        private readonly List<KeyValuePair<string, string>> pages = new List<KeyValuePair<string, string>>();

        internal string ImageName(Image picture)
        {
            string name;
            if (imageNames.TryGetValue(picture, out name)) return name;
            using (Bitmap bmp = new Bitmap(picture))
            {
                MemoryStream rgb = new MemoryStream();
                for (int y = 0; y < bmp.Height; y++)
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        Color c = bmp.GetPixel(x, y);
                        rgb.WriteByte(c.R); rgb.WriteByte(c.G); rgb.WriteByte(c.B);
                    }
                images.Add(Stream(string.Format("/Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8",
                    bmp.Width, bmp.Height), rgb.ToArray()));
            }
            name = "Im" + images.Count;
            imageNames[picture] = name;
            return name;
        }

        internal void AddPage(float width, float height, string content)
        {
            pages.Add(new KeyValuePair<string, string>(string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1:0.##}", width, height), content));
        }

        private static byte[] Stream(string dict, byte[] data)
        {
            byte[] head = Latin1.GetBytes(string.Format("<< {0} /Length {1} >>\nstream\n", dict, data.Length));
            byte[] tail = Latin1.GetBytes("\nendstream");
            byte[] all = new byte[head.Length + data.Length + tail.Length];
            head.CopyTo(all, 0); data.CopyTo(all, head.Length); tail.CopyTo(all, head.Length + data.Length);
            return all;
        }

        internal void Save(string path)
        {
            // Objects: 1 catalog, 2 page tree, 3 font, then the images, then page and content per page.
            int firstPage = 4 + images.Count;
            StringBuilder xobjects = new StringBuilder(), kids = new StringBuilder();
            for (int i = 0; i < images.Count; i++) xobjects.AppendFormat("/Im{0} {1} 0 R ", i + 1, 4 + i);
            for (int i = 0; i < pages.Count; i++) kids.AppendFormat("{0} 0 R ", firstPage + 2 * i);

            List<byte[]> objects = new List<byte[]>();
            objects.Add(Latin1.GetBytes("<< /Type /Catalog /Pages 2 0 R >>"));
            objects.Add(Latin1.GetBytes(string.Format("<< /Type /Pages /Kids [{0}] /Count {1} >>", kids, pages.Count)));
            objects.Add(Latin1.GetBytes("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"));
            objects.AddRange(images);
            for (int i = 0; i < pages.Count; i++)
            {
                objects.Add(Latin1.GetBytes(string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0}] /Contents {1} 0 R " +
                    "/Resources << /Font << /F1 3 0 R >> /XObject << {2}>> >> >>", pages[i].Key, firstPage + 2 * i + 1, xobjects)));
                objects.Add(Stream(string.Empty, Latin1.GetBytes(pages[i].Value)));
            }

            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                List<long> offsets = new List<long>();
                Write(fs, "%PDF-1.4\n");
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(fs.Position);
                    Write(fs, string.Format("{0} 0 obj\n", i + 1));
                    fs.Write(objects[i], 0, objects[i].Length);
                    Write(fs, "\nendobj\n");
                }
                long xref = fs.Position;
                StringBuilder table = new StringBuilder(string.Format("xref\n0 {0}\n0000000000 65535 f \n", objects.Count + 1));
                foreach (long offset in offsets) table.AppendFormat("{0:D10} 00000 n \n", offset);
                table.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Count + 1, xref);
                Write(fs, table.ToString());
            }
        }

        private static void Write(Stream s, string text)
        {
            byte[] bytes = Latin1.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
        }
    }
}
