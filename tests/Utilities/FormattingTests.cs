using FenleNex.Win.SharedDependencies.Utilities.Formatting;
using FenleNex.Win.SharedDependencies.Utilities.StringExtensions;

namespace Ixveno.Tests.Utilities;

public class FormattingTests
{
    [Theory]
    [InlineData("2.1.3.45", false, "2.1.3")]
    [InlineData("2.1.3.45", true, "2.1.3.045")]
    [InlineData("1.2.3", true, "1.2.3")]
    [InlineData("2.1", false, "2.1")]
    public void FormatVersionGivesThreePartsOrFourWithThePaddedRevision(string version, bool fourDigits, string expected)
    {
        Assert.Equal(expected, Version.Parse(version).FormatVersion(fourDigits));
    }

    [Fact]
    public void TruncateStringIfTooLongCutsOnlyLongerText()
    {
        Assert.Equal("Theq", StringFormatting.TruncateStringIfTooLong("Thequickbrownfox", 4));
        Assert.Equal("The", StringFormatting.TruncateStringIfTooLong("The", 4));
        Assert.Null(StringFormatting.TruncateStringIfTooLong(null, 4));
    }

    [Fact]
    public void ContainsAnyFindsAnyValueUnderTheComparison()
    {
        Assert.True("Version 2.0 BETA 1".ContainsAny(StringComparison.OrdinalIgnoreCase, "alpha", "beta"));
        Assert.False("Version 2.0 BETA 1".ContainsAny(StringComparison.Ordinal, "alpha", "beta"));
    }
}
