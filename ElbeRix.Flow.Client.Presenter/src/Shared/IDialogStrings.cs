/*
 * Common dialog texts: the Add, Cancel, Details and Ok labels.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared;

public interface IDialogStrings : IStrings
{
    string Add { get; }
    string Cancel { get; }
    string Details { get; }
    string Ok { get; }
}
