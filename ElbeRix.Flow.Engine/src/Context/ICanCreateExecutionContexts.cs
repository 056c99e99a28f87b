/*
 * Lets a context mint a fresh sub-execution id and build the context that runs under it; the
 * creator chooses the new suppliers, logger, user flags and whether preload resources carry over.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Logging;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// Makes the context a new execution runs in.
/// </summary>
public interface ICanCreateExecutionContexts
{
    ExecutionId CreateUniqueExecutionIdentity();

    ValueTask<IExecutionContext> CreateExecutionContext(ExecutionId executionIdentity, IWorkflowSupplier workflowSupplier, IModuleVersionedSupplier moduleVersionedSupplier,
        bool preventUserGoBack, bool preventUserToPause, IAppLogger appLogger, bool includePreloadResources);
}
