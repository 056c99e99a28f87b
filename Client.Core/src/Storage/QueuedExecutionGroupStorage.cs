/*
 * Persists a queued execution group in one storage: the group state is a cached JSON item, and
 * each execution's variable environment is a separate binary entry. Group state must exist before
 * any execution is added to it. AddOrUpdateQueuedExecution fails loudly otherwise. Execution data
 * entries share a key derived from the execution id, so add, read and delete stay paired.
 */
using System.Threading.Tasks;
using Client.Glossary;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Flow.Engine.Values;
using ElbeRix.Framework;
using ElbeRix.Framework.Extensions;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using ValueReader = ElbeRix.Flow.Engine.Values.ValueReader;

namespace Client.Core.Storage;

public class QueuedExecutionGroupStorage : IQueuedExecutionGroupStorage
{
	private readonly IPersistentStorage _dataStorage;
	private readonly CachedItemStorage<QueuedExecutionGroupEntity> _stateStorage;

	public QueuedExecutionGroupStorage(IPersistentStorage storage)
	{
		_dataStorage = storage; 
		// The group entity lives under the fixed key "state", serialized through the
		// source-generated JSON context.
		_stateStorage = new CachedItemStorage<QueuedExecutionGroupEntity>(storage, "state", ClientCoreJsonContext.Default.QueuedExecutionGroupEntity);
	}

	public async Task<IMaybe<QueuedExecutionGroupEntity>> ReadGroupState()
	{
		return await _stateStorage.Read();
	}

	public async Task AddOrUpdateGroupState(QueuedExecutionGroupEntity state)
	{
		await _stateStorage.Write(state);
	}

	public async Task AddOrUpdateQueuedExecution(QueuedExecutionEntity newQueuedExecutionEntity)
	{
		// Update hands the current state to the lambda; a Failure result carries a message that
		// TryGetValue exposes here.
		if (((await _stateStorage.Update(oldGroupMaybe =>
		{
			if (!oldGroupMaybe.TryGetValue(out var oldGroup))
			{
				return Result<QueuedExecutionGroupEntity, string>.Failure("No queued execution group found, cannot add queued execution.");
			}

			// Ids are matched by equality: a negative index means the id is new and the entry is
			// appended, otherwise it replaces the old one at the same position, so queue order is
			// kept.
			var index = oldGroup.QueuedExecutions.FirstIndexWhere(x => x.Id == newQueuedExecutionEntity.Id);
			var newQueuedExecutions = index < 0
				? oldGroup.QueuedExecutions.Add(newQueuedExecutionEntity)
				: oldGroup.QueuedExecutions.SetItem(index, newQueuedExecutionEntity);
			return Result<QueuedExecutionGroupEntity, string>.Success(oldGroup with { QueuedExecutions = newQueuedExecutions });
		})).TryGetValue(out var errorReason)))
		{
			// Adding to a group that was never written is treated as a programming error, not a
			// recoverable case.
			throw new ProgrammerSanityException(errorReason);
		}
	}

	public async Task<IMaybe<IEnvironment<Value>>> GetQueuedExecutionData(QueuedExecutionId id, ITreasurer treasurer)
	{
		var key = CreateDataKey(id);
		// A missing entry yields None instead of a failed read.
		if (!await _dataStorage.ContainsEntry(key))
		{
			return new None<IEnvironment<Value>>();
		}

		await using var stream = await _dataStorage.ReadEntry(key);
		using var reader = new ValueReader(treasurer, stream);
		var record = reader.Read();
		// ToEnvironment takes a reason by reference, which starts as None.
		Engine.Scripting2.Maybe<string> reason = Engine.Scripting2.Maybe.None;
		return new Some<IEnvironment<Value>>(record.ToEnvironment(ref reason));
	}

	public async Task AddQueuedExecutionData(QueuedExecutionId id, IEnvironment<Value> environment, ITreasurer treasurer)
	{
		await _dataStorage.WriteEntry(CreateDataKey(id), async stream =>
		{
			// The environment is flattened into one record value and written with the treasurer,
			// mirroring the ValueReader path in GetQueuedExecutionData.
			var record = ValueFactory.Instance.Record(environment.GetValuesFromEnvironment());
			var writer = new ValueWriter(treasurer, stream);
			await record.Accept(writer);
		});
	}

	public async Task DeleteQueuedExecutionData(QueuedExecutionId id)
	{
		await _dataStorage.DeleteEntry(CreateDataKey(id));
	}

	private static string CreateDataKey(QueuedExecutionId id)
	{
		// The id's GUID in short form is the entry key used by read, write and delete alike.
		return id.Value.ToShortGuid();
	}
}
