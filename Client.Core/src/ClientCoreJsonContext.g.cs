#nullable enable annotations

namespace Client.Core;

public partial class ClientCoreJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type.
    /// </summary>
    #pragma warning disable 0618 // Obsolete JsonSerializerContext.GeneratedSerializerOptions
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.AppDto> AppDto => _AppDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.AppDto>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.AppDto));
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.AppDto> Create_AppDto(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Core.Contract.AppDto>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.AppDto> jsonTypeInfo))
        {
            var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Client.Core.Contract.AppDto>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Client.Core.Contract.AppDto((global::System.Guid)args[0], (global::System.Guid)args[1], (bool?)args[2], (bool?)args[3], (string?)args[4], (bool?)args[5], (string?)args[6], (string?)args[7], (string?)args[8], (string?)args[9], (bool?)args[10], (string?)args[11], (global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ComponentDto>?)args[12], (string?)args[13], (global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>?)args[14]),
                PropertyMetadataInitializer = _ => AppDtoPropInit(options),
                ConstructorParameterMetadataInitializer = AppDtoCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Client.Core.Contract.AppDto).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, [typeof(global::System.Guid), typeof(global::System.Guid), typeof(bool?), typeof(bool?), typeof(string), typeof(bool?), typeof(string), typeof(string), typeof(string), typeof(string), typeof(bool?), typeof(string), typeof(global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ComponentDto>), typeof(string), typeof(global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>)], null),
                SerializeHandler = AppDtoSerializeHandler
            };
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Client.Core.Contract.AppDto>(options, objectInfo);
            jsonTypeInfo.NumberHandling = default(global::System.Text.Json.Serialization.JsonNumberHandling?);
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ClientStatePropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];

        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.ApplicationPackageId, global::Client.Core.AppPackage>>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.ClientState),
            Converter = null,
            Getter = static obj => ((global::Client.Core.ClientState)obj).AppPackages,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = (global::System.Text.Json.Serialization.JsonIgnoreCondition?)null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = (global::System.Text.Json.Serialization.JsonNumberHandling?)null,
            PropertyName = "AppPackages",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.ClientState).GetProperty("AppPackages", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.ApplicationPackageId, global::Client.Core.AppPackage>), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.ApplicationPackageId, global::Client.Core.AppPackage>>(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.SystemVariableId, global::Client.Core.Storage.SystemVariable>>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.ClientState),
            Converter = null,
            Getter = static obj => ((global::Client.Core.ClientState)obj).EnvironmentVariables,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = (global::System.Text.Json.Serialization.JsonIgnoreCondition?)null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = (global::System.Text.Json.Serialization.JsonNumberHandling?)null,
            PropertyName = "EnvironmentVariables",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.ClientState).GetProperty("EnvironmentVariables", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.SystemVariableId, global::Client.Core.Storage.SystemVariable>), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.SystemVariableId, global::Client.Core.Storage.SystemVariable>>(options, info1);
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, string>>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.ClientState),
            Converter = null,
            Getter = static obj => ((global::Client.Core.ClientState)obj).ComponentScripts,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = (global::System.Text.Json.Serialization.JsonIgnoreCondition?)null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = (global::System.Text.Json.Serialization.JsonNumberHandling?)null,
            PropertyName = "ComponentScripts",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.ClientState).GetProperty("ComponentScripts", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, string>), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, string>>(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, global::System.Collections.Immutable.ImmutableHashSet<global::Client.Core.Execution.PinPath>>>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.ClientState),
            Converter = null,
            Getter = static obj => ((global::Client.Core.ClientState)obj).PinnedPaths,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = (global::System.Text.Json.Serialization.JsonIgnoreCondition?)null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = (global::System.Text.Json.Serialization.JsonNumberHandling?)null,
            PropertyName = "PinnedPaths",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.ClientState).GetProperty("PinnedPaths", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, global::System.Collections.Immutable.ImmutableHashSet<global::Client.Core.Execution.PinPath>>), global::System.Array.Empty<global::System.Type>(), null),
        };
        properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, global::System.Collections.Immutable.ImmutableHashSet<global::Client.Core.Execution.PinPath>>>(options, info3);
        properties[3].IsGetNullable = false;
        properties[3].IsSetNullable = false;

        var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<object>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.ClientState),
            Converter = null,
            Getter = null,
            Setter = null,
            IgnoreCondition = global::System.Text.Json.Serialization.JsonIgnoreCondition.Always,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = (global::System.Text.Json.Serialization.JsonNumberHandling?)null,
            PropertyName = "Apps",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => null,
        };
        properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<object>(options, info4);
        properties[4].IsGetNullable = false;
        properties[4].IsSetNullable = false;
        return properties;
    }

    private void ClientStateSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Client.Core.ClientState? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(PropName_AppPackages);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.AppPackages, ImmutableDictionaryApplicationPackageIdAppPackage);
        writer.WritePropertyName(PropName_EnvironmentVariables);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.EnvironmentVariables, ImmutableDictionarySystemVariableIdSystemVariable);
        writer.WritePropertyName(PropName_ComponentScripts);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.ComponentScripts, ImmutableDictionaryAppIdString);
        writer.WritePropertyName(PropName_PinnedPaths);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.PinnedPaths, ImmutableDictionaryAppIdImmutableHashSetPinPath);
        writer.WriteEndObject();
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ClientStateCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "AppPackages",
            ParameterType = typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.ApplicationPackageId, global::Client.Core.AppPackage>),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "EnvironmentVariables",
            ParameterType = typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.SystemVariableId, global::Client.Core.Storage.SystemVariable>),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "ComponentScripts",
            ParameterType = typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, string>),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
        {
            Name = "PinnedPaths",
            ParameterType = typeof(global::System.Collections.Immutable.ImmutableDictionary<global::Client.Glossary.AppId, global::System.Collections.Immutable.ImmutableHashSet<global::Client.Core.Execution.PinPath>>),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        }
    };
}
