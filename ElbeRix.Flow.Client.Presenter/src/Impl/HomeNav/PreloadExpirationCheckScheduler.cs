using Client.Core;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.HomeNav;

/// <summary>
/// Waits in the background for the next preloaded resource of the environment to expire, tells its
/// listeners, then waits for the one after it. A completed download plans again, as it moves the
/// next expiration.
/// </summary>
public sealed class PreloadExpirationCheckScheduler : IPreloadExpirationCheckScheduler, IDisposable
{
    private readonly ICancellationStateQuerist _cancellationStateQuerist;
    private readonly TimeProvider _timeProvider;
    private readonly IPreloadService _preloadService;
    private readonly IBackgroundTaskRunner _backgroundTaskRunner;
    private CancellationTokenSource? _planned;

    public PreloadExpirationCheckScheduler(
        ICancellationStateQuerist cancellationStateQuerist,
        TimeProvider timeProvider,
        IPreloadService preloadService,
        IBackgroundTaskRunner backgroundTaskRunner)
    {
        _cancellationStateQuerist = cancellationStateQuerist;
        _timeProvider = timeProvider;
        _preloadService = preloadService;
        _backgroundTaskRunner = backgroundTaskRunner;
        _preloadService.OnPreloadAppProcessCompleted += OnDownloadCompleted;
    }

    public event EventHandler? PreloadExpired;

    public void Schedule()
    {
        var planned = _cancellationStateQuerist.CreateLinkedTokenSource();
        Interlocked.Exchange(ref _planned, planned)?.Cancel();
        _backgroundTaskRunner.FireAndForget(() => WaitForNextExpiration(planned.Token));
    }

    private async Task WaitForNextExpiration(CancellationToken cancellationToken)
    {
        if (!(await _preloadService.GetNextExpirationTime()).TryGetValue(out var expiration))
            return;

        // The checker counts a resource as expired once the time is past its expiration.
        var wait = expiration - _timeProvider.GetLocalNow() + TimeSpan.FromMilliseconds(1);
        try
        {
            if (wait > TimeSpan.Zero)
                await Task.Delay(wait, _timeProvider, cancellationToken);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        PreloadExpired?.Invoke(this, EventArgs.Empty);
        Schedule();
    }

    private void OnDownloadCompleted(object? sender, App app) => Schedule();

    public void Dispose()
    {
        _preloadService.OnPreloadAppProcessCompleted -= OnDownloadCompleted;
        Interlocked.Exchange(ref _planned, null)?.Cancel();
    }
}
