/*
 * Builds the startup object for a chosen mode, pairing each mode's startup class with its matching
 * license-state processor; a mode absent from the map falls back to the full UI startup.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Resources.Types;
using StartupTypeEnum = global::Resources.Types.StartupTypeEnum;

namespace Ixveno;

public static class StartupFactory
{
    /// <summary>
    /// Each entry builds a new startup and processor on every call, so created instances share
    /// neither.
    /// </summary>
    private static readonly IReadOnlyDictionary<StartupTypeEnum, Func<BitmapImage, IStartup>> _startupCreators = new Dictionary<StartupTypeEnum, Func<BitmapImage, IStartup>>
    {
        [StartupTypeEnum.TrayMenuWithUI] = logo => new StartupUI(logo, new LicenseStateProcessorUI()),
        [StartupTypeEnum.TrayMenuOnly] = logo => new StartupTrayIconOnly(logo, new LicenseStateProcessorTrayIconOnly()),
        [StartupTypeEnum.HeadLess] = logo => new StartupHeadless(logo, new LicenseStateProcessorHeadless())
    };

    public static IStartup Create(StartupTypeEnum startupType, BitmapImage logo)
    {
        if (!_startupCreators.TryGetValue(startupType, out var factory))
        {
            return new StartupUI(logo, new LicenseStateProcessorUI());
        }

        return factory(logo);
    }
}
