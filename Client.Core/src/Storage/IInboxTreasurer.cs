using ElbeRix.Flow.Engine.Runtime.Data;

namespace Client.Core.Storage;

/// <summary>
/// The treasurer inbox task data is written to and read from.
/// </summary>
public interface IInboxTreasurer : ITreasurer;
