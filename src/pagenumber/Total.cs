/*
 * Four page-number text styles: the bare number, a zero-padded number, the number over the total,
 * and the number between dashes; each also returns a fixed display name.
 */
namespace orange.pagenumber {
    internal class Normal : IPagenumberStyle {
        public string GetName() {
            return "普通";
        }

        public string GetPagenumberString(int page, int totalPage) {
            return page.ToString();
        }
    }
    internal class Collection:IPagenumberStyle {
        public string GetName() {
            return "固定位数";
        }

        public string GetPagenumberString(int page, int totalPage) {
            // The pad width is the digit count of totalPage, at least 2: page 7 of 120 gives "007"
            // and of 9 gives "07"; D never truncates, so page 1000 of 120 stays "1000".
            int n = totalPage.ToString().Length;
            n = System.Math.Max(n, 2);
            return string.Format("{0:D" + n.ToString() + "}",page);
        }
    }
    internal class Total : IPagenumberStyle { 
        public string GetName() { 
            return "总数";
        }

        public string GetPagenumberString(int page, int totalPage) {
            return page.ToString()+"/"+totalPage.ToString();
        }
    }
    internal class Decoration : IPagenumberStyle { 
        public string GetName() {
            return "横线装饰";
        }

        public string GetPagenumberString(int page, int totalPage) {
            return "— "+page.ToString()+" —";
        }
    }
    
}
