/*
 * Enumerates PDF margin choices, with None as the zero default.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.PDF
{
    public enum MarginType
    {
        None, Default, Narrow, Wide, Custom
    }
}
