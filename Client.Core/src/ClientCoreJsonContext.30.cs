/*
 * Supplies System.Text.Json with ready-made metadata for the client's identifier types and for the
 * AppContentKey struct, so reading and writing them needs no reflection over their shape. Each
 * public type-info property is a lazily filled cache: its first read asks Options for the
 * metadata, the options resolve the request back through this context into the matching Create_
 * method, and that method picks a converter and stamps this context as the originating resolver.
 * Identifier types are handled as single opaque values through their registered converters.
 * AppContentKey gets full property and constructor metadata plus a direct writer that emits both
 * members. Nullable wrappers reuse the converter resolved for their underlying type.
 */
#pragma warning disable CS8618
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

using _TArr_Client_Core_Contract_VariableDto = System.Collections.Generic.IReadOnlyCollection<Client.Core.Contract.VariableDto>;

namespace Client.Core;

// These root types can be passed straight to the serializer with this context, and the types they
// reach, such as the identifier structs below, get metadata as well. PropertyNameCaseInsensitive
// means a JSON member named "cachekey" still binds to CacheKey when reading. Each listed converter
// becomes the converter for its own type in the type infos built here, unless options supplied at
// run time carry a converter for that type, which every Create_ method checks first.
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(Client.Core.Execution.JobStates))]
[JsonSerializable(typeof(Client.Core.Storage.RemoteCachedState))]
[JsonSerializable(typeof(Client.Core.Contract.UserDto))]
[JsonSerializable(typeof(Client.Core.Contract.EnvironmentClientResponse))]
[JsonSerializable(typeof(Client.Core.Contract.BlobDto))]
[JsonSerializable(typeof(Client.Core.Contract.ResponseContainerDto<Client.Core.Contract.AppPackageDto>))]
[JsonSerializable(typeof(Client.Core.Contract.NavAppDto))]
[JsonSerializable(typeof(_TArr_Client_Core_Contract_VariableDto))]
[JsonSerializable(typeof(Client.Core.Contract.ErrorsContainerDto))]
[JsonSerializable(typeof(Client.Core.Session.SessionState))]
[JsonSerializable(typeof(Client.Core.Contract.ModuleDto))]
[JsonSerializable(typeof(Client.Core.Contract.DiagnosticSessionDto))]
[JsonSerializable(typeof(Client.Core.Logging.ScriptLog))]
[JsonSerializable(typeof(Client.Core.Logging.ScriptHttpTraceLog))]
[JsonSerializable(typeof(Client.Core.Contract.TraceLogs))]
[JsonSerializable(typeof(Client.Core.Contract.HttpLog))]
[JsonSerializable(typeof(Client.Glossary.PreloadResourceId))]
[JsonSerializable(typeof(Client.Core.Storage.QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
[JsonSerializable(typeof(Client.Core.Contract.LanguageResponseDto))]
[JsonSerializable(typeof(Client.Glossary.AppContentKey))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, Converters = [ typeof(Client.Glossary.AppIdConverter), typeof(Client.Glossary.ApplicationPackageIdConverter), typeof(Client.Glossary.AppVersionConverter), typeof(DictionaryAppVersionReferenceKeyJsonConverter), typeof(Client.Glossary.AuthenticationConfigurationIdConverter), typeof(Client.Glossary.ConnectorExecutionIdConverter), typeof(Client.Glossary.ConnectorIdConverter), typeof(Client.Glossary.ConnectorTaskIdConverter), typeof(Client.Glossary.DiagnosticSessionIdConverter), typeof(Client.Glossary.EdgeUrlConverter), typeof(Client.Glossary.EnvironmentIdConverter), typeof(Client.Glossary.ExecutionIdConverter), typeof(Client.Glossary.InboxIdConverter), typeof(Client.Glossary.InboxTaskIdConverter), typeof(Client.Glossary.ModuleIdConverter), typeof(Client.Glossary.ModuleVersionConverter), typeof(Client.Glossary.NavAppElementIdConverter), typeof(Client.Glossary.OrganizationIdConverter), typeof(Client.Glossary.QueuedExecutionIdConverter), typeof(Client.Glossary.StepIdConverter), typeof(Client.Glossary.StepInstanceIdConverter), typeof(Client.Glossary.SystemVariableIdConverter), typeof(Client.Glossary.TreasureIdConverter), typeof(Client.Glossary.UserIdConverter), typeof(Client.Glossary.PreloadResourceIdConverter), typeof(Client.Glossary.LibraryItemIdConverter), typeof(Client.Glossary.LibraryItemVersionConverter) ])]

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.37416")]
public partial class ClientCoreJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    // Builds the per-property metadata the serializer uses whenever it handles AppContentKey
    // without the direct writer below, for example when reading. There is one entry per JSON
    // member, in the order CacheKey then Version, and the array length of 2 must equal the number
    // of slots filled.
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] AppContentKeyPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        // The getter unboxes the object back to AppContentKey and reads CacheKey. The setter
        // throws because the property is init-only, so reading JSON fills CacheKey through the
        // constructor parameter metadata further down instead.
        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            // A null Converter leaves the choice to the options, which supply the string
            // converter. A null JsonPropertyName keeps "CacheKey" as the JSON name.
            // AttributeProviderFactory performs its reflection lookup only when something asks for
            // the property's attributes.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Glossary.AppContentKey),
            Converter = null,
            Getter = static obj => ((global::Client.Glossary.AppContentKey)obj).CacheKey,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "CacheKey",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Glossary.AppContentKey).GetProperty("CacheKey", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };

        // Binds the CacheKey description to these options, producing the entry the serializer
        // reads and writes through.
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        // Marks CacheKey as a non-nullable reference for both getting and setting. This only has
        // an effect when the options ask the serializer to respect nullable annotations; in that
        // case a JSON null for CacheKey is rejected rather than stored.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        // Version is described the same way, with the same throwing setter. Its null Converter
        // resolves through the options to AppVersionConverter from the context's list, unless a
        // run-time options converter for AppVersion replaces it.
        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Client.Glossary.AppVersion>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Glossary.AppContentKey),
            Converter = null,
            Getter = static obj => ((global::Client.Glossary.AppContentKey)obj).Version,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default,
            PropertyName = "Version",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Glossary.AppContentKey).GetProperty("Version", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Client.Glossary.AppVersion), global::System.Array.Empty<global::System.Type>(), null),
        };

        // Fills the second and last slot. A member added to AppContentKey has to stay in step
        // across this array, the constructor parameter list and the direct writer, or the three
        // paths would disagree.
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Client.Glossary.AppVersion>(options, info1);
        return properties;
    }

    // Writes an AppContentKey straight to the writer without walking the property metadata. For a
    // key with CacheKey "k" the output is {"CacheKey":"k","Version":…}, where the version part is
    // whatever the AppVersion converter emits. CacheKey is always written first.
    private void AppContentKeySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Client.Glossary.AppContentKey value)
    {
        // Members must be written between this call and WriteEndObject, or the writer is left with
        // an unbalanced object.
        writer.WriteStartObject();
        // The string is written directly, so no string converter from the options is consulted on
        // this path. If CacheKey is null, WriteString emits a JSON null.
        writer.WriteString(PropName_CacheKey, value.CacheKey);
        // Version has no shortcut. Its name is written first, then the value is delegated to the
        // AppVersion type info, so the converter that info resolved produces the value.
        writer.WritePropertyName(PropName_Version);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.Version, AppVersion);
        writer.WriteEndObject();

    }

    // Lists the two values the serializer gathers before it can build an AppContentKey. This is
    // needed because both properties are init-only and their setters throw. IsMemberInitializer
    // true means each value is applied as a member initializer, not passed as a real constructor
    // argument. Positions 0 and 1 are the slots in the gathered-argument buffer and follow the
    // property order CacheKey then Version.
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] AppContentKeyCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // The name must equal the property name so the JSON member matched to CacheKey lands
            // in slot 0. Because matching is case-insensitive, "cachekey" in the input fills it as
            // well.
            Name = "CacheKey",
            ParameterType = typeof(string),
            Position = 0,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "Version",
            ParameterType = typeof(global::Client.Glossary.AppVersion),
            Position = 1,
            IsNullable = false,
            IsMemberInitializer = true,
        },

    };
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppContentKey?> NullableAppContentKey
    {
        // Caches the metadata for AppContentKey? in a field on first read and reuses it
        // afterwards. The ??= takes no lock, so two threads hitting first use together may both
        // ask Options, and the later write replaces the earlier one.
        get => _NullableAppContentKey ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppContentKey?>)Options.GetTypeInfo(typeof(global::Client.Glossary.AppContentKey?));
    }

    // Typeof on the T? form is only legal here because AppContentKey is a value type, so this is
    // metadata for Nullable<AppContentKey>.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppContentKey?> Create_NullableAppContentKey(global::System.Text.Json.JsonSerializerOptions options)
    {
        // A converter for AppContentKey? found in the options at run time takes priority. The
        // wrapper below is built only when none exists.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.AppContentKey?>(options, out JsonTypeInfo<global::Client.Glossary.AppContentKey?> info))
        { 
            // The wrapper reads a JSON null as an empty value and writes null for a value without
            // HasValue. Any other token goes to the converter resolved for AppContentKey itself,
            // so an object such as {"CacheKey":"k","Version":…} becomes a populated value.
            global::System.Text.Json.Serialization.JsonConverter? converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<global::Client.Glossary.AppContentKey>(options);
            // CreateValueInfo treats the type as one opaque value handled entirely by the
            // converter, so this info carries no property list.
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.AppContentKey?>(options, converter);
        }

        // Stamps this context as the origin of the info, so the serializer can tell metadata built
        // here apart from metadata supplied by other resolvers the options may chain.
        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppId> AppId
    {
        // Uses the same lazy per-type cache as above: the field is filled from Options on first
        // access and returned unchanged afterwards.
        get => _AppId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppId>)Options.GetTypeInfo(typeof(global::Client.Glossary.AppId));
    }

    // Builds AppId metadata as a single JSON value rather than as an object with properties.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppId> Create_AppId(global::System.Text.Json.JsonSerializerOptions options)
    {
        // Checking the run-time options first lets a caller replace AppIdConverter for this
        // context by adding their own converter to the options.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.AppId>(options, out JsonTypeInfo<global::Client.Glossary.AppId> info))
        {
            // A fresh AppIdConverter is created on each call. ExpandConverter turns it into the
            // concrete converter for AppId if it is a factory. The final true asks for a check
            // that the converter accepts AppId, and the metadata build fails when it does not.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.AppId), new global::Client.Glossary.AppIdConverter(), options, true);
            // From here on every AppId read and write goes through that converter, so the
            // converter alone decides AppId's JSON shape.
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.AppId>(options, converter);
        }

        // Without this stamp the info would not be traced back to this context.
        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ApplicationPackageId> ApplicationPackageId
    {
        get => _ApplicationPackageId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ApplicationPackageId>)Options.GetTypeInfo(typeof(global::Client.Glossary.ApplicationPackageId));
    }

    // Follows the AppId recipe with ApplicationPackageIdConverter, so the ApplicationPackageId
    // JSON form is decided by that converter alone.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ApplicationPackageId> Create_ApplicationPackageId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.ApplicationPackageId>(options, out JsonTypeInfo<global::Client.Glossary.ApplicationPackageId> info))
        {
            // This uses the same run-time override check and the same converter validation as
            // AppId.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.ApplicationPackageId), new global::Client.Glossary.ApplicationPackageIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.ApplicationPackageId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppVersion> AppVersion
    {
        // AppContentKeySerializeHandler reads this property for every Version it writes, so the
        // first key serialized through the direct writer fills this cache if nothing has filled it
        // yet.
        get => _AppVersion ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppVersion>)Options.GetTypeInfo(typeof(global::Client.Glossary.AppVersion));
    }

    // AppVersionConverter ends up behind AppContentKey.Version on both the direct writer and the
    // metadata path, unless the options override it.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AppVersion> Create_AppVersion(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.AppVersion>(options, out JsonTypeInfo<global::Client.Glossary.AppVersion> info))
        {
            // If AppVersionConverter is a factory, expansion yields the converter it creates for
            // AppVersion. If it does not accept AppVersion, building this info fails.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.AppVersion), new global::Client.Glossary.AppVersionConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.AppVersion>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AuthenticationConfigurationId> AuthenticationConfigurationId
    {
        get => _AuthenticationConfigurationId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AuthenticationConfigurationId>)Options.GetTypeInfo(typeof(global::Client.Glossary.AuthenticationConfigurationId));
    }

    // AuthenticationConfigurationId is another single-value type whose JSON form comes only from
    // its registered converter.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.AuthenticationConfigurationId> Create_AuthenticationConfigurationId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.AuthenticationConfigurationId>(options, out JsonTypeInfo<global::Client.Glossary.AuthenticationConfigurationId> info))
        {
            // A new converter instance is expanded and validated against the type, exactly as for
            // AppId.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.AuthenticationConfigurationId), new global::Client.Glossary.AuthenticationConfigurationIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.AuthenticationConfigurationId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ConnectorId> ConnectorId
    {
        get => _ConnectorId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ConnectorId>)Options.GetTypeInfo(typeof(global::Client.Glossary.ConnectorId));
    }

    // ConnectorId is built with ConnectorIdConverter after the usual check for a run-time
    // converter in the options.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ConnectorId> Create_ConnectorId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.ConnectorId>(options, out JsonTypeInfo<global::Client.Glossary.ConnectorId> info))
        {
            // The true argument keeps the check that the converter can handle ConnectorId.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.ConnectorId), new global::Client.Glossary.ConnectorIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.ConnectorId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EdgeUrl> EdgeUrl
    {
        get => _EdgeUrl ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EdgeUrl>)Options.GetTypeInfo(typeof(global::Client.Glossary.EdgeUrl));
    }

    // EdgeUrl is handled as an opaque value. Its converter here is also the inner converter that
    // the nullable EdgeUrl wrapper below hands non-null tokens to.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EdgeUrl> Create_EdgeUrl(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.EdgeUrl>(options, out JsonTypeInfo<global::Client.Glossary.EdgeUrl> info))
        {
            // Expands and validates EdgeUrlConverter for EdgeUrl, so a converter unable to handle
            // the type is caught when this metadata is built.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.EdgeUrl), new global::Client.Glossary.EdgeUrlConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.EdgeUrl>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EdgeUrl?> NullableEdgeUrl
    {
        // Caches the metadata for EdgeUrl?, which exists only because EdgeUrl is a value type; a
        // reference type could not take this T? form in typeof.
        get => _NullableEdgeUrl ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EdgeUrl?>)Options.GetTypeInfo(typeof(global::Client.Glossary.EdgeUrl?));
    }

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EdgeUrl?> Create_NullableEdgeUrl(global::System.Text.Json.JsonSerializerOptions options)
    {
        // A run-time converter registered for EdgeUrl? wins over the wrapper built below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.EdgeUrl?>(options, out JsonTypeInfo<global::Client.Glossary.EdgeUrl?> info))
        { 
            // JSON null maps to an empty EdgeUrl? and back. Any other token is read and written by
            // the converter the options resolve for EdgeUrl, which is normally EdgeUrlConverter.
            global::System.Text.Json.Serialization.JsonConverter? converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<global::Client.Glossary.EdgeUrl>(options);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.EdgeUrl?>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EnvironmentId> EnvironmentId
    {
        get => _EnvironmentId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EnvironmentId>)Options.GetTypeInfo(typeof(global::Client.Glossary.EnvironmentId));
    }

    // EnvironmentId is built with EnvironmentIdConverter after the run-time override check.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EnvironmentId> Create_EnvironmentId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.EnvironmentId>(options, out JsonTypeInfo<global::Client.Glossary.EnvironmentId> info))
        {
            // The converter is expanded and validated before it is wrapped in value metadata.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.EnvironmentId), new global::Client.Glossary.EnvironmentIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.EnvironmentId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EnvironmentType> EnvironmentType
    {
        get => _EnvironmentType ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EnvironmentType>)Options.GetTypeInfo(typeof(global::Client.Glossary.EnvironmentType));
    }

    // EnvironmentType has no converter in the registered list, so the built-in enum converter is
    // used.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.EnvironmentType> Create_EnvironmentType(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.EnvironmentType>(options, out JsonTypeInfo<global::Client.Glossary.EnvironmentType> info))
        {
            // The default enum converter works with the underlying number: a member whose value is
            // 2 is written as 2, and numeric input is read back into the enum.
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.EnvironmentType>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::Client.Glossary.EnvironmentType>(options));
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ExecutionId> ExecutionId
    {
        get => _ExecutionId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ExecutionId>)Options.GetTypeInfo(typeof(global::Client.Glossary.ExecutionId));
    }

    // ExecutionId follows the single-value recipe with ExecutionIdConverter.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ExecutionId> Create_ExecutionId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.ExecutionId>(options, out JsonTypeInfo<global::Client.Glossary.ExecutionId> info))
        {
            // A run-time options converter would already have been taken at the check above;
            // otherwise ExecutionIdConverter is expanded and validated here.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.ExecutionId), new global::Client.Glossary.ExecutionIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.ExecutionId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ModuleId> ModuleId
    {
        get => _ModuleId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ModuleId>)Options.GetTypeInfo(typeof(global::Client.Glossary.ModuleId));
    }

    // ModuleId is serialized only through ModuleIdConverter unless the options supply another
    // converter.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.ModuleId> Create_ModuleId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.ModuleId>(options, out JsonTypeInfo<global::Client.Glossary.ModuleId> info))
        {
            // The validation flag makes a converter that does not accept ModuleId fail when this
            // info is built, rather than when a value is serialized.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.ModuleId), new global::Client.Glossary.ModuleIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.ModuleId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.OrganizationId> OrganizationId
    {
        get => _OrganizationId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.OrganizationId>)Options.GetTypeInfo(typeof(global::Client.Glossary.OrganizationId));
    }

    // OrganizationId uses the same recipe with OrganizationIdConverter.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.OrganizationId> Create_OrganizationId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.OrganizationId>(options, out JsonTypeInfo<global::Client.Glossary.OrganizationId> info))
        {
            // A new converter is expanded for OrganizationId and checked against it.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.OrganizationId), new global::Client.Glossary.OrganizationIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.OrganizationId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.PreloadResourceId> PreloadResourceId
    {
        // PreloadResourceId is also one of the root types, so callers can pass this property
        // directly to the serializer to read or write a bare identifier.
        get => _PreloadResourceId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.PreloadResourceId>)Options.GetTypeInfo(typeof(global::Client.Glossary.PreloadResourceId));
    }

    // Its metadata is a single value handled by PreloadResourceIdConverter, or by a run-time
    // converter for the type if the options carry one.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.PreloadResourceId> Create_PreloadResourceId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.PreloadResourceId>(options, out JsonTypeInfo<global::Client.Glossary.PreloadResourceId> info))
        {
            // The converter is expanded and validated just as for the other identifier types.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.PreloadResourceId), new global::Client.Glossary.PreloadResourceIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.PreloadResourceId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.QueuedExecutionId> QueuedExecutionId
    {
        get => _QueuedExecutionId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.QueuedExecutionId>)Options.GetTypeInfo(typeof(global::Client.Glossary.QueuedExecutionId));
    }

    // QueuedExecutionId is built as a single value through QueuedExecutionIdConverter after the
    // run-time override check.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.QueuedExecutionId> Create_QueuedExecutionId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.QueuedExecutionId>(options, out JsonTypeInfo<global::Client.Glossary.QueuedExecutionId> info))
        {
            // Expansion and validation use the same true flag as every other identifier here.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.QueuedExecutionId), new global::Client.Glossary.QueuedExecutionIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.QueuedExecutionId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.StepId> StepId
    {
        get => _StepId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.StepId>)Options.GetTypeInfo(typeof(global::Client.Glossary.StepId));
    }

    // StepId uses StepIdConverter unless the options provide a converter for StepId at run time.
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.StepId> Create_StepId(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Glossary.StepId>(options, out JsonTypeInfo<global::Client.Glossary.StepId> info))
        {
            // An expanded converter that does not accept StepId fails this metadata build.
            global::System.Text.Json.Serialization.JsonConverter converter = ExpandConverter(typeof(global::Client.Glossary.StepId), new global::Client.Glossary.StepIdConverter(), options, true);
            info = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Client.Glossary.StepId>(options, converter);
        }

        info.OriginatingResolver = this;
        return info;
    }
    /// <summary>
    /// Defines the source generated JSON serialization contract metadata for a given type. 
    /// </summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.SystemVariableId> SystemVariableId
    {
        // Caches SystemVariableId metadata lazily in the same way, asking Options only on first
        // read.
        get => _SystemVariableId ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Glossary.SystemVariableId>)Options.GetTypeInfo(typeof(global::Client.Glossary.SystemVariableId));
    }
}
