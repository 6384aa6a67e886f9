/*
 * Holds a disk's label, name, access status and used, free and total sizes. Each value is stored
 * in a private field that only a pair of private static accessors reads or writes. Each accessor
 * takes the instance explicitly along with three ref integers. It touches one field and assigns
 * flow, never reading or changing state or resumeState.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.Hardware
{
    public class ExtendedDiskInfo
    {
        /// <summary>
        /// Sizes are kept as strings that are already formatted, not as numbers, so callers cannot
        /// do arithmetic on them without parsing.
        /// </summary>
        private AccessType _accessStatus;
        private string _diskLabel;
        private string _diskName;
        private string _freeSpace;
        private string _totalSize;
        private string _usedSpace;

        /// <summary>
        /// Leaves every field at its default: null strings and the default AccessType value.
        /// </summary>
        public ExtendedDiskInfo()
        {
        }

        /// <summary>
        /// Returns the field as stored, which is null until SetDiskName has run, and sets flow to
        /// 0.
        /// </summary>
        private static string GetDiskName(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info)
        {
            string result = info._diskName;
            flow = 0;
            return result;
        }

        private static void SetDiskLabel(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info, string value)
        {
            info._diskLabel = value;
            flow = 0;
        }


        /// <summary>
        /// Unlike every other accessor in this class, this one sets flow to 1 rather than 0.
        /// </summary>
        private static AccessType GetAccessStatus(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info)
        {
            AccessType result = info._accessStatus;
            flow = 1;
            return result;
        }

        private static void SetAccessStatus(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info, AccessType value)
        {
            info._accessStatus = value;
            flow = 0;
        }


        private static void SetDiskName(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info, string value)
        {
            info._diskName = value;
            flow = 0;
        }

        /// <summary>
        /// Stores the string as given, with no parsing or validation, so null or any text is
        /// accepted.
        /// </summary>
        private static void SetTotalSize(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info, string value)
        {
            info._totalSize = value;
            flow = 0;
        }

        private static string GetTotalSize(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info)
        {
            string result = info._totalSize;
            flow = 0;
            return result;
        }

        private static void SetUsedSpace(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info, string value)
        {
            info._usedSpace = value;
            flow = 0;
        }

        private static string GetUsedSpace(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info)
        {
            string result = info._usedSpace;
            flow = 0;
            return result;
        }

        private static string GetFreeSpace(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info)
        {
            string result = info._freeSpace;
            flow = 0;
            return result;
        }

        private static void SetFreeSpace(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info, string value)
        {
            info._freeSpace = value;
            flow = 0;
        }

        private static string GetDiskLabel(ref int state, ref int flow, ref int resumeState, ExtendedDiskInfo info)
        {
            string result = info._diskLabel;
            flow = 0;
            return result;
        }
    }
}
