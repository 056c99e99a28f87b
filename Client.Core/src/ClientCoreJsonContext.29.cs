/*
 * Builds the System.Text.Json metadata that lets the serializer read and write several client
 * state types without reflecting over their members at run time. Each public accessor resolves its
 * metadata through Options.GetTypeInfo and keeps it in a backing field. Each Create_ method either
 * takes a converter registered on the options at run time or assembles object metadata from three
 * parts: property descriptors, constructor-parameter descriptors and a direct serialize handler.
 * Reading goes through the parameterized constructors, because every property setter here throws.
 * Writing uses handlers that emit each member in a fixed order.
 */
#pragma warning disable CS8669

namespace Client.Core;

#nullable enable annotations

using System;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib;
using Engine.Scripting2.Runtime.Lib.LocalStorage;

#nullable disable annotations

public partial class ClientCoreJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Produces the metadata for RemoteCachedState. If a custom converter for the type is
    /// registered on the options, that converter's metadata is used as is. Otherwise object
    /// metadata is assembled that builds instances only through the one-argument constructor.
    /// </summary>
    private JsonTypeInfo<RemoteCachedState> Create_RemoteCachedState(JsonSerializerOptions options)
    {
        // TryGetTypeInfoForRuntimeCustomConverter returns true when the options carry a converter
        // for RemoteCachedState, and the whole object-metadata branch is then skipped.
        if (!TryGetTypeInfoForRuntimeCustomConverter<RemoteCachedState>(options, out JsonTypeInfo<RemoteCachedState> jsonTypeInfo))
        {
            // ObjectCreator is null, so no parameterless construction is possible. args[0] is the
            // value bound to the constructor parameter at Position 0 in
            // RemoteCachedStateCtorParamInit, and the cast must match that parameter's type. The
            // attribute provider looks up that exact constructor by its parameter list.
            var objectInfo = new JsonObjectInfoValues<RemoteCachedState>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new RemoteCachedState((ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>)args[0]),
                PropertyMetadataInitializer = _ => RemoteCachedStatePropInit(options),
                ConstructorParameterMetadataInitializer = static () => RemoteCachedStateCtorParamInit(),
                ConstructorAttributeProviderFactory = static () => typeof(RemoteCachedState).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: [typeof(ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>)], modifiers: null),
                SerializeHandler = RemoteCachedStateSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            // A null NumberHandling leaves number handling to whatever the options define.
            jsonTypeInfo.NumberHandling = null;
        }

        // Runs on both branches, so metadata taken from a custom converter also reports this
        // context as the resolver that produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Describes the single serialized member, RemotelyCached. The array length must equal the
    /// number of entries filled in.
    /// </summary>
    private static JsonPropertyInfo[] RemoteCachedStatePropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] array = new JsonPropertyInfo[1];
        // The setter throws because the property can only be set at construction. On read, the
        // JSON value reaches the object through the constructor parameter of the same name
        // instead. With JsonPropertyName null, the JSON name comes from PropertyName after the
        // options' naming policy.
        JsonPropertyInfoValues<ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>> info = new JsonPropertyInfoValues<ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(RemoteCachedState),
            Converter = null,
            Getter = static (obj) => ((RemoteCachedState)obj).RemotelyCached,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "RemotelyCached",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(RemoteCachedState).GetProperty("RemotelyCached", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>), types: [], modifiers: null)
        };

        array[0] = JsonMetadataServices.CreatePropertyInfo(options, info);
        // Marking both directions non-nullable lets the serializer reject a null getter result or
        // a JSON null for this member when the options ask it to respect nullable annotations.
        array[0].IsGetNullable = false;
        array[0].IsSetNullable = false;
        return array;
    }

    /// <summary>
    /// Writes the object directly instead of walking property metadata. A null instance becomes the
    /// JSON literal null. Otherwise the output has the shape {"RemotelyCached":{...}}, and the
    /// nested dictionary is delegated to its own metadata so its key and value types are handled
    /// there.
    /// </summary>
    private void RemoteCachedStateSerializeHandler(Utf8JsonWriter writer, RemoteCachedState value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // PropName_RemotelyCached is a pre-encoded name, so the writer copies it without escaping
        // it again.
        writer.WritePropertyName(PropName_RemotelyCached);
        JsonSerializer.Serialize(writer, value.RemotelyCached, ImmutableDictionaryConnectorIdImmutableDictionaryTreasureIdDateTimeOffset);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Position 0 ties this descriptor to args[0] in the constructor delegate. The Name matches the
    /// property so the JSON value for RemotelyCached is bound to this parameter.
    /// </summary>
    private static JsonParameterInfoValues[] RemoteCachedStateCtorParamInit() => [
        new()
        {
            Name = "RemotelyCached",
            ParameterType = typeof(ImmutableDictionary<ConnectorId, ImmutableDictionary<TreasureId, DateTimeOffset>>),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    ];

    /// <summary>
    /// Lazy cache: the first read calls GetTypeInfo and stores the cast result. If two threads read
    /// at once, each may call GetTypeInfo, and the later assignment replaces the earlier one.
    /// </summary>
    public JsonTypeInfo<SystemVariable> SystemVariable => _SystemVariable ?? (_SystemVariable = (JsonTypeInfo<SystemVariable>)Options.GetTypeInfo(typeof(SystemVariable)));

    /// <summary>
    /// Same flow as for RemoteCachedState, but the constructor takes four arguments.
    /// </summary>
    private JsonTypeInfo<SystemVariable> Create_SystemVariable(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<SystemVariable>(options, out JsonTypeInfo<SystemVariable> jsonTypeInfo))
        {
            // args[0] through args[3] are Id, Name, Value and LastUpdate, in the Position order of
            // SystemVariableCtorParamInit. If one ordering changes without the other, a cast
            // fails; for example, unboxing a string as DateTimeOffset throws InvalidCastException.
            var objectInfo = new JsonObjectInfoValues<SystemVariable>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new SystemVariable((SystemVariableId)args[0], (string)args[1], (string)args[2], (DateTimeOffset)args[3]),
                PropertyMetadataInitializer = _ => SystemVariablePropInit(options),
                ConstructorParameterMetadataInitializer = static () => SystemVariableCtorParamInit(),
                ConstructorAttributeProviderFactory = static () => typeof(SystemVariable).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: [typeof(SystemVariableId), typeof(string), typeof(string), typeof(DateTimeOffset)], modifiers: null),
                SerializeHandler = SystemVariableSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static JsonPropertyInfo[] SystemVariablePropInit(JsonSerializerOptions options)
    {
        // Four slots: index 0 Id, 1 Name, 2 Value, 3 LastUpdate, the same order the serialize
        // handler writes them.
        JsonPropertyInfo[] array = new JsonPropertyInfo[4];
        JsonPropertyInfoValues<SystemVariableId> info = new JsonPropertyInfoValues<SystemVariableId>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(SystemVariable),
            Converter = null,
            Getter = static (obj) => ((SystemVariable)obj).Id,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(SystemVariable).GetProperty("Id", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(SystemVariableId), types: [], modifiers: null)
        };

        // No nullability flags are set for Id, so no null check from annotations applies to it.
        array[0] = JsonMetadataServices.CreatePropertyInfo(options, info);
        JsonPropertyInfoValues<string> info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(SystemVariable),
            Converter = null,
            Getter = static (obj) => ((SystemVariable)obj).Name,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Name",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(SystemVariable).GetProperty("Name", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: [], modifiers: null)
        };

        // Name, and Value just below, are flagged non-nullable in both directions.
        array[1] = JsonMetadataServices.CreatePropertyInfo(options, info2);
        array[1].IsGetNullable = false;
        array[1].IsSetNullable = false;
        JsonPropertyInfoValues<string> info3 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(SystemVariable),
            Converter = null,
            Getter = static (obj) => ((SystemVariable)obj).Value,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Value",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(SystemVariable).GetProperty("Value", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: [], modifiers: null)
        };

        array[2] = JsonMetadataServices.CreatePropertyInfo(options, info3);
        array[2].IsGetNullable = false;
        array[2].IsSetNullable = false;
        JsonPropertyInfoValues<DateTimeOffset> info4 = new JsonPropertyInfoValues<DateTimeOffset>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(SystemVariable),
            Converter = null,
            Getter = static (obj) => ((SystemVariable)obj).LastUpdate,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LastUpdate",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(SystemVariable).GetProperty("LastUpdate", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(DateTimeOffset), types: [], modifiers: null)
        };

        // LastUpdate also gets no nullability flags.
        array[3] = JsonMetadataServices.CreatePropertyInfo(options, info4);
        // The array is returned with every slot filled; a slot left empty would leave the metadata
        // incomplete.
        return array;
    }

    /// <summary>
    /// Emits Id, Name, Value and LastUpdate in that order. Id goes through the SystemVariableId
    /// metadata, so any converter for that type shapes it. The two strings and the timestamp are
    /// written directly.
    /// </summary>
    private void SystemVariableSerializeHandler(Utf8JsonWriter writer, SystemVariable value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(PropName_Id);
        JsonSerializer.Serialize(writer, value.Id, SystemVariableId);
        // WriteString with a null string writes the JSON literal null rather than throwing, so a
        // null Name or Value still serializes.
        writer.WriteString(PropName_Name, value.Name);
        writer.WriteString(PropName_Value, value.Value);
        // The DateTimeOffset overload writes the timestamp as an ISO 8601 string together with its
        // offset.
        writer.WriteString(PropName_LastUpdate, value.LastUpdate);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Position 0–3 must stay aligned with the casts in the constructor delegate. Each Name matches
    /// its property so the JSON values bind to the right parameters. No parameter declares a
    /// default value.
    /// </summary>
    private static JsonParameterInfoValues[] SystemVariableCtorParamInit() => [
        new()
        {
            Name = "Id",
            ParameterType = typeof(SystemVariableId),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Name",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Value",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "LastUpdate",
            ParameterType = typeof(DateTimeOffset),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    ];

    /// <summary>
    /// Same lazy caching as the other accessors, here for the AppArchitectureType enum.
    /// </summary>
    public JsonTypeInfo<AppArchitectureType> AppArchitectureType => _AppArchitectureType ?? (_AppArchitectureType = (JsonTypeInfo<AppArchitectureType>)Options.GetTypeInfo(typeof(AppArchitectureType)));

    /// <summary>
    /// An enum has no members to describe, so plain value metadata is built around the library's
    /// enum converter. That converter reads and writes the underlying number unless the options
    /// supply their own enum converter, in which case the first branch is taken instead.
    /// </summary>
    private JsonTypeInfo<AppArchitectureType> Create_AppArchitectureType(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<AppArchitectureType>(options, out JsonTypeInfo<AppArchitectureType> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<AppArchitectureType>(options, JsonMetadataServices.GetEnumConverter<AppArchitectureType>(options));
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Lazy accessor for AppContentKey metadata, resolved through the options like the others.
    /// </summary>
    public JsonTypeInfo<AppContentKey> AppContentKey => _AppContentKey ?? (_AppContentKey = (JsonTypeInfo<AppContentKey>)Options.GetTypeInfo(typeof(AppContentKey)));

    private JsonTypeInfo<AppContentKey> Create_AppContentKey(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<AppContentKey>(options, out JsonTypeInfo<AppContentKey> jsonTypeInfo))
        {
            // Three constructor arguments, cast in the order ApplicationPackageId, AppVersion,
            // ContentKey. They must match the Position order given by AppContentKeyCtorParamInit.
            var objectInfo = new JsonObjectInfoValues<AppContentKey>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new AppContentKey((ApplicationPackageId)args[0], (AppVersion)args[1], (ContentKey)args[2]),
                PropertyMetadataInitializer = _ => AppContentKeyPropInit(options),
                ConstructorParameterMetadataInitializer = static () => AppContentKeyCtorParamInit(),
                ConstructorAttributeProviderFactory = static () => typeof(AppContentKey).GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: [typeof(ApplicationPackageId), typeof(AppVersion), typeof(ContentKey)], modifiers: null),
                SerializeHandler = AppContentKeySerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // As in every Create_ method, the resolver is stamped on the result whichever branch
        // produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
