/*
 * Names the operation a failure belongs to; reloads use ReloadPackages and LoadSystemVariables.
 */
namespace Client.Core.Failures;

public enum OperationKind
{
    ReloadPackages,
    LoadSystemVariables,
    DownloadFile,
    UploadFile,
    DownloadLibraryItem,
    LoadCustomerEnvironments,
    LoadDiagnosticSession,
    ExecuteMachineStep,
    SignIn,
}
