/*
 * An interface with no members, usable only as a type.
 */
namespace ElbeRix.Flow.Client.Presenter.Shared;

public interface IFileReader
{
}
