/*
 * Stores, reads and deletes Windows Credential Manager entries through CredentialManager, keyed by
 * a target name. Each step is its own method with a shared set of ref parameters: next, exit and
 * jump report where the sequence continues, while result, credential, userName and password carry
 * data between steps. A read branches on whether ReadCredential found an entry. A found entry
 * fills either a (user name, password, comment) tuple or the userName and password outputs, and a
 * miss gives null or false. Write and delete set result to true once the library call returns, and
 * the Return steps hand result back.
 */
using System;
using log4net;
using Meziantou.Framework.Win32;

namespace FenleNex.Win.SharedDependencies.Utilities.Credentials
{
    public static class CredentialsHelper
    {
        /// <summary>
        /// InitializeLogger assigns it, and GetCurrentMethod().DeclaringType resolves to
        /// CredentialsHelper, so log entries are named after this class.
        /// </summary>
        private static ILog m_Logger;
        private static nint[] m_StaticData;

        /// <summary>
        /// Returns whatever result holds, which DeleteCredentialCore sets to true after a delete
        /// completes, and sets exit to 0.
        /// </summary>
        private static bool ReturnDeleteResult(ref int next, ref int exit, ref int jump, System.Exception exception, ref bool result, ref System.Exception caught, ref object context, string target)
        {
            var Result = result;
            exit = 0;
            return Result;
        }

        /// <summary>
        /// Returns the tuple built by CreateCredentialTuple or the null from SetReadResultEmpty,
        /// and sets exit to 6 rather than the 0 used by the other Return steps.
        /// </summary>
        private static System.Tuple<string, string, string> ReturnReadResult(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref Tuple<string, string, string> result, ref System.Exception caught, ref object context, string target)
        {
            var Result = result;
            exit = 6;
            return Result;
        }

        /// <summary>
        /// Miss path of the out-parameter read: result becomes false with exit 4 and jump 10, the
        /// same codes SetCredentialOutputs sets on the found path; the method's own return value is
        /// default and carries no outcome.
        /// </summary>
        private static bool SetCredentialsNotFound(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref bool result, ref System.Exception caught, ref object context, ref string userName, ref string password, string target)
        {
            const bool Value = false;
            result = Value;
            exit = 4;
            jump = 10;
            return default;
        }

        /// <summary>
        /// If sessionOnly is true, the entry gets Session persistence and lasts only for the
        /// current logon session; otherwise LocalMachine keeps it across logons on this computer.
        /// result becomes true only after WriteCredential returns, so if the call throws, the
        /// assignments below are not reached.
        /// </summary>
        private static bool WriteCredentialCore(ref int next, ref int exit, ref int jump, System.Exception exception, ref bool result, ref System.Exception caught, ref object context, string target, string userName, string password, bool sessionOnly)
        {
            CredentialManager.WriteCredential(target, userName, password, sessionOnly ? CredentialPersistence.Session : CredentialPersistence.LocalMachine);
            const bool Value = true;
            result = Value;
            exit = 5;
            jump = 13;
            return default;
        }

        private static bool ReturnWriteResult(ref int next, ref int exit, ref int jump, System.Exception exception, ref bool result, ref System.Exception caught, ref object context, string target, string userName, string password, bool sessionOnly)
        {
            var Result = result;
            exit = 0;
            return Result;
        }

        private static bool ReturnTryGetResult(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref bool result, ref System.Exception caught, ref object context, ref string userName, ref string password, string target)
        {
            var Result = result;
            exit = 0;
            return Result;
        }

        /// <summary>
        /// Nulls both outputs so neither keeps an earlier value from the caller, then sets next to
        /// 6.
        /// </summary>
        private static bool ClearCredentialOutputs(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref bool result, ref System.Exception caught, ref object context, ref string userName, ref string password, string target)
        {
            userName = null;
            password = null;
            next = 6;
            return default;
        }

        /// <summary>
        /// Null result for a tuple read that found nothing, using the same exit 9 and jump 4 as
        /// CreateCredentialTuple.
        /// </summary>
        private static System.Tuple<string, string, string> SetReadResultEmpty(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref Tuple<string, string, string> result, ref System.Exception caught, ref object context, string target)
        {
            System.Tuple<string, string, string> Result = null;
            result = Result;
            exit = 9;
            jump = 4;
            return default;
        }

        private static System.Tuple<string, string, string> ReadCredentialForTuple(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref Tuple<string, string, string> result, ref System.Exception caught, ref object context, string target)
        {
            var stored = CredentialManager.ReadCredential(target);
            credential = stored;
            // A found entry gives next = 0*1+1 = 1, and a miss gives next = 1*1+1 = 2.
            next = (credential != null ? 0 : 1) * 1 + 1;
            return default;
        }

        private static void InitializeLogger(ref int next, ref int exit, ref int jump)
        {
            m_Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            exit = 0;
        }

        private static bool ReadCredentialForOutputs(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref bool result, ref System.Exception caught, ref object context, ref string userName, ref string password, string target)
        {
            var stored = CredentialManager.ReadCredential(target);
            credential = stored;
            // The test is inverted compared with ReadCredentialForTuple: a miss gives next = 0+7 =
            // 7, and a found entry gives 1+7 = 8.
            next = (credential == null ? 0 : 1) * 1 + 7;
            return default;
        }

        private static bool DeleteCredentialCore(ref int next, ref int exit, ref int jump, System.Exception exception, ref bool result, ref System.Exception caught, ref object context, string target)
        {
            // If DeleteCredential throws, the true assignment and the exit and jump codes below
            // are skipped.
            CredentialManager.DeleteCredential(target);
            const bool Value = true;
            result = Value;
            exit = 4;
            jump = 16;
            return default;
        }

        private static System.Tuple<string, string, string> CreateCredentialTuple(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref Tuple<string, string, string> result, ref System.Exception caught, ref object context, string target)
        {
            // credential must be non-null here, and the tuple order is UserName, Password,
            // Comment.
            var Result = new System.Tuple<string, string, string>(credential.UserName, credential.Password, credential.Comment);
            result = Result;
            exit = 9;
            jump = 4;
            return default;
        }

        private static bool SetCredentialOutputs(ref int next, ref int exit, ref int jump, System.Exception exception, ref Credential credential, ref bool result, ref System.Exception caught, ref object context, ref string userName, ref string password, string target)
        {
            // credential must be non-null, and only name and password are copied; the comment is
            // not returned on this path.
            userName = credential.UserName;
            password = credential.Password;
            const bool Value = true;
            result = Value;
            exit = 4;
            jump = 10;
            return default;
        }
    }
}
