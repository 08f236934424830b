/*
 * Writes each entry as one "title<tab>page" line to a text file and returns the same path.
 */
using System.Collections.Generic;
using System.IO;

namespace orange.toc {
    internal class TxtGenerate:ITocGenerate {
        public string Generate(string targetFilePath, List<BookmarkItem> bookmarkItems) {
            // FileMode.Create overwrites an existing file, and an empty list leaves an empty file.
            FileStream stream = new FileStream(targetFilePath, FileMode.Create);
            StreamWriter writer = new StreamWriter(stream);
            foreach(BookmarkItem item in bookmarkItems) {
                writer.WriteLine(item.title+"\t"+item.page);
            }
            writer.Flush();
            writer.Close();
            stream.Close();
            return targetFilePath;
        }
    }
}
