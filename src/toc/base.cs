/*
 * Walks a PDF's outline tree depth-first into a flat list of title and page entries, and builds
 * the output path beside the source file. ParseToc must run before BookmarkItems is read.
 */
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Action;
using System.Collections.Generic;
using System.IO;

namespace orange.toc {
    class BaseToc {
        private List<BookmarkItem> bookmarkItems;

        internal List<BookmarkItem> BookmarkItems { get => bookmarkItems; set => bookmarkItems = value; }

        public void ParseToc(string srcFile) {
            // A fresh list on each call keeps repeated parses from piling up entries.
            bookmarkItems = new();
            PdfReader pdfReader = new(srcFile);
            using PdfDocument pdfDoc = new(pdfReader);
            PdfOutline outline = pdfDoc.GetOutlines(false);
            // The named destinations let bookmarks that point to a name, not a page, be resolved.
            PdfNameTree dest = pdfDoc.GetCatalog().GetNameTree(PdfName.Dests);

            // A PDF without bookmarks has no outline tree and gives an empty list.
            if (outline != null) {
                GetBookmark(outline, dest.GetNames(), pdfDoc);
            }

            pdfDoc.Close();
        }

        void GetBookmark(PdfOutline outline, IDictionary<string, PdfObject> names, PdfDocument pdfDoc) {
            // The outline root has no destination, so it adds no entry, but its children are still
            // visited.
            if (outline.GetDestination() != null) {
                BookmarkItem bookmarkItem;
                bookmarkItem.title = outline.GetTitle();
                var pdfobj = outline.GetDestination().GetDestinationPage(names);
                // The page dictionary is turned into its 1-based page number and stored as text.
                bookmarkItem.page = pdfDoc.GetPageNumber(pdfDoc.GetPage((PdfDictionary)pdfobj)).ToString();
                bookmarkItems.Add(bookmarkItem);
            }
            // A parent is added before its children, so the list follows the bookmark order shown
            // in the PDF.
            foreach (PdfOutline child in outline.GetAllChildren()) {
                GetBookmark(child, names, pdfDoc);
            }
        }

        public static string GetTargetFilePath(string srcFile, TocFormat tocFormat) {
            var fileExtName = tocFormat switch {
                TocFormat.Docx => ".docx",
                TocFormat.Xlsx => ".xlsx",
                TocFormat.Txt => ".txt",
                _ => ".docx"
            };
            var directoryName = Path.GetDirectoryName(srcFile);
            var srcFileBaseName = Path.GetFileNameWithoutExtension(srcFile);
            // For example, C:\docs\report.pdf with Xlsx gives C:\docs\目录_report.xlsx.
            return Path.Combine(directoryName, "目录_" + srcFileBaseName + fileExtName);
        }
    }
}
