namespace Engine.Scripting2;

/// <summary>
/// Makes the optional values of the scripting engine; <see cref="None"/> converts to any <see cref="Maybe{T}"/>.
/// </summary>
public static class Maybe
{
    public static NoneMarker None => default;

    public static Maybe<T> Some<T>(T value) => new(value);

    public readonly struct NoneMarker;
}
