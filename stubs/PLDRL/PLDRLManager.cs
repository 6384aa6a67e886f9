/*
 * Stand-in for the native bin-locking engine (pldrl.bin, loaded with AvidSharedStorageAccess.dll),
 * which is not available here. It offers only the members LockingManager calls. Start and StartEx
 * load nothing: they keep the start flags and the per-path callback, as the engine does, and
 * return the OK status; Stop returns true. The kept callback lets the per-path question be put to
 * LockingManager the way the engine puts it.
 */
namespace Service.Interfaces
{
    public delegate bool IsLockingSupportedCallback(int pathType, string path);

    public delegate void LogsCallback(string message);

    public class PLDRLManager
    {
        public const ulong STARTMODE_ACLON = 0x1;
        public const ulong STARTMODE_PLDRL = 0x2;
        public const ulong STARTMODE_NEXIS = 0x4;
        public const ulong STARTMODE_VERBOSE = 0x8;

        private const int PLDRL_STATUS_OK = 0;

        // The engine is one per process, so what it was given is kept for the process.
        public static IsLockingSupportedCallback? Callback { get; private set; }
        public static ulong Flags { get; private set; }
        public static LogsCallback? LogsCallback { get; private set; }

        public string GetVersion()
        {
            return "stand-in";
        }

        public int Start(string pldrlBinPath, IsLockingSupportedCallback callback, ulong flags)
        {
            Callback = callback;
            Flags = flags;
            return PLDRL_STATUS_OK;
        }

        public int StartEx(string pldrlBinPath, string accessHelperPath, IsLockingSupportedCallback callback, ulong flags)
        {
            return Start(pldrlBinPath, callback, flags);
        }

        public bool Stop()
        {
            Callback = null;
            return true;
        }

        public void SetLogsCallback(LogsCallback callback)
        {
            LogsCallback = callback;
        }
    }
}
