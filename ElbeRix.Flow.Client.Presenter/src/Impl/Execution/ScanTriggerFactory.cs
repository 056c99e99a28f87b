using ElbeRix.Flow.Engine.Model.Triggers;
using ElbeRix.Flow.Engine.Runtime.State;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// The client's side of a user step's triggers. A <see cref="Scanner"/> trigger takes each value scanned on the
/// execution screen (the wedge scanner or the camera) while its step is shown. Any other kind would need a
/// device this client has none of (Bluetooth, an external scanner), so it delivers nothing.
/// </summary>
public sealed class ScanTriggerFactory : ITriggerFactory
{
    public const string Scanner = "scanner";

    private readonly List<Func<Value, ValueTask>> _scanners = [];

    public IDisposable Start(Trigger trigger, Func<Value, ValueTask> onData)
    {
        if (trigger.Kind != Scanner)
            return new Stop(() => { });
        lock (_scanners)
            _scanners.Add(onData);
        return new Stop(() =>
        {
            lock (_scanners)
                _scanners.Remove(onData);
        });
    }

    /// <summary>
    /// Hands the scanned text to the scanner triggers running; false when none runs.
    /// </summary>
    public async Task<bool> Scan(string value)
    {
        List<Func<Value, ValueTask>> running;
        lock (_scanners)
            running = [.. _scanners];
        foreach (var onData in running)
            await onData(ValueFactory.Instance.Text(value));
        return running.Count > 0;
    }

    private sealed class Stop(Action stop) : IDisposable
    {
        public void Dispose() => stop();
    }
}
