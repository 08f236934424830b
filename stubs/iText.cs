// Stand-in for iText 7 (itext7 is not served here): only the members that orange calls, keeping
// iText's conventions (pages count from 1, origin bottom-left), doing the work over PDFsharp 6.
using System.Collections.Generic;
using System.IO;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Action;
using iText.Kernel.Pdf.Navigation;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using S = PdfSharp.Pdf;

namespace iText.Kernel.Pdf {
    public class PdfReader {
        internal string path;
        /// <summary>
        /// Nothing is opened until a PdfDocument is made from this reader, while iText's reader
        /// opens the file in its constructor.
        /// </summary>
        public PdfReader(string path) { this.path = path; }
    }

    public class PdfWriter {
        internal string path;
        /// <summary>
        /// The path is only stored, and the file is written at PdfDocument.Close, while iText's
        /// writer opens the file at once, so a bad path fails later here.
        /// </summary>
        public PdfWriter(string path) { this.path = path; }
    }

    public class PdfObject {
        internal S.PdfItem item;
        internal PdfObject(S.PdfItem item) { this.item = item; }
    }

    public class PdfDictionary : PdfObject {
        internal PdfDictionary(S.PdfDictionary dict) : base(dict) { }
    }

    public class PdfName {
        internal string name;
        public static readonly PdfName Dests = new PdfName { name = "/Dests" };
    }

    public class PdfDocument : System.IDisposable {
        internal S.PdfDocument pdf;
        PdfWriter writer;
        PdfOutline outlines;
        readonly SortedDictionary<string, S.PdfItem> newNames = new(System.StringComparer.Ordinal);
        readonly Dictionary<S.PdfPage, XGraphics> graphics = new();
        // Pages whose drawing follows their rotation.
        internal readonly HashSet<S.PdfPage> upright = new();
        bool closed;

        public PdfDocument(PdfWriter writer) {
            pdf = new S.PdfDocument();
            this.writer = writer;
        }
        public PdfDocument(PdfReader reader) {
            pdf = S.IO.PdfReader.Open(reader.path, S.IO.PdfDocumentOpenMode.Import);
        }
        public PdfDocument(PdfReader reader, PdfWriter writer) {
            pdf = S.IO.PdfReader.Open(reader.path, S.IO.PdfDocumentOpenMode.Modify);
            this.writer = writer;
        }

        public int GetNumberOfPages() => pdf.PageCount;
        public PdfPage GetPage(int pageNum) => new PdfPage(pdf.Pages[pageNum - 1], this);
        public PdfPage GetFirstPage() => GetPage(1);
        public PdfPage GetPage(PdfDictionary pageDictionary) => GetPage(IndexOf(pageDictionary.item) + 1);
        public int GetPageNumber(PdfPage page) => IndexOf(page.page) + 1;

        internal int IndexOf(S.PdfItem pageDictionary) {
            for (int i = 0; i < pdf.PageCount; i++) {
                if (pdf.Pages[i].Reference == ((S.PdfDictionary)pageDictionary).Reference) {
                    return i;
                }
            }
            return -1;
        }

        public PdfPage AddNewPage(PageSize pageSize) => AddNewPage(pdf.PageCount + 1, pageSize);
        // The new page gets number index; the pages from there on move back by one.
        public PdfPage AddNewPage(int index, PageSize pageSize) {
            S.PdfPage page = pdf.Pages.Insert(index - 1);
            page.Width = XUnit.FromPoint(pageSize.GetWidth());
            page.Height = XUnit.FromPoint(pageSize.GetHeight());
            return new PdfPage(page, this);
        }
        // A page of another document is copied in here.
        public PdfPage AddPage(PdfPage page) => new PdfPage(pdf.Pages.Add(page.page), this);

