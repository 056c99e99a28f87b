using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of an application package, which holds apps.
/// </summary>
[JsonConverter(typeof(ApplicationPackageIdConverter))]
public readonly record struct ApplicationPackageId(Guid Value)
{
    public static explicit operator ApplicationPackageId(Guid value) => new(value);

    public static implicit operator Guid(ApplicationPackageId value) => value.Value;

    /// <summary>
    /// The plain GUID text, the form the converter writes to JSON and that URLs carry.
    /// </summary>
    public override string ToString() => Value.ToString();
}

public sealed class ApplicationPackageIdConverter : GuidIdConverter<ApplicationPackageId>
{
    protected override ApplicationPackageId Create(Guid value) => new(value);
}
