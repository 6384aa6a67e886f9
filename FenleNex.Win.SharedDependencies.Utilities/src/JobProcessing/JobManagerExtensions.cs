/*
 * Validates and creates jobs in a dependency-aware registry keyed by JobIdentifier, split into
 * small step methods that share their working values through ref parameters. Each step either
 * writes nextState to pick the step that runs next, usually by turning a boolean into a number, or
 * writes exitState and returns the value that ends the sequence. The validation steps walk a
 * definition's dependency enumerator, check that each identifier exists in the shared
 * ConcurrentDictionary and does not form a cycle, and dispose the enumerator on the way out. Job
 * creation builds a NewJob, resolves its dependency jobs and chooses a canceled, blocked, queued
 * or waiting job from their states. Closure classes carry the dictionary and identifiers into the
 * LINQ predicates.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

internal static partial class JobManagerExtensions
{
    /// <summary>
    /// Ends the cycle check with false: the dependency chain does not lead back to the job being
    /// checked. Setting exitState to 0 leaves the step sequence.
    /// </summary>
    private static bool ReturnNoCycle(ref int nextState, ref int exitState, ref int resumeState, ref CycleCheckClosure closure, ref Job dependencyJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier currentJobIdentifier, JobIdentifier dependencyIdentifier)
    {
        bool result = false;
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Maps MoveNext to a state with arithmetic instead of a branch: true gives 1 * -5 + 7 = 2,
    /// which handles the next dependency, and false gives 0 * -5 + 7 = 7, which ends the loop. Each
    /// dependency identifier is therefore visited once, in enumeration order.
    /// </summary>
    private static void AdvanceDependencyEnumerator(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        int state = (dependencyEnumerator.MoveNext() ? 1 : 0) * -5 + 7;
        nextState = state;
    }

    /// <summary>
    /// Returns the WaitingJob built in BeginCreateJob unchanged: no dependency decided a terminal,
    /// queued or canceled outcome, so the new job keeps waiting.
    /// </summary>
    private static Job ReturnWaitingJob(ref int nextState, ref int exitState, ref int resumeState, ref CreateJobClosure closure, ref NewJob newJob, ref Job[] dependencyJobs, ref WaitingJob waitingJob, ref Job blockingJob, ref ITerminalJob terminalJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        WaitingJob result = waitingJob;
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Starts a cycle test for one edge from currentJobIdentifier to dependencyIdentifier. It
    /// stores both inputs in a fresh CycleCheckClosure so the recursive predicate used later can
    /// reach them. The returned value is only a default; the output of this step is the state
    /// choice.
    /// </summary>
    private static bool BeginCycleCheck(ref int nextState, ref int exitState, ref int resumeState, ref CycleCheckClosure closure, ref Job dependencyJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier currentJobIdentifier, JobIdentifier dependencyIdentifier)
    {
        CycleCheckClosure newClosure = new CycleCheckClosure();
        closure = newClosure;
        closure.jobsByIdentifier = jobsByIdentifier;
        closure.currentJobIdentifier = currentJobIdentifier;
        int branch;

        // A dependency equal to the job being checked closes a loop at once. Equal takes branch 0
        // and state 22; any other identifier takes state 23. Example: when checking job A, a
        // dependency A leads to 22 and a dependency B leads to 23.
        if (dependencyIdentifier == closure.currentJobIdentifier) branch = 0; else { branch = 1; }
        int state = branch * 1 + 22;
        nextState = state;
        bool result = default;
        return result;
    }

    /// <summary>
    /// Releases the dependency enumerator once validation stops, whether the loop ran to the end or
    /// left early. exitState 16 is the same value that CompleteValidation sets.
    /// </summary>
    private static void DisposeDependencyEnumerator(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        dependencyEnumerator.Dispose();
        exitState = 16;
    }

    /// <summary>
    /// Reports whether every dependency listed in the definition currently maps to a CompletedJob
    /// in the dictionary. All stops at the first false, so one missing or unfinished dependency is
    /// enough to fail. A definition with no dependencies yields true.
    /// </summary>
    private static bool AreDependenciesCompleted(ref int nextState, ref int exitState, ref int resumeState, ref DependencyCompletionClosure closure, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        DependencyCompletionClosure newClosure = new DependencyCompletionClosure();
        closure = newClosure;
        closure.jobsByIdentifier = jobsByIdentifier;
        bool result = Enumerable.All(definition.Dependencies, closure.IsDependencyCompleted);
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Opens the enumerator over the definition's dependencies and moves to state 1. The enumerator
    /// is kept in a ref parameter so the later steps, including disposal, use the same instance.
    /// </summary>
    private static void BeginDependencyEnumeration(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        IEnumerator<JobIdentifier> enumerator = definition.Dependencies.GetEnumerator();
        dependencyEnumerator = enumerator;
        nextState = 1;
    }

    /// <summary>
    /// Reads the current identifier into the shared dependencyIdentifier so that the cycle check
    /// that follows sees it. A registered identifier gives 1 + 3 = state 4; an unknown one gives
    /// state 3.
    /// </summary>
    private static void CheckDependencyExists(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        JobIdentifier current = dependencyEnumerator.Current;
        dependencyIdentifier = current;
        int state = (jobsByIdentifier.ContainsKey(dependencyIdentifier) ? 1 : 0) * 1 + 3;
        nextState = state;
    }

    /// <summary>
    /// Guards disposal: a non-null enumerator gives state 9 and a null one gives state 10. The null
    /// case arises when the sequence exits before BeginDependencyEnumeration has assigned it.
    /// </summary>
    private static void CheckEnumeratorAssigned(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        int branch;

        if (dependencyEnumerator != null) branch = 0; else { branch = 1; }
        int state = branch * 1 + 9;
        nextState = state;
    }

    /// <summary>
    /// Runs the full recursive cycle test for the current dependency. A cycle gives state 5 and no
    /// cycle gives state 6. State 6 is also where ContinueDependencyEnumeration sends control.
    /// </summary>
    private static void CheckDependencyCycle(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        int branch;

        if (WouldCreateCycle(jobsByIdentifier, jobIdentifier, dependencyIdentifier)) branch = 0; else { branch = 1; }
        int state = branch * 1 + 5;
        nextState = state;
    }

    /// <summary>
    /// Collects every WaitingJob in the registry whose dependency list contains the given
    /// identifier. Jobs in any other state are dropped by OfType before the filter runs. ToArray
    /// fixes the result, so later changes to the dictionary do not alter the array the caller
    /// holds.
    /// </summary>
    private static WaitingJob[] GetWaitingDependents(ref int nextState, ref int exitState, ref int resumeState, ref WaitingDependentsClosure closure, JobIdentifier dependencyJobIdentifier, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier)
    {
        WaitingDependentsClosure newClosure = new WaitingDependentsClosure();
        closure = newClosure;
        closure.dependencyJobIdentifier = dependencyJobIdentifier;
        WaitingJob[] result = Enumerable.Where(Enumerable.OfType<WaitingJob>(jobsByIdentifier.Values), closure.DependsOnJob).ToArray();
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Recurses through the dependencies of the dependency that was found, keeping the original
    /// currentJobIdentifier through the closure. Any stops at the first nested cycle. A dependency
    /// with no dependencies of its own yields false. Example: when checking A with dependency B and
    /// B depending on A, the nested call receives A against A and takes state 22.
    /// </summary>
    private static bool CheckNestedDependencies(ref int nextState, ref int exitState, ref int resumeState, ref CycleCheckClosure closure, ref Job dependencyJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier currentJobIdentifier, JobIdentifier dependencyIdentifier)
    {
        bool result = Enumerable.Any(dependencyJob.Dependencies, closure.CreatesCycle);
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Ends the cycle check with true and leaves the step sequence through exitState 0.
    /// </summary>
    private static bool ReturnCycleFound(ref int nextState, ref int exitState, ref int resumeState, ref CycleCheckClosure closure, ref Job dependencyJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier currentJobIdentifier, JobIdentifier dependencyIdentifier)
    {
        bool result = true;
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Goes to state 6, the state CheckDependencyCycle uses when no cycle is found, so the loop
    /// goes on with the next dependency.
    /// </summary>
    private static void ContinueDependencyEnumeration(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        nextState = 6;
    }

    /// <summary>
    /// Tests the resolved dependency jobs with a predicate that is created once and cached in a
    /// static field, so later calls reuse it. Any match gives state 16 and none gives state 17. An
    /// empty dependency array always gives 17.
    /// </summary>
    private static Job CheckAnyDependencyMatches(ref int nextState, ref int exitState, ref int resumeState, ref CreateJobClosure closure, ref NewJob newJob, ref Job[] dependencyJobs, ref WaitingJob waitingJob, ref Job blockingJob, ref ITerminalJob terminalJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        int branch;

        if (Enumerable.Any(dependencyJobs, CachedPredicates.AnyDependencyPredicate ?? (CachedPredicates.AnyDependencyPredicate = new Func<Job, bool>(CachedPredicates.Instance.MatchesAnyDependency)))) branch = 0; else { branch = 1; }
        int state = branch * 1 + 16;
        nextState = state;
        Job result = default;
        return result;
    }

    /// <summary>
    /// Tests whether all resolved dependency jobs satisfy the cached predicate: all gives 1 + 18 =
    /// 19, otherwise 18. All on an empty array is true, so a job without dependencies reaches state
    /// 19.
    /// </summary>
    private static Job CheckAllDependenciesMatch(ref int nextState, ref int exitState, ref int resumeState, ref CreateJobClosure closure, ref NewJob newJob, ref Job[] dependencyJobs, ref WaitingJob waitingJob, ref Job blockingJob, ref ITerminalJob terminalJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        int state = (Enumerable.All(dependencyJobs, CachedPredicates.AllDependenciesPredicate ?? (CachedPredicates.AllDependenciesPredicate = new Func<Job, bool>(CachedPredicates.Instance.MatchesAllDependencies))) ? 1 : 0) * 1 + 18;
        nextState = state;
        Job result = default;
        return result;
    }

    /// <summary>
    /// Leaves the validation loop with exitState 12 and no result.
    /// </summary>
    private static void LeaveValidationLoop(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        exitState = 12;
    }

    /// <summary>
    /// Looks the dependency up through the closure's dictionary and stores the found job for
    /// CheckNestedDependencies. Found gives state 24; an unregistered identifier gives state 25.
    /// </summary>
    private static bool LookupDependencyJob(ref int nextState, ref int exitState, ref int resumeState, ref CycleCheckClosure closure, ref Job dependencyJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier currentJobIdentifier, JobIdentifier dependencyIdentifier)
    {
        int branch;

        if (closure.jobsByIdentifier.TryGetValue(dependencyIdentifier, out dependencyJob)) branch = 0; else { branch = 1; }
        int state = branch * 1 + 24;
        nextState = state;
        bool result = default;
        return result;
    }

    /// <summary>
    /// Sets exitState 14 and records resumeState 11, so the disposal steps run before control goes
    /// back to state 11.
    /// </summary>
    private static void EnterFinally(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        exitState = 14;
        resumeState = 11;
    }

    /// <summary>
    /// Builds the new job, stamped with the current UTC time. It resolves each dependency
    /// identifier to its registered Job through the closure and derives the waiting form up front,
    /// so every outcome step has what it needs. The first dependency that matches the cached
    /// terminal predicate, if it implements ITerminalJob, becomes both blockingJob and terminalJob.
    /// </summary>
    private static Job BeginCreateJob(ref int nextState, ref int exitState, ref int resumeState, ref CreateJobClosure closure, ref NewJob newJob, ref Job[] dependencyJobs, ref WaitingJob waitingJob, ref Job blockingJob, ref ITerminalJob terminalJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        CreateJobClosure newClosure = new CreateJobClosure();
        closure = newClosure;
        closure.jobsByIdentifier = jobsByIdentifier;
        NewJob createdJob = new NewJob(definition, DateTimeOffset.UtcNow);
        newJob = createdJob;
        // The closure's lookup reads the dictionary by indexer (see GetJob), so an identifier
        // missing from the registry throws KeyNotFoundException here rather than yielding null.
        Job[] jobs = Enumerable.Select(newJob.Dependencies, closure.LookupJob).ToArray();
        dependencyJobs = jobs;
        WaitingJob waiting = newJob.Wait();
        waitingJob = waiting;
        Job firstTerminal = Enumerable.FirstOrDefault(dependencyJobs, CachedPredicates.TerminalDependencyPredicate ?? (CachedPredicates.TerminalDependencyPredicate = new Func<Job, bool>(CachedPredicates.Instance.MatchesTerminalDependency)));
        blockingJob = firstTerminal;
        ITerminalJob terminal = blockingJob as ITerminalJob;
        terminalJob = terminal;
        int branch;

        // A terminal dependency gives state 14 and none gives state 15. When FirstOrDefault finds
        // no match, blockingJob is null, the cast also yields null, and state 15 follows.
        if (terminalJob != null) branch = 0; else { branch = 1; }
        int state = branch * 1 + 14;
        nextState = state;
        Job result = default;
        return result;
    }

    /// <summary>
    /// Ends a validation pass with exitState 16.
    /// </summary>
    private static void CompleteValidation(ref int nextState, ref int exitState, ref int resumeState, Exception exception, ref IEnumerator<JobIdentifier> dependencyEnumerator, ref JobIdentifier dependencyIdentifier, ref DefaultInterpolatedStringHandler messageHandler, ref object messageArgument, ref DefaultInterpolatedStringHandler secondMessageHandler, IJobDefinition definition, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, JobIdentifier jobIdentifier)
    {
        exitState = 16;
    }

    /// <summary>
    /// Turns the waiting form of the new job into a CanceledJob and returns it as the creation
    /// result.
    /// </summary>
    private static Job ReturnCanceledJob(ref int nextState, ref int exitState, ref int resumeState, ref CreateJobClosure closure, ref NewJob newJob, ref Job[] dependencyJobs, ref WaitingJob waitingJob, ref Job blockingJob, ref ITerminalJob terminalJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        CanceledJob result = waitingJob.Cancel();
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Queues from the NewJob itself, not from its waiting form, and returns the QueuedJob.
    /// </summary>
    private static Job ReturnQueuedJob(ref int nextState, ref int exitState, ref int resumeState, ref CreateJobClosure closure, ref NewJob newJob, ref Job[] dependencyJobs, ref WaitingJob waitingJob, ref Job blockingJob, ref ITerminalJob terminalJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        QueuedJob result = newJob.Queue();
        exitState = 0;
        return result;
    }

    /// <summary>
    /// Blocks the waiting job on the dependency found in BeginCreateJob. blockingJob and
    /// terminalJob are the same object, passed once by identifier and once as its terminal view.
    /// </summary>
    private static Job ReturnBlockedJob(ref int nextState, ref int exitState, ref int resumeState, ref CreateJobClosure closure, ref NewJob newJob, ref Job[] dependencyJobs, ref WaitingJob waitingJob, ref Job blockingJob, ref ITerminalJob terminalJob, ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier, IJobDefinition definition)
    {
        BlockedJob result = waitingJob.Block(blockingJob.Identifier, terminalJob);
        exitState = 0;
        return result;
    }

    [Serializable]
    private sealed partial class CachedPredicates
    {
        /// <summary>
        /// Single shared instance whose methods back the cached delegates below; CreateInstance
        /// fills it.
        /// </summary>
        public static CachedPredicates Instance;

        /// <summary>
        /// Delegate cache filled on first use by the ?? assignment in BeginCreateJob; the two
        /// fields below are filled the same way by the Any and All checks.
        /// </summary>
        public static Func<Job, bool> TerminalDependencyPredicate;

        public static Func<Job, bool> AnyDependencyPredicate;

        public static Func<Job, bool> AllDependenciesPredicate;

        /// <summary>
        /// Records that the job is not terminal and returns that flag, ending the predicate.
        /// </summary>
        private static bool SetNotTerminal(ref int nextState, ref int exitState, ref int resumeState, ref bool matches, Job job)
        {
            bool value = false;
            matches = value;
            bool result = matches;
            exitState = 0;
            return result;
        }

        /// <summary>
        /// True only for a CanceledJob.
        /// </summary>
        private static bool IsCanceledJob(ref int nextState, ref int exitState, ref int resumeState, Job job)
        {
            bool result = job is CanceledJob;
            exitState = 0;
            return result;
        }

        /// <summary>
        /// Creates the shared instance and leaves with exitState 2.
        /// </summary>
        private static void CreateInstance(ref int nextState, ref int exitState, ref int resumeState)
        {
            Instance = new CachedPredicates();
            exitState = 2;
        }

        /// <summary>
        /// A job that is not faulted gives state 4; a FaultedJob gives state 5.
        /// </summary>
        private static bool CheckFaultedJob(ref int nextState, ref int exitState, ref int resumeState, ref bool matches, Job job)
        {
            int branch;

            // State 5 is the target CheckFailedJob and CheckBlockedJob also pick for failed and
            // blocked jobs, so all three kinds converge on one step.
            if (!(job is FaultedJob)) branch = 0; else { branch = 1; }
            int state = branch * 1 + 4;
            nextState = state;
            bool result = default;
            return result;
        }

        /// <summary>
        /// A BlockedJob gives state 5 and any other job gives state 6.
        /// </summary>
        private static bool CheckBlockedJob(ref int nextState, ref int exitState, ref int resumeState, ref bool matches, Job job)
        {
            int branch;

            if (job is BlockedJob) branch = 0; else { branch = 1; }
            int state = branch * 1 + 5;
            nextState = state;
            bool result = default;
            return result;
        }

        /// <summary>
        /// Returns whatever the earlier steps stored in matches.
        /// </summary>
        private static bool ReturnMatch(ref int nextState, ref int exitState, ref int resumeState, ref bool matches, Job job)
        {
            bool result = matches;
            exitState = 0;
            return result;
        }

        /// <summary>
        /// Marks the job as terminal, then goes to state 7 instead of returning directly.
        /// </summary>
        private static bool SetTerminal(ref int nextState, ref int exitState, ref int resumeState, ref bool matches, Job job)
        {
            bool value = true;
            matches = value;
            nextState = 7;
            bool result = default;
            return result;
        }

        /// <summary>
        /// True only for a CompletedJob.
        /// </summary>
        private static bool IsCompletedJob(ref int nextState, ref int exitState, ref int resumeState, Job job)
        {
            bool result = job is CompletedJob;
            exitState = 0;
            return result;
        }

        /// <summary>
        /// Uses a step of 2: a job that is not failed gives 0 * 2 + 3 = 3, and a FailedJob gives 1
        /// * 2 + 3 = 5, skipping state 4.
        /// </summary>
        private static bool CheckFailedJob(ref int nextState, ref int exitState, ref int resumeState, ref bool matches, Job job)
        {
            int branch;

            if (!(job is FailedJob)) branch = 0; else { branch = 1; }
            int state = branch * 2 + 3;
            nextState = state;
            bool result = default;
            return result;
        }
    }

    private sealed partial class WaitingDependentsClosure
    {
        /// <summary>
        /// Identifier the waiting jobs are tested against in GetWaitingDependents.
        /// </summary>
        public JobIdentifier dependencyJobIdentifier;

        /// <summary>
        /// Contains uses the default equality of JobIdentifier, so a waiting job counts once
        /// however many times it lists the identifier.
        /// </summary>
        private static bool CheckDependsOn(ref int nextState, ref int exitState, ref int resumeState, WaitingJob waitingJob, WaitingDependentsClosure closure)
        {
            bool result = Enumerable.Contains(waitingJob.Dependencies, closure.dependencyJobIdentifier);
            exitState = 0;
            return result;
        }
    }

    private sealed partial class CreateJobClosure
    {
        /// <summary>
        /// Registry that GetJob reads when BeginCreateJob resolves dependency identifiers.
        /// </summary>
        public ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier;

        /// <summary>
        /// Reads by indexer, so an unknown identifier throws KeyNotFoundException instead of
        /// returning null.
        /// </summary>
        private static Job GetJob(ref int nextState, ref int exitState, ref int resumeState, CreateJobClosure closure, JobIdentifier jobIdentifier)
        {
            Job result = closure.jobsByIdentifier[jobIdentifier];
            exitState = 0;
            return result;
        }
    }

    private sealed partial class DependencyCompletionClosure
    {
        public ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier;

        /// <summary>
        /// Found gives state 2, which checks for completion; a missing identifier gives state 3,
        /// which reports false.
        /// </summary>
        private static bool TryGetDependencyJob(ref int nextState, ref int exitState, ref int resumeState, ref Job dependencyJob, DependencyCompletionClosure closure, JobIdentifier dependencyIdentifier)
        {
            int branch;

            if (closure.jobsByIdentifier.TryGetValue(dependencyIdentifier, out dependencyJob)) branch = 0; else { branch = 1; }
            int state = branch * 1 + 2;
            nextState = state;
            bool result = default;
            return result;
        }

        /// <summary>
        /// A dependency that is not registered counts as not completed, so AreDependenciesCompleted
        /// returns false.
        /// </summary>
        private static bool ReturnMissingDependency(ref int nextState, ref int exitState, ref int resumeState, ref Job dependencyJob, DependencyCompletionClosure closure, JobIdentifier dependencyIdentifier)
        {
            bool result = false;
            exitState = 0;
            return result;
        }

        /// <summary>
        /// Only a CompletedJob satisfies the dependency; every other job state yields false.
        /// </summary>
        private static bool IsDependencyJobCompleted(ref int nextState, ref int exitState, ref int resumeState, ref Job dependencyJob, DependencyCompletionClosure closure, JobIdentifier dependencyIdentifier)
        {
            bool result = dependencyJob is CompletedJob;
            exitState = 0;
            return result;
        }
    }

    private sealed partial class CycleCheckClosure
    {
        /// <summary>
        /// Registry and job identifier copied in by BeginCycleCheck so the recursive predicate can
        /// reach them.
        /// </summary>
        public ConcurrentDictionary<JobIdentifier, Job> jobsByIdentifier;

        public JobIdentifier currentJobIdentifier;

        /// <summary>
        /// Continues the cycle search one level deeper, keeping the same currentJobIdentifier and
        /// testing each nested dependency identifier in turn.
        /// </summary>
        private static bool CheckDependencyCreatesCycle(ref int nextState, ref int exitState, ref int resumeState, CycleCheckClosure closure, JobIdentifier dependencyIdentifier)
        {
            bool result = WouldCreateCycle(closure.jobsByIdentifier, closure.currentJobIdentifier, dependencyIdentifier);
            exitState = 0;
            return result;
        }
    }
}
