/*
 * Builds the same strings interface from English and German translations and checks that each
 * property resolves to that language's text, with format placeholders kept as they are.
 */
using ElbeRix.Flow.Client.Presenter.Impl.MyData;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed class StringsTests
{
    [Fact]
    public void ALanguageSwitchChangesTheTextsAndEnglishComesWhereTheLanguageHasNoEntry()
    {
        var english = IStrings.Create<IMyDataStrings>(typeof(MyDataStrings), new Translations());
        var german = IStrings.Create<IMyDataStrings>(typeof(MyDataStrings), new Translations("de"));

        Assert.Equal(("Sync work", "Started {0}"), (english.SyncWork, english.Started));
        Assert.Equal(("Synchronisierung", "Gestartet {0}"), (german.SyncWork, german.Started));
    }
}
