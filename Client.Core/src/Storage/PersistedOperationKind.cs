/*
 * Enumerates nine stored operation kinds, from package reloads and file transfers to sign-in.
 */
namespace Client.Core.Storage;

public enum PersistedOperationKind
{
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
