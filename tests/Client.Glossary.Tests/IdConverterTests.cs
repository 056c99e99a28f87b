/*
 * Round-trips a record of Guid-based id types through System.Text.Json, as plain values, as
 * Dictionary keys and as ImmutableDictionary keys via ImmutableDictionaryConverter. It also checks
 * that malformed input is refused and that app keys convert to library item keys with the same
 * Guid.
 */
using System.Collections.Immutable;
using System.Text.Json;
using System.Text.Json.Serialization;
using Client.Glossary.JsonConverters;

namespace Client.Glossary.Tests;

public sealed class IdConverterTests
{
    private sealed record Ids(
        AppId App,
        AppVersion Version,
        ApplicationPackageId Package,
        AuthenticationConfigurationId Authentication,
        ConnectorTaskId Task,
        ConnectorExecutionId Execution,
        Dictionary<AppVersion, string> Named,
        [property: JsonConverter(typeof(ImmutableDictionaryConverter<ConnectorId, int>))]
        ImmutableDictionary<ConnectorId, int> Cached);

    [Fact]
    public void Ids_are_written_as_guid_text_as_values_and_as_keys_and_read_back()
    {
        var guid = Guid.NewGuid();
        // One Guid fills all six id values and both dictionary keys.
        var ids = new Ids(new AppId(guid), (AppVersion)guid, new(guid), new(guid), new(guid), new(guid),
            new() { [new AppVersion(guid)] = "v" }, ImmutableDictionary<ConnectorId, int>.Empty.Add(new ConnectorId(guid), 7));

        var json = JsonSerializer.Serialize(ids);
        var read = JsonSerializer.Deserialize<Ids>(json)!;

        // Counts eight occurrences of the Guid text: the six values plus one key in each
        // dictionary, so keys are written as the Guid text too.
        Assert.Equal(8, json.Split(guid.ToString()).Length - 1);
        // Dictionaries compare by reference in record equality, so they are copied from the read
        // record before the rest is compared.
        Assert.Equal(ids with { Named = read.Named, Cached = read.Cached }, read);
        Assert.Equal("v", read.Named[new AppVersion(guid)]);
        Assert.Equal(7, read.Cached[new ConnectorId(guid)]);
    }

    [Fact]
    public void A_value_that_is_not_a_guid_is_refused()
    {
        Assert.Throws<FormatException>(() => JsonSerializer.Deserialize<AppId>("\"not-a-guid\""));
        // Cached given as a JSON array instead of an object is rejected with JsonException.
        Assert.Throws<JsonException>(() => JsonSerializer.Deserialize<Ids>("""{"Cached":[1]}"""));
    }

    [Fact]
    public void App_keys_convert_to_the_library_item_keys_with_the_same_guid()
    {
        var guid = Guid.NewGuid();
        var key = new AppContentKey("cache", new AppVersion(guid));

        Assert.Equal(new LibraryItemId(guid), new AppId(guid).To<LibraryItemId>());
        Assert.Equal(new LibraryItemContentKey("cache", new LibraryItemVersion(guid)), key.To<LibraryItemContentKey>());
    }
}
