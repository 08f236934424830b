/*
 * One table-of-contents entry: a title and its page number, kept as text.
 */
namespace orange.toc {
    internal struct BookmarkItem {
        public string title;
        public string page;
    }
}
