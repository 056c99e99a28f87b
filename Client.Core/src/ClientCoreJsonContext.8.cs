/*
 * Supplies System.Text.Json metadata for two contract types, DiagnosticSessionPresentationDto and
 * EnvironmentClientResponse, within the partial ClientCoreJsonContext. For each type, a Create_
 * method builds a JsonTypeInfo from three parts: a property initializer with the readable
 * properties and their getters, a constructor-parameter initializer that describes the arguments
 * in position order, and a creator lambda that calls the constructor with those arguments. Reading
 * always builds the object through its constructor, because every property setter here throws.
 * DiagnosticSessionPresentationDto also has a direct writer for output, while
 * EnvironmentClientResponse is written through its property metadata, with its enum as text.
 */
#pragma warning disable CS0162
#pragma warning disable CS0219
#pragma warning disable CS0618
#pragma warning disable CS1573
#nullable disable 

namespace Client.Core
{
    /// <inheritdoc cref="System.Text.Json.Serialization.JsonSerializerContext" />
    public partial class ClientCoreJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
        /// <summary>
        /// Builds the type info for DiagnosticSessionPresentationDto, whose six string fields are
        /// all passed to one constructor.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.DiagnosticSessionPresentationDto>? Create_DiagnosticSessionPresentationDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the options hold a runtime converter for this type, the helper returns type info
            // built around that converter and the object metadata below is never built. Otherwise
            // jsonTypeInfo is assembled in this block.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Core.Contract.DiagnosticSessionPresentationDto>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.DiagnosticSessionPresentationDto> jsonTypeInfo))
            {
                // ObjectCreator is null, so reading cannot use a parameterless constructor. The
                // creator lambda calls the six-string constructor with args ordered by the
                // Position values in DiagnosticSessionPresentationDtoCtorParamInit, so args[0] is
                // Title and args[5] is BasedOnVersion. The property initializer captures options,
                // so the property infos share the options of the type.
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Client.Core.Contract.DiagnosticSessionPresentationDto> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Client.Core.Contract.DiagnosticSessionPresentationDto((string)args[0], (string)args[1], (string)args[2], (string)args[3], (string)args[4], (string)args[5]),
                    PropertyMetadataInitializer = _ => DiagnosticSessionPresentationDtoPropInit(options),
                    ConstructorParameterMetadataInitializer = DiagnosticSessionPresentationDtoCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(string), typeof(string), typeof(string) }, null),
                    SerializeHandler = DiagnosticSessionPresentationDtoSerializeHandler
                };
                // CreateObjectInfo joins the values above with the options. The property and
                // parameter arrays are passed as delegates rather than built in this method.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Client.Core.Contract.DiagnosticSessionPresentationDto>(options, objectInfo);
                // Leaves no type-level number handling, so the setting on the options applies.
                jsonTypeInfo.NumberHandling = default;
            }
            // Set in both branches, so type info from a runtime converter is also tagged as coming
            // from this context.
            jsonTypeInfo.OriginatingResolver = this;
            // May return the converter-based info from the first branch rather than object
            // metadata.
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds six descriptors in the same order as the constructor parameters and the direct
        /// writer: Title, Icon, Color, SavedByUser, SavedAt, BasedOnVersion. Each is a public,
        /// non-virtual string property with no converter, name override or ignore condition, so its
        /// JSON name comes from the CLR name and the options' naming policy.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DiagnosticSessionPresentationDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[6];
            // The setter throws because the property is init-only, so reading must pass each value
            // through the constructor parameter that shares its name. AttributeProviderFactory
            // looks up the property by reflection only when attribute data is requested.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionPresentationDto)obj).Title,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Title",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto).GetProperty("Title", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // The slot index must match this property's constructor Position, which is 0 for
            // Title.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            // These flags record Title as a non-nullable string, so when the options ask for
            // nullable annotations to be respected, a null Title is rejected instead of passed
            // through.
            properties[0].IsGetNullable = false;
            properties[0].IsSetNullable = false;
            // Icon follows the same pattern as Title. Only the getter, the name and the array slot
            // differ.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionPresentationDto)obj).Icon,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Icon",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto).GetProperty("Icon", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 1 matches Icon's constructor Position.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            // Icon is marked non-nullable for reading and writing, the same as Title.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            // Color is another init-only string that is filled only through the constructor.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionPresentationDto)obj).Color,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Color",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto).GetProperty("Color", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 2 matches Color's constructor Position.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;
            // SavedByUser is an init-only string, so its setter throws like the others.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info3 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionPresentationDto)obj).SavedByUser,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "SavedByUser",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto).GetProperty("SavedByUser", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 3 matches SavedByUser's constructor Position.
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info3);
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;
            // SavedAt is typed as string, so it is read and written as plain text and no date
            // parsing happens here.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info4 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionPresentationDto)obj).SavedAt,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "SavedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto).GetProperty("SavedAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 4 matches SavedAt's constructor Position.
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info4);
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;
            // BasedOnVersion is the last of the six and also a plain string.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info5 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionPresentationDto)obj).BasedOnVersion,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "BasedOnVersion",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto).GetProperty("BasedOnVersion", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 5 fills the array that was sized to 6; adding a property means growing that
            // size too.
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info5);
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;
            // The array order sets the order of properties when output goes through this metadata
            // rather than the direct writer.
            return properties;
        }

        /// <summary>
        /// Writes DiagnosticSessionPresentationDto directly without going through per-property
        /// metadata. It emits the same six names in the same order as
        /// DiagnosticSessionPresentationDtoPropInit, so a new property has to be added here as well
        /// as in both initializers, or the two output paths will differ.
        /// </summary>
        private void DiagnosticSessionPresentationDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Client.Core.Contract.DiagnosticSessionPresentationDto? value)
        {
            // A null instance becomes the JSON literal null rather than an empty object.
            if (value is null)
            {
                // The return is needed so that no object is started after the null has been
                // written.
                writer.WriteNullValue();
                return;
            }

            // Start and end must be paired; the six writes in between form the object body.
            writer.WriteStartObject();
            // Each name comes from a pre-encoded PropName_ field, so the naming policy is not
            // applied again here. The serializer uses this handler only when its options fit those
            // fixed names. For example, Title "A" and Icon "i" start the output as
            // {"Title":"A","Icon":"i",...}.
            writer.WriteString(PropName_Title, value.Title);
            // A null string value is written as JSON null under its name; the property is not
            // skipped.
            writer.WriteString(PropName_Icon, value.Icon);
            writer.WriteString(PropName_Color, value.Color);
            writer.WriteString(PropName_SavedByUser, value.SavedByUser);
            // SavedAt is written as a JSON string, with no date formatting applied.
            writer.WriteString(PropName_SavedAt, value.SavedAt);
            writer.WriteString(PropName_BasedOnVersion, value.BasedOnVersion);
            // Closes the object opened by WriteStartObject, after all six properties.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the constructor parameters for binding. JSON properties are matched to
        /// parameters by name, and Position places each value in the args array that the creator
        /// lambda casts. No parameter declares a default, so a missing field is not filled from a
        /// declared default value. Positions 0 to 5 must follow the constructor's signature order.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DiagnosticSessionPresentationDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                // IsNullable false marks Title as non-nullable for the same annotation checks as
                // the property metadata.
                Name = "Title",
                ParameterType = typeof(string),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = default,
                IsNullable = false
            },
            new()
            {
                Name = "Icon",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = default,
                IsNullable = false
            },
            new()
            {
                Name = "Color",
                ParameterType = typeof(string),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default,
                IsNullable = false
            },
            new()
            {
                Name = "SavedByUser",
                ParameterType = typeof(string),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = default,
                IsNullable = false
            },
            new()
            {
                Name = "SavedAt",
                ParameterType = typeof(string),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = default,
                IsNullable = false
            },
            new()
            {
                Name = "BasedOnVersion",
                ParameterType = typeof(string),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = default,
                IsNullable = false
            },
        };

        /// <summary>
        /// Builds the type info for EnvironmentClientResponse, whose constructor takes a long, a
        /// nullable string and an EnvironmentKindDto.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.EnvironmentClientResponse>? Create_EnvironmentClientResponse(global::System.Text.Json.JsonSerializerOptions options)
        {
            // As in the first method, a runtime converter in the options replaces the object
            // metadata built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Client.Core.Contract.EnvironmentClientResponse>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.EnvironmentClientResponse> jsonTypeInfo))
            {
                // SerializeHandler is null, so unlike DiagnosticSessionPresentationDto there is no
                // direct writer, and output goes through the property metadata, where the enum
                // converter applies. The creator unboxes args[0] with a long cast, so that slot
                // must hold a boxed long.
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Client.Core.Contract.EnvironmentClientResponse> objectInfo = new()
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Client.Core.Contract.EnvironmentClientResponse((long)args[0], (string?)args[1], (global::Client.Core.Contract.EnvironmentKindDto)args[2]),
                    PropertyMetadataInitializer = _ => EnvironmentClientResponsePropInit(options),
                    ConstructorParameterMetadataInitializer = EnvironmentClientResponseCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Client.Core.Contract.EnvironmentClientResponse).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[] { typeof(long), typeof(string), typeof(global::Client.Core.Contract.EnvironmentKindDto) }, null),
                    SerializeHandler = null
                };
                // Joins these values with the options, just as for the first type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Client.Core.Contract.EnvironmentClientResponse>(options, objectInfo);
                // The options decide how IssuedAt is read as a number, since no type-level number
                // handling is set.
                jsonTypeInfo.NumberHandling = default;
            }
            // Tags the result with this context in either branch.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds three descriptors: IssuedAt as a long, LocalExecutionServer as a nullable string
        /// and EnvironmentKind as an enum. No IsGetNullable or IsSetNullable flags are set here, so
        /// no non-null rule is recorded for these properties.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] EnvironmentClientResponsePropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The size 3 must match the number of slots filled below and the number of constructor
            // parameters.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];
            // IssuedAt is a long with the options' number handling. Like the others, its setter
            // throws, so its value arrives through the constructor.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<long> info0 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.EnvironmentClientResponse),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.EnvironmentClientResponse)obj).IssuedAt,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IssuedAt",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.EnvironmentClientResponse).GetProperty("IssuedAt", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(long), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 0 matches IssuedAt's constructor Position.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<long>(options, info0);
            // LocalExecutionServer is declared as string?, so null is an ordinary value. The
            // reflection lookup still uses typeof(string), because nullable reference annotations
            // are not separate runtime types.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string?> info1 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.EnvironmentClientResponse),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.EnvironmentClientResponse)obj).LocalExecutionServer,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "LocalExecutionServer",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.EnvironmentClientResponse).GetProperty("LocalExecutionServer", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 1 matches LocalExecutionServer's constructor Position.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string?>(options, info1);
            // ExpandConverter wraps JsonStringEnumConverter, so EnvironmentKind is written and
            // read as the member name instead of its underlying number. No naming policy is
            // passed, so EnvironmentKindDto.Cloud appears as "Cloud".
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Client.Core.Contract.EnvironmentKindDto> info2 = new()
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.EnvironmentClientResponse),
                Converter = ExpandConverter(typeof(global::Client.Core.Contract.EnvironmentKindDto), new global::System.Text.Json.Serialization.JsonStringEnumConverter<global::Client.Core.Contract.EnvironmentKindDto>(), options, true),
                Getter = static obj => ((global::Client.Core.Contract.EnvironmentClientResponse)obj).EnvironmentKind,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "EnvironmentKind",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.EnvironmentClientResponse).GetProperty("EnvironmentKind", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Client.Core.Contract.EnvironmentKindDto), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Slot 2 holds the property whose values pass through the string enum converter.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Client.Core.Contract.EnvironmentKindDto>(options, info2);
            // The array order IssuedAt, LocalExecutionServer, EnvironmentKind is the order of
            // properties in the output.
            return properties;
        }

        /// <summary>
        /// All three parameters declare defaults, so an object that lacks any of them can still be
        /// built. For example, {"IssuedAt":5} gives IssuedAt 5, LocalExecutionServer null and
        /// EnvironmentKind Cloud, while {} gives 0, null and Cloud.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] EnvironmentClientResponseCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                // The default is 0L, a boxed long, because the creator unboxes args[0] with a long
                // cast, and a boxed int in that slot would make the cast throw.
                Name = "IssuedAt",
                ParameterType = typeof(long),
                Position = 0,
                HasDefaultValue = true,
                DefaultValue = 0L,
                IsNullable = false
            },
            new()
            {
                Name = "LocalExecutionServer",
                ParameterType = typeof(string),
                Position = 1,
                HasDefaultValue = true,
                DefaultValue = null,
                IsNullable = true
            },
            new()
            {
                Name = "EnvironmentKind",
                ParameterType = typeof(global::Client.Core.Contract.EnvironmentKindDto),
                Position = 2,
                HasDefaultValue = true,
                DefaultValue = global::Client.Core.Contract.EnvironmentKindDto.Cloud,
                IsNullable = false
            },
        };

        /// <summary>
        /// The serializer context to obtain serialization metadata.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.EnvironmentClientResponse> EnvironmentClientResponse => _EnvironmentClientResponse ?? (_EnvironmentClientResponse = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.EnvironmentClientResponse>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.EnvironmentClientResponse)));
        /// <summary>
        /// The serializer context to obtain serialization metadata.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.EnvironmentDto> EnvironmentDto => _EnvironmentDto ?? (_EnvironmentDto = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.EnvironmentDto>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.EnvironmentDto)));
    }
}
