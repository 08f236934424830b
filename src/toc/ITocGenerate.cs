/*
 * Common contract for table-of-contents writers: write the entries to the path and return that
 * path.
 */
using System.Collections.Generic;

namespace orange.toc {
    internal interface ITocGenerate {
        string Generate(string targetFilePath, List<BookmarkItem> bookmarkItems);
    }
}
