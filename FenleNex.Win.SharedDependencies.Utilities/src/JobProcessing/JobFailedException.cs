/*
 * Exception that carries an IJobPayload, exposed read-only through Payload.
 */
using System;

namespace FenleNex.Win.SharedDependencies.Utilities.JobProcessing {

	public class JobFailedException : Exception {

		private readonly IJobPayload payload;

		public IJobPayload Payload => payload;
	}
}
