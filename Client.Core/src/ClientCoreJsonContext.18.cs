/*
 * Supplies System.Text.Json source-generation metadata for two types: the CustomerEnvironment
 * value type and DiagnosticQueuedExecutionJobState. For CustomerEnvironment it builds seven
 * property descriptors that read and write the struct's members. It also provides a fast-path
 * writer that emits the same members in a fixed order. For DiagnosticQueuedExecutionJobState it
 * exposes a cached type-info property and a factory. The factory either defers to a converter
 * registered at runtime or describes the type as built through its nine-parameter constructor,
 * tagging the result with this context as its originating resolver.
 */
#pragma warning disable CS0618 // Type or member is obsolete
#pragma warning disable CA1859 // Change return type to concrete type for better performance
#pragma warning disable IL2026, IL3050, IL2072, IL2067 // Trim/AOT: JSON source generator handles these
namespace Client.Core
{
    using System;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using CustomerEnvironment = Client.Core.Configuration.ClientConfiguration.CustomerEnvironment;

    public partial class ClientCoreJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the property descriptors for CustomerEnvironment in the order Organization,
        /// OrganizationName, Environment, EnvironmentName, EnvironmentType, EdgeUrl, Order, and the
        /// slot index fixes that order in the returned array. Each descriptor wraps a static getter
        /// and setter. It also holds a factory that looks up the matching reflected property by
        /// name and exact type, so attributes can be read.
        /// </summary>
        private static JsonPropertyInfo[] CustomerEnvironmentPropInit(JsonSerializerOptions options)
        {
            // The size must equal the number of slots filled below. A member added to
            // CustomerEnvironment needs a larger array and a new slot, or it stays outside the
            // metadata.
            JsonPropertyInfo[] properties = new JsonPropertyInfo[7];
            
            // The setter uses Unsafe.Unbox to get a reference into the boxed CustomerEnvironment,
            // so the assignment changes the boxed instance the serializer holds. Casting to the
            // struct would change a copy, and the read value would be lost. The getter can cast
            // because reading a copy is enough.
            var info0 = new JsonPropertyInfoValues<Client.Glossary.OrganizationId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CustomerEnvironment),
                Converter = null,
                Getter = static obj => ((CustomerEnvironment)obj).Organization,
                Setter = static (obj, value) => System.Runtime.CompilerServices.Unsafe.Unbox<CustomerEnvironment>(obj).Organization = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Organization",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(CustomerEnvironment).GetProperty("Organization", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, typeof(Client.Glossary.OrganizationId), System.Array.Empty<Type>(), null),
            };
            // Converter is null, so the converter for OrganizationId comes from the options rather
            // than from this descriptor.
            properties[0] = JsonMetadataServices.CreatePropertyInfo<Client.Glossary.OrganizationId>(options, info0);
            
            // The null-forgiving operator in the getter only silences the compiler; it does not
            // stop a null string from flowing out.
            var info1 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CustomerEnvironment),
                Converter = null,
                Getter = static obj => ((CustomerEnvironment)obj).OrganizationName!,
                Setter = static (obj, value) => System.Runtime.CompilerServices.Unsafe.Unbox<CustomerEnvironment>(obj).OrganizationName = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "OrganizationName",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(CustomerEnvironment).GetProperty("OrganizationName", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, typeof(string), System.Array.Empty<Type>(), null),
            };
            properties[1] = JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
            // Both directions are marked non-nullable. When the options respect nullable
            // annotations, writing a null OrganizationName or reading a JSON null into it raises
            // an error instead of passing null through. With that option off, these flags have no
            // effect.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;
            
            // Environment, like Organization, gets no nullable flags, so the EnvironmentId
            // converter from the options alone decides how it is written and read.
            var info2 = new JsonPropertyInfoValues<Client.Glossary.EnvironmentId>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CustomerEnvironment),
                Converter = null,
                Getter = static obj => ((CustomerEnvironment)obj).Environment,
                Setter = static (obj, value) => System.Runtime.CompilerServices.Unsafe.Unbox<CustomerEnvironment>(obj).Environment = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Environment",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(CustomerEnvironment).GetProperty("Environment", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, typeof(Client.Glossary.EnvironmentId), System.Array.Empty<Type>(), null),
            };
            properties[2] = JsonMetadataServices.CreatePropertyInfo<Client.Glossary.EnvironmentId>(options, info2);
            
            var info3 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CustomerEnvironment),
                Converter = null,
                Getter = static obj => ((CustomerEnvironment)obj).EnvironmentName!,
                Setter = static (obj, value) => System.Runtime.CompilerServices.Unsafe.Unbox<CustomerEnvironment>(obj).EnvironmentName = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "EnvironmentName",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(CustomerEnvironment).GetProperty("EnvironmentName", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, typeof(string), System.Array.Empty<Type>(), null),
            };
            properties[3] = JsonMetadataServices.CreatePropertyInfo<string>(options, info3);
            // The same non-null rule as for OrganizationName applies to EnvironmentName.
            properties[3].IsGetNullable = false;
            properties[3].IsSetNullable = false;
            
            var info4 = new JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CustomerEnvironment),
                Converter = null,
                Getter = static obj => ((CustomerEnvironment)obj).EnvironmentType!,
                Setter = static (obj, value) => System.Runtime.CompilerServices.Unsafe.Unbox<CustomerEnvironment>(obj).EnvironmentType = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "EnvironmentType",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(CustomerEnvironment).GetProperty("EnvironmentType", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, typeof(string), System.Array.Empty<Type>(), null),
            };
            properties[4] = JsonMetadataServices.CreatePropertyInfo<string>(options, info4);
            // The same non-null rule applies to EnvironmentType.
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;
            
            // EdgeUrl is declared through its nullable form, so a JSON null is a valid value here
            // and no non-null flags follow. typeof(EdgeUrl?) in the attribute lookup only compiles
            // for a value type, so this is Nullable<EdgeUrl>.
            var info5 = new JsonPropertyInfoValues<Client.Glossary.EdgeUrl?>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CustomerEnvironment),
                Converter = null,
                Getter = static obj => ((CustomerEnvironment)obj).EdgeUrl!,
                Setter = static (obj, value) => System.Runtime.CompilerServices.Unsafe.Unbox<CustomerEnvironment>(obj).EdgeUrl = value!,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "EdgeUrl",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(CustomerEnvironment).GetProperty("EdgeUrl", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, typeof(Client.Glossary.EdgeUrl?), System.Array.Empty<Type>(), null),
            };
            properties[5] = JsonMetadataServices.CreatePropertyInfo<Client.Glossary.EdgeUrl?>(options, info5);
            
            // Order is a plain int, so its setter needs no null-forgiving operator. With
            // NumberHandling left at default, it is read and written as a JSON number rather than
            // a quoted string, unless the options say otherwise.
            var info6 = new JsonPropertyInfoValues<int>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(CustomerEnvironment),
                Converter = null,
                Getter = static obj => ((CustomerEnvironment)obj).Order,
                Setter = static (obj, value) => System.Runtime.CompilerServices.Unsafe.Unbox<CustomerEnvironment>(obj).Order = value,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "Order",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(CustomerEnvironment).GetProperty("Order", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, typeof(int), System.Array.Empty<Type>(), null),
            };
            properties[6] = JsonMetadataServices.CreatePropertyInfo<int>(options, info6);
            return properties;
        }

        /// <summary>
        /// Writes the seven members straight to the Utf8JsonWriter in the same order as the
        /// descriptors, without consulting them. A rename or an added member must be mirrored here
        /// as well as in the descriptors. Identifier-typed members go through
        /// JsonSerializer.Serialize so their own converters shape the value, while strings and the
        /// int use the writer's direct methods. For example, Order = 3 is written as the number 3
        /// under PropName_Order, the last member before the closing brace.
        /// </summary>
        private void CustomerEnvironmentSerializeHandler(System.Text.Json.Utf8JsonWriter writer, CustomerEnvironment value)
        {
            writer.WriteStartObject();
            writer.WritePropertyName(PropName_Organization);
            // The name was written on its own just before, so Serialize here writes only the value
            // that belongs to it.
            System.Text.Json.JsonSerializer.Serialize(writer, value.Organization, OrganizationId);
            writer.WriteString(PropName_OrganizationName, value.OrganizationName);
            writer.WritePropertyName(PropName_Environment);
            System.Text.Json.JsonSerializer.Serialize(writer, value.Environment, EnvironmentId);
            writer.WriteString(PropName_EnvironmentName, value.EnvironmentName);
            writer.WriteString(PropName_EnvironmentType, value.EnvironmentType);
            writer.WritePropertyName(PropName_EdgeUrl);
            // NullableEdgeUrl is the type info for the nullable form, so an absent EdgeUrl is
            // written as JSON null under its name rather than left out.
            System.Text.Json.JsonSerializer.Serialize(writer, value.EdgeUrl, NullableEdgeUrl);
            writer.WriteNumber(PropName_Order, value.Order);
            writer.WriteEndObject();
        }
        
        /// <summary>
        /// Resolves the type info through Options on first read and caches it in the backing field,
        /// and later reads return the cached instance. The cast assumes the resolved info is for
        /// exactly this type.
        /// </summary>
        public JsonTypeInfo<Client.Core.Execution.DiagnosticQueuedExecutionJobState> DiagnosticQueuedExecutionJobState
        {
            get => _DiagnosticQueuedExecutionJobState ??= (JsonTypeInfo<Client.Core.Execution.DiagnosticQueuedExecutionJobState>)Options.GetTypeInfo(typeof(Client.Core.Execution.DiagnosticQueuedExecutionJobState));
        }
        
        private JsonTypeInfo<Client.Core.Execution.DiagnosticQueuedExecutionJobState> Create_DiagnosticQueuedExecutionJobState(JsonSerializerOptions options)
        {
            // If the options carry a converter registered at runtime for this type, that path
            // supplies the type info and the block below is skipped.
            if (!TryGetTypeInfoForRuntimeCustomConverter<Client.Core.Execution.DiagnosticQueuedExecutionJobState>(options, out JsonTypeInfo<Client.Core.Execution.DiagnosticQueuedExecutionJobState> jsonTypeInfo))
            {
                // ObjectCreator is null, so there is no parameterless path and deserialization
                // must gather all nine constructor arguments. The args array is cast by position:
                // string, AppId, AppVersion, ApplicationPackageId, ExecutionId, dictionary,
                // ExecutionId, bool, bool. That order must match the constructor parameter
                // metadata and the type list in the constructor lookup. Swapping the two
                // ExecutionId slots or the two bool slots would still compile and would exchange
                // their values.
                var objectInfo = new JsonObjectInfoValues<Client.Core.Execution.DiagnosticQueuedExecutionJobState>
                {
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new Client.Core.Execution.DiagnosticQueuedExecutionJobState((string)args[0], (Client.Glossary.AppId)args[1], (Client.Glossary.AppVersion)args[2], (Client.Glossary.ApplicationPackageId)args[3], (Client.Glossary.ExecutionId)args[4], (System.Collections.Immutable.ImmutableDictionary<string, Client.Glossary.PreloadResourceId>)args[5], (Client.Glossary.ExecutionId)args[6], (bool)args[7], (bool)args[8]),
                    PropertyMetadataInitializer = _ => DiagnosticQueuedExecutionJobStatePropInit(options),
                    ConstructorParameterMetadataInitializer = DiagnosticQueuedExecutionJobStateCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(Client.Core.Execution.DiagnosticQueuedExecutionJobState).GetConstructor(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, System.Type.DefaultBinder, new Type[]{typeof(string), typeof(Client.Glossary.AppId), typeof(Client.Glossary.AppVersion), typeof(Client.Glossary.ApplicationPackageId), typeof(Client.Glossary.ExecutionId), typeof(System.Collections.Immutable.ImmutableDictionary<string, Client.Glossary.PreloadResourceId>), typeof(Client.Glossary.ExecutionId), typeof(bool), typeof(bool)}, null),
                    SerializeHandler = DiagnosticQueuedExecutionJobStateSerializeHandler
                };
                // NumberHandling is set to default afterwards, so numbers keep the plain JSON
                // number form unless a property or the options decide otherwise.
                jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<Client.Core.Execution.DiagnosticQueuedExecutionJobState>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }
            // This runs on both paths, so even an info that came from a runtime converter records
            // this context as its source.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore IL2026, IL3050, IL2072, IL2067
