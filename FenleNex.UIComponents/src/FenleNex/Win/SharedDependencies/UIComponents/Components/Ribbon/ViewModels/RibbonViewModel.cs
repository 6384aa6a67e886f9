/*
 * Decides which single notice the status ribbon shows, and raises ButtonClicked with the current
 * state when the ribbon is clicked. Initialize must be called first; UpdateViewModel then applies
 * its rules in order, each later match overriding earlier ones: pre-release version text,
 * unlicensed text, trial days, then pending updates. An updates notice is shown once: sixty
 * seconds later a background task hides the ribbon and marks updates as shown, and a second after
 * that it recomputes so that a lower-priority notice can return.
 */
using CommunityToolkit.Mvvm.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FenleNex.Win.SharedDependencies.UIComponents.Components.Ribbon.ViewModels;

public class RibbonViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Handlers receive the state at click time, so one handler can tell an updates click from a
    /// trial or licence click.
    /// </summary>
    public delegate void ButtonClickCallback(RibbonState ribbonState);
    public event ButtonClickCallback ButtonClicked;
    public event PropertyChangedEventHandler PropertyChanged;

    private RibbonState _ribbonState;
    private string _ribbonText;
    private bool _ribbonVisibility;
    private bool _hideRibbon;
    private bool _updatesShown;

    private const int HIDE_UPDATES_RIBBON_TIMEOUT = 60000;
    private const int UPDATE_VIEWMODEL_DELAY = 1000;

    private RibbonInfo _ribbonInfo;

    public ICommand RibbonClickedCommand { get; private set; }

    public RibbonViewModel()
    {
        RibbonClickedCommand = new RelayCommand(RibbonClicked);
    }

    public void Initialize(RibbonInfo ribbonInfo)
    {
        _ribbonInfo = ribbonInfo;
        _updatesShown = false;

        // Starts hidden; UpdateViewModel only ever clears this flag, and only when there is
        // something to show, so a licensed release build stays hidden.
        HideRibbon = true;

        UpdateViewModel();
    }

    private void UpdateViewModel()
    {
        var ribbonState = RibbonState.HIDDEN;
        var ribbonText = string.Empty;
        var ribbonVisibility = false;

        switch (_ribbonInfo.RibbonReleaseType)
        {
            case RibbonReleaseType.ALPHA:
                ribbonState = RibbonState.ALPHA;
                ribbonText = GetVersionText(_ribbonInfo);
                ribbonVisibility = true;
                break;
            case RibbonReleaseType.BETA:
                ribbonState = RibbonState.BETA;
                ribbonText = GetVersionText(_ribbonInfo);
                ribbonVisibility = true;
                break;
            case RibbonReleaseType.RELEASE:
                break;
        }

        // Unlicensed overrides a pre-release notice; when UnlicensedText is empty it also switches
        // visibility off, which hides the version text too.
        if (!_ribbonInfo.Licensed)
        {
            ribbonState = RibbonState.UNLICENSED;

            if (string.IsNullOrEmpty(_ribbonInfo.UnlicensedText))
            {
                ribbonText = string.Empty;
                ribbonVisibility = false;
            }
            else
            {
                ribbonText = _ribbonInfo.UnlicensedText;
                ribbonVisibility = true;
            }
        }

        if (_ribbonInfo.Trial)
        {
            ribbonState = RibbonState.TRIAL;
            ribbonText = _ribbonInfo.NumberOfDaysLeftInTrial == 0 ? Localized.RibbonTrialExpired : string.Format(_ribbonInfo.NumberOfDaysLeftInTrial == 1 ? Localized.Ribbon1DayLeftInTrial : Localized.RibbonNDaysLeftInTrial, _ribbonInfo.NumberOfDaysLeftInTrial);
            ribbonVisibility = true;
        }

        if (_ribbonInfo.NumberOfUpdates > 0 && !_updatesShown)
        {
            ribbonState = RibbonState.UPDATES;
            // For example, 3 updates gives 3 followed by the localized many-updates text; exactly
            // 1 update uses its own text.
            ribbonText = _ribbonInfo.NumberOfUpdates == 1 ? Localized.Ribbon1UpdateAvailable : $"{_ribbonInfo.NumberOfUpdates} {Localized.RibbonNUpdatesAvailable}";
            ribbonVisibility = true;
        }

        this.RibbonState = ribbonState;
        this.RibbonText = ribbonText;
        this.RibbonVisibility = ribbonVisibility;

        // The timer starts only on passes that end in UPDATES; once it fires, _updatesShown keeps
        // later passes out of that branch.
        if (this.RibbonState == RibbonState.UPDATES)
        {
            HideRibbonAfterTimeout(HIDE_UPDATES_RIBBON_TIMEOUT);
        }

        if (RibbonVisibility)
        {
            HideRibbon = false;
        }
    }

    private void HideRibbonAfterTimeout(int timeout)
    {
        // The task is not awaited, so the caller returns at once; the property changes below are
        // raised from a pool thread.
        Task.Run(async () =>
        {
            await Task.Delay(timeout);
            HideRibbon = true;
            _updatesShown = true;
            // Delay UpdateViewModel so it can complete the animation initiated by hiding the ribbon
            await Task.Delay(UPDATE_VIEWMODEL_DELAY);
            UpdateViewModel();
        });
    }

    private string GetVersionText(RibbonInfo ribbonInfo)
    {
        if (ribbonInfo.RunningVersion != null)
        {
            var versionText = ribbonInfo.RunningVersion.Build <= 0 ? $"{ribbonInfo.RunningVersion.Major}.{ribbonInfo.RunningVersion.Minor}" : $"{ribbonInfo.RunningVersion.Major}.{ribbonInfo.RunningVersion.Minor}.{ribbonInfo.RunningVersion.Build}";
            var ribbonType = ribbonInfo.RibbonReleaseType == RibbonReleaseType.ALPHA ? $"- α ({ribbonInfo.RunningVersion.Revision})" : ribbonInfo.RibbonReleaseType == RibbonReleaseType.BETA ? $"- β" : string.Empty;

            // A non-empty override replaces the whole beta text, version included; it is ignored
            // for alpha.
            if (ribbonInfo.RibbonReleaseType == RibbonReleaseType.BETA && !string.IsNullOrEmpty(ribbonInfo.BetaOverrideText))
            {
                return ribbonInfo.BetaOverrideText;
            }

            return $"{versionText} {ribbonType}";
        }

        // Without a running version, a pre-release ribbon is still marked visible but has empty
        // text.
        return string.Empty;
    }

    private void RibbonClicked()
    {
        ButtonClicked?.Invoke(RibbonState);
    }

    public RibbonState RibbonState
    {
        get
        {
            return _ribbonState;
        }
        set
        {
            _ribbonState = value;
            OnPropertyChanged("RibbonState");
        }
    }

    public string RibbonText
    {
        get
        {
            return _ribbonText;
        }
        set
        {
            _ribbonText = value;
            OnPropertyChanged("RibbonText");
        }
    }

    public bool HideRibbon
    {
        get
        {
            return _hideRibbon;
        }
        set
        {
            _hideRibbon = value;
            OnPropertyChanged("HideRibbon");
        }
    }

    /// <summary>
    /// Whether the current state has content; HideRibbon is the separate request to hide.
    /// </summary>
    public bool RibbonVisibility
    {
        get
        {
            return _ribbonVisibility;
        }
        set
        {
            _ribbonVisibility = value;
            OnPropertyChanged("RibbonVisibility");
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