        public void InitializeOutlines() => GetOutlines(false);
        // A document that is only read and has no outline tree gives null.
        public PdfOutline GetOutlines(bool updateOutlines) {
            S.PdfDictionary root = pdf.Internals.Catalog.Elements.GetDictionary("/Outlines");
            // updateOutlines is not read: the tree is built once and cached, whereas iText
            // rebuilds it when the flag is true.
            return root == null && writer == null ? null : outlines ??= ReadOutline(root);
        }

        static PdfOutline ReadOutline(S.PdfDictionary dict) {
            PdfOutline outline = new(dict?.Elements.GetString("/Title"));
            if (dict != null) {
                outline.dest = dict.Elements.GetValue("/Dest");
                outline.action = dict.Elements.GetDictionary("/A");
                for (var child = dict.Elements.GetDictionary("/First"); child != null; child = child.Elements.GetDictionary("/Next")) {
                    outline.children.Add(ReadOutline(child));
                }
            }
            return outline;
        }

        public PdfCatalog GetCatalog() => new PdfCatalog { document = this };
        public void AddNamedDestination(string key, PdfObject value) => newNames[key] = value.item;

        internal XGraphics Graphics(S.PdfPage page) {
            if (!graphics.TryGetValue(page, out XGraphics g)) {
                graphics[page] = g = XGraphics.FromPdfPage(page, XGraphicsPdfPageOptions.Append);
            }
            return g;
        }

        public void Dispose() => Close();
        public void Close() {
            if (closed) return;
            closed = true;
            foreach (XGraphics g in graphics.Values) {
                g.Dispose();
            }
            if (writer != null) {
                S.PdfDictionary catalog = pdf.Internals.Catalog;
                if (outlines != null && outlines.children.Count > 0) {
                    S.PdfDictionary root = NewObject();
                    root.Elements["/Type"] = new S.PdfName("/Outlines");
                    WriteOutlines(outlines, root);
                    catalog.Elements["/Outlines"] = root.Reference;
                    catalog.Elements["/PageMode"] = new S.PdfName("/UseOutlines");
                }
                if (newNames.Count > 0) {
                    S.PdfArray names = new(pdf);
                    foreach (var pair in newNames) {
                        names.Elements.Add(new S.PdfString(pair.Key));
                        names.Elements.Add(pair.Value);
                    }
                    S.PdfDictionary dests = new(pdf), nameDictionary = new(pdf);
                    dests.Elements["/Names"] = names;
                    nameDictionary.Elements["/Dests"] = dests;
                    // The catalog's /Names is replaced by one holding only the destinations added
                    // here, so names already in a modified file are dropped, while iText adds new
                    // names to the existing tree.
                    catalog.Elements["/Names"] = nameDictionary;
                }
                pdf.Save(writer.path);
            }
            pdf.Dispose();
        }

        S.PdfDictionary NewObject() {
            S.PdfDictionary dict = new(pdf);
            pdf.Internals.AddObject(dict);
            return dict;
        }

        // Writes the children of outline under dict and returns how many items lie below it.
        int WriteOutlines(PdfOutline outline, S.PdfDictionary dict) {
            int count = 0;
            S.PdfDictionary previous = null;
            foreach (PdfOutline child in outline.children) {
                S.PdfDictionary item = NewObject();
                item.Elements["/Title"] = new S.PdfString(child.title, S.PdfStringEncoding.Unicode);
                item.Elements["/Parent"] = dict.Reference;
                if (child.dest != null) item.Elements["/Dest"] = child.dest;
                if (child.action != null) item.Elements["/A"] = child.action;
                if (previous == null) {
                    dict.Elements["/First"] = item.Reference;
                } else {
                    previous.Elements["/Next"] = item.Reference;
                    item.Elements["/Prev"] = previous.Reference;
                }
                dict.Elements["/Last"] = item.Reference;
                previous = item;
                count += 1 + WriteOutlines(child, item);
            }
            if (count > 0) dict.Elements["/Count"] = new S.PdfInteger(count);
            return count;
        }
    }

