/*
 * Contracts for page-number placement, which returns a box per page, and for page-number text,
 * each with a display name.
 */
namespace orange.pagenumber {
    internal interface IPagenumberPos {
        Rec GetPos(int currentPage, float pageWidth, float pageHeight,float margin);
        string GetName();
    }
    interface IPagenumberStyle {
        string GetPagenumberString(int page,int totalPage);
        string GetName();
    }
}
