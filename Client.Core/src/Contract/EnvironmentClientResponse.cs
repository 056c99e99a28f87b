/*
 * JSON-mapped environment response in which every field has a default; EnvironmentKind is read
 * from its enum name and defaults to Cloud.
 */
using System.Text.Json.Serialization;

namespace Client.Core.Contract;

public record EnvironmentClientResponse(
    long IssuedAt = 0,
    string? LocalExecutionServer = null,
    [property: JsonConverter(typeof(JsonStringEnumConverter<EnvironmentKindDto>))]
    EnvironmentKindDto EnvironmentKind = EnvironmentKindDto.Cloud
);
