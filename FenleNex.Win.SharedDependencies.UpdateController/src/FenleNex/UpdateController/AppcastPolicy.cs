/*
 * Holds one static flag that any code in this assembly can read or set.
 */
namespace FenleNex.UpdateController
{
    internal class AppcastPolicy
    {
        /// <summary>
        /// Defaults to false until some code assigns it.
        /// </summary>
        internal static bool Enabled;
    }
}
