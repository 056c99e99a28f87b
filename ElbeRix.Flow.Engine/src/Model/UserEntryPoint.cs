using Engine.Scripting2.Parsing;
using Engine.Scripting2.Typing;

namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// Where a user starts the workflow; <see cref="Parameters"/> is the FlowScript record type of its
/// start parameters, e.g. <c>{customer: text, count: number = 1}</c>.
/// </summary>
public sealed class UserEntryPoint : EntryPoint
{
    public string Parameters { get; init; } = "";

    public Tau GetParameterRecordType() =>
        Parameters.Length == 0 ? Tau.EmptyOpenRecord : TypeChecker.Check(ExpressionParser.Instance.ParseType(Parameters), null).Type;
}
