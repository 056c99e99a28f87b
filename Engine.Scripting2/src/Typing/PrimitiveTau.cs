/*
 * A built-in type named by its keyword, such as text, number or any.
 */
using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Typing;

internal sealed record PrimitiveTau(string Keyword) : Tau
{
    public override string Name => Keyword;

    /// <summary>
    /// Only null, text, number and boolean have defaults (null, "", 0, false); datetime, binary and
    /// any give None.
    /// </summary>
    public override Maybe<Value> ToDefault() =>
        Keyword switch
        {
            "null" => Maybe.Some(ValueFactory.Instance.Null()),
            "text" => Maybe.Some(ValueFactory.Instance.Text("")),
            "number" => Maybe.Some(ValueFactory.Instance.Number(0)),
            "boolean" => Maybe.Some(ValueFactory.Instance.Boolean(false)),
            _ => Maybe.None,
        };
}
