/*
 * Places the page-number box at half the page height, beside the margin on a side chosen by page
 * parity.
 */
namespace orange.pagenumber {
    internal class PageMargin:IPagenumberPos {
        public string GetName() {
            return "页中部边上";
        }

        public Rec GetPos(int currentPage, float pageWidth, float pageHeight, float margin) {
            float pointY = pageHeight / 2f;
            float pointX;
            // Page 1 is odd, so its box centres at pageWidth − margin; page 2 centres at margin.
            if (currentPage % 2 == 0) {
                pointX = margin;
            } else {
                pointX = pageWidth - margin;
            }
            float width = 80; float height = 30;
            float x = pointX - width / 2f;
            float y = pointY - height / 2f;
            return new Rec(x, y, width, height);
        }
    }
}
