/*
 * A disposable execution trace span that can be marked failed.
 */
namespace ElbeRix.Flow.Engine.Logging;

public interface IExecutionSpan : IDisposable
{
    void Fail(Exception exception);
}
