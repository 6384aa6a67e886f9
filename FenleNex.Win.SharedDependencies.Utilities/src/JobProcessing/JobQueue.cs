using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing;

/// <summary>
/// Every Enqueue adds one semaphore permit, so permits never outnumber queued jobs plus re-issued
/// signals; a consumer that gets default should call DequeueAsync again.
/// </summary>
internal sealed class JobQueue<TJob> where TJob : Job
{
	private readonly List<TJob> _jobs = new();
	private readonly JobSelector<TJob> _jobSelector;
	private readonly SemaphoreSlim _signal = new(0);
	private readonly object _lock = new();

	// How many _signal releases were consumed without finding a job.
	// Must be re-released when the selector changes so those waiters can re-evaluate.
	private int _consumedSignalsWithoutJob = 0;

	private void OnFilterChanged()
	{
		lock (_lock)
		{
			// Release one slot per consumed-without-job signal so those waiters loop again
			for (var i = 0; i < _consumedSignalsWithoutJob; i++)
			{
				_signal.Release();
			}

			_consumedSignalsWithoutJob = 0;
		}
	}

	public JobQueue(JobSelector<TJob> jobSelector)
	{
		_jobSelector = jobSelector;

		// Subscribe to selector changes
		_jobSelector.SelectorChanged += OnFilterChanged;
	}

	internal void Enqueue(TJob job)
	{
		lock (_lock) { _jobs.Add(job); }
		// Released outside the lock so a woken consumer can take the lock at once; the job is
		// already in the list when the permit appears.
		_signal.Release();
	}

	// Returns the job chosen by the queue's selector, or default when none matches.
	internal async Task<TJob> DequeueAsync(CancellationToken ct = default)
	{
		// Cancellation throws here, before any permit is taken, so the uncounted-signal tally
		// stays correct.
		await _signal.WaitAsync(ct);

		lock (_lock)
		{
			var job = _jobSelector.SelectJob(_jobs);
			if (job is not null)
			{
				// Remove runs under the same lock as SelectJob, so two consumers never receive the
				// same job.
				_jobs.Remove(job);
				return job;
			}

			// This signal was consumed but no job was selected. Track it so it is
			// released again when the selector changes.
			_consumedSignalsWithoutJob++;
			return default;
		}
	}
}
