/*
 * Supplies System.Text.Json contract metadata for OrganizationDto and
 * ResponseContainerDto<AppPackageDto>, plus the constructor-parameter table for
 * OpenIdInteractiveAuthenticationContract, as part of ClientCoreJsonContext. Each public
 * JsonTypeInfo property, StepInfoDto included, asks Options.GetTypeInfo for its type on first read
 * and caches the result in its backing field through ??=, so a null result is looked up again on
 * the next read. Each Create_ method either keeps the type info returned by
 * TryGetTypeInfoForRuntimeCustomConverter or assembles one from a constructor delegate, a property
 * table, a constructor-parameter table and a serialize handler. Objects are read only through
 * their constructors, because every property setter throws.
 */
namespace Client.Core;

using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Converters;
using System.Text.Json.Serialization.Metadata;

/// <summary>The JsonSerializerContext type that triggered the source generator.</summary>
public partial class ClientCoreJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Describes the fourteen constructor parameters of OpenIdInteractiveAuthenticationContract in
    /// declaration order. Position is the index into the argument array the deserializer fills and
    /// passes to the constructor delegate, so each Position must match the real parameter order.
    /// For example, a JSON RequireHttps value lands in args[9] and Timestamp in args[10].
    /// Reordering entries without renumbering Position, or changing the constructor signature
    /// without editing this table, would bind values to the wrong arguments.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] OpenIdInteractiveAuthenticationContractCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // Name is matched against JSON property names to pick the slot. IsNullable reflects
            // the parameter's nullable annotation: Authority, ClientId, Scopes and
            // AdditionalEndpointBaseAddresses allow null, while PublicEncryptionKey,
            // ExternalSystemDisplayName and ExtraQueryParameters do not. No parameter declares a
            // default value.
            Name = "Authority",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
        new()
        {
            Name = "ClientId",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
        new()
        {
            Name = "Scopes",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
        new()
        {
            Name = "ExtraQueryParameters",
            ParameterType = typeof(global::System.Collections.Generic.Dictionary<string, string>),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "PrivateSession",
            ParameterType = typeof(bool),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "ValidateEndpoints",
            ParameterType = typeof(bool),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "ValidateIssuerName",
            ParameterType = typeof(bool),
            Position = 6,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "ValidateTokenIssuerName",
            ParameterType = typeof(bool),
            Position = 7,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "AdditionalEndpointBaseAddresses",
            ParameterType = typeof(string[]),
            Position = 8,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
        new()
        {
            Name = "RequireHttps",
            ParameterType = typeof(bool),
            Position = 9,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Timestamp",
            ParameterType = typeof(long),
            Position = 10,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "PublicEncryptionKey",
            ParameterType = typeof(string),
            Position = 11,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "ExternalSystemDisplayName",
            ParameterType = typeof(string),
            Position = 12,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "PrefillLoginHint",
            ParameterType = typeof(bool),
            Position = 13,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    };

    /// <summary>Defines the source generated JSON serialization contract metadata for a given type.</summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.OrganizationDto> OrganizationDto => _OrganizationDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.OrganizationDto>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.OrganizationDto));

    /// <summary>
    /// Builds the metadata for OrganizationDto when it is requested with the given options. Both
    /// branches end by tagging the result with this context, so callers always get a type info that
    /// names this resolver.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.OrganizationDto> Create_OrganizationDto(global::System.Text.Json.JsonSerializerOptions options)
    {
        // If TryGetTypeInfoForRuntimeCustomConverter returns true, its out value is used as-is and
        // none of the object metadata below is built.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Core.Contract.OrganizationDto>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.OrganizationDto> jsonTypeInfo))
        {
            // Combines how to construct the object, which properties it has, how its constructor
            // parameters line up, and a direct write routine into one description.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Client.Core.Contract.OrganizationDto> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Client.Core.Contract.OrganizationDto>
            {
                // No parameterless creator is given, so reading always goes through the
                // three-argument constructor. The casts unbox args[0], args[1] and args[2] in the
                // order fixed by OrganizationDtoCtorParamInit. The property initializer captures
                // options from this method and ignores its own argument. The constructor attribute
                // lookup needs the exact parameter type list and must follow any change to the
                // constructor signature.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Client.Core.Contract.OrganizationDto((global::Client.Glossary.OrganizationId)args[0], (string)args[1], (global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.EnvironmentDto>)args[2]),
                PropertyMetadataInitializer = _ => OrganizationDtoPropInit(options),
                ConstructorParameterMetadataInitializer = OrganizationDtoCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Client.Core.Contract.OrganizationDto).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new global::System.Type[] {typeof(global::Client.Glossary.OrganizationId), typeof(string), typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.EnvironmentDto>)}, null),
                SerializeHandler = OrganizationDtoSerializeHandler
            };

            // Turns the description into a JsonTypeInfo bound to these options; the property and
            // parameter initializers are passed as delegates rather than invoked at this point.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Client.Core.Contract.OrganizationDto>(options, objectInfo);
            // Null leaves number handling to the options instead of overriding it for this type.
            jsonTypeInfo.NumberHandling = null;
        }

        // Records this context as the resolver that produced the type info, whichever branch
        // produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Builds one JsonPropertyInfo for each of Id, Name and Environments, in that order. Every
    /// getter reads the property directly. Every setter throws InvalidOperationException, so these
    /// values can only arrive through the constructor arguments.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] OrganizationDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // The array length must equal the number of entries filled below; an unset slot would
        // remain null.
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

        // Id has its type's own converter, since Converter is null, and keeps the CLR name because
        // JsonPropertyName is null.
        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Client.Glossary.OrganizationId>
        {
            // AttributeProviderFactory delays the reflection lookup of the property until its
            // attributes are needed. It searches public and non-public instance members for the
            // given name and type.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.OrganizationDto),
            Converter = null,
            Getter = static obj => ((global::Client.Core.Contract.OrganizationDto)obj).Id,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.OrganizationDto).GetProperty("Id", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::Client.Glossary.OrganizationId), global::System.Array.Empty<global::System.Type>(), null)
        };

        // Id's nullability flags are left unchanged here, unlike Name and Environments below.
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Client.Glossary.OrganizationId>(options, info0);

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.OrganizationDto),
            Converter = null,
            Getter = static obj => ((global::Client.Core.Contract.OrganizationDto)obj).Name,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Name",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.OrganizationDto).GetProperty("Name", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
        };

        // Name uses the built-in string handling. Its getter reads OrganizationDto.Name, and its
        // setter throws like the others.
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
        // Marks Name as non-nullable on both read and write. Options that respect nullable
        // annotations can then reject a null Name instead of passing it on.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        // Environments is typed as the read-only collection interface, and its metadata follows
        // the same pattern as Name.
        var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.EnvironmentDto>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.OrganizationDto),
            Converter = null,
            Getter = static obj => ((global::Client.Core.Contract.OrganizationDto)obj).Environments,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Environments",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.OrganizationDto).GetProperty("Environments", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.EnvironmentDto>), global::System.Array.Empty<global::System.Type>(), null)
        };

        // Both flags set to false below carry the non-nullable annotation of Environments,
        // matching IsNullable false on its constructor parameter.
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.EnvironmentDto>>(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        // The array order gives the order in which the property metadata is listed.
        return properties;
    }
    /// <summary>
    /// Writes an OrganizationDto straight to the writer as an object with Id, Name and
    /// Environments, in that order. For example, an organization named A with an empty list writes
    /// Id through the OrganizationId type info, then "Name":"A", then "Environments":[].
    /// </summary>
    private void OrganizationDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Client.Core.Contract.OrganizationDto value)
    {
        // A null instance becomes a JSON null rather than an object.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        // The PropName_ fields supply the property names already encoded, so each write skips
        // escaping them again.
        writer.WriteStartObject();
        // Id is written by the general serializer with the OrganizationId type info, so any
        // converter attached to that type decides the output.
        writer.WritePropertyName(PropName_Id);
        global::System.Text.Json.JsonSerializer.Serialize(writer, value.Id, OrganizationId);
        // WriteString writes a JSON null value if Name is null, despite the non-nullable
        // annotation.
        writer.WriteString(PropName_Name, value.Name);
        // Environments goes to the collection handler, which handles the array and each
        // EnvironmentDto element.
        writer.WritePropertyName(PropName_Environments);
        IReadOnlyCollectionEnvironmentDtoSerializeHandler(writer, value.Environments);
        writer.WriteEndObject();
    }
    /// <summary>
    /// Maps OrganizationDto constructor parameters to argument slots: Id to 0, Name to 1,
    /// Environments to 2. These positions must agree with the casts in the constructor delegate
    /// inside Create_OrganizationDto.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] OrganizationDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // All three parameters are marked non-nullable and have no default value.
            Name = "Id",
            ParameterType = typeof(global::Client.Glossary.OrganizationId),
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
            Name = "Environments",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.EnvironmentDto>),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    };

    /// <summary>Defines the source generated JSON serialization contract metadata for a given type.</summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>> ResponseContainerDtoAppPackageDto => _ResponseContainerDtoAppPackageDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>));

    /// <summary>
    /// Builds the metadata for the closed generic ResponseContainerDto&lt;AppPackageDto&gt;, using
    /// the same two-branch pattern as Create_OrganizationDto.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>> Create_ResponseContainerDtoAppPackageDto(global::System.Text.Json.JsonSerializerOptions options)
    {
        // A true result from the custom-converter check skips building metadata from the
        // description below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>>
            {
                // Reading goes through the constructor with Data in args[0] and Errors in args[1];
                // both slots are typed as read-only collection interfaces. The constructor lookup
                // depends on that exact pair of parameter types.
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>((global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.AppPackageDto>)args[0], (global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.ErrorDto>)args[1]),
                PropertyMetadataInitializer = _ => ResponseContainerDtoAppPackageDtoPropInit(options),
                ConstructorParameterMetadataInitializer = ResponseContainerDtoAppPackageDtoCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new global::System.Type[] {typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.AppPackageDto>), typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.ErrorDto>)}, null),
                SerializeHandler = ResponseContainerDtoAppPackageDtoSerializeHandler
            };

            // Creates the type info from the description; the property and parameter tables are
            // supplied lazily through the initializer delegates.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // Tags the result with this context on both paths, so the returned type info always names
        // this resolver.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
    /// <summary>
    /// Describes Data and Errors of the container. Neither has its nullability flags changed, so
    /// both keep the library's default, which allows null.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] ResponseContainerDtoAppPackageDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        // Data is the payload collection of AppPackageDto items and is read through its getter.
        var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.AppPackageDto>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>),
            Converter = null,
            Getter = static obj => ((global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>)obj).Data,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Data",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>).GetProperty("Data", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.AppPackageDto>), global::System.Array.Empty<global::System.Type>(), null)
        };

        // Data's setter throws, so a deserialized value can only come from the constructor
        // argument.
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.AppPackageDto>>(options, info0);

        var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.ErrorDto>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>),
            Converter = null,
            Getter = static obj => ((global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>)obj).Errors,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Errors",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>).GetProperty("Errors", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.ErrorDto>), global::System.Array.Empty<global::System.Type>(), null)
        };

        // Errors also keeps default nullability, matching IsNullable true on its constructor
        // parameter.
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.ErrorDto>>(options, info1);

        return properties;
    }
    /// <summary>
    /// Writes the container as an object with Data then Errors. For example, a response with two
    /// packages and no errors writes a two-element Data array followed by the Errors value from its
    /// handler.
    /// </summary>
    private void ResponseContainerDtoAppPackageDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto> value)
    {
        // A null container writes JSON null, and nothing else is written.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // Data is handed to the AppPackageDto collection handler.
        writer.WritePropertyName(PropName_Data);
        IReadOnlyCollectionAppPackageDtoSerializeHandler(writer, value.Data);
        // Errors is handed to the ErrorDto collection handler after Data, which fixes the output
        // order.
        writer.WritePropertyName(PropName_Errors);
        IReadOnlyCollectionErrorDtoSerializeHandler(writer, value.Errors);
        writer.WriteEndObject();
    }
    /// <summary>
    /// Maps the container's two constructor parameters, Data to slot 0 and Errors to slot 1. The
    /// same order is used by the casts in the constructor delegate.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] ResponseContainerDtoAppPackageDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // Both parameters are nullable and have no default value.
            Name = "Data",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.AppPackageDto>),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        },
        new()
        {
            Name = "Errors",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.ErrorDto>),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true
        }
    };

    /// <summary>Defines the source generated JSON serialization contract metadata for a given type.</summary>
    public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.StepInfoDto> StepInfoDto => _StepInfoDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.StepInfoDto>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.StepInfoDto));
}
