namespace FenleNex.Win.SharedDependencies.LicenseController.License.Types
{
    /// <summary>
    /// The state of this machine's licence. The callers name the states in several ways; names that
    /// mean the same state share its value.
    /// </summary>
    public enum LicenseState
    {
        /// <summary>
        /// No licence and no trial on this machine.
        /// </summary>
        NotActivated = 0,
        Unlicensed = NotActivated,
        NOLICENSE = NotActivated,

        /// <summary>
        /// A trial runs; a trial has the Pro features.
        /// </summary>
        TrialActive = 1,
        TrialAvailable = TrialActive,
        InTrial = TrialActive,
        ProTrial = TrialActive,
        NOLICENSE_TRIAL = TrialActive,

        /// <summary>
        /// The trial has ended.
        /// </summary>
        TrialExpired = 2,
        TRIAL_EXPIRED = TrialExpired,

        /// <summary>
        /// A licence (by key, subscription or lease) is active; whether it is Pro is told by LicenseInformation.Pro.
        /// </summary>
        Licensed = 3,
        LicensedViaSubscription = Licensed,
        Activated = Licensed,
        ActivatedFloating = Licensed,
        SERIALIZED = Licensed,

        /// <summary>
        /// An active Pro licence. The server reports an active licence as Licensed with Pro set, so
        /// that every caller testing Licensed sees it; this name stays for the callers that test it.
        /// </summary>
        ProActive = 4,

        /// <summary>
        /// The licence or project licence has expired.
        /// </summary>
        Expired = 5,
        EXPIRED_WITH_APIKEY = Expired,
        EXPIRED_WITHOUT_APIKEY = Expired
    }
}
