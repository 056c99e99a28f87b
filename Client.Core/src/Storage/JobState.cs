using Client.Core.Contract;
using Client.Core.Storage;
using Client.Glossary;
using Client.Core.Diagnostic;

namespace Client.Core.Storage;

/// <summary>
/// A queued job is stored under a key built from the nav-app instance and the execution.
/// </summary>
[LocalStateEntity]
public record QueuedJobEntity : AbstractLocalStateEntity
{
    public const string Prefix = "queued_job";
    /// <summary>
    /// When AppInstanceVariableId is null, it interpolates as an empty string, which gives a key
    /// such as "queued_job__&lt;executionId&gt;".
    /// </summary>
    public override string CreateKey() => $"{Prefix}_{AppInstanceVariableId}_{ExecutionId}";

    // --- local state ---
    public required AppId AppId { get; init; }
    public required AppVersion AppVersion { get; init; }
    public required ApplicationPackageId AppPackageId { get; init; }

    /// <summary>
    /// Can be null when to be run app has no connected nav app.
    /// </summary>
    public required Guid? AppInstanceVariableId { get; init; }
    public required Guid AuthConfigId { get; init; }

    /// <summary>
    /// Correlation ID for a job; grouping element of all instructions from a script run.
    /// </summary>
    public required Client.Glossary.ExecutionId ExecutionId { get; init; }
    /// <summary>
    /// This may be null. RestoreLogStack is optional and stays null when it is not set.
    /// </summary>
    public required StepInfo? InitialStep { get; init; }

    public IReadOnlyList<StepInfo>? RestoreLogStack { get; init; }

    // --- remote state ---
    public DateTime? ConfigUpdatedOn { get; init; }
    }

/// <summary>
/// There is one stored entry per execution, so saving again for the same ExecutionId replaces the
/// earlier entry.
/// </summary>
[LocalStateEntity]
public record RunningJobStateEntity : AbstractLocalStateEntity
{
    public const string Prefix = "runningjobstate";
    public override string CreateKey() => $"{Prefix}_{ExecutionId}";

    public required AppId ApplicationId { get; init; }

    /// <summary>
    /// Correlation ID for a job; grouping element of all instructions from a script run.
    /// </summary>
    public required Client.Glossary.ExecutionId ExecutionId { get; init; }
    /// <summary>
    /// Together with the step instance, this marks where a resumed job continues.
    /// </summary>
    public required StepId CurrentStepId { get; init; }
    public required StepInstanceId CurrentStepInstanceId { get; init; }

    /// <summary>
    /// This is converted through EncryptionInformation's own converter, which reads a JSON null as
    /// an empty instance.
    /// </summary>
    public required EncryptionInformation? EncryptionInformation { get; init; }
}
