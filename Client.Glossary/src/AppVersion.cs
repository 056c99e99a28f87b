using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of one version of an app.
/// </summary>
[JsonConverter(typeof(AppVersionConverter))]
public readonly record struct AppVersion(Guid Value)
{
    public static explicit operator AppVersion(Guid value) => new(value);

    public static implicit operator Guid(AppVersion value) => value.Value;

    /// <summary>
    /// The id with the same GUID as another GUID-backed id type, such as a <see cref="LibraryItemId"/>.
    /// </summary>
    public T To<T>() => (T)Activator.CreateInstance(typeof(T), Value)!;

    /// <summary>
    /// The plain GUID text, the form the converter writes to JSON and that URLs carry.
    /// </summary>
    public override string ToString() => Value.ToString();
}

public sealed class AppVersionConverter : GuidIdConverter<AppVersion>
{
    protected override AppVersion Create(Guid value) => new(value);
}
