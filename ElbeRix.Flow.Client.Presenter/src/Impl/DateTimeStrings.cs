/*
 * Date and time texts: each property asks the translations for its key, "DateTime." plus the
 * property name, with an English text beside it, anew on every read.
 */
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

public sealed class DateTimeStrings(Translations translations) : IDateTimeStrings
{
    public string Clear => translations.Translate("DateTime.Clear", "Clear");
    public string InvalidDateFormat => translations.Translate("DateTime.InvalidDateFormat", "Invalid date format");
    public string Today => translations.Translate("DateTime.Today", "Today");
    public string Yesterday => translations.Translate("DateTime.Yesterday", "Yesterday");
}
