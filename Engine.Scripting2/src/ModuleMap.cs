namespace Engine.Scripting2;

/// <summary>
/// One script module: its name and its members by name, as runtime values (<c>ModuleMap&lt;Value&gt;</c>)
/// or as their types (<c>ModuleMap&lt;Symbol&gt;</c>). A script reaches a member as <c>Name.member</c>.
/// </summary>
public sealed record ModuleMap<T>(string Name, IReadOnlyDictionary<string, T> Members);