    public class PdfPage {
        internal S.PdfPage page;
        PdfDocument document;
        internal PdfPage(S.PdfPage page, PdfDocument document) {
            this.page = page;
            this.document = document;
        }

        // The copy is made when the target document adds the page.
        public PdfPage CopyTo(PdfDocument toDocument) => new PdfPage(page, toDocument);
        public Rectangle GetPageSizeWithRotation() {
            S.PdfRectangle box = page.MediaBox;
            return page.Rotate % 180 == 0 ? new Rectangle((float)box.Width, (float)box.Height) : new Rectangle((float)box.Height, (float)box.Width);
        }
        internal XGraphics Graphics() => document.Graphics(page);
        // Turns later drawing with the page, so coordinates are those of the page as shown.
        public PdfPage SetIgnorePageRotationForContent(bool ignorePageRotationForContent) {
            int rotation = (page.Rotate % 360 + 360) % 360;
            // Setting the flag back to false does not undo a turn already made, while in iText it
            // is a flag that can be cleared again.
            if (ignorePageRotationForContent && rotation != 0 && document.upright.Add(page)) {
                XGraphics g = Graphics();
                g.TranslateTransform(rotation >= 180 ? page.MediaBox.Width : 0, rotation <= 180 ? page.MediaBox.Height : 0);
                g.RotateTransform(-rotation);
            }
            return this;
        }
        // The height that iText's y is measured up from, in XGraphics' top-down space.
        internal double Height() => document.upright.Contains(page) ? GetPageSizeWithRotation().GetHeight() : Graphics().PageSize.Height;
    }

    public class PdfOutline {
        internal string title;
        internal S.PdfItem dest;
        internal S.PdfDictionary action;
        internal List<PdfOutline> children = new();
        internal PdfOutline(string title) { this.title = title; }

        public string GetTitle() => title;
        public IList<PdfOutline> GetAllChildren() => children;
        public PdfOutline AddOutline(string title) {
            PdfOutline outline = new(title);
            children.Add(outline);
            return outline;
        }
        public PdfOutline AddOutline(PdfOutline outline) {
            PdfOutline copy = AddOutline(outline.title);
            copy.dest = outline.dest;
            copy.action = outline.action;
            foreach (PdfOutline child in outline.children) {
                copy.AddOutline(child);
            }
            return copy;
        }
        public void AddAction(PdfAction action) => this.action = action.dict;
        public PdfDestination GetDestination() {
            // A GoTo action's /D is used when /Dest is missing, while iText's getDestination reads
            // /Dest only.
            S.PdfItem target = dest ?? (action?.Elements.GetName("/S") == "/GoTo" ? action.Elements.GetValue("/D") : null);
            return target == null ? null : new PdfDestination(target);
        }
    }

    public class PdfCatalog {
        internal PdfDocument document;
        public PdfNameTree GetNameTree(PdfName treeType) => new PdfNameTree { document = document, type = treeType.name };
    }

    public class PdfNameTree {
        internal PdfDocument document;
        internal string type;

        public IDictionary<string, PdfObject> GetNames() {
            Dictionary<string, PdfObject> names = new();
            // Names added by AddNamedDestination are not listed here before the file is saved,
            // while iText's tree lists them at once.
            Collect(document.pdf.Internals.Catalog.Elements.GetDictionary("/Names")?.Elements.GetDictionary(type), names);
            return names;
        }

        static void Collect(S.PdfDictionary node, Dictionary<string, PdfObject> names) {
            if (node == null) return;
            S.PdfArray pairs = node.Elements.GetArray("/Names");
            for (int i = 0; pairs != null && i + 1 < pairs.Elements.Count; i += 2) {
                names[pairs.Elements.GetString(i)] = new PdfObject(pairs.Elements.GetObject(i + 1));
            }
            S.PdfArray kids = node.Elements.GetArray("/Kids");
            for (int i = 0; kids != null && i < kids.Elements.Count; i++) {
                Collect(kids.Elements.GetDictionary(i), names);
            }
        }
    }
}

