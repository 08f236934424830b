/*
 * Builds one combined file from an ordered list of files and writes it beside the folder that
 * holds the first file, named after that folder. Merge converts each Word or text entry to a PDF
 * through Converter and keeps list order. It then either keeps the sources' own bookmarks under
 * one new root, or makes one bookmark per source, optionally padding with blank A4 pages so that
 * each source starts on an odd page. Temporary PDFs are deleted afterwards unless the caller asks
 * to keep them. Compose instead copies the first Word file and appends the others as imported
 * chunks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using iText.Kernel.Pdf;
using iText.Kernel.Utils;
using iText.Kernel.Pdf.Action;
using iText.Kernel.Pdf.Navigation;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using static DocumentFormat.OpenXml.Wordprocessing.AltChunk;

namespace orange
{
    internal class Merger
    {
        /// <summary>
        /// Merge passes this only the paths that Converter returned, never the caller's own input
        /// list.
        /// </summary>
        private static void Clean(List<string> filePaths)
        {
            foreach (string f in filePaths)
            {
                File.Delete(f);
            }
        }
        /// <summary>
        /// Returns, in input order, the paths that need conversion before merging. A path ending in
        /// .pdf, or with no extension, is left out, and a path listed twice comes back twice.
        /// </summary>
        private static List<string> FilterConvertExt(List<string> filePaths)
        {
            // The match ignores case, so ".DOCX" or ".TXT" is converted too.
            HashSet<string> extSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".docx", ".doc", ".txt" };
            List<string> convertFilePaths = new List<string>();
            foreach (string filePath in filePaths)
            {
                string fileExt = Path.GetExtension(filePath);
                if (extSet.Contains(fileExt))
                {
                    convertFilePaths.Add(filePath);
                }
            }
            return convertFilePaths;
        }

        /// <summary>
        /// Appends every page of each source in list order through PdfMerger, whose two true
        /// arguments ask it to carry over tagging and the sources' bookmarks. With addEvenPage, a
        /// source with an odd page count gets one blank A4 page after it, so with 3-page and 4-page
        /// sources the second one starts on page 5.
        /// </summary>
        private static void MergePdfsWithBookmark(List<string> InFiles, string OutFile, bool addEvenPage)
        {
            PdfWriter writer = new PdfWriter(OutFile);
            PdfDocument pdfDoc = new PdfDocument(writer);
            pdfDoc.InitializeOutlines();
            PdfMerger merger = new PdfMerger(pdfDoc, true, true);
            List<PdfOutline> firstLevelOutlines = new List<PdfOutline>();

            InFiles.ForEach(delegate (string srcFile)
            {
                // Each reader is closed right after its pages are merged, so only one source is
                // open at a time.
                PdfDocument reader = new PdfDocument(new PdfReader(srcFile));
                int sourcePageCount = reader.GetNumberOfPages();
                merger.Merge(reader, 1, sourcePageCount);
                reader.Close();
                if ((sourcePageCount % 2 == 1) & addEvenPage)
                {
                    pdfDoc.AddNewPage(iText.Kernel.Geom.PageSize.A4);
                }
            });

            //获取目录树
            PdfOutline tempRootOutline = pdfDoc.GetOutlines(false);
            // 复制目录树第一级目录的节点
            firstLevelOutlines.AddRange(tempRootOutline.GetAllChildren());
            // 清空目录树
            tempRootOutline.GetAllChildren().Clear();
            //添加根目录
            string rootFileName = Path.GetFileNameWithoutExtension(OutFile);
            // The merged bookmarks are saved, cleared and re-added under a single new top entry
            // titled with the output file name, so each source's top-level bookmarks end up one
            // level lower.
            PdfOutline rootOutline = tempRootOutline.AddOutline(rootFileName);

            //将第一级目录节点重新添加目录树
            foreach (PdfOutline outline in firstLevelOutlines)
            {
                rootOutline.AddOutline(outline);
            }

            //给目录挂上链接
            PdfExplicitDestination dest = PdfExplicitDestination.CreateFit(pdfDoc.GetFirstPage());
            // A fresh GUID makes a destination name that is unlikely to clash with names the
            // sources brought in. The root bookmark jumps to page 1 through that name.
            String destName = System.Guid.NewGuid().ToString();
            pdfDoc.AddNamedDestination(destName, dest.GetPdfObject());
            rootOutline.AddAction(PdfAction.CreateGoTo(new PdfStringDestination(destName)));

            //最后一页结束前再加一张空白页
            if ((pdfDoc.GetNumberOfPages() % 2 == 1) & addEvenPage)
            {
                pdfDoc.AddNewPage(iText.Kernel.Geom.PageSize.A4);
            }

            pdfDoc.Close();
        }
        /// <summary>
        /// In spite of its name this also writes bookmarks, but not the sources' own. Pages are
        /// copied one at a time, and each source gets a single bookmark, titled with its file name,
        /// under a root titled with the output name.
        /// </summary>
        private static void MergePdfsWithoutBookmark(List<string> InFiles, string OutFile, bool addEvenPage)
        {

            PdfWriter writer = new PdfWriter(OutFile);
            PdfDocument pdfDoc = new PdfDocument(writer);
            pdfDoc.InitializeOutlines();

            //获取目录树
            PdfOutline tempRootOutline = pdfDoc.GetOutlines(true);

            //添加根目录
            string rootFileName = Path.GetFileNameWithoutExtension(OutFile);
            PdfOutline rootOutline = tempRootOutline.AddOutline(rootFileName);

            // Counts the pages already in the output, blank padding included, so pageCounter + 1
            // is the first page of the source being copied. For example, after a 3-page source and
            // its blank page the counter is 4, and the next source's bookmark points to page 5.
            int pageCounter = 0;
            foreach (string srcFile in InFiles)
            {
                string srcFileName = Path.GetFileNameWithoutExtension(srcFile);
                PdfDocument reader = new PdfDocument(new PdfReader(srcFile));
                int sourcePageCount = reader.GetNumberOfPages();

                for (int i = 1; i < sourcePageCount + 1; i++)
                {
                    PdfPage page = reader.GetPage(i);
                    // The page keeps its rotation, so a page turned to show upright stays upright.
                    PdfPage newPage = page.CopyTo(pdfDoc);
                    pdfDoc.AddPage(newPage);
                }
                //给目录添加跳转链接
                PdfExplicitDestination dest = PdfExplicitDestination.CreateFit(pdfDoc.GetPage(pageCounter + 1));
                String destName = System.Guid.NewGuid().ToString();
                pdfDoc.AddNamedDestination(destName, dest.GetPdfObject());
                PdfOutline secondLevelOutline = rootOutline.AddOutline(srcFileName);
                secondLevelOutline.AddAction(PdfAction.CreateGoTo(new PdfStringDestination(destName)));


                pageCounter += sourcePageCount;
                reader.Close();
                //添加空白页，不添加目录
                if ((sourcePageCount % 2 == 1) & addEvenPage)
                {
                    pdfDoc.AddNewPage(iText.Kernel.Geom.PageSize.A4);
                    pageCounter += 1;
                }
            }
            // The root bookmark is linked to page 1 only after all pages exist, using the same
            // GUID-named destination scheme as the per-file entries.
            PdfExplicitDestination dest_all = PdfExplicitDestination.CreateFit(pdfDoc.GetFirstPage());
            String destName_all = System.Guid.NewGuid().ToString();
            pdfDoc.AddNamedDestination(destName_all, dest_all.GetPdfObject());
            rootOutline.AddAction(PdfAction.CreateGoTo(new PdfStringDestination(destName_all)));

            //最后一页结束前再加一张空白页
            if ((pdfDoc.GetNumberOfPages() % 2 == 1) & addEvenPage)
            {
                pdfDoc.AddNewPage(pageCounter, iText.Kernel.Geom.PageSize.A4);
            }


            pdfDoc.Close();
        }
        /// <summary>
        /// Puts the output in the parent of the input's folder, named after that folder: for
        /// C:\a\b\x.docx and "pdf" it returns C:\a\b.pdf. For a file directly in a drive root the
        /// parent is null, and Path.Combine throws.
        /// </summary>
        private static string GetDstFilePath(string filepath, string ext)
        {
            string pardir = Path.GetDirectoryName(Path.GetDirectoryName(filepath));
            string dirname = Path.GetFileName(Path.GetDirectoryName(filepath));
            return Path.Combine(pardir, dirname + "." + ext);
        }
        /// <summary>
        /// fileList must hold at least one path, since the output name comes from fileList[0].
        /// Conversion works on a copy, so the caller's list keeps its original paths. Each
        /// converted entry is swapped in place for its PDF, which keeps the merge order.
        /// </summary>
        public static string Merge(List<string> fileList, bool keepBookmark, bool addEvenPage, bool keepTmpPdf)
        {
            string dstPath = GetDstFilePath(fileList[0], "pdf");
            List<string> pdfFilePaths = new List<string>(fileList.ToArray());
            List<string> convertFiles = FilterConvertExt(pdfFilePaths);
            List<string> tmpPdfs = new List<string>();
            foreach (string convertedFile in convertFiles)
            {
                // FindIndex returns the first match that has not yet been replaced by its PDF
                // path, so a path listed twice is converted twice and each result fills its own
                // slot.
                int idx = pdfFilePaths.FindIndex(f => f == convertedFile);
                string tmpPdf = Converter.Convert(convertedFile, ConvertType.ToPdf);
                pdfFilePaths[idx] = tmpPdf;
                tmpPdfs.Add(tmpPdf);
            }
            if (keepBookmark)
            {
                MergePdfsWithBookmark(pdfFilePaths, dstPath, addEvenPage);
            }
            else
            {
                MergePdfsWithoutBookmark(pdfFilePaths, dstPath, addEvenPage);
            }
            // Cleanup runs only after the merge returns; if merging throws, the temporary PDFs
            // stay on disk.
            if (!keepTmpPdf)
            {
                Clean(tmpPdfs);
            }
            return dstPath;
        }
        /// <summary>
        /// Copies the first file to the output path, overwriting any file there, then appends every
        /// other file as an altChunk with ids acID1, acID2 and so on in list order, saving after
        /// each one. With one source the result is a plain copy; an empty array throws on
        /// sourceFiles[0].
        /// </summary>
        public static string Compose(string[] sourceFiles)
        {
            string altChunkIdPrefix = "acID";
            int i = 1;
            string altChunkId = altChunkIdPrefix + i.ToString();
            string dstFile = GetDstFilePath(sourceFiles[0], "docx");
            File.Copy(sourceFiles[0], dstFile, true);
            List<string> leftFiles = sourceFiles.ToList();
            leftFiles.RemoveAt(0);

            using (WordprocessingDocument mainDocument = WordprocessingDocument.Open(dstFile, true))
            {
                MainDocumentPart mainPart = mainDocument.MainDocumentPart;
                DocumentFormat.OpenXml.Wordprocessing.Document document = mainPart.Document;
                foreach (string file in leftFiles)
                {
                    AlternativeFormatImportPartType partType = AlternativeFormatImportPartType.WordprocessingML;
                    // Each import part needs its own relationship id, which the AltChunk element
                    // below refers to, and the counter gives each appended file a distinct one.
                    AlternativeFormatImportPart chunk = mainPart.AddAlternativeFormatImportPart(partType, altChunkId);

                    using (FileStream fileStream = new FileStream(file, FileMode.Open))
                        chunk.FeedData(fileStream);

                    DocumentFormat.OpenXml.Wordprocessing.AltChunk altChunk = new DocumentFormat.OpenXml.Wordprocessing.AltChunk();
                    altChunk.Id = altChunkId;
                    // Chunks go at the end of the body in list order, after the base file's content
                    // and before its final section properties.
                    document.Body.InsertBefore(altChunk, document.Body.GetFirstChild<SectionProperties>());
                    document.Save();
                    i += 1;
                    altChunkId = altChunkIdPrefix + i.ToString();
                }
            }

            return dstFile;
        }
    }
}
