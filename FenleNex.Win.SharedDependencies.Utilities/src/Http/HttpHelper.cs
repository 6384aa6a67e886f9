/*
 * Builds and reads HTTP URLs and form bodies as a set of small steps that share their variables
 * through ref parameters. ParseUrl loads the URL into a UriBuilder and its query into a
 * NameValueCollection. SetQueryPair copies name/value entries from the parameter array into that
 * query, ApplyQuery writes the query back, and BuildAbsoluteUrl or BuildUrlWithoutPort renders the
 * result with suffix appended. A second group walks the query keys with an enumerator and disposes
 * it, a third turns a flat name/value array into FormUrlEncodedContent, and ReadQueryValue looks
 * up one query value by name. Each step stores the next step's number in state or sets exitState,
 * sometimes with resumeState, and returns its result or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Web;

namespace FenleNex.Win.SharedDependencies.Utilities.Http
{
    public static partial class HttpHelper
    {
        private static nint[] _dispatchTable;

        private static string BuildAbsoluteUrl(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            string result = builder.Uri.GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped) + suffix;
            exitState = 20;
            return result;
        }

        /// <summary>
        /// Empties suffix so the render steps append nothing, then branches on firstOption: state
        /// becomes 5 when it is true and 6 when it is false.
        /// </summary>
        private static string ClearSuffix(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            string emptySuffix = string.Empty;
            suffix = emptySuffix;
            state = 5 + ((firstOption ? 0 : 1) * 1);
            string result = default;
            return result;
        }

        /// <summary>
        /// Starts the pair walk at element 0 of parameters and moves to state 3.
        /// </summary>
        private static string ResetIndex(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            int start = 0;
            index = start;
            state = 3;
            string result = default;
            return result;
        }

        /// <summary>
        /// Gives values a new empty dictionary, then checks the pair count: an even-length pairs
        /// array sets state 20 and an odd one sets 23, e.g. 4 elements give 20 and 3 elements give
        /// 23.
        /// </summary>
        private static FormUrlEncodedContent CreateFormValues(ref int state, ref int exitState, ref int resumeState, ref Dictionary<string, string> values, ref int position, string[] pairs)
        {
            Dictionary<string, string> created = new Dictionary<string, string>();
            values = created;
            state = 20 + ((((pairs.Length % 2) == 0) ? 0 : 1) * 3);
            FormUrlEncodedContent result = default;
            return result;
        }

        /// <summary>
        /// Ends with exitState 23 and records 15 in resumeState, changing nothing else.
        /// </summary>
        private static string ExitWithResume(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            exitState = 23;
            resumeState = 15;
            string result = default;
            return result;
        }

        /// <summary>
        /// Sets value to the empty string and ends with the same exitState 4 and resumeState 26
        /// that ReadQueryValue uses, so either path leaves value non-null for ReturnValue.
        /// </summary>
        private static string UseEmptyValue(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string value, string url, string name)
        {
            string empty = string.Empty;
            value = empty;
            exitState = 4;
            resumeState = 26;
            string result = default;
            return result;
        }

        /// <summary>
        /// Advances the key enumerator and branches on the result: 11 + (moved ? 1 : 0) * -2 gives
        /// 9 while another key exists and 11 once the keys are used up.
        /// </summary>
        private static string MoveToNextKey(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            state = 11 + ((enumerator.MoveNext() ? 1 : 0) * -2);
            string result = default;
            return result;
        }

        /// <summary>
        /// Sets exitState 22, the same value DisposeEnumerator uses, without disposing anything.
        /// </summary>
        private static string ExitLoop(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            exitState = 22;
            string result = default;
            return result;
        }

        /// <summary>
        /// Branches on secondOption: state 17 when true, 18 when false.
        /// </summary>
        private static string CheckSecondOption(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            state = 17 + ((secondOption ? 0 : 1) * 1);
            string result = default;
            return result;
        }

        /// <summary>
        /// Wraps the filled dictionary in FormUrlEncodedContent, whose body is name=value pairs
        /// joined by '&amp;' with spaces as '+', e.g. a = "1", b = "x y" gives a=1&amp;b=x+y. Sets
        /// exitState 0.
        /// </summary>
        private static FormUrlEncodedContent BuildFormContent(ref int state, ref int exitState, ref int resumeState, ref Dictionary<string, string> values, ref int position, string[] pairs)
        {
            FormUrlEncodedContent content = new FormUrlEncodedContent(values);
            exitState = 0;
            return content;
        }

        /// <summary>
        /// Keeps the enumerator as IDisposable when it implements it, so it can be released later;
        /// state 13 when the cast succeeds, 14 when it gives null.
        /// </summary>
        private static string CaptureDisposable(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            IDisposable candidate = enumerator as IDisposable;
            disposable = candidate;
            state = 13 + ((disposable != null ? 0 : 1) * 1);
            string result = default;
            return result;
        }

        /// <summary>
        /// Adds pairs[position] as a name with pairs[position + 1] as its value, steps position by
        /// 2 and loops while a full pair remains: 21 if position &lt; pairs.Length - 1, else 23.
        /// For 4 elements: position 0 adds, 2 &lt; 3 gives 21; position 2 adds, 4 &lt; 3 fails,
        /// giving 23. Dictionary.Add throws on a repeated or null name, so names must be distinct
        /// and non-null.
        /// </summary>
        private static FormUrlEncodedContent AddFormPair(ref int state, ref int exitState, ref int resumeState, ref Dictionary<string, string> values, ref int position, string[] pairs)
        {
            values.Add(pairs[position], pairs[position + 1]);
            int next = position + 2;
            position = next;
            state = 23 + (((position < pairs.Length - 1) ? 1 : 0) * -2);
            FormUrlEncodedContent result = default;
            return result;
        }

        /// <summary>
        /// Tests whether index still points at a complete name/value pair: state 2 when index &lt;
        /// parameters.Length - 1, else 4. An empty array gives 0 &lt; -1, so it goes straight to 4.
        /// </summary>
        private static string CheckPairIndex(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            state = 4 + (((index < parameters.Length - 1) ? 1 : 0) * -2);
            string result = default;
            return result;
        }

        /// <summary>
        /// Starts the form walk at element 0 and moves to state 22.
        /// </summary>
        private static FormUrlEncodedContent ResetFormPosition(ref int state, ref int exitState, ref int resumeState, ref Dictionary<string, string> values, ref int position, string[] pairs)
        {
            int start = 0;
            position = start;
            state = 22;
            FormUrlEncodedContent result = default;
            return result;
        }

        /// <summary>
        /// Needs disposable to be non-null, which holds only after CaptureDisposable chose state
        /// 13. Ends with exitState 22.
        /// </summary>
        private static string DisposeEnumerator(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            disposable.Dispose();
            exitState = 22;
            string result = default;
            return result;
        }

        private static string BuildUrlWithoutPort(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            string result = builder.Uri.GetComponents(UriComponents.Scheme | UriComponents.UserInfo | UriComponents.Host | UriComponents.Path | UriComponents.Query | UriComponents.Fragment, UriFormat.UriEscaped) + suffix;
            exitState = 20;
            return result;
        }

        /// <summary>
        /// The indexer replaces any values already held under that name, so a parameter overrides
        /// the URL's own value, e.g. ?a=1 with ["a", "2"] ends as a=2. Then index moves by 2, and
        /// the loop test matches CheckPairIndex: state 2 while index &lt; parameters.Length - 1,
        /// else 4.
        /// </summary>
        private static string SetQueryPair(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            query[parameters[index]] = parameters[index + 1];
            int next = index + 2;
            index = next;
            state = 4 + (((index < parameters.Length - 1) ? 1 : 0) * -2);
            string result = default;
            return result;
        }

        /// <summary>
        /// Same loop test as AddFormPair without adding anything: 21 while a full pair remains at
        /// position, else 23; an empty pairs array gives 0 &lt; -1 and so 23.
        /// </summary>
        private static FormUrlEncodedContent CheckFormPosition(ref int state, ref int exitState, ref int resumeState, ref Dictionary<string, string> values, ref int position, string[] pairs)
        {
            state = 23 + (((position < pairs.Length - 1) ? 1 : 0) * -2);
            FormUrlEncodedContent result = default;
            return result;
        }

        /// <summary>
        /// Writes the merged query back into the builder; the collection from
        /// HttpUtility.ParseQueryString renders as URL-encoded name=value pairs joined by '&amp;'.
        /// Moves to state 16.
        /// </summary>
        private static string ApplyQuery(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            builder.Query = query.ToString();
            state = 16;
            string result = default;
            return result;
        }

        /// <summary>
        /// Returns value as set by ReadQueryValue or UseEmptyValue and ends with exitState 0.
        /// </summary>
        private static string ReturnValue(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string value, string url, string name)
        {
            string result = value;
            exitState = 0;
            return result;
        }

        /// <summary>
        /// Goes back to state 10 with no other change.
        /// </summary>
        private static string ContinueEnumeration(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            state = 10;
            string result = default;
            return result;
        }

        /// <summary>
        /// new Uri needs an absolute URL and throws UriFormatException otherwise. A missing name
        /// gives null and so the empty string, and a name given several times comes back as its
        /// values joined by commas, e.g. ?t=a&amp;t=b gives "a,b". Ends with exitState 4 and
        /// resumeState 26.
        /// </summary>
        private static string ReadQueryValue(ref int state, ref int exitState, ref int resumeState, Exception exception, ref string value, string url, string name)
        {
            string found = HttpUtility.ParseQueryString(new Uri(url).Query).Get(name) ?? string.Empty;
            value = found;
            exitState = 4;
            resumeState = 26;
            string result = default;
            return result;
        }

        /// <summary>
        /// Branches on whether the query has entries: a count above 0 gives ((1 - 1) * -1) * 9 = 0,
        /// so state 7; an empty query gives ((0 - 1) * -1) * 9 = 9, so state 16, the state
        /// ApplyQuery also moves to.
        /// </summary>
        private static string CheckQueryCount(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            state = 7 + (((((query.Count > 0) ? 1 : 0) + -1) * -1) * 9);
            string result = default;
            return result;
        }

        /// <summary>
        /// Loads url into a UriBuilder and parses its query into an editable collection, then
        /// checks that parameters holds whole name/value pairs: an even length sets state 1 and an
        /// odd one sets 4, e.g. 2 elements give 1 and 3 give 4.
        /// </summary>
        private static string ParseUrl(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            UriBuilder created = new UriBuilder(url);
            builder = created;
            NameValueCollection parsed = HttpUtility.ParseQueryString(builder.Query);
            query = parsed;
            state = 1 + ((((parameters.Length % 2) == 0) ? 0 : 1) * 3);
            string result = default;
            return result;
        }

        /// <summary>
        /// A NameValueCollection's enumerator yields its keys, not its values. Moves to state 8.
        /// </summary>
        private static string StartEnumeration(ref int state, ref int exitState, ref int resumeState, Exception exception, ref UriBuilder builder, ref NameValueCollection query, ref int index, ref string suffix, ref IEnumerator enumerator, ref string key, ref object current, ref IDisposable disposable, string url, string[] parameters, bool firstOption, bool secondOption)
        {
            IEnumerator keys = query.GetEnumerator();
            enumerator = keys;
            state = 8;
            string result = default;
            return result;
        }

        /// <summary>
        /// Runs once, before any static member of the class is first used.
        /// </summary>
        static HttpHelper() => InitializeDispatchTable();
    }
}
