using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

/// <summary>
/// The inbox view state chosen last (order, search text, day), kept in the settings store; a stored
/// state that cannot be read is logged and the default order shows.
/// </summary>
public class SettingsInboxStateMemory(ISettingsStore settingsStore, IExceptionCaughtLogger exceptionCaughtLogger) : IInboxSavedStateProvider
{
    private const string Key = "InboxViewState";

    public InboxViewState Get()
    {
        try
        {
            return settingsStore.GetStrings(Key).Select(stored => stored.ToList()).Match(Read, Default);
        }
        catch (Exception exception) when (exception is FormatException or ArgumentException or ArgumentOutOfRangeException)
        {
            exceptionCaughtLogger.Caught(exception);
            return Default();
        }
    }

    public void Save(InboxViewState state) => settingsStore.PutStrings(Key,
        [state.SortMode.ToString(), state.Search.Otherwise(string.Empty), state.ForDate.Select(day => day.ToString("O")).Otherwise(string.Empty)]);

    private static InboxViewState Read(List<string> stored) => new(
        Enum.Parse<InboxSortMode>(stored[0]),
        Actually.If(stored[1].Length > 0).Then(() => stored[1]),
        Actually.If(stored[2].Length > 0).Then(() => DateTime.Parse(stored[2], null, System.Globalization.DateTimeStyles.RoundtripKind)));

    private static InboxViewState Default() => new(InboxSortMode.Default, Actually.No<string>(), Actually.No<DateTime>());
}
