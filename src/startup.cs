/*
 * Fills four machine identifier fields as soon as a SystemManagement object is built, using its
 * GetBIOSSerialNumber, GetCPUSerialNumber, GetHardDiskSerialNumber and GetNetCardMACAddress
 * helpers. Toc turns a PDF's bookmarks into a table of contents file: BaseToc parses the outline,
 * then the output path is derived from the source path, and a writer chosen by format writes the
 * entries.
 */
global using orange.forms;

namespace orange {
    partial class SystemManagement {
        //CPU序列号
        public string cpuId;
        //硬盘序列号
        public string hardDiskId;
        //主板序列号
        public string biosId;
        //Mac地址
        public string macAddr;

        public SystemManagement() {
            // Filling the fields here means callers can read them right after construction.
            GetMachineId();
        }
        //获取
        public void GetMachineId() {
            biosId = GetBIOSSerialNumber();
            cpuId = GetCPUSerialNumber();
            hardDiskId = GetHardDiskSerialNumber();
            macAddr = GetNetCardMACAddress();
        }
    }

    class Toc {
        public static string Generate(string srcFile, TocFormat tocFormat) {
            var bookmark = new orange.toc.BaseToc();
            bookmark.ParseToc(srcFile);
            var destFile = orange.toc.BaseToc.GetTargetFilePath(srcFile, tocFormat);
            // Any format value outside the three listed falls back to the text writer.
            orange.toc.ITocGenerate generate = tocFormat switch {
                TocFormat.Docx => new orange.toc.DocxGenerate(),
                TocFormat.Xlsx => new orange.toc.XlsxGenerate(),
                TocFormat.Txt => new orange.toc.TxtGenerate(),
                _ => new orange.toc.TxtGenerate()
            };
            // The generator's return value is passed straight back to the caller.
            return generate.Generate(destFile, bookmark.BookmarkItems);
        }
    }
}
