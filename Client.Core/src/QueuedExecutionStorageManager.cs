/*
 * Stores queued executions, grouped by execution id, through a storage provider and converts
 * between stored entities and runtime models. Creating an entry first makes sure the group record
 * exists, then writes the entry and its environment data. Status updates read the group, replace
 * the matching entry and drop its data once it is completed or skipped. Reference queries collect
 * the treasure ids held by entries and the preload resource ids of groups that still have
 * unfinished work. Failures are stored in a localization-free form and rebuilt on read, with
 * unparseable stored strings turning into Unrecognized values rather than exceptions.
 */
using System.Collections.Immutable;
using Client.Core.Execution;
using Client.Core.Failures;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Engine.Extensions;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.Data;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core;

/// <summary>
/// All state lives behind the provider, so the only fields are the provider and the clock, and
/// every method reads group state again instead of caching it.
/// </summary>
public class QueuedExecutionStorageManager : IQueuedExecutionStorageManager, IExecutionTreasureReferenceProvider
{
    private readonly IQueuedExecutionStorageProvider _provider;
    /// <summary>
    /// Used only to stamp CompletedAt with local time when an entry finishes.
    /// </summary>
    private readonly TimeProvider _timeProvider;

    public QueuedExecutionStorageManager(IQueuedExecutionStorageProvider provider, TimeProvider timeProvider)
    {
        _provider = provider;
        _timeProvider = timeProvider;
    }

    /// <summary>
    /// Returns the new entry's id, a fresh Guid. The group is written before the entry, and the
    /// entry's Treasures holds the binary ids found in the values, so treasure scans see every id
    /// the stored environment refers to.
    /// </summary>
    public async Task<QueuedExecutionId> CreateQueuedExecution(Job job, StepId startStepId, string? resolvedName, DateTimeOffset createdAt, IEnvironment<Value> values)
    {
        var groupStorage = _provider.GetGroupStorage(job.ExecutionId);
        var groupMaybe = await groupStorage.ReadGroupState();
        // A group is built from this job only when none exists yet, so a group that already exists
        // keeps the app, version and preload metadata of the job that created it.
        if (groupMaybe.IsNone())
        {
            await _provider.GetGroupStorage(job.ExecutionId).AddOrUpdateGroupState(CreateQueuedExecutionGroup(job));
        }

        var queuedExecution = new QueuedExecutionEntity(
            Id: new QueuedExecutionId(Guid.NewGuid()),
            Name: resolvedName,
            StartStepId: startStepId,
            QueuedAt: createdAt,
            CompletedAt: null,
            Status: QueuedExecutionEntityStatus.Pending,
            ErrorMessage: null,
            Treasures: await values.FindBinariesIds(ct: CancellationToken.None),
            ErrorReason: null,
            ErrorDetails: null
        );

        await groupStorage.AddOrUpdateQueuedExecution(queuedExecution);
        // The environment is stored separately from the entry and read back through GetEnvironment
        // with a treasurer.
        await groupStorage.AddQueuedExecutionData(queuedExecution.Id, values, job.ExecutionContext.Treasurer);
        return queuedExecution.Id;
    }

