/*
 * Wraps an ILockableVolume for display and builds a short label from it: the volume label, passed
 * through StringFormatting.Truncate with an ellipsis when it exceeds 20 characters, then the drive
 * letter in parentheses.
 */
using DriveLocking;
using FenleNex.Win.SharedDependencies.Utilities.Formatting;

namespace Ixveno.ViewModels
{
    public abstract class LockableVolumeViewModelBase : ViewModelBase
    {
        public ILockableVolume Volume { get; set; }
        public string DisplayName
        {
            get
            {
                // Example: label "Data" with drive letter "E:\" gives "Data (E:)", since the
                // trailing backslash is trimmed.
                return TruncateWithEllipsis(Volume.Label, 20) + " (" + Volume.DriveLetter.TrimEnd('\\') + ")";
            }
        }
        protected string TruncateWithEllipsis(string text, int maxLength)
        {
            if (text.Length > maxLength)
            {
                return StringFormatting.Truncate(text, maxLength) + "...";
            }
            return text;
        }
        public LockableVolumeViewModelBase(ILockableVolume volume)
        {
            Volume = volume;
        }
    }
}
