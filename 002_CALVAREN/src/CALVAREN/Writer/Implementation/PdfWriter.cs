/*
 * Draws the PDF row by row with a vertical cursor and the current page's graphics, both held in
 * fields. NewPage must run before any drawing, because it creates the graphics, and WriteRow calls
 * it again when a row would cross the bottom margin. Each cell is cut to its column width by Fit.
 * The static constructor installs a font resolver that serves font data bundled with the PDF
 * library.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAREN.Definition.Structures.UI;
using CALVAREN.Writer.Helper;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace CALVAREN.Writer.Implementation
{
    /// <summary>
    /// Documents the chosen fields of a master file as a PDF: one section per sheet (the master
    /// file, then the selected or mandatory related master files and flexi groups, as in the CSV
    /// template), listing each required or selected visible field with its table field, type,
    /// mandatory mode and description.
    /// </summary>
    internal sealed class PdfWriter : IPdfWriter
    {
        /// <summary>
        /// Points on every side: left offset, starting y, bottom break line, and, doubled, the
        /// width taken off the last column.
        /// </summary>
        private const double Margin = 40;
        /// <summary>
        /// Left edges of the five columns, measured from the margin; the last column reaches the
        /// right margin.
        /// </summary>
        private static readonly double[] Columns = { 0, 130, 240, 300, 380 };

        private PdfDocument _document;
        private XGraphics _graphics;
        /// <summary>
        /// Distance in points from the top of the current page; advanced by WriteLine and WriteRow,
        /// and reset by NewPage.
        /// </summary>
        private double _y;

        static PdfWriter()
        {
            // Runs once per type, before first use, and keeps any resolver the application has
            // already installed.
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new PackagedFontResolver();
            }
        }

        public byte[] GeneratePdf(IUiMasterFile masterFile)
        {
            using (_document = new PdfDocument())
            {
                _document.Info.Title = masterFile.DisplayName;
                // Creates the first page's graphics, which stay null until this call.
                NewPage();

                var title = string.IsNullOrEmpty(masterFile.Attribute)
                    ? masterFile.DisplayName
                    : masterFile.DisplayName + " (" + masterFile.Attribute + ")";
                WriteLine(title, new XFont(PackagedFontResolver.Family, 16, XFontStyleEx.Bold), 0, 26);

                WriteSheet(masterFile.DisplayName, masterFile.Fields);

                foreach (var relatedMasterFile in masterFile.RelatedMasterFiles.Where(x => x.Mandatory || x.IsSelected))
                {
                    WriteSheet(relatedMasterFile.DisplayName, relatedMasterFile.Fields);
                }

                foreach (var flexiGroup in masterFile.FlexiGroups.Where(x => x.Mandatory || x.IsSelected))
                {
                    WriteSheet(flexiGroup.DisplayName, flexiGroup.Fields);
                }

                // Closes the last page's graphics before saving, so its drawing is written into
                // the page.
                _graphics.Dispose();

                using (var stream = new MemoryStream())
                {
                    // Passing false keeps the stream open, so ToArray can read it afterwards.
                    _document.Save(stream, false);
                    return stream.ToArray();
                }
            }
        }

        private void WriteSheet(string name, IEnumerable<IUiField> fields)
        {
            var bold = new XFont(PackagedFontResolver.Family, 9, XFontStyleEx.Bold);
            var regular = new XFont(PackagedFontResolver.Family, 9, XFontStyleEx.Regular);

            // An 8-point gap, an 18-point heading and a bold header row before each field list.
            _y += 8;
            WriteLine(name, new XFont(PackagedFontResolver.Family, 12, XFontStyleEx.Bold), 0, 18);
            WriteRow(bold, "Field", "Table field", "Type", "Mandatory", "Description");

            foreach (var field in WriterHelper.GetActiveFields(fields))
            {
                // A null display name falls back to the field name; an empty one does not.
                WriteRow(regular, field.DisplayName ?? field.FieldName, field.DatabaseName, field.Type,
                    field.Mandatory.ToString(), field.Description);
            }
        }

        private void WriteRow(XFont font, params string[] cells)
        {
            // For example, on an 842-point page a row at 790 ends at 804, which is past 802, so a
            // new page is started first.
            if (_y + 14 > _document.Pages[_document.PageCount - 1].Height.Point - Margin)
            {
                NewPage();
            }

            for (var i = 0; i < cells.Length; i++)
            {
                // For example, the first column is 130 - 0 - 4 = 126 points wide; on a 595-point
                // page the last one is 595 - 80 - 380 - 4 = 131.
                var width = (i + 1 < Columns.Length ? Columns[i + 1] : _document.Pages[0].Width.Point - 2 * Margin) - Columns[i] - 4;
                _graphics.DrawString(Fit(cells[i] ?? string.Empty, font, width), font, XBrushes.Black,
                    new XPoint(Margin + Columns[i], _y + font.Size));
            }

            // Every row takes 14 points, whatever its font size.
            _y += 14;
        }

        private void WriteLine(string text, XFont font, double x, double height)
        {
            // Never starts a new page, unlike WriteRow.
            _graphics.DrawString(text ?? string.Empty, font, XBrushes.Black, new XPoint(Margin + x, _y + font.Size));
            _y += height;
        }

        /// <summary>Cuts a cell's text to its column, ending it with "..." when cut.</summary>
        private string Fit(string text, XFont font, double width)
        {
            if (_graphics.MeasureString(text, font).Width <= width)
            {
                return text;
            }

            // Drops one character at a time until the text plus "..." fits; when nothing fits,
            // only "..." is returned.
            while (text.Length > 0 && _graphics.MeasureString(text + "...", font).Width > width)
            {
                text = text.Substring(0, text.Length - 1);
            }

            return text + "...";
        }

        private void NewPage()
        {
            // Null on the first call; otherwise the previous page's graphics are closed before the
            // next page's are opened.
            _graphics?.Dispose();
            _graphics = XGraphics.FromPdfPage(_document.AddPage());
            _y = Margin;
        }

        /// <summary>
        /// The fonts come with the PDF package itself, so the writer needs no fonts installed on
        /// the server.
        /// </summary>
        private sealed class PackagedFontResolver : IFontResolver
        {
            public const string Family = "Segoe WP";

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // The requested family and italic flag are ignored, and only bold chooses the
                // face.
                return new FontResolverInfo(isBold ? "SegoeWPBold" : "SegoeWP");
            }

            public byte[] GetFont(string faceName)
            {
                // Any face name other than "SegoeWPBold" gets the regular font data.
                return faceName == "SegoeWPBold"
                    ? PdfSharp.WPFonts.FontDataHelper.SegoeWPBold
                    : PdfSharp.WPFonts.FontDataHelper.SegoeWP;
            }
        }
    }
}
