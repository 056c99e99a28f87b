/*
 * Tags the data of a Value; Accept treats Function, Queryable and Null alike as null.
 */
namespace Engine.Scripting2.Runtime;

internal enum ValueKind
{
    Null,
    Text,
    Number,
    Boolean,
    DateTime,
    Binary,
    Sequence,
    Record,
    Function,
    Queryable,
}
