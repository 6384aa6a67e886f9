/*
 * Two page orientations, and Portrait is zero, so it is the default.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.PDF
{
    public enum PdfPrintOrientation { Portrait, Landscape }
}
