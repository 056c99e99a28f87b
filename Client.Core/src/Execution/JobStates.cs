/*
 * Keeps local running job states keyed by correlation Guid, exposed read-only but changed in place
 * through Set.
 */
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Commands;
using ElbeRix.Flow.Engine.Model.Instructions;
using System.Text.Json;

namespace Client.Core.Execution;

internal record JobStates
{
    private Dictionary<Guid, LocalRunningJobState> _states = new Dictionary<Guid, LocalRunningJobState>();
    public IReadOnlyDictionary<Guid, LocalRunningJobState> States
    {
        get => this._states;
        // The incoming dictionary is copied, so later changes to the caller's dictionary don't
        // reach this one.
        init => this._states = new Dictionary<Guid, LocalRunningJobState>(value);
    }

    internal void Set(Guid correlation, LocalRunningJobState value) => _states[correlation] = value;
}
