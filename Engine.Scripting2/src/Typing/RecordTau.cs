using Engine.Scripting2.Runtime;

namespace Engine.Scripting2.Typing;

/// <summary>
/// An open record type also takes records with members it does not name.
/// </summary>
internal sealed record RecordTau(
    IReadOnlyDictionary<string, Tau> Members,
    IReadOnlySet<string> Optional,
    IReadOnlyDictionary<string, Value> Defaults,
    bool IsOpen) : Tau, IComplexContents
{
    public override string Name =>
        "{" + string.Join(", ", Members.Select(m => Printing.Key(m.Key) + (IsOptional(m.Key) ? "?: " : ": ") + m.Value.Name).Concat(IsOpen ? ["..."] : [])) + "}";

    public bool IsOptional(string name) => Optional.Contains(name);

    public Maybe<Value> MemberDefaultValue(string name) => Defaults.TryGetValue(name, out var value) ? Maybe.Some(value) : Maybe.None;

    public override Maybe<Value> ToDefault() => Maybe.Some(Normalize(ValueFactory.Instance.Record(new Dictionary<string, Value>())));

    /// <summary>
    /// The type of <c>record.name</c>: an optional member may be null, and an open record's unknown
    /// member is <c>any</c>.
    /// </summary>
    internal Tau MemberType(string name) =>
        Members.TryGetValue(name, out var type) ? IsOptional(name) ? new NullableTau(type) : type
        : IsOpen ? Any
        : throw new TypeCheckException($"{Name} has no member '{name}'");

    internal override bool Accepts(Tau other) =>
        base.Accepts(other) || other is RecordTau record
        && Members.All(m => record.Members.TryGetValue(m.Key, out var type) ? m.Value.Accepts(type) : IsOptional(m.Key) || Defaults.ContainsKey(m.Key))
        && (IsOpen || record.Members.Keys.All(Members.ContainsKey));

    /// <summary>
    /// A missing member gets its declared default, else its type's default unless it is optional; a
    /// member whose type has no default stays missing.
    /// </summary>
    internal override Value Normalize(Value value)
    {
        if (!value.IsRecord(out var fields))
            return value;
        var result = fields.ToDictionary();
        foreach (var (name, type) in Members)
        {
            if (fields.TryGetValue(name, out var field))
                result[name] = type.Normalize(field);
            else if (Defaults.TryGetValue(name, out var declared) || !IsOptional(name) && type.ToDefault().TryGetValue(out declared))
                result[name] = declared;
        }
        return ValueFactory.Instance.Record(result);
    }
}
