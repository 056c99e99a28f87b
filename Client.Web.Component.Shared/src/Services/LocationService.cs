/*
 * Gets a GPS position from the browser through a JavaScript module and pairs each request with its
 * callback by a fresh Guid. GetGpsLocation loads the module once under a semaphore and stores a
 * TaskCompletionSource under the request id. It then asks getLocation to answer through a
 * reference to this instance, and ReceiveLocationResponse completes that source. A null location,
 * the timeout or any exception gives an empty result, and the id is removed from the pending map
 * on both paths.
 */
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using Client.Web.Component.Shared.Misc;

namespace Client.Web.Component.Shared.Services;

public class LocationService : IGpsService
{
    private readonly IJSRuntime _js;

    private readonly IDictionary<Guid, TaskCompletionSource<GpsLocation>> _pendingRequests =
        new Dictionary<Guid, TaskCompletionSource<GpsLocation>>();

    /// <summary>
    /// Created once and passed to every getLocation call so JavaScript can call
    /// ReceiveLocationResponse on this instance.
    /// </summary>
    private readonly DotNetObjectReference<LocationService> _currentRef;

    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();
    /// <summary>
    /// Lets only one caller import at a time, so concurrent first calls import the module once.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public LocationService(IJSRuntime js)
    {
        _js = js;
        _currentRef = DotNetObjectReference.Create(this);
    }

    private async Task EnsureModule()
    {
        await _semaphore.WaitAsync();
        try
        {
            if (_module.IsSome())
            {
                return;
            }

            var locationServiceJs = await _js.ImportModule("./_content/Client.Web.Component.Shared/LocationService.js");
            _module = locationServiceJs;
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public async Task<IMaybe<GpsLocation>> GetGpsLocation(int timeout)
    {
        await EnsureModule();

        var requestId = Guid.NewGuid();

        try
        {
            // Erstelle eine TaskCompletionSource für die Antwort
            var tcs = new TaskCompletionSource<GpsLocation>();
            // Timeout für den Task setzen
            using var ct = new CancellationTokenSource(timeout);
            // The timeout is in milliseconds: 5000 cancels the source after five seconds, so
            // awaiting tcs.Task throws and the catch returns nothing.
            ct.Token.Register(() => tcs.TrySetCanceled());

            // Added before JavaScript is invoked, so a response that arrives at once still finds
            // its source.
            _pendingRequests.Add(requestId, tcs);

            if (_module.TryGetValue(out var m))
            {
                await m.InvokeVoidAsync("getLocation", ct.Token, requestId, _currentRef);
            }
            else
            {
                // Thrown only to reach the catch, which cleans up and returns nothing.
                throw new ArgumentException("Missing location service");
            }

            // Warten auf die Antwort
            var result = await tcs.Task;

            if (_pendingRequests.ContainsKey(requestId))
                _pendingRequests.Remove(requestId);

            return result.ToSome();
        }
        catch (Exception)
        {
            if (_pendingRequests.ContainsKey(requestId))
                _pendingRequests.Remove(requestId);

            return Actually.No<GpsLocation>();
        }
    }

    [JSInvokable("ReceiveLocationResponse")]
    public void ReceiveLocationResponse(Guid requestId, GpsLocation? location)
    {
        // Ignores unknown or already removed ids, such as a response that arrives after a timeout.
        // The TrySet calls do not throw if the source has already completed.
        if (_pendingRequests.TryGetValue(requestId, out var tcs))
        {
            if (location != null)
            {
                tcs.TrySetResult(location);
            }
            else
            {
                // Behandlung von Fehlern, wenn GPS-Daten nicht abgerufen werden konnten
                tcs.TrySetCanceled();
            }
        }
    }
}