    /// <summary>
    /// Throws InvalidOperationException when the group or the entry is missing, before anything is
    /// written. Completed and Skipped entries get a completion time, lose their treasures and data,
    /// and ignore the failure argument. Pending and Error entries keep CompletedAt and get their
    /// error fields replaced. A null failure clears all three.
    /// </summary>
    public async Task<QueuedExecution> UpdateQueuedExecutionStatus(ExecutionId executionId, QueuedExecutionId queuedExecutionId, QueuedExecutionStatus newStatus, OperationFailure? failure = null)
    {
        var groupStorage = _provider.GetGroupStorage(executionId);
        if (!(await groupStorage.ReadGroupState()).TryGetValue(out var queuedExecutionGroup))
        {
            throw new InvalidOperationException($"Queued execution group with id {executionId} not found");
        }

        var queuedExecution = queuedExecutionGroup.QueuedExecutions.FirstOrDefault(qe => qe.Id == queuedExecutionId);
        if (queuedExecution == null)
        {
            throw new InvalidOperationException($"Queued execution with id {queuedExecutionId} not found");
        }

        // Runs before any write, so an unmapped status throws without touching storage.
        var newStatusEntityType = Convert(newStatus);
        QueuedExecutionEntity updatedQueuedExecutionEntity;
        if (newStatus is QueuedExecutionStatus.Completed or QueuedExecutionStatus.Skipped)
        {
            updatedQueuedExecutionEntity = queuedExecution with
            {
                Status = newStatusEntityType,
                CompletedAt = _timeProvider.GetLocalNow(),
                Treasures = ImmutableHashSet<TreasureId>.Empty,
            };
            // Finished entries no longer need their environment. Emptying Treasures as well means
            // GetReferencedTreasures and GetAllExecutionIdsWithReferencedTreasures stop reporting
            // those ids.
            await groupStorage.DeleteQueuedExecutionData(queuedExecutionId);
        }
        else
        {
            // ErrorMessage and ErrorDetails both receive failure.Details. ErrorReason holds the
            // structured form that ToFailure reads back.
            updatedQueuedExecutionEntity = queuedExecution with
            {
                Status = newStatusEntityType,
                ErrorMessage = failure?.Details,
                ErrorReason = failure is null ? null : ToEntity(failure),
                ErrorDetails = failure?.Details
            };
        }
        // The returned model is converted from the written entity, so its Failure is rebuilt
        // through ToFailure rather than being the failure passed in.
        await groupStorage.AddOrUpdateQueuedExecution(updatedQueuedExecutionEntity);

        return Convert(updatedQueuedExecutionEntity);
    }

    public Task DeleteQueuedExecutionGroup(ExecutionId executionId) => _provider.ClearGroupSector(executionId);

    /// <summary>
    /// A missing group yields an empty set rather than an exception.
    /// </summary>
    public async Task<IReadOnlySet<TreasureId>> GetReferencedTreasures(ExecutionId executionId) => GetReferencedTreasures(await _provider.GetGroupStorage(executionId).ReadGroupState()).ToHashSet();

    /// <summary>
    /// Only executions with at least one referenced treasure appear in the map. Storages with no
    /// group state, or whose entries all have empty Treasures, are left out.
    /// </summary>
    public async Task<IReadOnlyDictionary<ExecutionId, IReadOnlySet<TreasureId>>> GetAllExecutionIdsWithReferencedTreasures()
    {
        var treasureIdsByExecutionId = new Dictionary<ExecutionId, IReadOnlySet<TreasureId>>();
        var executionIdsToGroupStorages = await _provider.GetAllExecutionIdsToGroupStorages();

        foreach (var (executionId, groupStorage) in executionIdsToGroupStorages)
        {
            var treasureIds = GetReferencedTreasures(await groupStorage.ReadGroupState());

            if (treasureIds.Count > 0)
            {
                treasureIdsByExecutionId.Add(executionId, treasureIds);
            }
        }

        return treasureIdsByExecutionId;
    }

    public Task<IMaybe<IEnvironment<Value>>> GetEnvironment(ExecutionId executionId, QueuedExecutionId queuedExecutionId, ITreasurer treasurer) => _provider.GetGroupStorage(executionId).GetQueuedExecutionData(queuedExecutionId, treasurer);

    /// <summary>
    /// Only groups with at least one entry that is neither Completed nor Skipped contribute, so a
    /// group with no entries contributes nothing. Ids shared across groups are returned once.
    /// </summary>
    public IAsyncEnumerable<PreloadResourceId> GetAllReferencedPreloadResourceIds() => GetAllQueuedExecutionGroups()
        .Where(x => x.QueuedExecutions.Any(static j => j.Status is not (QueuedExecutionStatus.Completed or QueuedExecutionStatus.Skipped)))
        .SelectMany(static x => x.PreloadResourceIdByVariableName.Values.ToAsyncEnumerable())
        .Distinct();

    /// <summary>
    /// Reads each group lazily as the caller enumerates and skips storages with no stored state.
    /// The execution id comes from the provider's map key, because the stored entity has none.
    /// </summary>
    public async IAsyncEnumerable<QueuedExecutionGroup> GetAllQueuedExecutionGroups()
    {
        var groupStorages = await _provider.GetAllExecutionIdsToGroupStorages();
        foreach (var (executionId, groupStorage) in groupStorages)
        {
            if ((await groupStorage.ReadGroupState()).TryGetValue(out var entity))
            {
                yield return Convert(entity, executionId);
            }
        }
    }

    public async Task<IMaybe<QueuedExecutionGroup>> GetQueuedExecutionGroup(ExecutionId executionId) => (await _provider.GetGroupStorage(executionId).ReadGroupState()).Select(entity => Convert(entity, executionId));

