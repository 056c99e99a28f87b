namespace Client.Core;

/// <summary>
/// The server installation a sign-in belongs to; it picks the base addresses.
/// </summary>
public enum Installation
{
    Trunk,
    QA,
    Stage,
    Live,
}
