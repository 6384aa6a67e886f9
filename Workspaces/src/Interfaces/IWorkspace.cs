using System.ComponentModel;

namespace Workspaces.Interfaces
{
    public interface IWorkspace : INotifyPropertyChanged
    {
        string Path { get; }
        /// <summary>
        /// The folder as reached without its drive letter: below a subst drive's target or a mapped
        /// drive's UNC path, otherwise the path itself.
        /// </summary>
        string Mapping { get; }
        char DriveLetter { get; }
        string Group { get; }
        bool IsEnabled { get; }
        bool IsReachable { get; }
        bool IsDefinedByStorage { get; }
        bool IsEnabledForEveryone { get; set; }
    }
}
