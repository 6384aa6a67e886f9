/*
 * Declares starting and stopping locking, each returning its outcome as a LockingResult.
 */
namespace DriveLocking.Interfaces
{
    public interface IDriveLocking
    {
        LockingResult StartLocking();
        LockingResult StopLocking();
    }
}