    /// <summary>
    /// Stops at the first storage with stored state. Storages that exist but hold no state do not
    /// count.
    /// </summary>
    public async Task<bool> HasQueuedExecutionGroups()
    {
        var groupStorages = await _provider.GetAllExecutionIdsToGroupStorages();
        foreach (var (_, groupStorage) in groupStorages)
        {
            if ((await groupStorage.ReadGroupState()).IsSome())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A new group always starts with no entries. The caller adds the first entry right after
    /// writing it.
    /// </summary>
    private static QueuedExecutionGroupEntity CreateQueuedExecutionGroup(Job job) => new(
        AppId: job.ApplicationId,
        AppVersion: job.ApplicationVersion,
        FallbackAppName: job.AppName,
        ComponentVersions: job.ExecutionContext.ComponentVersions.ToImmutableDictionary(),
        PreloadResourceIdByVariableName: job.PreloadResourceIdByVariableName,
        QueuedExecutions: ImmutableList<QueuedExecutionEntity>.Empty,
        AppContentKey: job.AppContentKey
    );

    /// <summary>
    /// Returns the union of all entries' treasures with duplicates merged. For example, entries
    /// holding {a, b} and {b, c} give {a, b, c}.
    /// </summary>
    private static HashSet<TreasureId> GetReferencedTreasures(IMaybe<QueuedExecutionGroupEntity> queuedExecutionGroupMaybe)
    {
        if (!queuedExecutionGroupMaybe.TryGetValue(out var queuedExecutionGroup))
        {
            return [];
        }

        return queuedExecutionGroup.QueuedExecutions
            .SelectMany(x => x.Treasures)
            .ToHashSet();
    }

    /// <summary>
    /// Throws ProgrammerSanityException for any status without an entity counterpart.
    /// </summary>
    private static QueuedExecutionEntityStatus Convert(QueuedExecutionStatus status) =>
        status switch
        {
            QueuedExecutionStatus.Pending => QueuedExecutionEntityStatus.Pending,
            QueuedExecutionStatus.Completed => QueuedExecutionEntityStatus.Completed,
            QueuedExecutionStatus.Skipped => QueuedExecutionEntityStatus.Skipped,
            QueuedExecutionStatus.Error => QueuedExecutionEntityStatus.Error,
            _ => throw new ProgrammerSanityException($"Unsupported QueuedExecutionStatus: {status}")
        };

    /// <summary>
    /// Groups stored without an AppContentKey, which defaults to null in the record, get one
    /// derived from their AppVersion.
    /// </summary>
    private static QueuedExecutionGroup Convert(QueuedExecutionGroupEntity entity, ExecutionId executionId) => new(
        ExecutionId: executionId,
        AppId: entity.AppId,
        AppVersion: entity.AppVersion,
        FallbackAppName: entity.FallbackAppName,
        ComponentVersions: entity.ComponentVersions,
        PreloadResourceIdByVariableName: entity.PreloadResourceIdByVariableName,
        QueuedExecutions: entity.QueuedExecutions.Select(Convert).ToImmutableList(),
        AppContentKey: entity.AppContentKey ?? entity.AppVersion.ToContentKey()
    );

    /// <summary>
    /// An entity status outside the four known values throws instead of being guessed.
    /// </summary>
    private static QueuedExecution Convert(QueuedExecutionEntity entity) => new(
        Id: entity.Id,
        Name: entity.Name,
        StartStepId: entity.StartStepId,
        QueuedAt: entity.QueuedAt,
        CompletedAt: entity.CompletedAt,
        Status: entity.Status switch
        {
            QueuedExecutionEntityStatus.Pending => QueuedExecutionStatus.Pending,
            QueuedExecutionEntityStatus.Completed => QueuedExecutionStatus.Completed,
            QueuedExecutionEntityStatus.Skipped => QueuedExecutionStatus.Skipped,
            QueuedExecutionEntityStatus.Error => QueuedExecutionStatus.Error,
            _ => throw new ProgrammerSanityException($"Unknown QueuedExecutionEntityStatus: {entity.Status}")
        },
        Failure: ToFailure(entity),
        Treasures: entity.Treasures
    );

    // Only rehydrate a failure when error details are actually recorded.
    private static OperationFailure? ToFailure(QueuedExecutionEntity entity)
    {
        // ErrorDetails wins over ErrorMessage. Both are set to the same text on write, and either
        // alone is enough to rebuild a failure.
        var details = entity.ErrorDetails ?? entity.ErrorMessage;
        if (details is null)
        {
            return null;
        }

        // Entries with error text but no structured reason become a generic Unexpected failure
        // with an empty step name that wraps the text.
        var persisted = entity.ErrorReason;
        return persisted is null
            ? new OperationFailure(new OperationContext.WorkflowStep(string.Empty), new FailureReason.Unexpected(new Exception(details)), details)
            : ToOperationFailure(persisted, details);
    }

    // Maps the normalized failure to its persisted (localization-free) form; the user-facing details are stored separately for display.
    private static PersistedFailureEntity ToEntity(OperationFailure failure)
    {
        // Reason kinds are stored under the nameof names that match PersistedFailureKind members,
        // so ToReason can parse them back. Unrecognized reasons keep their original stored kind,
        // so an unknown kind survives a read and write round trip unchanged.
        return failure.FailureReason switch
        {
            FailureReason.Known known => Create(nameof(FailureReason.Known), knownReason: ToPersisted(known.Kind).ToString()),
            FailureReason.ConnectorReported connector => Create(nameof(FailureReason.ConnectorReported), errors: connector.Errors),
            FailureReason.ServerReported server => Create(nameof(FailureReason.ServerReported), errors: server.Errors),
            FailureReason.AppDesignFailed appDesign => Create(nameof(FailureReason.AppDesignFailed), text: appDesign.Description),
            FailureReason.AssertionFailed assertion => Create(nameof(FailureReason.AssertionFailed), text: assertion.Message),
            FailureReason.Unexpected unexpected => Create(nameof(FailureReason.Unexpected), text: unexpected.Exception.Message),
            FailureReason.Unrecognized unrecognized => Create(unrecognized.StoredKind, text: unrecognized.Message),
            _ => throw new ProgrammerSanityException("Unsupported failure reason: " + failure.FailureReason.GetType().Name)
        };

        // The local helper captures the failure to fill in the context fields. Reported errors are
        // copied as code and message pairs, and a null error list stays null.
        PersistedFailureEntity Create(string reasonKind, string? knownReason = null, string? text = null, IReadOnlyList<ReportedError>? errors = null) => new(
            reasonKind,
            WorkflowStepName: TryGetWorkflowStepNameString(failure),
            OperationKind: TryGetOperationKindString(failure),
            KnownReason: knownReason,
            Text: text,
            Errors: errors?.Select(static error => new PersistedReportedErrorEntity(error.Code, error.Message)).ToImmutableList());
    }

    /// <summary>
    /// Only a WorkflowStep context has a step name, and for that context the operation kind below
    /// is null.
    /// </summary>
    private static string? TryGetWorkflowStepNameString(OperationFailure failure) => (failure.OperationContext as OperationContext.WorkflowStep)?.StepName;
    /// <summary>
    /// Contexts that are neither Named nor Unrecognized, such as Unknown, store no kind. With no
    /// step name either, ToOperation reads them back as Unknown.
    /// </summary>
    private static string? TryGetOperationKindString(OperationFailure failure) => failure.OperationContext switch
    {
        OperationContext.Named named => ToPersisted(named.Kind).ToString(),
        OperationContext.Unrecognized unrecognized => unrecognized.StoredKind,
        _ => null
    };

    /// <summary>
    /// Throws for any operation kind that has no persisted counterpart, so a new kind must be added
    /// to both enums and to ToOperation.
    /// </summary>
    private static PersistedOperationKind ToPersisted(OperationKind kind) => kind switch
    {
        OperationKind.ReloadPackages => PersistedOperationKind.ReloadPackages,
        OperationKind.LoadSystemVariables => PersistedOperationKind.LoadSystemVariables,
        OperationKind.DownloadFile => PersistedOperationKind.DownloadFile,
        OperationKind.UploadFile => PersistedOperationKind.UploadFile,
        OperationKind.DownloadLibraryItem => PersistedOperationKind.DownloadLibraryItem,
        OperationKind.LoadCustomerEnvironments => PersistedOperationKind.LoadCustomerEnvironments,
        OperationKind.LoadDiagnosticSession => PersistedOperationKind.LoadDiagnosticSession,
        OperationKind.ExecuteMachineStep => PersistedOperationKind.ExecuteMachineStep,
        OperationKind.SignIn => PersistedOperationKind.SignIn,
        _ => throw new ProgrammerSanityException($"Unsupported operation kind: {kind}")
    };

    /// <summary>
    /// Same rule as above: each new known reason kind needs a matching persisted member and a case
    /// in ToKnownReason.
    /// </summary>
    private static PersistedKnownReasonKind ToPersisted(KnownReasonKind kind) => kind switch
    {
        KnownReasonKind.SessionExpired => PersistedKnownReasonKind.SessionExpired,
        KnownReasonKind.SignInCancelled => PersistedKnownReasonKind.SignInCancelled,
        KnownReasonKind.Offline => PersistedKnownReasonKind.Offline,
        KnownReasonKind.ConnectivityTimeout => PersistedKnownReasonKind.ConnectivityTimeout,
        KnownReasonKind.Timeout => PersistedKnownReasonKind.Timeout,
        KnownReasonKind.Cancelled => PersistedKnownReasonKind.Cancelled,
        KnownReasonKind.ServerError => PersistedKnownReasonKind.ServerError,
        KnownReasonKind.NotFound => PersistedKnownReasonKind.NotFound,
        KnownReasonKind.AccessDenied => PersistedKnownReasonKind.AccessDenied,
        KnownReasonKind.InvalidResponse => PersistedKnownReasonKind.InvalidResponse,
        KnownReasonKind.ServerUnreachable => PersistedKnownReasonKind.ServerUnreachable,
        KnownReasonKind.ConnectionInterrupted => PersistedKnownReasonKind.ConnectionInterrupted,
        KnownReasonKind.HostNotFound => PersistedKnownReasonKind.HostNotFound,
        KnownReasonKind.SecureConnectionFailed => PersistedKnownReasonKind.SecureConnectionFailed,
        _ => throw new ProgrammerSanityException($"Unsupported known reason kind: {kind}")
    };

    private static OperationFailure ToOperationFailure(PersistedFailureEntity entity, string details) =>
        new(ToOperation(entity), ToReason(entity, details), details);

    /// <summary>
    /// The step name takes precedence over the operation kind. For example, a stored kind
    /// "DownloadFile" with no step name gives Named(DownloadFile), "Foo" gives Unrecognized("Foo"),
    /// and no kind at all gives Unknown.
    /// </summary>
    private static OperationContext ToOperation(PersistedFailureEntity entity)
    {
        var stepName = entity.WorkflowStepName;
        if (stepName is not null)
        {
            return new OperationContext.WorkflowStep(stepName);
        }

        var storedKind = entity.OperationKind;
        if (storedKind is null)
        {
            return OperationContext.Unknown.Instance;
        }

        return TryParseDefined<PersistedOperationKind>(storedKind, out var kind)
            ? ToOperation(kind, storedKind)
            : new OperationContext.Unrecognized(storedKind);
    }

    /// <summary>
    /// PersistedOperationKind.Unknown parses successfully but has no runtime kind, so it falls to
    /// the default case and becomes Unrecognized with the stored string.
    /// </summary>
    private static OperationContext ToOperation(PersistedOperationKind kind, string storedKind) => kind switch
    {
        PersistedOperationKind.ReloadPackages => new OperationContext.Named(OperationKind.ReloadPackages),
        PersistedOperationKind.LoadSystemVariables => new OperationContext.Named(OperationKind.LoadSystemVariables),
        PersistedOperationKind.DownloadFile => new OperationContext.Named(OperationKind.DownloadFile),
        PersistedOperationKind.UploadFile => new OperationContext.Named(OperationKind.UploadFile),
        PersistedOperationKind.DownloadLibraryItem => new OperationContext.Named(OperationKind.DownloadLibraryItem),
        PersistedOperationKind.LoadCustomerEnvironments => new OperationContext.Named(OperationKind.LoadCustomerEnvironments),
        PersistedOperationKind.LoadDiagnosticSession => new OperationContext.Named(OperationKind.LoadDiagnosticSession),
        PersistedOperationKind.ExecuteMachineStep => new OperationContext.Named(OperationKind.ExecuteMachineStep),
        PersistedOperationKind.SignIn => new OperationContext.Named(OperationKind.SignIn),
        _ => new OperationContext.Unrecognized(storedKind)
    };

    /// <summary>
    /// Missing text always falls back to the user-facing details, so a rebuilt reason never has
    /// null text. An unparseable reason kind is kept verbatim inside Unrecognized.
    /// </summary>
    private static FailureReason ToReason(PersistedFailureEntity entity, string details)
    {
        if (!TryParseDefined<PersistedFailureKind>(entity.ReasonKind, out var kind))
        {
            return new FailureReason.Unrecognized(entity.ReasonKind, entity.Text ?? details);
        }

        return kind switch
        {
            PersistedFailureKind.Known => entity.KnownReason is { } known && TryParseDefined<PersistedKnownReasonKind>(known, out var knownKind)
                ? ToKnownReason(knownKind, known, details)
                : new FailureReason.Unrecognized(entity.KnownReason ?? entity.ReasonKind, entity.Text ?? details),
            PersistedFailureKind.ConnectorReported => ReportedErrorReader.CreateFailureReason(ReportedErrorSource.Connector, ToErrors(entity, details)),
            PersistedFailureKind.ServerReported => ReportedErrorReader.CreateFailureReason(ReportedErrorSource.Server, ToErrors(entity, details)),
            PersistedFailureKind.AppDesignFailed => new FailureReason.AppDesignFailed(entity.Text ?? details),
            PersistedFailureKind.AssertionFailed => new FailureReason.AssertionFailed(entity.Text ?? details),
            PersistedFailureKind.Unexpected => new FailureReason.Unexpected(new Exception(entity.Text ?? details)),
            _ => new FailureReason.Unrecognized(entity.ReasonKind, entity.Text ?? details)
        };
    }

    /// <summary>
    /// The stored string is passed in only for the fallback case, which keeps it verbatim inside
    /// Unrecognized.
    /// </summary>
    private static FailureReason ToKnownReason(PersistedKnownReasonKind kind, string storedKind, string details) => kind switch
    {
        PersistedKnownReasonKind.SessionExpired => new FailureReason.Known(KnownReasonKind.SessionExpired),
        PersistedKnownReasonKind.SignInCancelled => new FailureReason.Known(KnownReasonKind.SignInCancelled),
        PersistedKnownReasonKind.Offline => new FailureReason.Known(KnownReasonKind.Offline),
        PersistedKnownReasonKind.ConnectivityTimeout => new FailureReason.Known(KnownReasonKind.ConnectivityTimeout),
        PersistedKnownReasonKind.Timeout => new FailureReason.Known(KnownReasonKind.Timeout),
        PersistedKnownReasonKind.Cancelled => new FailureReason.Known(KnownReasonKind.Cancelled),
        PersistedKnownReasonKind.ServerError => new FailureReason.Known(KnownReasonKind.ServerError),
        PersistedKnownReasonKind.NotFound => new FailureReason.Known(KnownReasonKind.NotFound),
        PersistedKnownReasonKind.AccessDenied => new FailureReason.Known(KnownReasonKind.AccessDenied),
        PersistedKnownReasonKind.InvalidResponse => new FailureReason.Known(KnownReasonKind.InvalidResponse),
        PersistedKnownReasonKind.ServerUnreachable => new FailureReason.Known(KnownReasonKind.ServerUnreachable),
        PersistedKnownReasonKind.ConnectionInterrupted => new FailureReason.Known(KnownReasonKind.ConnectionInterrupted),
        PersistedKnownReasonKind.HostNotFound => new FailureReason.Known(KnownReasonKind.HostNotFound),
        PersistedKnownReasonKind.SecureConnectionFailed => new FailureReason.Known(KnownReasonKind.SecureConnectionFailed),
        _ => new FailureReason.Unrecognized(storedKind, details)
    };

    /// <summary>
    /// A null or empty error list becomes a single error built from the details, so the
    /// reported-error reader always gets at least one entry.
    /// </summary>
    private static List<ReportedError> ToErrors(PersistedFailureEntity entity, string details) =>
        entity.Errors is { Count: > 0 } errors
            ? errors.Select(static error => new ReportedError(error.Code, error.Message)).ToList()
            : [new ReportedError(details)];

    /// <summary>
    /// Enum.TryParse alone also accepts numbers and padded text. IsDefined rejects out-of-range
    /// values such as "99". The ordinal comparison with the name rejects "3", which would otherwise
    /// parse to PersistedOperationKind.DownloadFile, and text like " Offline".
    /// </summary>
    private static bool TryParseDefined<TEnum>(string value, out TEnum result)
        where TEnum : struct, Enum
    {
        return Enum.TryParse(value, out result) && Enum.IsDefined(result) && string.Equals(value, result.ToString(), StringComparison.Ordinal);
    }
}
