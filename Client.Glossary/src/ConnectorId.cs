using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of a connector.
/// </summary>
[JsonConverter(typeof(ConnectorIdConverter))]
public readonly record struct ConnectorId(Guid Value)
{
    public static explicit operator ConnectorId(Guid value) => new(value);

    public static implicit operator Guid(ConnectorId value) => value.Value;

    /// <summary>
    /// The plain GUID text, the form the converter writes to JSON and that URLs carry.
    /// </summary>
    public override string ToString() => Value.ToString();
}

public sealed class ConnectorIdConverter : GuidIdConverter<ConnectorId>
{
    protected override ConnectorId Create(Guid value) => new(value);
}
