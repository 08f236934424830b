// Stand-in for Microsoft Excel's interop (Microsoft.Office.Interop.Excel; there is no Excel and no
// COM here): only the members that orange calls, writing the workbook with ClosedXML.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel {
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131 }
    public enum XlVAlign { xlVAlignCenter = -4108 }
    public enum XlLineStyle { xlContinuous = 1 }

    public class Application {
        // There is no Excel window.
        public int Hwnd => 0;
        public Workbooks Workbooks { get; } = new Workbooks();
        public void Quit() { }
    }

    public class Workbooks {
        public Workbook Add(object Template) => new Workbook();
    }

    public class Workbook {
        XLWorkbook book = new();
        public Worksheets Worksheets => new Worksheets { book = book };
        public void SaveAs(object Filename) => book.SaveAs((string)Filename);
        public void Close(object SaveChanges = null) => book.Dispose();
    }

    public class Worksheets {
        internal XLWorkbook book;
        public Worksheet Add() => new Worksheet { sheet = book.Worksheets.Add() };
    }

    public class Worksheet {
        internal IXLWorksheet sheet;
        public Range Cells => new Range(sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber));
        // Columns[n, Type.Missing] is column n.
        public Range Columns => Cells;
        public Range UsedRange => new Range(sheet.RangeUsed());
        public Range get_Range(object Cell1, object Cell2) =>
            new Range(sheet.Range(((Range)Cell1).range.RangeAddress.FirstAddress, ((Range)Cell2).range.RangeAddress.LastAddress));
    }

    public class Range {
        internal IXLRange range;
        internal Range(IXLRange range) { this.range = range; }

        // Cells of a range count from its top-left cell; setting one sets its value.
        public object this[object RowIndex, object ColumnIndex] {
            get => new Range(ColumnIndex == Type.Missing ? range.Column((int)RowIndex).AsRange() : range.Cell((int)RowIndex, (int)ColumnIndex).AsRange());
            set => range.Cell((int)RowIndex, (int)ColumnIndex).Value = value;
        }
        public Range Cells => this;
        // The used range of these sheets is one block, so it is its own current region.
        public Range CurrentRegion => this;
        public List<IXLRangeRow> Rows => range.Rows().ToList();
        public void Merge() => range.Merge();
        public Font Font => new Font { font = range.Style.Font };
        public bool WrapText { set => range.Style.Alignment.WrapText = value; }
        public XlHAlign HorizontalAlignment {
            set => range.Style.Alignment.Horizontal = value == XlHAlign.xlHAlignCenter ? XLAlignmentHorizontalValues.Center : XLAlignmentHorizontalValues.Left;
        }
        public XlVAlign VerticalAlignment { set => range.Style.Alignment.Vertical = XLAlignmentVerticalValues.Center; }
        public double ColumnWidth {
            set {
                foreach (IXLRangeColumn column in range.Columns()) column.WorksheetColumn().Width = value;
            }
        }
        public double RowHeight {
            set {
                foreach (IXLRangeRow row in range.Rows()) row.WorksheetRow().Height = value;
            }
        }
        public Borders Borders => new Borders { border = range.Style.Border };
    }

    public class Font {
        internal IXLFont font;
        public double Size { set => font.FontSize = value; }
        public string Name { set => font.FontName = value; }
    }

    public class Borders {
        internal IXLBorder border;
        // A continuous line is drawn round and between all the cells.
        public XlLineStyle LineStyle {
            set => border.OutsideBorder = border.InsideBorder = value == XlLineStyle.xlContinuous ? XLBorderStyleValues.Thin : XLBorderStyleValues.None;
        }
    }
}
