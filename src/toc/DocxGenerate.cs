/*
 * Writes a table of contents into a new Word document through Office interop. It adds a heading,
 * then one title-tab-page text per entry. The whole document then gets zero spacing and indents
 * and a single dotted tab stop, after which it is saved and Word is quit.
 */
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using Task = System.Threading.Tasks.Task;
using Word = Microsoft.Office.Interop.Word;

namespace orange.toc {
    internal class DocxGenerate:ITocGenerate {
        public string Generate(string targetFilePath, List<BookmarkItem> bookmarkItems) {
            Word.Application wordApp = new ApplicationClass();
            Word.Document doc = wordApp.Documents.Add();
            // Margins are given in centimetres and converted to points, the unit PageSetup takes.
            doc.PageSetup.TopMargin = wordApp.CentimetersToPoints(3.7f);
            doc.PageSetup.BottomMargin = wordApp.CentimetersToPoints(3.5f);
            doc.PageSetup.LeftMargin = wordApp.CentimetersToPoints(2.8f);
            doc.PageSetup.RightMargin = wordApp.CentimetersToPoints(2.6f);
            doc.Paragraphs.Last.Range.Text = "目  录";
            foreach (BookmarkItem item in bookmarkItems) {
                // The tab between title and page is what the dotted tab stop set below fills with
                // leader dots out to 14.6 cm.
                doc.Paragraphs.Last.Range.Text += item.title + "\t" + item.page; 
            }
            #region 设置格式

            //设置自动间距
            Selection selection = wordApp.Selection;
            // Formatting runs only after all text is written, so selecting the whole story reaches
            // every entry.
            selection.WholeStory();
            selection.ParagraphFormat.SpaceBeforeAuto = 0;
            selection.ParagraphFormat.SpaceAfterAuto = 0;
            selection.ParagraphFormat.LeftIndent = 0;
            selection.ParagraphFormat.FirstLineIndent = 0;
            selection.ParagraphFormat.CharacterUnitFirstLineIndent = 0;
            //不自动换行
            selection.ParagraphFormat.WordWrap = 0;
            selection.ParagraphFormat.FirstLineIndent = 0;
            //设置带线制表符
            selection.ParagraphFormat.TabStops.ClearAll();
            TabStops tab = selection.ParagraphFormat.TabStops;
            tab.Add(wordApp.CentimetersToPoints(14.6f), WdTabAlignment.wdAlignTabLeft, WdTabLeader.wdTabLeaderDots);
            #endregion
            doc.SaveAs2(targetFilePath);
            doc.Close();
            wordApp.Quit();
            return targetFilePath;
        }
    }
}
