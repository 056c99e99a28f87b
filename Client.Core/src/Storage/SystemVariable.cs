/*
 * A named system variable with its value and last update time; its id uses a custom JSON
 * converter.
 */
using Client.Glossary;
using Client.Glossary.JsonConverters;
using System.Text.Json.Serialization;

namespace Client.Core.Storage;

public record SystemVariable(
    [property: JsonConverter(typeof(SystemVariableIdConverter))]
    SystemVariableId Id,
    string Name,
    string Value,
    DateTimeOffset LastUpdate);
