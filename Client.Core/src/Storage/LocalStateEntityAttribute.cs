namespace Client.Core.Storage;

/// <summary>
/// Marks a record stored as local state under the key its CreateKey gives.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class LocalStateEntityAttribute : Attribute;
