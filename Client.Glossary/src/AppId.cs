using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of an app.
/// </summary>
[JsonConverter(typeof(AppIdConverter))]
public readonly record struct AppId(Guid Value)
{
    public static explicit operator AppId(Guid value) => new(value);

    public static implicit operator Guid(AppId value) => value.Value;

    /// <summary>
    /// The id with the same GUID as another GUID-backed id type, such as a <see cref="LibraryItemId"/>.
    /// </summary>
    public T To<T>() => (T)Activator.CreateInstance(typeof(T), Value)!;

    /// <summary>
    /// The plain GUID text, the form the converter writes to JSON and that URLs carry.
    /// </summary>
    public override string ToString() => Value.ToString();
}

public sealed class AppIdConverter : GuidIdConverter<AppId>
{
    protected override AppId Create(Guid value) => new(value);
}
