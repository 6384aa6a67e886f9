/*
 * Enumerates four registry path kinds, and File is the zero default.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.ExplorerExtension;

public enum RegistryPathType
{
    File,
    Directory,
    DirectoryBackground,
    Drive
}
