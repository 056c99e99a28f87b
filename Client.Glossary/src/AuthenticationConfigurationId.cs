using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The unique id of an authentication configuration that a connector signs in with.
/// </summary>
[JsonConverter(typeof(AuthenticationConfigurationIdConverter))]
public readonly record struct AuthenticationConfigurationId(Guid Value)
{
    public static explicit operator AuthenticationConfigurationId(Guid value) => new(value);

    public static implicit operator Guid(AuthenticationConfigurationId value) => value.Value;

    /// <summary>
    /// The plain GUID text, the form the converter writes to JSON and that URLs carry.
    /// </summary>
    public override string ToString() => Value.ToString();
}

public sealed class AuthenticationConfigurationIdConverter : GuidIdConverter<AuthenticationConfigurationId>
{
    protected override AuthenticationConfigurationId Create(Guid value) => new(value);
}
