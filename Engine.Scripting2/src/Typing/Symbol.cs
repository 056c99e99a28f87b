namespace Engine.Scripting2.Typing;

/// <summary>
/// The type of a module member, as the checker sees it.
/// </summary>
public sealed record Symbol(Tau Type);
