/*
 * Builds web links for buying a license, adding activations and extending a license, each tagged
 * with the lowercase name of the running program. The class is a lazily created singleton: the
 * Instance getter takes a Monitor lock on a shared gate, creates or reuses the one object and
 * releases the lock in a finally block. The static constructor sets BASE_URL once before any of
 * this. The public URL methods build through BuildUrl, apart from the empty result for a missing
 * product key, and helper steps report their branch through a state value that the caller then
 * tests.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using FenleNex.Win.SharedDependencies.Utilities.Logging.Interfaces;

namespace FenleNex.Win.SharedDependencies.Utilities.Http
{
    public class VanityRedirectHelper
    {
        private readonly IAbstractLogger _logger;
        /// <summary>
        /// Set only by CreateInstance, inside the lock; null until the first Instance call.
        /// </summary>
        private static VanityRedirectHelper _instance;
        /// <summary>
        /// Gate object for Monitor in the Instance getter; readonly, so every thread locks the same
        /// object.
        /// </summary>
        private static readonly object _instanceLock = new object();
        /// <summary>
        /// Assigned once by InitializeBaseUrl from the static constructor; BuildUrl trims any
        /// trailing '/' from it before adding the action.
        /// </summary>
        private static string BASE_URL;
        /// <summary>
        /// Computed on first Value and cached for the process; Lazy's default mode runs the factory
        /// on one thread only. Uses the entry assembly's file name without extension, e.g.
        /// C:\Apps\MyTool.exe gives MyTool, and falls back to the AppDomain's friendly name when
        /// there is no entry assembly or its Location is empty.
        /// </summary>
        private static readonly Lazy<string> _callingAppName = new Lazy<string>(() =>
        {
            var exePath = Assembly.GetEntryAssembly()?.Location;
            return string.IsNullOrEmpty(exePath)
                ? AppDomain.CurrentDomain.FriendlyName
                : Path.GetFileNameWithoutExtension(exePath);
        });
        private static nint[] _dispatchTable;

        /// <summary>
        /// Runs once before the first use of the class, so BASE_URL is set before any URL is built;
        /// buffer only carries the character array into the string.
        /// </summary>
        static VanityRedirectHelper()
        {
            int state = 0, exitState = 0, resumeState = 0;
            object buffer = null;
            InitializeBaseUrl(ref state, ref exitState, ref resumeState, ref buffer);
        }

        /// <summary>
        /// The one instance, created under the lock on first use.
        /// </summary>
        public static VanityRedirectHelper Instance
        {
            get
            {
                // Every call takes the lock, even after the instance exists. PrepareLock sets
                // state 1 and lockTaken false, AcquireLock enters the lock and sets 2 when
                // _instance is null or 3 when it is set, and the finally block releases only when
                // CheckLockTaken reports state 5.
                int state = 0, exitState = 0, resumeState = 0;
                object lockObject = null;
                bool lockTaken = false;
                VanityRedirectHelper instance = null;
                PrepareLock(ref state, ref exitState, ref resumeState, null, ref lockObject, ref lockTaken, ref instance);
                try
                {
                    AcquireLock(ref state, ref exitState, ref resumeState, null, ref lockObject, ref lockTaken, ref instance);
                    // State 2 means no instance existed when the lock was taken, so the object is
                    // created here at most once.
                    if (state == 2)
                        CreateInstance(ref state, ref exitState, ref resumeState, null, ref lockObject, ref lockTaken, ref instance);
                    else
                        UseExistingInstance(ref state, ref exitState, ref resumeState, null, ref lockObject, ref lockTaken, ref instance);
                }
                finally
                {
                    CheckLockTaken(ref state, ref exitState, ref resumeState, null, ref lockObject, ref lockTaken, ref instance);
                    // State 5 means lockTaken is true; Monitor.Exit without holding the lock
                    // throws SynchronizationLockException, so a failed Enter skips the release.
                    if (state == 5)
                        ReleaseLock(ref state, ref exitState, ref resumeState, null, ref lockObject, ref lockTaken, ref instance);
                }
                return ReturnInstance(ref state, ref exitState, ref resumeState, null, ref lockObject, ref lockTaken, ref instance);
            }
        }

        /// <summary>
        /// No product key goes in, so the URL carries only app and, for a non-empty slug, ref, e.g.
        /// {base}/buy?app=mytool&amp;ref=header.
        /// </summary>
        public string BuyLicenseUrl(string slug)
        {
            return BuildUrl("buy", slug, string.Empty);
        }

        public string AddActivationsUrl(string productKey, string slug)
        {
            return BuildUrlForProductKey("add-activations", productKey, slug);
        }

        public string ExtendUrl(string productKey, string slug)
        {
            return BuildUrlForProductKey("extend", productKey, slug);
        }

        /// <summary>
        /// A null or empty product key gives an empty URL.
        /// </summary>
        private string BuildUrlForProductKey(string action, string productKey, string slug)
        {
            // CheckValue sets state 21 for a non-empty key and 22 for a null or empty one. The key
            // is escaped before it is added, e.g. AB+1/Z becomes &key=AB%2B1%2FZ.
            int state = 0, exitState = 0, resumeState = 0;
            object payload = null;
            CheckValue(ref state, ref exitState, ref resumeState, ref payload, productKey);
            return state == 22
                ? ReturnEmpty(ref state, ref exitState, ref resumeState, ref payload, productKey)
                : BuildUrl(action, slug, $"&key={Uri.EscapeDataString(productKey)}");
        }

        /// <summary>
        /// BASE_URL, the action, the calling app's name, the given query part and, when there is
        /// one, the slug that tells which button asked.
        /// </summary>
        private string BuildUrl(string action, string slug, string query)
        {
            // Trace for action extend, app MyTool, key K1 and slug menu:
            // {base}/extend?app=mytool&key=K1&ref=menu; with an empty slug the &ref part is left
            // off. The query argument is inserted as is, so it must already start with '&' and be
            // escaped.
            int state = 0, exitState = 0, resumeState = 0;
            string result = null, target = null;
            object payload = null;
            var appName = GetCallingAppName(ref state, ref exitState, ref resumeState);
            var url = $"{BASE_URL.TrimEnd('/')}/{action}?app={Uri.EscapeDataString(appName)}{query}";
            CheckSlug(ref state, ref exitState, ref resumeState, ref result, ref payload, ref target, slug, this);
            return state == 18 ? $"{url}&ref={Uri.EscapeDataString(slug)}" : url;
        }

        /// <summary>
        /// State 18 for a non-empty slug, 19 for null or empty; BuildUrl adds ref only on 18.
        /// </summary>
        private static string CheckSlug(ref int state, ref int exitState, ref int resumeState, ref string result, ref object payload, ref string target, string slug, VanityRedirectHelper helper)
        {
            state = (string.IsNullOrEmpty(slug) ? 1 : 0) * 1 + 18;
            string value = default;
            return value;
        }

        /// <summary>
        /// Only sets exitState 10, the same value ReleaseLock uses.
        /// </summary>
        private static VanityRedirectHelper ExitInstanceLookup(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            exitState = 10;
            VanityRedirectHelper result = default;
            return result;
        }

        /// <summary>
        /// Returns the instance the getter stored in its local and sets exitState 9.
        /// </summary>
        private static VanityRedirectHelper ReturnInstance(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            VanityRedirectHelper result = instance;
            exitState = 9;
            return result;
        }

        /// <summary>
        /// Lowercases with the invariant culture so the app name does not depend on the user's
        /// locale, e.g. MyTool becomes mytool.
        /// </summary>
        private static string GetCallingAppName(ref int state, ref int exitState, ref int resumeState)
        {
            string name = _callingAppName.Value.ToLowerInvariant();
            exitState = 0;
            return name;
        }

        /// <summary>
        /// Result for a missing product key; value is ignored.
        /// </summary>
        private static string ReturnEmpty(ref int state, ref int exitState, ref int resumeState, ref object payload, string value)
        {
            string result = string.Empty;
            exitState = 0;
            return result;
        }

        /// <summary>
        /// State 5 when the lock is held, 6 when Enter never took it.
        /// </summary>
        private static VanityRedirectHelper CheckLockTaken(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            state = 5 + ((lockTaken ? 0 : 1) * 1);
            VanityRedirectHelper result = default;
            return result;
        }

        /// <summary>
        /// Runs inside the lock, so two threads cannot both see null and each create an object; the
        /// new object goes both into _instance and into the getter's local.
        /// </summary>
        private static VanityRedirectHelper CreateInstance(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            _instance = new VanityRedirectHelper();
            VanityRedirectHelper created = _instance;
            instance = created;
            exitState = 13;
            resumeState = 7;
            VanityRedirectHelper result = default;
            return result;
        }

        /// <summary>
        /// Builds the 24-character base address, each char computed from two integer constants by
        /// XOR, and stores it as a string in BASE_URL.
        /// </summary>
        private static void InitializeBaseUrl(ref int state, ref int exitState, ref int resumeState, ref object buffer)
        {
            buffer = new char[24] { (char)(78173242 ^ 78173266), (char)(678790031 ^ 678790139), (char)(1898989998 ^ 1898990042), (char)(878273535 ^ 878273423), (char)(1331150736 ^ 1331150819), (char)(436088134 ^ 436088188), (char)(1067916854 ^ 1067916825), (char)(1714785467 ^ 1714785428), (char)(432551200 ^ 432551240), (char)(933031503 ^ 933031466), (char)(1158349563 ^ 1158349471), (char)(862243567 ^ 862243464), (char)(842496789 ^ 842496880), (char)(2111691276 ^ 2111691298), (char)(1570973323 ^ 1570973437), (char)(846284627 ^ 846284602), (char)(1338179370 ^ 1338179406), (char)(654743708 ^ 654743801), (char)(1485570723 ^ 1485570764), (char)(1382828148 ^ 1382828123), (char)(1943341637 ^ 1943341604), (char)(556283306 ^ 556283354), (char)(163644243 ^ 163644195), (char)(178753570 ^ 178753549) };
            BASE_URL = new string((char[])buffer);
            exitState = 0;
        }

        /// <summary>
        /// Private, so the Instance getter is the only way to get an object.
        /// </summary>
        private VanityRedirectHelper()
        {
            ;
        }

        /// <summary>
        /// Copies the stored instance into the getter's local and sets the same exitState 13 and
        /// resumeState 7 as CreateInstance.
        /// </summary>
        private static VanityRedirectHelper UseExistingInstance(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            VanityRedirectHelper existing = _instance;
            instance = existing;
            exitState = 13;
            resumeState = 7;
            VanityRedirectHelper result = default;
            return result;
        }

        /// <summary>
        /// Releases the gate; reached only when lockTaken is true.
        /// </summary>
        private static VanityRedirectHelper ReleaseLock(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            Monitor.Exit(lockObject);
            exitState = 10;
            VanityRedirectHelper result = default;
            return result;
        }

        /// <summary>
        /// State 21 for a non-empty value, 22 for null or empty.
        /// </summary>
        private static string CheckValue(ref int state, ref int exitState, ref int resumeState, ref object payload, string value)
        {
            state = 21 + ((string.IsNullOrEmpty(value) ? 1 : 0) * 1);
            string result = default;
            return result;
        }

        /// <summary>
        /// Loads the shared gate and clears lockTaken before the try block, so the finally block
        /// never sees a stale true.
        /// </summary>
        private static VanityRedirectHelper PrepareLock(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            object gate = _instanceLock;
            lockObject = gate;
            bool taken = false;
            lockTaken = taken;
            state = 1;
            VanityRedirectHelper result = default;
            return result;
        }

        /// <summary>
        /// Monitor.Enter with a ref flag sets lockTaken to true once the lock is held, so the
        /// finally block knows whether to release. Then state 2 when _instance is still null, 3
        /// when it exists.
        /// </summary>
        private static VanityRedirectHelper AcquireLock(ref int state, ref int exitState, ref int resumeState, Exception exception, ref object lockObject, ref bool lockTaken, ref VanityRedirectHelper instance)
        {
            Monitor.Enter(lockObject, ref lockTaken);
            state = 2 + ((_instance == null ? 0 : 1) * 1);
            VanityRedirectHelper result = default;
            return result;
        }
    }
}
