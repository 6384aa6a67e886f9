/*
 * Sends an HTTP POST through an HttpClient and returns the response as a Task, driven by a
 * hand-built IAsyncStateMachine. StartPost loads the client, URI and content into a
 * PostStateMachine struct and starts it through an AsyncTaskMethodBuilder. Each entry into the
 * machine reads `State` and uses it to choose between a fresh run and a resume after an await. On
 * suspension, the awaiter is saved in `_awaiter` and a continuation is registered. On completion
 * or failure, `State` becomes -2 and the builder's task gets the response or the exception.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.Http;

public static partial class HttpClientExtensions
{
    /// <summary>
    /// Filled by InitializeDispatchTable in the static constructor, before the first use of the
    /// type.
    /// </summary>
    private static nint[] _dispatchTable;

    static HttpClientExtensions() => InitializeDispatchTable();

    /// <summary>
    /// The fields must be assigned and the builder created before Start, because Start runs the
    /// machine's first step synchronously on the caller's thread. That first step runs up to the
    /// first await that is not yet complete.
    /// </summary>
    private static Task<HttpResponseMessage> StartPost(ref int next, ref int exit, ref int resume, ref PostStateMachine machine, HttpClient client, string requestUri, HttpContent content)
    {
        machine.Builder = AsyncTaskMethodBuilder<HttpResponseMessage>.Create();
        machine.client = client;
        machine.requestUri = requestUri;
        machine.iContent = content;
        // State -1 marks a machine that is running and not suspended, so the first resume check
        // sees a non-zero value and takes the fresh path.
        machine.State = -1;
        machine.Builder.Start(ref machine);
        // The builder's Task is completed later by SetResult or SetException, possibly on another
        // thread after a suspension.
        Task<HttpResponseMessage> task = machine.Builder.Task;
        exit = 1;
        return task;
    }
    [StructLayout(LayoutKind.Auto)]
    private partial struct PostStateMachine : IAsyncStateMachine
    {
        /// <summary>
        /// State holds -1 while running, 0 while suspended at the await, and -2 once the task has
        /// been completed.
        /// </summary>
        public int State;
        public AsyncTaskMethodBuilder<HttpResponseMessage> Builder;
        public HttpClient client;
        public string requestUri;
        public HttpContent iContent;
        /// <summary>
        /// Keeps the pending awaiter alive between suspension and resumption; it is cleared again
        /// in ResumeAfterAwait.
        /// </summary>
        private TaskAwaiter<HttpResponseMessage> _awaiter;
        private static nint[] _dispatchTable;

        static PostStateMachine() => InitializeDispatchTable();

        private static void FailWithException(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            Exception caught = exception;
            error = caught;
            // The machine is marked finished before the task is faulted with the caught exception.
            machine.State = -2;
            machine.Builder.SetException(error);
            exit = 14;
            resume = 8;
        }
        private static void CompleteWithResult(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            machine.State = -2;
            // `result` holds the response obtained from the awaiter by either
            // GetResultSynchronously or ResumeAfterAwait.
            machine.Builder.SetResult(result);
            exit = 10;
        }
        private static void ReadState(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            // The state is copied into the local `currentState`, which CheckResuming tests next.
            int stateValue = machine.State;
            currentState = stateValue;
            next = 1;
        }
        private static void LeaveTry(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            exit = 10;
        }
        private static void ScheduleContinuation(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            ref PostStateMachine target = ref machine;
            int awaiting = 0;
            currentState = awaiting;
            target.State = awaiting;
            machine._awaiter = awaiter;
            // On the first suspension the builder boxes the struct, so `State` and `_awaiter` must
            // be written before this call or the resumed copy would not see them.
            machine.Builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
            exit = 14;
            resume = 8;
        }
        private static void GetResultSynchronously(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            // GetResult returns the HttpResponseMessage, or rethrows the exception the request
            // task ended with.
            HttpResponseMessage response = awaiter.GetResult();
            result = response;
            exit = 14;
            resume = 7;
        }
        private static void SetMachine(ref int next, ref int exit, ref int resume, ref PostStateMachine machine, IAsyncStateMachine stateMachine)
        {
            // The builder keeps a reference to the boxed machine it resumes; the step then
            // finishes with `exit` set to 0.
            machine.Builder.SetStateMachine(stateMachine);
            exit = 0;
        }
        private static void CheckResuming(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            int offset;
            if (currentState != 0) offset = 0; else {
                offset = 1;
            }
            // A non-zero state such as -1 gives 0 * 2 + 2 = 2; state 0, a resume after suspension,
            // gives 1 * 2 + 2 = 4.
            int target = offset * 2 + 2;
            next = target;
        }
        private static void ResumeAfterAwait(ref int next, ref int exit, ref int resume, Exception exception, ref int currentState, ref object scratch, ref TaskAwaiter<HttpResponseMessage> awaiter, ref HttpResponseMessage result, ref Exception error, ref PostStateMachine machine)
        {
            TaskAwaiter<HttpResponseMessage> stored = machine._awaiter;
            awaiter = stored;
            // Resetting the field drops the reference to the completed task held in the stored
            // awaiter.
            machine._awaiter = default(TaskAwaiter<HttpResponseMessage>);
            ref PostStateMachine target = ref machine;
            int running = -1;
            int stateValue = running;
            currentState = stateValue;
            // State goes back to -1 before GetResult, so a throwing GetResult does not leave the
            // machine recorded as suspended.
            target.State = running;
            HttpResponseMessage response = awaiter.GetResult();
            result = response;
            exit = 14;
            resume = 7;
        }
    }
}
