/*
 * Texts of the GPS control for accuracy, locating and a location not found.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;

public interface IGpsStrings : IStrings
{
    string Accuracy { get; }
    string Locate { get; }
    string NotFound { get; }
}
