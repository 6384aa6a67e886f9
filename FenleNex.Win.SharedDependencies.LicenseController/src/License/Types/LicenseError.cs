namespace FenleNex.Win.SharedDependencies.LicenseController.License.Types
{
    /// <summary>
    /// Why the last call to the licence server failed; None after a call that succeeded.
    /// </summary>
    public enum LicenseError
    {
        None = 0,
        /// <summary>All activations of the key are in use.</summary>
        SlotsInUse,
        /// <summary>The licence server cannot be reached.</summary>
        NoInternet,
        /// <summary>Any other refusal.</summary>
        General,
        /// <summary>The licence server answers wrongly or is not configured.</summary>
        LicenseServerError,
        /// <summary>The licence server has no lease left.</summary>
        NoLeasesLeft,
        /// <summary>The lease was lost.</summary>
        LeaseExpired,
        /// <summary>The activation key was not accepted.</summary>
        ActivateProjectLicenseFailed,
        /// <summary>The activation key is blocked.</summary>
        BlockedActivationKey,
        /// <summary>Another instance on this computer is already activated.</summary>
        AlreadyActivated,
        /// <summary>This device has no licence configuration.</summary>
        MissingLicenseInfo,
        /// <summary>Licences are not granted to virtual machines.</summary>
        VirtualMachine,
        /// <summary>The licence does not cover the installed Media Composer version.</summary>
        Lime
    }
}
