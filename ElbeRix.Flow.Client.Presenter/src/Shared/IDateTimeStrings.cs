/*
 * Date texts; DateStringFormatter reads Today and Yesterday through a SingleTranslationResolver.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared;

public interface IDateTimeStrings : IStrings
{
    string Clear { get; }
    string InvalidDateFormat { get; }
    string Today { get; }
    string Yesterday { get; }
}
