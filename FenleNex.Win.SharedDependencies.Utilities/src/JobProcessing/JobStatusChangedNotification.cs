/*
 * Mediator notification that pairs a job with an optional payload to report a change in its
 * status.
 */
using FenleNex.Win.SharedDependencies.Utilities.Mediator.Interfaces;
using FenleNex.Win.SharedDependencies.Utilities.Option;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing {

	public record JobStatusChangedNotification(IJob Job, Option<IJobPayload> Payload) : INotification;
}
