namespace ElbeRix.Framework.Util;

/// <summary>
/// Short ways to make an optional value.
/// </summary>
public static class Actually
{
    public static IMaybe<T> Yes<T>(T value) => new Some<T>(value);

    public static IMaybe<T> No<T>() => new None<T>();

    public static IMaybe<T> FromNullable<T>(T? value) where T : struct =>
        value.HasValue ? new Some<T>(value.Value) : new None<T>();

    /// <summary>
    /// With <see cref="Condition.Then{T}"/>: some value only when the condition holds.
    /// </summary>
    public static Condition If(bool holds) => new(holds);

    public readonly record struct Condition(bool Holds)
    {
        /// <summary>
        /// The value is made only when the condition holds.
        /// </summary>
        public IMaybe<T> Then<T>(Func<T> value) => Holds ? new Some<T>(value()) : new None<T>();
    }
}
