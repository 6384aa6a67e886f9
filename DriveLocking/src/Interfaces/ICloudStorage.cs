/*
 * Declares a read-only allowed flag, which is changed only through SetAllowed.
 */
namespace DriveLocking.Interfaces
{
    public interface ICloudStorage
    {
        bool IsAllowed {  get; }

        void SetAllowed(bool isAllowed);
    }
}
