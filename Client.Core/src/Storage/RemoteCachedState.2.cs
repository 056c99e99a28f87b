/*
 * Records, per connector, which treasures are cached remotely and when each cached copy expires.
 * The nested map is serialized through a custom immutable-dictionary converter.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Client.Glossary;
using Client.Glossary.JsonConverters;

namespace Client.Core.Storage;

public record RemoteCachedState(
    [property: JsonConverter(typeof(ImmutableDictionaryConverter<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>))]
    ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>> RemotelyCached);
