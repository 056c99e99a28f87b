/*
 * Immutable name and value string pair for one extension property.
 */
namespace Client.Core.Contract;

public record ExtensionProperty(string Name, string Value);
