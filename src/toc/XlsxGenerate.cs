/*
 * Builds a one-sheet Excel table of contents through Office interop. Generate starts Excel, adds a
 * worksheet and hands it to FillCells. FillCells writes a merged title row, a row of column names
 * and one row per entry, then draws borders around the table. The workbook is saved to the target
 * path and Excel is shut down, and KillSpecialExcel ends the Excel process found from its main
 * window handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
namespace orange.toc {
    internal class XlsxGenerate : ITocGenerate {
        /// <summary>
        /// Win32 call that reports the ID of the process owning a window; it is used to find
        /// Excel's process from its window handle.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        public static void KillSpecialExcel(Excel.Application app) {
            try {
                if (app != null) {
                    int tempExcelID;
                    // app.Hwnd is Excel's main window handle; any failure here or in Kill, such as
                    // a process that has already exited, is caught and written to the console.
                    GetWindowThreadProcessId(new IntPtr(app.Hwnd), out tempExcelID);
                    System.Diagnostics.Process.GetProcessById(tempExcelID).Kill();
                }
            } catch (Exception err) {
                Console.WriteLine("Delete Excel Process Error:" + err.Message);
            }

        }

        void FillCells(Excel.Worksheet worksheet,List<BookmarkItem> bookmarkItems) {
            string[] firstRowNames = new string[] { "序号", "资料名称", "页码" };
            int colCount = firstRowNames.Length;
            // The first entry's title heads the sheet, so an empty list throws here before
            // anything is written; that entry still appears again as the first data row.
            string bookName = bookmarkItems[0].title + "目录";
            ((Excel.Range)worksheet.Columns[1, Type.Missing]).ColumnWidth = 10;
            ((Excel.Range)worksheet.Columns[2, Type.Missing]).ColumnWidth = 60;
            ((Excel.Range)worksheet.Columns[3, Type.Missing]).ColumnWidth = 10;

            // Row 1, columns A to C, is merged into one heading cell.
            Excel.Range headerRange = worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[1, colCount]);
            headerRange.Merge();
            headerRange.Cells[1, 1] = bookName;
            headerRange.Font.Size = 26;
            headerRange.Font.Name = "宋体";
            headerRange.WrapText = true;
            headerRange.RowHeight = 50;
            headerRange.VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
            headerRange.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
            //填充表头
            int firstRowNamesIndex = 2;
            for(int i = 0; i < colCount; i++) {
                worksheet.Cells[firstRowNamesIndex, i + 1] = firstRowNames[i];
                Excel.Range range = ((Excel.Range)worksheet.Cells[firstRowNamesIndex, i + 1]);
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                range.RowHeight = 30;
            }
            #region 给单元格赋值
            for (int i = 0; i < bookmarkItems.Count; i++) {
                BookmarkItem item = bookmarkItems[i];
                // A title such as "3.Contract v1.5" is split at its first dot into a serial number 3
                // in column 1 and the name "Contract v1.5" in column 2; a title whose text before
                // the first dot is not a number stays whole in column 2.
                string[] strs = item.title.Split(new[] { '.' }, 2);
                // Entries start at row 3, below the heading and column-name rows: entry 0 goes to
                // row 3 and entry 4 to row 7.
                int rownumber = firstRowNamesIndex + i + 1;
                Excel.Range cell1Range = ((Excel.Range)worksheet.Cells[rownumber, 1]);
                Excel.Range cell2Range = ((Excel.Range)worksheet.Cells[rownumber, 2]);
                Excel.Range cell3Range = ((Excel.Range)worksheet.Cells[rownumber, 3]);
                cell1Range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                cell2Range.HorizontalAlignment = Excel.XlHAlign.xlHAlignLeft;
                cell3Range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                cell2Range.WrapText = true;
                cell2Range.RowHeight = 30;
                if(strs.Length > 1 && int.TryParse(strs[0], out int serial)) {
                    worksheet.Cells[rownumber, 1] = serial;
                    worksheet.Cells[rownumber, 2] = strs[1];
                } else {
                    worksheet.Cells[rownumber, 2] = item.title;
                }
                // The page text must parse as an integer, or int.Parse throws and the finally
                // block in Generate still closes Excel.
                worksheet.Cells[rownumber, 3] = int.Parse(item.page);
            }
            //画格线
            #endregion
            int rowCount = worksheet.UsedRange.CurrentRegion.Rows.Count;
            // CurrentRegion is the contiguous block around the used range, so with five entries
            // rowCount is 7 and A1:C7 gets continuous borders.
            worksheet.get_Range(worksheet.Cells[1, 1], worksheet.Cells[rowCount, colCount]).Borders.LineStyle = Excel.XlLineStyle.xlContinuous;

        }

        public string Generate(string targetFilePath, List<BookmarkItem> bookmarkItems) {
            // The workbook is saved and closed, Excel is quit, and the process is then killed by
            // its window handle in case it stays running; the closing also runs when filling or
            // saving fails, without saving and so without a prompt.
            Excel.Application excelApp = new Excel.Application();
            Excel.Workbook workbook = excelApp.Workbooks.Add(true);
            try {
                Excel.Worksheet worksheet = workbook.Worksheets.Add();
                //填充单元格
                FillCells(worksheet, bookmarkItems);
                workbook.SaveAs(targetFilePath);
            } finally {
                workbook.Close(false);
                excelApp.Quit();
                // Killing by process ID comes after Quit; if Excel has already exited, the lookup
                // or Kill fails and the error is only logged.
                KillSpecialExcel(excelApp);
            }
            return targetFilePath;
        }

    }
}
