/*
 * The one text a local data resource's menu needs: Download.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;

public interface ILocalDataResourceContextualMenuStrings : IStrings
{
    string Download { get; }
}
