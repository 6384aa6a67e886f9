/*
 * Abstract mediator notification base that carries the affected jobs as a read-only list.
 */
using global::System.Collections.Generic;
using global::FenleNex.Win.SharedDependencies.Utilities.Mediator.Interfaces;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing
{
    public abstract record JobNotification(IReadOnlyList<IJob> Jobs) : INotification;
}
