/*
 * Enumerates access kinds, with UNKNOWN first as the zero default.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Hardware
{
    public enum AccessType
    {
        UNKNOWN, READ, WRITE, READWRITE, WRITEONCE
    }
}
