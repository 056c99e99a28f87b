/*
 * Remembers, for each user step Guid, whether that step is expanded. The states are kept in a
 * dictionary keyed by the Guid's short form and saved as JSON under one settings-store key. The
 * first IsExpanded or PutExpandState call loads the dictionary from the store, and an id with no
 * entry falls back to the UserStepExpandedPerDefault setting. Each PutExpandState writes the whole
 * map back to the store, and ClearExpandedStates stores an empty map.
 */
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Client.Web.Component.Shared.Services;

public class UserStepExpandedProvider : IUserStepExpandedProvider
{
    private readonly ISettingsStore _settingsStore;

    private readonly ISettings _settings;

    private readonly string UserStepsExpandedKey = "UserStepsExpanded";

    /// <summary>
    /// None means the map is not loaded yet or could not be read, and while it is None each call
    /// tries loading again.
    /// </summary>
    private IMaybe<IDictionary<string, bool>> _storedValues = new None<IDictionary<string, bool>>();

    public UserStepExpandedProvider(ISettingsStore settingsStore, ISettings settings)
    {
        _settingsStore = settingsStore;
        _settings = settings;
    }

    public bool IsExpanded(Guid id)
    {
        if (_storedValues.IsNone())
        {
            _storedValues = GetStoredValues();
        }

        // For example, an id whose short form is stored as false returns false, and an id that is
        // not stored returns the default setting.
        return _storedValues.TryGetValue(out IDictionary<string, bool>? storedValues)
            && storedValues.TryGetValue(id.ToShortGuid(), out bool expandState)
            ? expandState
            : _settings.UserStepExpandedPerDefault;
    }

    private IMaybe<IDictionary<string, bool>> GetStoredValues()
    {
        try
        {
            // A missing string means nothing has been saved yet.
            if (!_settingsStore.GetString(UserStepsExpandedKey).TryGetValue(out string? content))
            {
                return Actually.No<IDictionary<string, bool>>();
            }

            // Malformed JSON throws here and is turned into No by the catch below.
            Dictionary<string, bool>? storedValues = JsonSerializer.Deserialize<Dictionary<string, bool>>(
                content,
                UserStepExpandedProviderJsonContext.Default.DictionaryStringBoolean);

            return storedValues is null
                ? (IMaybe<IDictionary<string, bool>>)Actually.No<IDictionary<string, bool>>()
                : (IMaybe<IDictionary<string, bool>>)Actually.Yes<Dictionary<string, bool>>(storedValues);
        }
        catch
        {
            return Actually.No<IDictionary<string, bool>>();
        }
    }

    public void PutExpandState(Guid id, bool expandedState)
    {
        if (_storedValues.IsNone())
        {
            _storedValues = GetStoredValues();
        }

        if (_storedValues.IsNone())
        {
            // When nothing can be loaded, a fresh map is started, and the next save overwrites any
            // unreadable stored value.
            _storedValues = new Maybe<IDictionary<string, bool>>(new Dictionary<string, bool>());
        }
        else
        { }

        if (!_storedValues.TryGetValue(out IDictionary<string, bool>? storedValues))
        {
            return;
        }
        else
        { }

        // An existing key is overwritten and a new key is added, so each id keeps only one state.
        if (storedValues.ContainsKey(id.ToShortGuid()))
        {
            storedValues[id.ToShortGuid()] = expandedState;
        }
        else
        {
            storedValues.Add(id.ToShortGuid(), expandedState);
        }

        _settingsStore.PutString(
            UserStepsExpandedKey,
            JsonSerializer.Serialize(storedValues, UserStepExpandedProviderJsonContext.Default.DictionaryStringBoolean));
    }

    public void ClearExpandedStates()
    {
        // If the map was never loaded it stays None, so the next read loads the empty map stored
        // below and every id returns the default.
        if (_storedValues.TryGetValue(out IDictionary<string, bool>? storedValues))
        {
            storedValues.Clear();
        }
        else
        { }

        _settingsStore.PutString(
            UserStepsExpandedKey,
            JsonSerializer.Serialize(new Dictionary<string, bool>(), UserStepExpandedProviderJsonContext.Default.DictionaryStringBoolean));
    }
}
