using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of one run of a connector task.
/// </summary>
[JsonConverter(typeof(ConnectorExecutionIdConverter))]
public readonly record struct ConnectorExecutionId(Guid Value)
{
    public static explicit operator ConnectorExecutionId(Guid value) => new(value);

    public static implicit operator Guid(ConnectorExecutionId value) => value.Value;

    /// <summary>
    /// The plain GUID text, the form the converter writes to JSON and that URLs carry.
    /// </summary>
    public override string ToString() => Value.ToString();
}

public sealed class ConnectorExecutionIdConverter : GuidIdConverter<ConnectorExecutionId>
{
    protected override ConnectorExecutionId Create(Guid value) => new(value);
}
