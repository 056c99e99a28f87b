using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of a task (machine step) that a connector runs.
/// </summary>
[JsonConverter(typeof(ConnectorTaskIdConverter))]
public readonly record struct ConnectorTaskId(Guid Value)
{
    public static explicit operator ConnectorTaskId(Guid value) => new(value);

    public static implicit operator Guid(ConnectorTaskId value) => value.Value;

    /// <summary>
    /// The plain GUID text, the form the converter writes to JSON and that URLs carry.
    /// </summary>
    public override string ToString() => Value.ToString();
}

public sealed class ConnectorTaskIdConverter : GuidIdConverter<ConnectorTaskId>
{
    protected override ConnectorTaskId Create(Guid value) => new(value);
}
