using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Typing;

/// <summary>
/// The members of a record type. An optional member may be left out; a member with a default is filled
/// in with it when left out.
/// </summary>
public interface IComplexContents
{
    IReadOnlyDictionary<string, Tau> Members { get; }
    bool IsOptional(string name);
    Maybe<Value> MemberDefaultValue(string name);
}
