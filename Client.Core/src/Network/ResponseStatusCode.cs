namespace Client.Core.Network;

/// <summary>
/// Whether the server says the call did its work; a 200 can still be Errored.
/// </summary>
public enum ResponseStatusCode
{
    Succeeded,
    Errored,
    Failed,
    VersionMismatch,
}
