namespace ElbeRix.Framework.Util;

/// <summary>
/// A value that is either a left or a right.
/// </summary>
public interface IEither<out TLeft, out TRight>
{
    TResult Match<TResult>(Func<TLeft, TResult> left, Func<TRight, TResult> right);

    void Switch(Action<TLeft> left, Action<TRight> right);

    IMaybe<TLeft> Left();

    IMaybe<TRight> Right();
}
