/*
 * The type that TypeChecker finds for an expression.
 */
namespace Engine.Scripting2.Typing;

public sealed record TypeCheckResult(Tau Type);
