/*
 * A Maybe built without a value, so Match always calls none.
 */
namespace ElbeRix.Framework.Util;

public sealed class None<T> : Maybe<T>;
