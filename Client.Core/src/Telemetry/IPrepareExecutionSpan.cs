/*
 * Disposable span for preparing an execution: it sets its context, records a failure, and stores
 * itself against an execution id.
 */
using Client.Glossary;

namespace Client.Core.Telemetry;

public interface IPrepareExecutionSpan : IDisposable
{
    void SetExecutionContext(AppId appId, AppVersion appVersion, string title, ApplicationPackageId packageId, string languageCode);
    void Fail(Exception ex);
    ValueTask StoreExecution(ExecutionId executionId);
}