namespace iText.Kernel.Pdf.Navigation {
    public class PdfDestination {
        internal S.PdfItem item;
        internal PdfDestination(S.PdfItem item) { this.item = item; }

        public PdfObject GetPdfObject() => new PdfObject(item);
        // An explicit destination names its page; a named one is looked up in names first.
        public PdfObject GetDestinationPage(IDictionary<string, PdfObject> names) {
            S.PdfItem target = item;
            if (target is S.PdfString or S.PdfName) {
                string key = target is S.PdfName name ? name.Value.Substring(1) : ((S.PdfString)target).Value;
                target = names.TryGetValue(key, out PdfObject named) ? named.item : null;
            }
            if (target is S.PdfDictionary dict) target = dict.Elements.GetValue("/D");
            return target is S.PdfArray array && array.Elements.GetDictionary(0) is S.PdfDictionary page ? new PdfDictionary(page) : null;
        }
    }

    public class PdfExplicitDestination : PdfDestination {
        PdfExplicitDestination(S.PdfItem item) : base(item) { }
        public static PdfExplicitDestination CreateFit(PdfPage page) =>
            new(new S.PdfArray(page.page.Owner, page.page.Reference, new S.PdfName("/Fit")));
    }

    public class PdfStringDestination : PdfDestination {
        public PdfStringDestination(string @string) : base(new S.PdfString(@string)) { }
    }
}

namespace iText.Kernel.Pdf.Action {
    public class PdfAction {
        internal S.PdfDictionary dict = new();
        public static PdfAction CreateGoTo(PdfDestination destination) {
            PdfAction action = new();
            action.dict.Elements["/S"] = new S.PdfName("/GoTo");
            action.dict.Elements["/D"] = destination.item;
            return action;
        }
    }
}

namespace iText.Kernel.Utils {
    public class PdfMerger {
        PdfDocument document;
        bool mergeOutlines;
        /// <summary>
        /// mergeTags is not kept, so no structure tree is copied even when it is true, unlike
        /// iText.
        /// </summary>
        public PdfMerger(PdfDocument pdfDocument, bool mergeTags, bool mergeOutlines) {
            document = pdfDocument;
            this.mergeOutlines = mergeOutlines;
        }

        // Copies pages fromPage to toPage and, with outlines, the source's bookmarks leading to the copies.
        public PdfMerger Merge(PdfDocument from, int fromPage, int toPage) {
            Dictionary<int, PdfPage> copies = new();
            for (int i = fromPage; i <= toPage; i++) {
                copies[i] = document.AddPage(from.GetPage(i));
            }
            if (mergeOutlines) {
                IDictionary<string, PdfObject> names = from.GetCatalog().GetNameTree(PdfName.Dests).GetNames();
                foreach (PdfOutline outline in from.GetOutlines(false)?.children ?? new()) {
                    document.GetOutlines(false).children.Add(Copy(outline, from, names, copies));
                }
            }
            return this;
        }

        static PdfOutline Copy(PdfOutline outline, PdfDocument from, IDictionary<string, PdfObject> names, Dictionary<int, PdfPage> copies) {
            PdfOutline copy = new(outline.title);
            PdfObject page = outline.GetDestination()?.GetDestinationPage(names);
            if (page != null && copies.TryGetValue(from.IndexOf(page.item) + 1, out PdfPage target)) {
                copy.dest = PdfExplicitDestination.CreateFit(target).item;
            }
            foreach (PdfOutline child in outline.children) {
                copy.children.Add(Copy(child, from, names, copies));
            }
            return copy;
        }
    }
}

namespace iText.Kernel.Geom {
    public class Rectangle {
        float width, height;
        public Rectangle(float width, float height) {
            this.width = width;
            this.height = height;
        }
        public float GetWidth() => width;
        public float GetHeight() => height;
    }

