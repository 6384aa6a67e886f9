/*
 * Holds one static boolean shared across the assembly, false until assigned.
 */
namespace FenleNex.Utilities {


    internal class BuiltinRemoteDesktopUsersSidGetSerialNumberString { 
    
    
        internal static bool Flag;
    
    
    }

}
