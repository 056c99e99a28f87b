/*
 * Marker interface; it declares no members.
 */
namespace Client.Core;

public interface ICancellationStateMutator
{
}
