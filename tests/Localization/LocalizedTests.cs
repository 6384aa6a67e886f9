using System.Globalization;

namespace Ixveno.Tests.Localization;

public class LocalizedTests
{
    [Fact]
    public void StringResolvesToTheTextItsDesignerDocuments()
    {
        Assert.Equal("Website", global::Localization.Localized.AboutDialogButtonWebsite);
        Assert.Equal("Email (for follow-up questions)", global::Localization.Localized.CueBannerEmail);
    }

    [Fact]
    public void StringWithPlaceholdersFormats()
    {
        Assert.Equal("Version 1.2.3", string.Format(CultureInfo.InvariantCulture, global::Localization.Localized.AppVersion, "1.2.3"));
        Assert.Equal("Trial expires in 5 days", string.Format(CultureInfo.InvariantCulture, global::Localization.Localized.TrialExpires, 5));
    }
}
