/*
 * An immutable box given by corner, width and height; the constructor derives the centre, so a
 * GetPos result's pointX and pointY equal the point it was centred on.
 */
namespace orange.pagenumber {
    internal struct Rec {
        public readonly float x;
        public readonly float y;
        public readonly float width;
        public readonly float height;
        public readonly float pointX;
        public readonly float pointY;
        public Rec(float x,float y, float width,float height) {
            this.x = x;
            this.y= y;
            this.width= width;
            this.height= height;
            pointX = x + width / 2f;
            pointY = y+height / 2f;
        }
    }
}
