/*
 * States a job's Status can take; NONE, the first member, is the enum default.
 */
namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing {
	public enum JobStatus {
		NONE,
		WAITING,
		QUEUED,
		RUNNING,
		COMPLETED,
		FAILED,
		CANCELED,
	}
}
