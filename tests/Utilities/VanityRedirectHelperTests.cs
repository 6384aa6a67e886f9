using System.Reflection;
using FenleNex.Win.SharedDependencies.Utilities.Http;

namespace Ixveno.Tests.Utilities;

public class VanityRedirectHelperTests
{
    // The calling app is the entry assembly, named in lower case.
    private static readonly string AppName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly()!.Location).ToLowerInvariant();

    [Fact]
    public void UrlsCarryTheAppNameProductKeyAndSlug()
    {
        var helper = VanityRedirectHelper.Instance;
        Assert.Same(helper, VanityRedirectHelper.Instance);

        var buy = helper.BuyLicenseUrl("trial-buy-btn");
        var add = helper.AddActivationsUrl("KEY-123", "add-btn");
        var extend = helper.ExtendUrl("KEY-123", "extend-btn");

        Assert.Contains($"app={AppName}", buy);
        Assert.EndsWith("&ref=trial-buy-btn", buy);
        Assert.Contains("key=KEY-123", add);
        Assert.EndsWith("&ref=add-btn", add);
        Assert.Contains("key=KEY-123", extend);
        Assert.Contains($"app={AppName}", extend);
        Assert.NotEqual(add.Replace("add-btn", ""), extend.Replace("extend-btn", ""));
    }

    [Fact]
    public void NoProductKeyGivesNoUrlAndNoSlugGivesNoRef()
    {
        Assert.Equal(string.Empty, VanityRedirectHelper.Instance.ExtendUrl(null, "extend-btn"));
        Assert.Equal(string.Empty, VanityRedirectHelper.Instance.AddActivationsUrl("", "add-btn"));
        Assert.DoesNotContain("ref=", VanityRedirectHelper.Instance.BuyLicenseUrl(""));
    }
}
