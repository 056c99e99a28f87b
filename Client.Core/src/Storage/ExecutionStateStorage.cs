/*
 * Wraps one storage sector as the state store of a single execution. State lives under a "state"
 * child sector, and each subtask gets its own nested ExecutionStateStorage under "tasks". The
 * subtask sector is keyed by the clipped short form of the execution id, so subtasks can nest to
 * any depth.
 */
using Client.Glossary;
using Engine.Parser.Syntax.Tokens;
using System;
using System.Text.Json;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace Client.Core.Storage
{
    public class ExecutionStateStorage : IExecutionStateStorage
    {
        private readonly IPersistentStorage _storage;
        
        public ExecutionStateStorage(IPersistentStorage storage)
        {
            _storage = storage;
        }
        
        /// <summary>
        /// The name for the key of the entry of the json object in the storage
        /// </summary>
        public string StateEntryKey => "exec";
        
        public IPersistentStorage StateStorage => _storage.Subsector("state");
        private IPersistentStorage SubTaskStorage => _storage.Subsector("tasks");

        public ExecutionId GetUniqueSubTaskExecutionIdentity() => new(Guid.NewGuid());

        public IExecutionStateStorage CreateSubtaskStorage(ExecutionId executionId)
        {
            return new ExecutionStateStorage(SubTaskStorage.Subsector(executionId.Value.ToClippedShortGuid()));
        }

    }
}
