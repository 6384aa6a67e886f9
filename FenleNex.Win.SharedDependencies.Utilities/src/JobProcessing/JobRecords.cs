// ReSharper disable CollectionNeverUpdated.Global

using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// Models job states as immutable records that wrap a job definition and forward its identifier,
/// dependencies and runtime type. Each derived record is a terminal state that carries its outcome.
/// The creation time is stamped with the current time unless the protected constructor supplies
/// one. Dependencies, definition type and creation time are left out of JSON.
/// </summary>
public abstract record Job(IJobDefinition JobDefinition)
    : IJob
{
    /// <summary>
    /// Used by the states that carry the creation time over from the state before them.
    /// </summary>
    protected Job(IJobDefinition jobDefinition, DateTimeOffset created)
        : this(jobDefinition) => CreationTime = created;

    [JsonIgnore]
    public IReadOnlyCollection<JobIdentifier> Dependencies
    {
        get => JobDefinition.Dependencies;
    }

    public JobIdentifier Identifier
    {
        get => JobDefinition.Identifier;
    }

    [JsonIgnore]
    public Type DefinitionType
    {
        get => JobDefinition.GetType();
    }

    /// <summary>
    /// The initializer runs before the protected constructor's body, so that body's assignment
    /// replaces this current-time default.
    /// </summary>
    [JsonIgnore]
    public DateTimeOffset CreationTime { get; } = DateTimeOffset.Now;
}

public sealed record CompletedJob(IJobDefinition JobDefinition, IJobPayload Payload)
    : Job(JobDefinition), ITerminalJob;

public sealed record FailedJob(IJobDefinition JobDefinition, IJobFailure Failure)
    : Job(JobDefinition), ITerminalJob;

public sealed record FaultedJob(IJobDefinition JobDefinition, System.Exception Exception)
    : Job(JobDefinition), ITerminalJob;

/// <summary>
/// ByJob is an identifier, while BlockedByJob holds a terminal job state.
/// </summary>
public sealed record BlockedJob(IJobDefinition JobDefinition, JobIdentifier ByJob, ITerminalJob BlockedByJob)
    : Job(JobDefinition), ITerminalJob;

/// <summary>
/// Only this state passes a creation time through, keeping the earlier state's time; the other
/// states are stamped when they are constructed.
/// </summary>
public sealed record CanceledJob(IJobDefinition JobDefinition, DateTimeOffset Created) : Job(JobDefinition, Created), ITerminalJob;
