using System.Diagnostics.CodeAnalysis;

namespace ElbeRix.Framework;

/// <summary>
/// Either a success value or a failure value.
/// </summary>
public sealed class Result<TS, TF>
{
    private readonly bool _isSuccess;
    private readonly TS? _success;
    private readonly TF? _failure;

    private Result(bool isSuccess, TS? success, TF? failure)
    {
        _isSuccess = isSuccess;
        _success = success;
        _failure = failure;
    }

    public static Result<TS, TF> Success(TS value) => new(true, value, default);

    public static Result<TS, TF> Failure(TF value) => new(false, default, value);

    public static implicit operator Result<TS, TF>(TS value) => Success(value);

    public static implicit operator Result<TS, TF>(TF value) => Failure(value);

    /// <summary>
    /// True with the success value set, or false with the failure value set.
    /// </summary>
    public bool TryGetSuccessOrFailure([MaybeNullWhen(false)] out TS success, [MaybeNullWhen(true)] out TF failure)
    {
        success = _success;
        failure = _failure;
        return _isSuccess;
    }

    public bool TryGetFailure([MaybeNullWhen(false)] out TF failure)
    {
        failure = _failure;
        return !_isSuccess;
    }
}
