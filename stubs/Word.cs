// Stand-in for Microsoft Word's interop (Microsoft.Office.Interop.Word; there is no Word and no COM
// here): only the members that orange calls. A document made by Documents.Add() keeps Word's text
// model and is saved as .docx with the Open XML SDK; a document opened from a file is saved as PDF,
// DOCX or TXT by LibreOffice (soffice --headless --convert-to).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word {
    public enum WdSaveFormat { wdFormatText = 2, wdFormatXMLDocument = 12, wdFormatPDF = 17 }
    public enum WdTabAlignment { wdAlignTabLeft = 0 }
    public enum WdTabLeader { wdTabLeaderDots = 1 }

    public class Application {
        public Documents Documents { get; } = new Documents();
        // The selection lies in the active document.
        public Selection Selection => new Selection { document = Documents.active };
        public float CentimetersToPoints(float Centimeters) => Centimeters * 72f / 2.54f;
        public void Quit() { }
    }

    public class ApplicationClass : Application { }

    public class Documents {
        internal Document active;
        public Document Add() => active = new Document();
        public Document Open(object FileName) => active = new Document { path = (string)FileName };
    }

    public class Document {
        internal string path;
        internal List<string> paragraphs = new() { "" };
        internal ParagraphFormat format = new();
        public PageSetup PageSetup { get; } = new PageSetup();
        public Paragraphs Paragraphs => new Paragraphs { document = this };

        public void SaveAs2(object FileName, object FileFormat = null) {
            if (path == null) {
                // A document made by Add is written as .docx whatever FileFormat says, while Word
                // saves in the format passed.
                WriteDocx((string)FileName);
            } else {
                Convert((string)FileName, (WdSaveFormat)FileFormat);
            }
        }

        public void Close() { }

        void Convert(string fileName, WdSaveFormat fileFormat) {
            string filter = fileFormat switch {
                WdSaveFormat.wdFormatPDF => "pdf",
                WdSaveFormat.wdFormatXMLDocument => "docx",
                _ => "txt:Text (encoded):UTF8"
            };
            // LibreOffice writes into an empty folder, so the source is never overwritten.
            string outDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            using (Process soffice = Process.Start(new ProcessStartInfo("soffice",
                $"--headless --convert-to \"{filter}\" --outdir \"{outDir}\" \"{path}\"") { UseShellExecute = false })) {
                soffice.WaitForExit();
            }
            // When soffice writes nothing, this copy throws FileNotFoundException, while Word
            // reports a failed save with a COMException.
            File.Copy(Path.Combine(outDir, Path.GetFileNameWithoutExtension(path) + Path.GetExtension(fileName)), fileName, true);
            Directory.Delete(outDir, true);
        }

        static int Twips(float points) => (int)Math.Round(points * 20);

        void WriteDocx(string fileName) {
            using WordprocessingDocument package = WordprocessingDocument.Create(fileName, WordprocessingDocumentType.Document);
            W.Body body = new();
            foreach (string text in paragraphs) {
                W.Run run = new();
                string[] parts = text.Split('\t');
                for (int i = 0; i < parts.Length; i++) {
                    if (i > 0) run.Append(new W.TabChar());
                    run.Append(new W.Text(parts[i]) { Space = SpaceProcessingModeValues.Preserve });
                }
                body.Append(new W.Paragraph(new W.ParagraphProperties(
                    new W.Tabs(format.TabStops.stops.Select(stop => new W.TabStop {
                        Val = W.TabStopValues.Left,
                        Leader = stop.Value == WdTabLeader.wdTabLeaderDots ? W.TabStopLeaderCharValues.Dot : W.TabStopLeaderCharValues.None,
                        Position = Twips(stop.Key)
                    })),
                    new W.WordWrap { Val = format.WordWrap != 0 },
                    new W.SpacingBetweenLines { BeforeAutoSpacing = format.SpaceBeforeAuto != 0, AfterAutoSpacing = format.SpaceAfterAuto != 0 },
                    new W.Indentation {
                        Left = Twips(format.LeftIndent).ToString(),
                        FirstLine = Twips(format.FirstLineIndent).ToString(),
                        FirstLineChars = (int)(format.CharacterUnitFirstLineIndent * 100)
                    }), run));
            }
            body.Append(new W.SectionProperties(new W.PageMargin {
                Top = Twips(PageSetup.TopMargin),
                Bottom = Twips(PageSetup.BottomMargin),
                Left = (uint)Twips(PageSetup.LeftMargin),
                Right = (uint)Twips(PageSetup.RightMargin)
            }));
            package.AddMainDocumentPart().Document = new W.Document(body);
        }
    }

    public class PageSetup {
        /// <summary>
        /// Margins start at 0 in this stub, while a document Word adds takes its template's
        /// margins.
        /// </summary>
        public float TopMargin { get; set; }
        public float BottomMargin { get; set; }
        public float LeftMargin { get; set; }
        public float RightMargin { get; set; }
    }

    public class Paragraphs {
        internal Document document;
        public Paragraph Last => new Paragraph { Range = new Range { document = document } };
    }

    public class Paragraph {
        public Range Range { get; internal set; }
    }

    // The range of the last paragraph: its text ends with the paragraph mark "\r", and each "\r"
    // in a new text starts a new paragraph.
    public class Range {
        internal Document document;
        public string Text {
            get => document.paragraphs.Last() + "\r";
            set {
                document.paragraphs.RemoveAt(document.paragraphs.Count - 1);
                document.paragraphs.AddRange(value.Split('\r'));
            }
        }
    }

    // Only whole-story selections are made, so the paragraph format is the document's.
    public class Selection {
        internal Document document;
        public ParagraphFormat ParagraphFormat => document.format;
        public void WholeStory() { }
    }

    public class ParagraphFormat {
        public int SpaceBeforeAuto { get; set; }
        public int SpaceAfterAuto { get; set; }
        public float LeftIndent { get; set; }
        public float FirstLineIndent { get; set; }
        public float CharacterUnitFirstLineIndent { get; set; }
        public int WordWrap { get; set; } = -1;
        public TabStops TabStops { get; } = new TabStops();
    }

    public class TabStops {
        internal SortedDictionary<float, WdTabLeader> stops = new();
        public void ClearAll() => stops.Clear();
        /// <summary>
        /// Alignment is ignored and every stop is written left-aligned, while Word sets the
        /// WdTabAlignment passed.
        /// </summary>
        public void Add(float Position, object Alignment, object Leader) => stops[Position] = (WdTabLeader)Leader;
    }
}
