using System.Text.Json;
using System.Text.Json.Serialization;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Serialization;

namespace ElbeRix.Flow.Engine.Json;

/// <summary>
/// Unpacks objects from their JSON (camelCase names, enums by name). A workflow takes the app id and
/// app version pushed to the kit over those it carries.
/// </summary>
public sealed class JsonPackingKit : IPackingKit
{
    private static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        AllowOutOfOrderMetadataProperties = true,
        Converters = { new JsonStringEnumConverter() },
    };

    private readonly List<object?> _pushed = [];

    public async Task<T?> ReadAndUnpack<T>(TextReader reader)
    {
        var unpacked = JsonSerializer.Deserialize<T>(await reader.ReadToEndAsync(), Options);
        (unpacked as Workflow)?.Attach(_pushed);
        return unpacked;
    }

    public Task<T?> ReadAndUnpack<T>(TextReader reader, Action<IPackingKit> prepare)
    {
        var kit = new JsonPackingKit();
        prepare(kit);
        return kit.ReadAndUnpack<T>(reader);
    }

    public IPackingKit Push<T>(T value)
    {
        _pushed.Add(value);
        return this;
    }
}
