/*
 * Text shown in place of a control this client does not support.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

public interface IUnsupportedControlStrings : IStrings
{
    string UnsupportedControl { get; }
}
