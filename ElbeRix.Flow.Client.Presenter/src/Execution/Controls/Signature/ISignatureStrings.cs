/*
 * Texts of the signature control: a clear label and a title.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;

public interface ISignatureStrings : IStrings
{
    string Clear { get; }
    string Title { get; }
}
