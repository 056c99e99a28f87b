using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2;

/// <summary>
/// What an expression is type checked in.
/// </summary>
internal sealed record TypeScope(IEnvironment<Tau> Environment, IReadOnlyDictionary<string, ModuleMap<Symbol>> Modules);
