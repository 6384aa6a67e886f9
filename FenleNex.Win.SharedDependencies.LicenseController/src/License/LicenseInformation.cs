using System.ComponentModel;
using System.Runtime.CompilerServices;
using FenleNex.Win.SharedDependencies.LicenseController.License.Types;

namespace FenleNex.Win.SharedDependencies.LicenseController.License
{
    /// <summary>
    /// This machine's licence as the licence server granted it. One instance lives for the whole run;
    /// each change raises PropertyChanged with the name of the property.
    /// </summary>
    public class LicenseInformation : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public LicenseState LicenseState { get; set => Set(ref field, value); }

        /// <summary>
        /// Why the last call to the licence server failed; None after a success.
        /// </summary>
        public LicenseError Error { get; set => Set(ref field, value); }

        public bool Pro { get; set => Set(ref field, value); }

        public bool Salon { get; set => Set(ref field, value); }

        public bool FloatingLicense { get; set => Set(ref field, value); }

        public string Email { get; set => Set(ref field, value); }

        public string ProductKey { get; set => Set(ref field, value); }

        public string LicenseTypeDescription { get; set => Set(ref field, value); }

        public DateTime? UpdatesUntil { get; set => Set(ref field, value); }

        public DateTime? ExpirationDate { get; set => Set(ref field, value); }

        public int TrialDaysLeft { get; set => Set(ref field, value); }

        /// <summary>
        /// Days left with updates included; -1 when the licence includes none.
        /// </summary>
        public int DaysWithUpdates { get; set => Set(ref field, value); } = -1;

        public PaidUpdatesState PaidUpdatesState { get; set => Set(ref field, value); }

        public bool LicenseActive => LicenseState is LicenseState.Licensed or LicenseState.ProActive;

        /// <summary>
        /// Takes every value of another licence, raising PropertyChanged for each that changes.
        /// </summary>
        internal void Update(LicenseInformation licenseInformation)
        {
            foreach (var property in typeof(LicenseInformation).GetProperties().Where(p => p.CanWrite))
            {
                property.SetValue(this, property.GetValue(licenseInformation));
            }
        }

        private void Set<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return;
            }
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
