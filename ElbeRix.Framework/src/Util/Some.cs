/*
 * A Maybe built from a given value that deconstructs into its held value, or default when none.
 */
namespace ElbeRix.Framework.Util;

public sealed class Some<T>(T value) : Maybe<T>(value)
{
    public void Deconstruct(out T held) => held = this.Otherwise(default(T)!);
}
