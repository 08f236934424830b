/*
 * Runs the orange jobs end to end on real files. Each test builds its inputs in a fresh temporary
 * folder using PdfSharp or OpenXML. It then clicks a MainForm button or calls a static job such as
 * Pagenumber, Merger, Toc or Converter, and checks what was written. Results are read back with
 * PdfSharp, OpenXML and ClosedXML, or by running the poppler tools pdftohtml, pdftotext and
 * pdfinfo through Run, so those tools must be on the path. Generated pages are blank and differ
 * only in width, so Widths shows page order and inserted pages. The last test reads /sys/class/net
 * and therefore needs Linux.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf.IO;
using orange.forms;
using W = DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace orange.Tests {
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own random dir and no
    /// files are shared between tests.
    /// </summary>
    public class JobsTests {
        // Inputs go in base/parts, so merged outputs land at base/parts.pdf or base/parts.docx.
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "orange-" + Guid.NewGuid(), "parts")).FullName;

        // Blank pages whose widths tell them apart.
        string Pdf(string name, params int[] widths) {
            // Each width adds one page, so the page count equals the number of widths; the page
            // height is left at its default.
            PdfSharp.Pdf.PdfDocument doc = new();
            foreach (int width in widths) {
                doc.AddPage().Width = XUnit.FromPoint(width);
            }
            string path = Path.Combine(dir, name);
            // Names may include a subfolder, as in "x/x1.pdf", so that folder is created first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            doc.Save(path);
            return path;
        }

        // Page page is shown a quarter turn clockwise.
        static void Rotate(string pdf, int page) {
            using PdfSharp.Pdf.PdfDocument doc = PdfReader.Open(pdf);
            // The page argument is 1-based. Only the display rotation changes, so Widths still
            // reports the unrotated width, as the merge test relies on.
            doc.Pages[page - 1].Rotate = 90;
            doc.Save(pdf);
        }

        string File(string name, string text) {
            string path = Path.Combine(dir, name);
            // Inside this class the name File refers to this method, so the IO class needs its
            // full name.
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        static int[] Widths(string pdf) {
            using PdfSharp.Pdf.PdfDocument doc = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
            // Import mode only reads. Widths are rounded to whole points so they can be compared
            // as exact integers.
            return doc.Pages.Cast<PdfSharp.Pdf.PdfPage>().Select(p => (int)Math.Round(p.Width.Point)).ToArray();
        }

        static string Run(string program, string arguments) {
            using Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // All output is read before waiting, because a full pipe would block the child while
            // WaitForExit blocks the test.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }

        // The bookmarks as poppler reads them: "depth title page", depth first.
        static List<string> Bookmarks(string pdf) {
            List<string> items = new();
            // Depth starts at -1 so the outermost <outline> gives 0. For example, "<outline><item
            // page=\"1\">parts</item><outline><item page=\"1\">a</item>" yields "0 parts 1" and
            // then "1 a 1".
            int depth = -1;
            foreach (Match m in Regex.Matches(Run("pdftohtml", "-xml -i -stdout \"" + pdf + "\""), "<outline>|</outline>|<item page=\"(\\d+)\">([^<]*)</item>")) {
                if (m.Value == "<outline>") depth++;
                else if (m.Value == "</outline>") depth--;
                else items.Add(depth + " " + m.Groups[2].Value + " " + m.Groups[1].Value);
            }
            return items;
        }

        /// <summary>
        /// With -f and -l equal, only that one page is extracted, and "-" sends the text to stdout.
        /// </summary>
        static string Text(string pdf, int page) => Run("pdftotext", $"-raw -f {page} -l {page} \"{pdf}\" -");

        [Fact]
        public void MainWindowStampsPageNumbersThroughItsButton() {
            // Two pages make the Total style print "1/2" and "2/2".
            string pdf = Pdf("a.pdf", 595, 595);
            using MainForm form = new();
            form.Show();
            form.fileList.Items.Add(pdf);
            form.pagenumberStyle.SelectedItem = PagenumberStyle.Total;
            ((Button)form.Controls.Find("添加页码", true)[0]).PerformClick();
            string result = form.output.Lines[0];
            // The stamped copy is written beside the input, and its path is the first output line.
            Assert.Equal(Path.Combine(dir, "添加页码_a_总数_页脚正中.pdf"), result);
            Assert.Contains("1/2", Text(result, 1));
            Assert.Contains("2/2", Text(result, 2));
        }

        [Fact]
        public void MainWindowShowsTheMessageOfAFailedJob() {
            using MainForm form = new();
            form.Show();
            // This file is never created, so the job must fail; the test only needs the failure
            // message, naming the file, to appear in the output box.
            form.fileList.Items.Add(Path.Combine(dir, "missing.pdf"));
            ((Button)form.Controls.Find("生成目录", true)[0]).PerformClick();
            Assert.Contains("missing.pdf", form.output.Text);
        }

        [Fact]
        public void PageNumbersChangeSidesBetweenOddAndEvenPagesAsShown() {
            string pdf = Pdf("a.pdf", 595, 595, 595);
            // Rotating page 3 checks that the number is placed by the orientation as displayed,
            // not by the stored page box.
            Rotate(pdf, 3);
            string result = Pagenumber.Add(pdf, PagenumberPos.PageMargin, PagenumberStyle.Decoration);
            Assert.Equal(Path.Combine(dir, "添加页码_a_横线装饰_页中部边上.pdf"), result);
            // -bbox lists every word with its box, which the loop below parses.
            string words = Run("pdftotext", "-bbox \"" + result + "\" -");
            Assert.Contains("— 1 —", Text(result, 1));
            // The number sits 30 pt in from the right edge on odd pages and from the left on even ones, halfway down;
            // page 3 is shown turned to 842 by 595.
            foreach (Match m in Regex.Matches(words, "xMin=\"([\\d.]+)\" yMin=\"([\\d.]+)\" xMax=\"([\\d.]+)\" yMax=\"([\\d.]+)\">([123])<")) {
                // Box centres are compared with a tolerance of ±10 pt. Page 1 gives 565 = 595 − 30
                // and 421 = 842 / 2. Page 3 is odd and displayed 842 wide, giving 812 = 842 − 30
                // and 297.5 = 595 / 2.
                double x = (double.Parse(m.Groups[1].Value) + double.Parse(m.Groups[3].Value)) / 2;
                double y = (double.Parse(m.Groups[2].Value) + double.Parse(m.Groups[4].Value)) / 2;
                double[] expected = m.Groups[5].Value switch { "1" => new[] { 565, 421.0 }, "2" => new[] { 30, 421.0 }, _ => new[] { 812, 297.5 } };
                Assert.InRange(x, expected[0] - 10, expected[0] + 10);
                Assert.InRange(y, expected[1] - 10, expected[1] + 10);
            }
            // The loop passes trivially with no matches, so this count ensures that all three
            // numbers were found and no others.
            Assert.Equal(3, Regex.Matches(words, ">[123]<").Count);
        }

        [Fact]
        public void MergeWithBookmarksKeepsTheSourcesBookmarksAndPadsOddParts() {
            // x and y are first merged on their own with every flag off; their results then become
            // the two inputs of the final merge.
            string x = Merger.Merge(new() { Pdf("x/x1.pdf", 301) }, false, false, false);
            string y = Merger.Merge(new() { Pdf("y/y1.pdf", 311, 312), Pdf("y/y2.pdf", 313) }, false, false, false);
            string merged = Merger.Merge(new() { x, y }, true, true, false);
            Assert.Equal(dir + ".pdf", merged);
            // x has one page and y has three, so each gets a 595-wide page appended to reach an
            // even count.
            Assert.Equal(new[] { 301, 595, 311, 312, 313, 595 }, Widths(merged));
            // The root bookmark is the folder name. Each part's own bookmarks are nested one level
            // deeper. y starts at page 3 because of the page added after x, and y2 starts at page
            // 5 because y1 has two pages.
            Assert.Equal(new[] { "0 parts 1", "1 x 1", "2 x1 1", "1 y 3", "2 y1 3", "2 y2 5" }, Bookmarks(merged));
        }

        [Fact]
        public void MergeWithoutBookmarksGivesEachFileOneBookmarkCountingPadPagesAndKeepsRotation() {
            string b = Pdf("b.pdf", 302, 303);
            Rotate(b, 2);
            // a has one page, so an added page pushes b to start at page 3.
            string merged = Merger.Merge(new() { Pdf("a.pdf", 301), b }, false, true, false);
            Assert.Equal(new[] { 301, 595, 302, 303 }, Widths(merged));
            // The rotated second page of b lands at page 4 and keeps its 90° rotation.
            Assert.Contains("Page    4 rot:   90", Run("pdfinfo", $"-f 4 -l 4 \"{merged}\""));
            Assert.Equal(new[] { "0 parts 1", "1 a 1", "1 b 3" }, Bookmarks(merged));
        }

        [Fact]
        public void TxtTableOfContentsListsEveryBookmarkWithItsPage() {
            string merged = Merger.Merge(new() { Pdf("a.pdf", 301), Pdf("b.pdf", 302) }, false, true, false);
            string toc = Toc.Generate(merged, TocFormat.Txt);
            // The merged PDF is base/parts.pdf, so the list is written into base, beside it.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(dir), "目录_parts.txt"), toc);
            // Depth is dropped: every bookmark becomes one line of title, tab and page.
            Assert.Equal(new[] { "parts\t1", "a\t1", "b\t3" }, System.IO.File.ReadAllLines(toc));
            // A PDF with no bookmarks gives an empty file rather than an error.
            Assert.Empty(System.IO.File.ReadAllLines(Toc.Generate(Pdf("plain.pdf", 301), TocFormat.Txt)));
        }

        [Fact]
        public void ConvertWritesTheTextInTheNewFormatBesideTheSource() {
            string txt = File("a.txt", "Hello orange 你好");
            string docx = Converter.Convert(txt, ConvertType.ToDocx);
            Assert.Equal(Path.Combine(dir, "a.docx"), docx);
            // With the text file gone, the later conversions can only read from the docx.
            System.IO.File.Delete(txt);
            using (WordprocessingDocument doc = WordprocessingDocument.Open(docx, false)) {
                Assert.Contains("Hello orange 你好", doc.MainDocumentPart.Document.Body.InnerText);
            }
            Assert.Contains("Hello orange 你好", Text(Converter.Convert(docx, ConvertType.ToPdf), 1));
            Assert.Contains("Hello orange 你好", System.IO.File.ReadAllText(Converter.Convert(docx, ConvertType.ToTxt)));
        }

        [Fact]
        public void MergeConvertsWordAndTextFilesInListOrderAndDeletesTheTemporaryPdfs() {
            string docx = Converter.Convert(File("1.txt", "first part"), ConvertType.ToDocx);
            System.IO.File.Delete(Path.Combine(dir, "1.txt"));
            // The upper-case ".TXT" checks that extensions are matched regardless of case.
            string merged = Merger.Merge(new() { docx, File("2.TXT", "second part"), Pdf("3.pdf", 301) }, true, false, false);
            Assert.Contains("first part", Text(merged, 1));
            Assert.Contains("second part", Text(merged, 2));
            // The PDF's page is third, so here each converted file took exactly one page.
            Assert.Equal(301, Widths(merged)[2]);
            // The intermediate PDFs named after the sources must be removed once the merge is
            // done.
            Assert.False(System.IO.File.Exists(Path.Combine(dir, "1.pdf")) || System.IO.File.Exists(Path.Combine(dir, "2.pdf")));
        }

        string Docx(string name, string text) {
            string path = Path.Combine(dir, name);
            using WordprocessingDocument doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document);
            // Disposing the document at the end of the method saves it.
            doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text(text)))));
            return path;
        }

        [Fact]
        public void ComposeKeepsTheFirstBodyAndAddsTheOthersAsAltChunksInOrder() {
            string composed = Merger.Compose(new[] { Docx("a.docx", "first"), Docx("b.docx", "second"), Docx("c.docx", "third") });
            Assert.Equal(dir + ".docx", composed);
            using WordprocessingDocument doc = WordprocessingDocument.Open(composed, false);
            MainDocumentPart main = doc.MainDocumentPart;
            // The first document's body stays inline as its only paragraph.
            Assert.Equal("first", main.Document.Body.Elements<W.Paragraph>().Single().InnerText);
            IEnumerable<string> chunks = main.Document.Body.Elements<W.AltChunk>().Select(chunk => {
                using WordprocessingDocument part = WordprocessingDocument.Open(main.GetPartById(chunk.Id).GetStream(), false);
                return chunk.Id + " " + part.MainDocumentPart.Document.Body.InnerText;
            });
            // Select is lazy, so the chunks are read here while doc is still open. The ids are
            // numbered from 1 in list order.
            Assert.Equal(new[] { "acID1 second", "acID2 third" }, chunks);
        }

        [Fact]
        public void DocxTableOfContentsHasTheTitleEntriesDotLeaderTabAndMargins() {
            string merged = Merger.Merge(new() { Pdf("a.pdf", 301), Pdf("b.pdf", 302) }, false, false, false);
            using WordprocessingDocument doc = WordprocessingDocument.Open(Toc.Generate(merged, TocFormat.Docx), false);
            W.Body body = doc.MainDocumentPart.Document.Body;
            // Tab characters are turned into "\t". b is on page 2 because no pages were added in
            // this merge.
            Assert.Equal(new[] { "目  录", "parts\t1", "a\t1", "b\t2" },
                body.Elements<W.Paragraph>().Select(p => string.Concat(p.Descendants().Select(e => e is W.TabChar ? "\t" : e is W.Text t ? t.Text : ""))));
            // The entries use a single tab stop with a dot leader.
            W.TabStop tab = body.Elements<W.Paragraph>().Last().ParagraphProperties.Tabs.Elements<W.TabStop>().Single();
            Assert.Equal((8277, W.TabStopLeaderCharValues.Dot), (tab.Position.Value, tab.Leader.Value));
            W.PageMargin margin = body.Descendants<W.PageMargin>().Single();
            Assert.Equal((2098, 1984, 1587u, 1474u), (margin.Top.Value, margin.Bottom.Value, margin.Left.Value, margin.Right.Value));
        }

        [Fact]
        public void XlsxTableOfContentsSplitsSerialNumbersAndDrawsBorders() {
            // One name starts with a serial "1." and both contain version dots, which must not be
            // taken as serials.
            string merged = Merger.Merge(new() { Pdf("资料/1.合同 v2.0.pdf", 301), Pdf("资料/附件 v1.5.pdf", 302) }, false, false, false);
            using XLWorkbook book = new(Toc.Generate(merged, TocFormat.Xlsx));
            IXLWorksheet sheet = book.Worksheets.First();
            Assert.True(sheet.Range("A1:C1").IsMerged());
            Assert.Equal("资料目录", sheet.Cell(1, 1).GetString());
            string Row(int row) => string.Join("|", Enumerable.Range(1, 3).Select(c => sheet.Cell(row, c).Value.ToString()));
            // Rows 2–5 hold the header, then the folder row with no serial, then the two entries.
            // Only the leading "1." is split into the serial column.
            Assert.Equal(new[] { "序号|资料名称|页码", "|资料|1", "1|合同 v2.0|1", "|附件 v1.5|2" }, Enumerable.Range(2, 4).Select(Row));
            // The split serial is stored as a number, not text.
            Assert.Equal(XLDataType.Number, sheet.Cell(4, 1).DataType);
            // Row 5, column C is the last cell of the table, so a thin bottom border here shows
            // the border covers the whole table.
            Assert.Equal(XLBorderStyleValues.Thin, sheet.Cell(5, 3).Style.Border.BottomBorder);
        }

        [Fact]
        public void SystemManagementReadsThisMachinesMacAndCpu() {
            SystemManagement machine = new();
            // The expected MACs come from sysfs, without loopback, trimmed and upper-cased;
            // macAddr must use the same colon-separated format to match.
            IEnumerable<string> macs = Directory.GetDirectories("/sys/class/net").Where(d => Path.GetFileName(d) != "lo")
                .Select(d => System.IO.File.ReadAllText(Path.Combine(d, "address")).Trim().ToUpperInvariant());
            Assert.Contains(machine.macAddr, macs);
            // The CPU id is checked only for being non-empty.
            Assert.NotEqual("", machine.cpuId);
        }
    }
}
