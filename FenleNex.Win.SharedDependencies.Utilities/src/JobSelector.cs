/*
 * Holds an optional job predicate, an optional ordering key and a paused flag in volatile fields,
 * so other threads read the latest values. ResetFilter, Resume and UpdateFilter raise
 * SelectorChanged after their writes, so listeners see the new state.
 */
using System.Collections.Concurrent;

using FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

public class JobSelector<TJobDefinition> : IJobDefinitionSelector<TJobDefinition>, IJobSelector<TJobDefinition>
    where TJobDefinition : class, IJobDefinition
{
    /// <summary>
    /// Null means no predicate is set; ResetFilter restores this state.
    /// </summary>
    private volatile Func<TJobDefinition, bool>? _jobDefinitionSelector = null;
    private volatile Func<TJobDefinition, int>? _jobDefinitionOrder = null;
    private volatile bool _isPaused = false;
    private readonly object _lock = new();

    public event Action? SelectorChanged;

    public void ResetFilter()
    {
        _jobDefinitionSelector = null;
        _jobDefinitionOrder = null;
        _isPaused = false;
        SelectorChanged?.Invoke();
    }

    public void Resume()
    {
        _isPaused = false;
        SelectorChanged?.Invoke();
    }

    /// <summary>
    /// Omitting orderBy clears any earlier ordering, because both fields are always overwritten.
    /// </summary>
    public void UpdateFilter(Func<TJobDefinition, bool> predicate, Func<TJobDefinition, int>? orderBy = null)
    {
        _jobDefinitionSelector = predicate;
        _jobDefinitionOrder = orderBy;
        SelectorChanged?.Invoke();
    }

    public void Pause()
    {
        _isPaused = true;
    }
}
