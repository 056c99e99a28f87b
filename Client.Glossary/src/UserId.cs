/*
 * Wraps a Guid as a distinct user identifier that System.Text.Json handles through
 * UserIdConverter.
 */
using System.Text.Json.Serialization;

namespace Client.Glossary;

[JsonConverter(typeof(UserIdConverter))]
public readonly record struct UserId(Guid Value)
{
    /// <summary>
    /// Turning a Guid into a UserId must be written out, while reading the Guid back is implicit.
    /// </summary>
    public static explicit operator UserId(Guid value) => new(value);
    public static implicit operator Guid(UserId value) => value.Value;
    public override string ToString() => Value.ToString();
}
