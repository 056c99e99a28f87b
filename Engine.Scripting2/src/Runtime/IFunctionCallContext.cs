namespace Engine.Scripting2.Runtime;

/// <summary>
/// What a function value is called with besides its arguments.
/// </summary>
public interface IFunctionCallContext
{
    RuntimeOptions Options { get; }
}
