/*
 * Holds a shared CachedLambdas instance, two static formatter delegate slots, and a helper that
 * returns its input wrapped between one fixed leading character and one fixed trailing character.
 * Each method reports completion through exitState.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.ExplorerExtension;

public static partial class ExplorerExtensionManager
{
    [Serializable]
    private sealed class CachedLambdas
    {
        public static CachedLambdas Instance = new CachedLambdas();

        public static Func<char, string> LetterFormatter;

        public static Func<string, string> ValueFormatter;

        private static nint[] _stateSlots;

        /// <summary>
        /// Replaces the shared Instance with a new object and reports exit code 2.
        /// </summary>
        private static void InitializeInstance(ref int state, ref int exitState, ref int resumeState)
        {
            Instance = new CachedLambdas();
            exitState = 2;
        }

        /// <summary>
        /// For input "x" the result is the leading character, then "x", then the trailing
        /// character. A null value yields just the two characters, because string concatenation
        /// treats null as empty.
        /// </summary>
        private static string WrapValue(ref int state, ref int exitState, ref int resumeState, ref object buffer, string value)
        {
            char[] prefixChars = new char[1];
            object boxed = prefixChars;
            buffer = boxed;
            ((char[])buffer)[0] = unchecked((char)(225u ^ 195u));
            string text = new string(prefixChars);
            string inner = value;
            char[] suffixChars = new char[1];
            boxed = suffixChars;
            buffer = boxed;
            ((char[])buffer)[0] = unchecked((char)(140u ^ 174u));
            string result = text + inner + new string(suffixChars);
            exitState = 0;
            return result;
        }
    }
}
