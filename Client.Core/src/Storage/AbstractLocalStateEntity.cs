/*
 * Base record for local state entities, each producing its own storage key.
 */
namespace Client.Core.Storage;

public abstract record AbstractLocalStateEntity
{
    public abstract string CreateKey();
}
