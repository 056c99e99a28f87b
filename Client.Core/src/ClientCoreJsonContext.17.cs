/*
 * Describes to System.Text.Json how to write and read three record-like types, UserLogs,
 * VariableDto and CustomerEnvironment, through property metadata, constructor-parameter metadata
 * and direct writer handlers. For UserLogs and VariableDto, deserialization builds the object in a
 * single constructor call: the JSON values are gathered into an argument array ordered by the
 * parameter positions, because every property setter throws. Serialization can go through the
 * hand-written handlers or through the property getters, so both must describe the same fields.
 * The public accessors cache the resolved metadata lazily, and the Create_ methods build it on
 * first request unless a converter in the options takes over the type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Client.Core;

public partial class ClientCoreJsonContext : JsonSerializerContext
{
    /// <summary>
    /// Builds the two property descriptors for UserLogs in the order TimeLogged, Message. The array
    /// length must match the number of entries filled, because an unfilled slot would leave a null
    /// descriptor in the array.
    /// </summary>
    private static JsonPropertyInfo[] UserLogsPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[2];

        // The getter casts the boxed object with Unsafe.As and does no type check, so it relies on
        // the serializer passing only UserLogs instances. The setter always throws, so a UserLogs
        // instance cannot be filled property by property after construction; values reach it only
        // through the constructor parameters listed in UserLogsCtorParamInit.
        var info1 = new JsonPropertyInfoValues<DateTimeOffset>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.UserLogs),
            Converter = null,
            Getter = static obj => global::System.Runtime.CompilerServices.Unsafe.As<global::Client.Core.Contract.UserLogs>(obj).TimeLogged,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "TimeLogged",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.UserLogs).GetProperty("TimeLogged", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(DateTimeOffset), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<DateTimeOffset>(options, info1);

        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.UserLogs),
            Converter = null,
            Getter = static obj => global::System.Runtime.CompilerServices.Unsafe.As<global::Client.Core.Contract.UserLogs>(obj).Message,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Message",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.UserLogs).GetProperty("Message", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
        // Marks Message as non-nullable. When the options respect nullable annotations, writing or
        // reading a null Message then fails instead of passing through silently.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes UserLogs straight to the writer, skipping the descriptors. The property names and
    /// their order must stay in step with UserLogsPropInit, otherwise the JSON would depend on
    /// which path the serializer takes.
    /// </summary>
    private void UserLogsSerializeHandler(Utf8JsonWriter writer, global::Client.Core.Contract.UserLogs value)
    {
        // A null instance becomes the JSON literal null rather than an empty object.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // A DateTimeOffset passed to WriteString is emitted as an ISO 8601 string and keeps its
        // offset, for example "2020-01-02T03:04:05+01:00".
        writer.WriteString(PropName_TimeLogged, value.TimeLogged);
        // If Message is null here, Utf8JsonWriter writes a JSON null, because this direct path
        // performs no nullability check.
        writer.WriteString(PropName_Message, value.Message);
        writer.WriteEndObject();
    }
    /// <summary>
    /// Describes the constructor parameters of UserLogs. Position is the index into the argument
    /// array, and Name must match a property name so the deserializer can pair each JSON value with
    /// its slot. HasDefaultValue is false, so a missing property is passed as the type's default
    /// value unless the options require constructor parameters.
    /// </summary>
    private static JsonParameterInfoValues[] UserLogsCtorParamInit() => [
        new() {
            Name = "TimeLogged",
            ParameterType = typeof(DateTimeOffset),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new() {
            Name = "Message",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    ];

    /// <summary>
    /// On first access, asks Options for the VariableDto metadata and stores it in _VariableDto,
    /// and later accesses return the stored instance. The explicit cast expects the resolver to
    /// hand back metadata typed for VariableDto.
    /// </summary>
    public JsonTypeInfo<global::Client.Core.Contract.VariableDto> VariableDto => _VariableDto ??= (JsonTypeInfo<global::Client.Core.Contract.VariableDto>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.VariableDto));

    private JsonTypeInfo<global::Client.Core.Contract.VariableDto> Create_VariableDto(JsonSerializerOptions options)
    {
        // If the options already contain a converter for VariableDto, that converter's metadata is
        // used and none of the object description below is built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Core.Contract.VariableDto>(options, out JsonTypeInfo<global::Client.Core.Contract.VariableDto> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<global::Client.Core.Contract.VariableDto>
            {
                // With ObjectCreator null, there is no parameterless path. Deserialization always
                // goes through the four-argument constructor, and args[0] to args[3] are unboxed
                // in the order given by VariableDtoCtorParamInit, so reordering either side breaks
                // the casts.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Client.Core.Contract.VariableDto((global::System.Guid)args[0], (string)args[1], (string)args[2], (long)args[3]),
                PropertyMetadataInitializer = _ => VariableDtoPropInit(options),
                ConstructorParameterMetadataInitializer = VariableDtoCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Client.Core.Contract.VariableDto).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, [typeof(global::System.Guid), typeof(string), typeof(string), typeof(long)], null),
                SerializeHandler = VariableDtoSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Client.Core.Contract.VariableDto>(options, objectInfo);
            // Null leaves number handling to whatever the options specify.
            jsonTypeInfo.NumberHandling = null;
        }

        // Done in both branches, so the metadata records this context as its source even when a
        // runtime converter supplied it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds the four VariableDto descriptors in the order id, name, value, timestamp, which is
    /// the same order the serialize handler writes and the constructor parameters use.
    /// </summary>
    private static JsonPropertyInfo[] VariableDtoPropInit(JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[4];

        // The attribute provider factory looks up the property by reflection only when attribute
        // information is requested, and it matches on name, property type and an empty index list.
        var info0 = new JsonPropertyInfoValues<global::System.Guid>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.VariableDto),
            Converter = null,
            Getter = static obj => global::System.Runtime.CompilerServices.Unsafe.As<global::Client.Core.Contract.VariableDto>(obj).id,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.VariableDto).GetProperty("id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Guid), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Guid>(options, info0);

        var info1 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.VariableDto),
            Converter = null,
            Getter = static obj => global::System.Runtime.CompilerServices.Unsafe.As<global::Client.Core.Contract.VariableDto>(obj).name,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "name",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.VariableDto).GetProperty("name", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
        // Marks name as non-nullable, so a null name is rejected when the options respect nullable
        // annotations.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        var info2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.VariableDto),
            Converter = null,
            Getter = static obj => global::System.Runtime.CompilerServices.Unsafe.As<global::Client.Core.Contract.VariableDto>(obj).value,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "value",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.VariableDto).GetProperty("value", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
        // Marks value as non-nullable under the same rule, while id and timestamp are value types
        // and cannot be null at all.
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        var info3 = new JsonPropertyInfoValues<long>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.VariableDto),
            Converter = null,
            Getter = static obj => global::System.Runtime.CompilerServices.Unsafe.As<global::Client.Core.Contract.VariableDto>(obj).timestamp,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "timestamp",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.VariableDto).GetProperty("timestamp", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
        };
        properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info3);

        return properties;
    }

    /// <summary>
    /// Writes VariableDto directly with the same four fields as VariableDtoPropInit. This path
    /// performs no nullability check on name or value.
    /// </summary>
    private void VariableDtoSerializeHandler(Utf8JsonWriter writer, global::Client.Core.Contract.VariableDto value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // WriteString with a Guid emits the hyphenated 36-character form, which reads back into
        // the Guid constructor parameter.
        writer.WriteString(PropName_id, value.id);
        writer.WriteString(PropName_name, value.name);
        writer.WriteString(PropName_value, value.value);
        // timestamp is written as a bare JSON number rather than a string, so a value such as
        // 1700000000 appears unquoted.
        writer.WriteNumber(PropName_timestamp, value.timestamp);
        writer.WriteEndObject();
    }
    /// <summary>
    /// Lists the VariableDto constructor parameters, with Position 0 to 3 matching the args indexes
    /// in the constructor lambda. A missing property is passed as its type's default, for example
    /// zero for timestamp, unless the options require constructor parameters.
    /// </summary>
    private static JsonParameterInfoValues[] VariableDtoCtorParamInit() => [
        new() {
            Name = "id",
            ParameterType = typeof(global::System.Guid),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new() {
            Name = "name",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new() {
            Name = "value",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new() {
            Name = "timestamp",
            ParameterType = typeof(long),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    ];

    /// <summary>
    /// Lazily resolves and caches CustomerEnvironment metadata in _CustomerEnvironment, in the same
    /// way as the VariableDto accessor.
    /// </summary>
    public JsonTypeInfo<global::Client.Core.CustomerEnvironment> CustomerEnvironment => _CustomerEnvironment ??= (JsonTypeInfo<global::Client.Core.CustomerEnvironment>)Options.GetTypeInfo(typeof(global::Client.Core.CustomerEnvironment));

    private JsonTypeInfo<global::Client.Core.CustomerEnvironment> Create_CustomerEnvironment(JsonSerializerOptions options)
    {
        // A converter for CustomerEnvironment in the options overrides the object description
        // built below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Core.CustomerEnvironment>(options, out JsonTypeInfo<global::Client.Core.CustomerEnvironment> jsonTypeInfo))
        {
            var objectInfo = new JsonObjectInfoValues<global::Client.Core.CustomerEnvironment>
            {
                // Unlike the other two types, CustomerEnvironment is created empty with its
                // parameterless constructor, and its properties are then applied one by one using
                // the descriptors from CustomerEnvironmentPropInit. For this reason no constructor
                // parameter metadata is given.
                ObjectCreator = static () => new global::Client.Core.CustomerEnvironment(),
                ObjectWithParameterizedConstructorCreator = null,
                PropertyMetadataInitializer = _ => CustomerEnvironmentPropInit(options),
                ConstructorParameterMetadataInitializer = null,
                ConstructorAttributeProviderFactory = static () => typeof(global::Client.Core.CustomerEnvironment).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, [], null),
                SerializeHandler = CustomerEnvironmentSerializeHandler
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Client.Core.CustomerEnvironment>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // Tags the resulting metadata with this context, whichever branch produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
