/*
 * The type of a function; its name prints like "(number, text) -> boolean".
 */
namespace Engine.Scripting2.Typing;

internal sealed record FunctionTau(IReadOnlyList<Tau> Parameters, Tau Result) : Tau
{
    public override string Name => "(" + string.Join(", ", Parameters.Select(p => p.Name)) + ") -> " + Result.Name;
}
