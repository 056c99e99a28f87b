/*
 * Checks that Svgs builds as many icons as SvgIcons has fields, and that four names looked up
 * elsewhere each map to markup starting with "<".
 */
namespace Client.Web.Component.Svgs.Tests;

public sealed class SvgsTests
{
    [Fact]
    public void Every_catalogue_name_and_the_names_the_shell_asks_for_have_an_icon()
    {
        var icons = new Svgs().Icons;

        Assert.Equal(typeof(SvgIcons).GetFields().Length, icons.Count);
        Assert.All(new[] { SvgIcons.IconDefault, "logo", "elberixflow_logo", SvgIcons.IconPhosphorCopy },
            name => Assert.StartsWith("<", icons[name].Paths));
    }
}
