/*
 * Holds one workspace record as plain settable properties, with no logic or validation.
 */
namespace Workspaces
{
    internal class WorkspaceJsonModel
    {
        public string Path { get; set; }
        public string Id { get; set; }
        public char DriveLetter { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// IsEnabled has no initializer, so all four flags start false, DriveLetter starts as '\0'
        /// and the strings as null.
        /// </summary>
        public bool IsDefinedByStorage { get; set; } = false;
        public bool IsForceReenabled { get; set; } = false;
        public bool IsReachable { get; set; } = false;
        public string Group { get; set; }
    }
}
