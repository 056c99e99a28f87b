namespace Engine.Scripting2.Typing;

/// <summary>
/// A FlowScript expression whose parts do not fit together.
/// </summary>
public class TypeCheckException(string message) : Exception(message);
