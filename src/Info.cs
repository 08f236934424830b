/*
 * Enumerations of the conversion, merge and table-of-contents output choices, plus page-number
 * positions and styles.
 */
namespace orange{
    enum ConvertType { ToPdf, ToDocx,ToTxt }
    enum MergeType{ ToPdf, ToDocx }
    enum TocFormat { Docx, Xlsx,Txt }
    enum PagenumberPos {FooterCenter,FooterCorner,PageMargin,HeaderCenter,HeaderCorner }
    enum PagenumberStyle { Normal, Collection, Total, Decoration }
}
