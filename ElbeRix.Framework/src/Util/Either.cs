/*
 * Holds one of two values, chosen by the constructor that ran; the flag decides which handler
 * Match and Switch call, and which side Left and Right return as some.
 */
namespace ElbeRix.Framework.Util;

public sealed class Either<TLeft, TRight> : IEither<TLeft, TRight>
{
    private readonly bool _isLeft;
    private readonly TLeft _left = default!;
    private readonly TRight _right = default!;

    public Either(TLeft left)
    {
        _isLeft = true;
        _left = left;
    }

    /// <summary>
    /// The flag keeps its default false, which marks a right.
    /// </summary>
    public Either(TRight right) => _right = right;

    public TResult Match<TResult>(Func<TLeft, TResult> left, Func<TRight, TResult> right) =>
        _isLeft ? left(_left) : right(_right);

    public void Switch(Action<TLeft> left, Action<TRight> right)
    {
        if (_isLeft)
            left(_left);
        else
            right(_right);
    }

    public IMaybe<TLeft> Left() => _isLeft ? new Some<TLeft>(_left) : new None<TLeft>();

    public IMaybe<TRight> Right() => _isLeft ? new None<TRight>() : new Some<TRight>(_right);
}
