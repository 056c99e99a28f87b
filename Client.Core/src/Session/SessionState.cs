/*
 * Holds a session's cached toasts and local running job states by Guid, both immutable and
 * initially empty.
 */
using Client.Core.Execution;
using Client.Core.Storage;
using System.Collections.Immutable;

namespace Client.Core.Session;

public class SessionState()
{
    public ImmutableList<CachedToast> Toasts { get; init; } = [];
    public ImmutableDictionary<Guid, LocalRunningJobState> JobStates { get; set; } = ImmutableDictionary<Guid, LocalRunningJobState>.Empty;
}
