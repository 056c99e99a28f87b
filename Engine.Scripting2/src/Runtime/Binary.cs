namespace Engine.Scripting2.Runtime;

/// <summary>
/// Binary content kept in a storage under an id.
/// </summary>
public sealed record Binary(IReadonlyStorage Storage, StorageEntryId Id, long Size)
{
    /// <summary>
    /// Every binary the factory makes is stored, so this always gives its id and size.
    /// </summary>
    public bool IsStored(out StorageEntryId id, out long size)
    {
        id = Id;
        size = Size;
        return true;
    }
}
