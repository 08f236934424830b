/*
 * Two placements mirror the footer ones, centring the same 80 by 30 box margin units below the
 * pageHeight edge, either at mid-width or on a side chosen by page parity.
 */
namespace orange.pagenumber {
    internal class HeaderCenter : IPagenumberPos {
        public string GetName() {
            return "页眉正中";
        }

        public Rec GetPos(int currentPage, float pageWidth, float pageHeight, float margin) {
            float width = 80; float height = 30;
            float pointX = (pageWidth) / 2f;
            float pointY = pageHeight - margin;
            float x = pointX - width / 2f;
            // Subtracting half the height centres the box vertically on pointY; with height 842
            // and margin 36, pointY is 806 and y is 806 − 15 = 791.
            float y = pointY - height / 2f;
            return new Rec(x, y, width, height);
        }
    }

    internal class HeaderCorner : IPagenumberPos {
        public string GetName() {
            return "页眉边上";
        }
        public Rec GetPos(int currentPage, float pageWidth, float pageHeight, float margin) {
            float pointY =pageHeight - margin;
            float pointX;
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
