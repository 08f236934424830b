/*
 * Stamps a page number onto every page of a PDF and writes the result as a new file beside the
 * source. Add maps the position and style choices to objects and picks a font. AddPagenumber then
 * asks the position object for a box and an anchor point on each page, paints the box white and
 * draws the style's text centred on the anchor.
 */
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System.IO;
using iText.Kernel.Colors;

namespace orange
{
    internal class Pagenumber
    {
        /// <summary>
        /// Collection and Total get Courier; Normal, Decoration and any other value get
        /// Times-Roman. Both are standard PDF fonts created by name.
        /// </summary>
        private static PdfFont GetFont(PagenumberStyle pagenumberStyle)
        {
            PdfFont font;
            switch (pagenumberStyle)
            {
                case PagenumberStyle.Normal:
                    font = PdfFontFactory.CreateFont("Times-Roman");
                    break;
                case PagenumberStyle.Collection:
                    font = PdfFontFactory.CreateFont("Courier");
                    break;
                case PagenumberStyle.Total:
                    font = PdfFontFactory.CreateFont("Courier");
                    break;
                case PagenumberStyle.Decoration:
                    font = PdfFontFactory.CreateFont("Times-Roman");
                    break;
                default:
                    font = PdfFontFactory.CreateFont("Times-Roman");
                    break;
            }
            return font;
        }
        /// <summary>
        /// The output goes in the source's folder. For example, report.pdf with style name S and
        /// position name P becomes 添加页码_report_S_P.pdf, so running again with the same choices
        /// writes to the same path.
        /// </summary>
        private static string GetTargetFilePath(string srcFile, pagenumber.IPagenumberPos pagenumberPos, pagenumber.IPagenumberStyle pagenumberStyle)
        {
            string dir = System.IO.Path.GetDirectoryName(srcFile);
            string name = System.IO.Path.GetFileNameWithoutExtension(srcFile);
            return System.IO.Path.Combine(dir, "添加页码_" + name + "_" + pagenumberStyle.GetName() + "_" + pagenumberPos.GetName() + ".pdf");
        }
        /// <summary>
        /// Hides whatever lies under the number's box. It must run before DrawNumber, which paints
        /// on top.
        /// </summary>
        private static void DrawWhiteBackground(PdfCanvas canvas, pagenumber.Rec rec)
        {
            canvas.SetFillColor(ColorConstants.WHITE);
            canvas.Rectangle(rec.x, rec.y, rec.width, rec.height);
            canvas.Fill();
        }
        /// <summary>
        /// Draws the style's text at size 18, centred both ways on (x, y) with no rotation.
        /// currentPage tells the Document which page the text goes on.
        /// </summary>
        private static void DrawNumber(PdfCanvas canvas, int currentPage, int totalPage, Document doc, PdfFont font,
            float x, float y, pagenumber.IPagenumberStyle pagenumberStyle)
        {
            canvas.SetFillColor(ColorConstants.BLACK);
            doc.ShowTextAligned(new Paragraph(pagenumberStyle.GetPagenumberString(currentPage, totalPage))
                .SetFont(font).SetFontSize(18), x, y, currentPage, TextAlignment.CENTER, VerticalAlignment.MIDDLE, 0);
        }
        /// <summary>
        /// Opening with both a reader and a writer keeps the existing content and adds only the new
        /// marks to dstFile. The total page count is also passed to the style.
        /// </summary>
        private static string AddPagenumber(string srcFile, pagenumber.IPagenumberPos pagenumberPos,
            pagenumber.IPagenumberStyle pagenumberStyle, float margin, PdfFont font)
        {
            string dstFile = GetTargetFilePath(srcFile, pagenumberPos, pagenumberStyle);
            PdfDocument readerPdfDoc = new PdfDocument(
                new PdfReader(srcFile), new PdfWriter(dstFile)
            );
            Document document = new Document(readerPdfDoc);
            int totalNumPages = readerPdfDoc.GetNumberOfPages();
            for (var pageIndex = 1; pageIndex <= totalNumPages; pageIndex++)
            {
                PdfPage page = document.GetPdfDocument().GetPage(pageIndex);
                // Taken with rotation, so a 595 by 842 page shown sideways gives 842 by 595, and
                // the position object works in those terms.
                Rectangle pageSize = page.GetPageSizeWithRotation();
                float pageWidth = pageSize.GetWidth();
                float pageHeight = pageSize.GetHeight();
                // Drawing then follows the page's rotation, in the coordinates of the page as shown.
                page.SetIgnorePageRotationForContent(true);
                var rec = pagenumberPos.GetPos(pageIndex, pageWidth, pageHeight, margin);
                PdfCanvas canvas = new PdfCanvas(page);
                DrawWhiteBackground(canvas, rec);
                DrawNumber(canvas, pageIndex, totalNumPages, document, font, rec.pointX, rec.pointY, pagenumberStyle);
            }
            // Closing the Document closes the PDF and finishes writing dstFile.
            document.Close();
            return dstFile;
        }

        /// <summary>
        /// Unknown position or style values fall back to FooterCenter and Normal, and GetFont's
        /// fallback of Times-Roman matches Normal. margin goes to the position object unchanged.
        /// </summary>
        public static string Add(string srcFile, PagenumberPos pos, PagenumberStyle style, float margin = 30)
        {
            pagenumber.IPagenumberPos pagenumberPos;
            switch (pos)
            {
                case PagenumberPos.FooterCenter:
                    pagenumberPos = new pagenumber.FooterCenter();
                    break;
                case PagenumberPos.FooterCorner:
                    pagenumberPos = new pagenumber.FooterCorner();
                    break;
                case PagenumberPos.PageMargin:
                    pagenumberPos = new pagenumber.PageMargin();
                    break;
                case PagenumberPos.HeaderCenter:
                    pagenumberPos = new pagenumber.HeaderCenter();
                    break;
                case PagenumberPos.HeaderCorner:
                    pagenumberPos = new pagenumber.HeaderCorner();
                    break;
                default:
                    pagenumberPos = new pagenumber.FooterCenter();
                    break;
            }

            pagenumber.IPagenumberStyle pagenumberStyle;
            switch (style)
            {
                case PagenumberStyle.Normal:
                    pagenumberStyle = new pagenumber.Normal();
                    break;
                case PagenumberStyle.Collection:
                    pagenumberStyle = new pagenumber.Collection();
                    break;
                case PagenumberStyle.Total:
                    pagenumberStyle = new pagenumber.Total();
                    break;
                case PagenumberStyle.Decoration:
                    pagenumberStyle = new pagenumber.Decoration();
                    break;
                default:
                    pagenumberStyle = new pagenumber.Normal();
                    break;
            }
            PdfFont font = GetFont(style);
            return AddPagenumber(srcFile, pagenumberPos, pagenumberStyle, margin, font);
        }

    }

}
