/*
 * Wraps the text id under which a storage keeps a binary's content.
 */
namespace Engine.Scripting2.Runtime;

public readonly record struct StorageEntryId(string Value);
