using System.Collections.Immutable;
using System.Text.Json.Serialization;

namespace Client.Core.Storage;

// Localization-neutral form of a queued execution's failure so it survives restart; user-visible text lives in ErrorMessage/ErrorDetails on the entity.
public record PersistedFailureEntity(
    string ReasonKind,
    string? WorkflowStepName = null,
    string? OperationKind = null,
    string? KnownReason = null,
    string? Text = null,
    IImmutableList<PersistedReportedErrorEntity>? Errors = null
);

/// <summary>
/// Code and Message are copied as they stand from the reported error, and either may be null.
/// </summary>
public record PersistedReportedErrorEntity(
    int? Code,
    string? Message
);

// Mirrors FailureReason's discriminants; an unknown stored value degrades to an unrecognized reason.
[JsonConverter(typeof(JsonStringEnumConverter<PersistedFailureKind>))]
public enum PersistedFailureKind
{
    /// <summary>
    /// Member names are the stored values; renaming one makes older records read back as
    /// Unrecognized.
    /// </summary>
    Known,
    ConnectorReported,
    ServerReported,
    AppDesignFailed,
    AssertionFailed,
    Unexpected,
    Unknown
}

// Mirrors OperationKind's discriminants.
[JsonConverter(typeof(JsonStringEnumConverter<PersistedOperationKind>))]
public enum PersistedOperationKind
{
    /// <summary>
    /// Never produced by ToPersisted; on read it maps to an Unrecognized context.
    /// </summary>
    Unknown,
    ReloadPackages,
    LoadSystemVariables,
    DownloadFile,
    UploadFile,
    DownloadLibraryItem,
    LoadCustomerEnvironments,
    LoadDiagnosticSession,
    ExecuteMachineStep,
    SignIn
}

// Mirrors KnownReasonKind's discriminants; unknown values degrade to Unrecognized.
[JsonConverter(typeof(JsonStringEnumConverter<PersistedKnownReasonKind>))]
public enum PersistedKnownReasonKind
{
    /// <summary>
    /// Names are persisted as strings, so renaming a member breaks reading older records.
    /// </summary>
    SessionExpired,
    SignInCancelled,
    Offline,
    ConnectivityTimeout,
    Timeout,
    Cancelled,
    ServerError,
    NotFound,
    AccessDenied,
    InvalidResponse,
    ServerUnreachable,
    ConnectionInterrupted,
    HostNotFound,
    SecureConnectionFailed
}
