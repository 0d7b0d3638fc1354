// Stand-in for iText 7 form filling (iText.Kernel.Pdf, iText.Forms): handed on to PdfSharpCore.
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.AcroForms;
using PdfSharpCore.Pdf.Advanced;
using PdfSharpCore.Pdf.IO;
using Doc = PdfSharpCore.Pdf.PdfDocument;

namespace iText.Kernel.Pdf
{
    public class PdfReader(string path) { internal string Path = path; }

    public class PdfWriter(string path) { internal string Path = path; }

    public class PdfDocument(PdfReader reader, PdfWriter writer)
    {
        internal Doc Doc = PdfSharpCore.Pdf.IO.PdfReader.Open(reader.Path, PdfDocumentOpenMode.Modify);

        public void Close() => Doc.Save(writer.Path);
    }
}

namespace iText.Forms.Fields
{
    public class PdfFormField(PdfAcroField field)
    {
        public PdfFormField SetValue(string value)
        {
            field.Elements.SetString("/V", value);
            return this;
        }
    }
}

namespace iText.Forms
{
    using iText.Forms.Fields;
    using iText.Kernel.Pdf;

    public class PdfAcroForm
    {
        Doc doc;

        /// <summary>
        /// createIfMissing is ignored here. For a PDF without a form, GetField gives null and
        /// SetGenerateAppearance does nothing. iText would create an empty form instead.
        /// </summary>
        public static PdfAcroForm GetAcroForm(PdfDocument document, bool createIfMissing) => new() { doc = document.Doc };

        public void SetGenerateAppearance(bool generate) => doc.AcroForm?.Elements.SetBoolean("/NeedAppearances", generate);

        public PdfFormField GetField(string name) => doc.AcroForm?.Fields[name] is { } f ? new PdfFormField(f) : null;

        /// <summary>Draws each widget's value into the page content, then removes the widgets and the form.</summary>
        public void FlattenFields()
        {
            var font = new XFont("Arial", 10, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.WinAnsi));
            foreach (var page in doc.Pages)
            {
                using (var gfx = XGraphics.FromPdfPage(page))
                    foreach (var item in (IEnumerable<PdfItem>)page.Elements.GetArray("/Annots")?.Elements ?? [])
                    {
                        var w = (PdfDictionary)((PdfReference)item).Value;
                        var r = w.Elements.GetRectangle("/Rect");
                        gfx.DrawString(w.Elements.GetString("/V"), font, XBrushes.Black,
                            new XRect(r.X1 + 2, page.Height - r.Y2, r.Width, r.Height), XStringFormats.CenterLeft);
                    }
                page.Elements.Remove("/Annots");
            }
            doc.Internals.Catalog.Elements.Remove("/AcroForm");
        }
    }
}
