/*
 * Checks that over 200 random GUIDs the short form is 22 characters long, contains no '/', '+' or
 * '=', parses back to the same Guid and starts with the clipped form.
 */
using ElbeRix.Framework.Util;

namespace ElbeRix.Framework.Tests;

public sealed class ShortGuidTests
{
    [Fact]
    public void A_short_guid_is_file_name_safe_and_parses_back()
    {
        for (var i = 0; i < 200; i++)
        {
            var guid = Guid.NewGuid();
            var shortGuid = guid.ToShortGuid();

            // 22 is the length of 16 bytes in base64 once the two trailing '=' are left off.
            Assert.Equal(22, shortGuid.Length);
            Assert.DoesNotContain(shortGuid, c => c is '/' or '+' or '=');
            Assert.Equal(guid, shortGuid.ParseShortGuid());
            Assert.StartsWith(guid.ToClippedShortGuid(), shortGuid);
        }
    }

    [Fact]
    public void The_hyphenated_form_has_no_braces()
    {
        var guid = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");

        Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", guid.ToHyphenatedString());
    }
}
