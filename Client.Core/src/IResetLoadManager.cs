/*
 * Declares no members of its own.
 */
namespace Client.Core;

public interface IResetLoadManager
{
}
