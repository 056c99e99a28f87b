/*
 * File picker texts as an IStrings interface with no members of its own.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

public interface IFilePickerStrings : IStrings
{
}
