/*
 * Converts one document to DOCX, plain text or PDF by driving Word through its COM interop, and
 * returns the written path so the caller can list it.
 */
using Microsoft.Office.Interop.Word;
using System.IO;

namespace orange
{
    internal class Converter
    {
        /// <summary>
        /// Opens the file in Word and saves it beside the source, same name, with the new extension.
        /// </summary>
        public static string Convert(string srcFile, ConvertType convertType)
        {
            string ext;
            WdSaveFormat format;
            switch (convertType)
            {
                case ConvertType.ToDocx:
                    ext = ".docx";
                    format = WdSaveFormat.wdFormatXMLDocument;
                    break;
                case ConvertType.ToTxt:
                    ext = ".txt";
                    format = WdSaveFormat.wdFormatText;
                    break;
                default:
                    ext = ".pdf";
                    format = WdSaveFormat.wdFormatPDF;
                    break;
            }
            // Only the extension changes, so C:\a\report.doc with ToTxt gives C:\a\report.txt in
            // the same folder.
            string dstFile = Path.ChangeExtension(srcFile, ext);
            Application wordApp = new ApplicationClass();
            Document doc = wordApp.Documents.Open(srcFile);
            doc.SaveAs2(dstFile, format);
            doc.Close();
            wordApp.Quit();
            return dstFile;
        }
    }
}