    public class PageSize : Rectangle {
        public static readonly PageSize A4 = new(595, 842);
        public PageSize(float width, float height) : base(width, height) { }
    }
}

namespace iText.Kernel.Colors {
    public class Color {
        internal XColor color;
    }

    public class ColorConstants {
        public static readonly Color WHITE = new() { color = XColors.White }, BLACK = new() { color = XColors.Black };
    }
}

namespace iText.Kernel.Font {
    public class PdfFont {
        internal string family;
    }

    public class PdfFontFactory {
        static PdfFontFactory() {
            GlobalFontSettings.FontResolver = new LiberationFontResolver();
        }
        public static PdfFont CreateFont(string fontProgram) => new PdfFont { family = fontProgram };
    }

    // The standard Type 1 names are drawn with Debian's metric-compatible Liberation fonts.
    class LiberationFontResolver : IFontResolver {
        static readonly Dictionary<string, string> files = new() {
            ["Times-Roman"] = "LiberationSerif-Regular.ttf",
            ["Courier"] = "LiberationMono-Regular.ttf"
        };
        /// <summary>
        /// Only Times-Roman and Courier resolve, so any other standard font name or font file gets
        /// no typeface, whereas iText accepts all standard Type 1 names and font files.
        /// </summary>
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) =>
            files.ContainsKey(familyName) ? new FontResolverInfo(familyName) : null;
        public byte[] GetFont(string faceName) => File.ReadAllBytes("/usr/share/fonts/truetype/liberation/" + files[faceName]);
    }
}

namespace iText.Kernel.Pdf.Canvas {
    public class PdfCanvas {
        XGraphics graphics;
        XColor fillColor;
        XRect rectangle;
        double height;
        public PdfCanvas(PdfPage page) {
            graphics = page.Graphics();
            height = page.Height();
        }

        public PdfCanvas SetFillColor(Colors.Color color) {
            fillColor = color.color;
            return this;
        }
        public PdfCanvas Rectangle(double x, double y, double width, double height) {
            // Only the last rectangle is kept, so Fill paints one, while iText adds each rectangle
            // to the path and fills them all.
            rectangle = new XRect(x, this.height - y - height, width, height);
            return this;
        }
        public PdfCanvas Fill() {
            graphics.DrawRectangle(new XSolidBrush(fillColor), rectangle);
            return this;
        }
    }
}

namespace iText.Layout.Properties {
    public enum TextAlignment { CENTER }
    public enum VerticalAlignment { MIDDLE }
}

namespace iText.Layout.Element {
    public class Paragraph {
        internal string text;
        internal Kernel.Font.PdfFont font;
        internal float fontSize;
        public Paragraph(string text) { this.text = text; }

        public Paragraph SetFont(Kernel.Font.PdfFont font) {
            this.font = font;
            return this;
        }
        public Paragraph SetFontSize(float fontSize) {
            this.fontSize = fontSize;
            return this;
        }
    }
}

namespace iText.Layout {
    public class Document {
        PdfDocument pdfDocument;
        public Document(PdfDocument pdfDoc) { pdfDocument = pdfDoc; }

        public PdfDocument GetPdfDocument() => pdfDocument;
        // Draws the text on page pageNumber, centred on (x, y) on both axes.
        public Document ShowTextAligned(Element.Paragraph p, float x, float y, int pageNumber,
            Properties.TextAlignment textAlign, Properties.VerticalAlignment vertAlign, float radAngle) {
            // textAlign, vertAlign and radAngle are not read, so the text is never rotated,
            // whereas iText turns it by radAngle. A paragraph without SetFont fails here, where
            // iText falls back to Helvetica.
            PdfPage page = pdfDocument.GetPage(pageNumber);
            page.Graphics().DrawString(p.text, new XFont(p.font.family, p.fontSize), XBrushes.Black,
                new XPoint(x, page.Height() - y), XStringFormats.Center);
            return this;
        }
        public void Close() => pdfDocument.Close();
    }
}
