using System.Text.Json;

namespace ElbeRix.Flow.Strings;

/// <summary>
/// The translations of one language: the texts shipped for it as data (the embedded
/// <c>Strings/{code}.json</c>, keys of the form <c>Area.Member</c>). English is the texts' own
/// language and has no data: its texts are the defaults the strings classes give.
/// </summary>
public sealed class Translations
{
    private readonly string _languageCode;
    private readonly Dictionary<string, string> _texts;

    public Translations(string languageCode = "en")
    {
        _languageCode = languageCode;
        using var data = typeof(Translations).Assembly.GetManifestResourceStream($"Strings.{languageCode}.json");
        _texts = data == null ? [] : JsonSerializer.Deserialize<Dictionary<string, string>>(data)!;
    }

    public string GetCurrentLanguageCode() => _languageCode;

    /// <summary>
    /// The languages shipped: English and each language with texts as data.
    /// </summary>
    public static IReadOnlyList<string> GetLanguageCodes() =>
        ["en", .. typeof(Translations).Assembly.GetManifestResourceNames()
            .Where(name => name.StartsWith("Strings.") && name.EndsWith(".json"))
            .Select(name => name["Strings.".Length..^".json".Length])];

    /// <summary>
    /// The text of this language under the key, or the English text where the language has none.
    /// </summary>
    public string Translate(string key, string english) => _texts.GetValueOrDefault(key, english);
}
