namespace Engine.Scripting2.Runtime;

/// <summary>
/// Where binary values keep their content; the engine adapts its treasurers to it.
/// </summary>
public interface IReadonlyStorage;
