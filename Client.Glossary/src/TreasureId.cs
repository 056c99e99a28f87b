using System.Text.Json.Serialization;

namespace Client.Glossary;

/// <summary>
/// The API identifier for secure App Settings
/// </summary>
[JsonConverter(typeof(TreasureIdConverter))]
public readonly record struct TreasureId(Guid Value)
{
    /// <summary>
    /// Converts a raw <see cref="Guid"/> into a strongly typed <see cref="TreasureId"/>.
    /// </summary>
    public static explicit operator TreasureId(Guid value) => new(value);

    /// <summary>
    /// Converts a <see cref="TreasureId"/> back to its underlying <see cref="Guid"/> representation.
    /// </summary>
    public static implicit operator Guid(TreasureId value) => value.Value;

    /// <inheritdoc />
    public override string ToString()
    {
        // Gives the plain GUID text, the same form the other ids in this namespace use for JSON.
        return Value.ToString();
    }

    /// <summary>
    /// Replaces the compiler-generated member printer so containing records print "Value = " and
    /// the GUID text.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("Value = ");
        builder.Append(Value.ToString());
        return true;
    }
}
