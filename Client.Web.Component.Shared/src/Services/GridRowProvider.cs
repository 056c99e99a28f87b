/*
 * Remembers a rows-per-page count for each grid, keyed by the grid id as a short guid string, and
 * falls back to the configured default grid row count. All counts live in one JSON object under a
 * single settings key. The dictionary is read from the settings store on first lookup, then cached
 * and updated in place.
 */
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Web.Component.Shared.Services;

[JsonSourceGenerationOptions(GenerationMode = JsonSourceGenerationMode.Metadata)]
[JsonSerializable(typeof(Dictionary<string, int>))]
internal partial class GridRowProviderJsonContext : JsonSerializerContext
{
}

public class GridRowProvider : Client.ViewModels.Misc.IGridRowProvider
{
    private readonly ISettingsStore _settingsStore;
    private readonly ISettings _settings;
    private readonly string GridRowsPerPageKey = "GridsRowsPerPage";
    /// <summary>
    /// None means either not loaded yet or nothing usable stored. While it stays None, each
    /// GetRowsPerPage call tries reading the store again.
    /// </summary>
    private IMaybe<IDictionary<string, int>> _storedValues = new None<IDictionary<string, int>>();

    public GridRowProvider(ISettingsStore settingsStore, ISettings settings)
    {
        _settingsStore = settingsStore;
        _settings = settings;
    }


    public int GetRowsPerPage(Guid id)
    {
        if (_storedValues.IsNone())
        {
            _storedValues = GetStoredValues();
        }

        if (_storedValues.TryGetValue(out var values)
            && values.TryGetValue(id.ToShortGuid(), out var rowsPerPage))
        {
            return rowsPerPage;
        }
        return _settings.NumberOfGridRows;
    }

    private IMaybe<IDictionary<string, int>> GetStoredValues()
    {
        try
        {
            // A missing key, a JSON null, or malformed JSON that makes deserialization throw all
            // yield None.
            if (_settingsStore.GetString(GridRowsPerPageKey).TryGetValue(out var values))
            {
                var dict = JsonSerializer.Deserialize(values, GridRowProviderJsonContext.Default.DictionaryStringInt32);
                return dict is not null ? Actually.Yes<Dictionary<string, int>>(dict) : Actually.No<IDictionary<string, int>>();
            }
            return Actually.No<IDictionary<string, int>>();
        }
        catch
        {
            return Actually.No<IDictionary<string, int>>();
        }
    }

    public void PutRowsPerPage(Guid id, int rowsPerPage)
    {
        // If nothing is cached, writing starts from an empty dictionary without reading the store,
        // so the saved object then holds only the counts put since.
        if (_storedValues.IsNone())
        {
            _storedValues = new Maybe<IDictionary<string, int>>(new Dictionary<string, int>());
        }

        if (!_storedValues.TryGetValue(out var values))
        {
            return;
        }

        if (values.ContainsKey(id.ToShortGuid()))
        {
            values[id.ToShortGuid()] = rowsPerPage;
        }
        else
        {
            values.Add(id.ToShortGuid(), rowsPerPage);
        }
        // The whole dictionary is serialized on every put, so a single stored count of 25 is
        // written as an object with one key mapped to 25.
        _settingsStore.PutString(GridRowsPerPageKey, JsonSerializer.Serialize(values, GridRowProviderJsonContext.Default.DictionaryStringInt32));
    }

    public void ClearRowsPerPage()
    {
        if (_storedValues.TryGetValue(out var values))
        {
            values.Clear();
        }
        // Stores an empty JSON object. A cached dictionary is emptied rather than dropped, so
        // later lookups return the default without reading the store again.
        _settingsStore.PutString(GridRowsPerPageKey, JsonSerializer.Serialize(new Dictionary<string, int>(), GridRowProviderJsonContext.Default.DictionaryStringInt32));
    }
}
