/*
 * Two page-number placements each return an 80 by 30 box centred margin units along y from zero:
 * one at mid-width, the other on a side chosen by page parity.
 */
namespace orange.pagenumber {
    internal class FooterCenter : IPagenumberPos {
        public string GetName() {
            return "页脚正中";
        }

        public Rec GetPos(int currentPage, float pageWidth, float pageHeight, float margin) {
            float width = 80; float height = 30;
            float pointX = (pageWidth) / 2f;
            float pointY = margin;
            float x = pointX - width / 2f;
            float y = pointY - height / 2f;
            return new Rec(x, y, width, height);
        }
    }
    internal class FooterCorner : IPagenumberPos {
        public string GetName() {
            return "页脚边上";
        }
        public Rec GetPos(int currentPage, float pageWidth, float pageHeight, float margin) {
            float pointY = margin;
            float pointX;
            // Even pages centre the box margin units from the x = 0 edge and odd pages margin
            // units from the far edge; with width 595 and margin 36, page 1 centres at x 559 and
            // page 2 at x 36.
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
