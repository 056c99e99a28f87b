namespace ElbeRix.Flow.Engine.Runtime;

/// <summary>
/// The kind of client an execution runs in.
/// </summary>
public enum ClientType
{
    Web,
}
