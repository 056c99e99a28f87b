/*
 * A language is a code paired with its display name.
 */
namespace Client.Core.Languages;

public record Language(string Code, string Name);
