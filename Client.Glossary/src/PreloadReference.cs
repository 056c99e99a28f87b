using System.Text.Json;

namespace Client.Glossary;

/// <summary>
/// Defines a Reference to a (maybe App) component
/// </summary>
/// <param name="AppId">The referencing AppId</param>
/// <param name="ComponentId">The referencing ComponentId</param>
/// <param name="ComponentVersion">The referencing ComponentVersion</param>
public record struct PreloadReference(
    AppId AppId,
    AppId ComponentId,
    AppVersion ComponentVersion)
{
    /// <inheritdoc />
    public override string ToString()
    {
        // Builds the same "PreloadReference { ... }" shape the compiler would make for a record,
        // since ToString is overridden here.
        var builder = new System.Text.StringBuilder();
        builder.Append("PreloadReference");
        builder.Append(" { ");
        // PrintMembers always returns true, so the space before the closing brace is always added.
        if (PrintMembers(builder))
        {
            builder.Append(" ");
        }
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Declared readonly because the struct itself is mutable, which lets ToString call it without
    /// a defensive copy.
    /// </summary>
    private readonly bool PrintMembers(System.Text.StringBuilder builder)
    {
        builder.Append("AppId = ");
        // Uses each id's own ToString, so every field prints as bare GUID text rather than nested
        // record output.
        builder.Append(this.AppId.ToString());
        builder.Append(", ComponentId = ");
        builder.Append(this.ComponentId.ToString());
        builder.Append(", ComponentVersion = ");
        builder.Append(this.ComponentVersion.ToString());
        return true;
    }
}
