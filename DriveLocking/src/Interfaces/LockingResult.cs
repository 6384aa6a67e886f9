/*
 * Lists the three outcomes that a start or stop locking call can return.
 */
namespace DriveLocking.Interfaces
{
    public enum LockingResult
    {
        SUCCESS,
        ERROR,
        NONE
    }
}
