#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS0219 // Variable assigned but never used
#pragma warning disable CS8270 // JSON serialization does not support efficient access to required 'init' properties.

namespace Client.Core {
    using System;
    using System.Buffers;
    using System.Collections.Generic;
    using System.Collections.Immutable;
#nullable enable annotations
    using System.Diagnostics.CodeAnalysis;
#nullable disable annotations
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Text.Encodings.Web;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Converters;
    using System.Text.Json.Serialization.Metadata;
    using Client.Glossary;
    using System.Collections.Generic;
    using Client.Core.Contract;
    using System.Collections.Generic;
    using Client.Glossary;
    using Client.Core.Session;
    using Client.Core.Contract;
    using Client.Core.Storage;
    using Client.Core.Logging;
    using Client.Core.Execution;
    using Client.Core.Contract;
    using Client.Core.Contract;
    using System.Collections.Generic;
    using Client.Core.Contract;
    using Client.Core.Contract;
    using Client.Core.Contract;
    using Client.Core.Logging;
    using Client.Core.Logging;
    using System.Collections.Generic;
    using System.Collections.Generic;
    using System.Collections.Generic;
    using Client.Core.Contract;
    using Client.Glossary;
    using Client.Core.Contract;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Text.Json.Serialization.Metadata;
    using Client.Core;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.37416")]
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(
        Converters = new global::System.Type[] {
        typeof(global::Client.Glossary.AppIdConverter),
        typeof(global::Client.Glossary.ApplicationPackageIdConverter),
        typeof(global::Client.Glossary.AppVersionConverter),
        typeof(DictionaryAppVersionReferenceKeyJsonConverter),
        typeof(global::Client.Glossary.AuthenticationConfigurationIdConverter),
        typeof(global::Client.Glossary.ConnectorExecutionIdConverter),
        typeof(global::Client.Glossary.ConnectorIdConverter),
        typeof(global::Client.Glossary.ConnectorTaskIdConverter),
        typeof(global::Client.Glossary.DiagnosticSessionIdConverter),
        typeof(global::Client.Glossary.EdgeUrlConverter),
        typeof(global::Client.Glossary.EnvironmentIdConverter),
        typeof(global::Client.Glossary.ExecutionIdConverter),
        typeof(global::Client.Glossary.InboxIdConverter),
        typeof(global::Client.Glossary.InboxTaskIdConverter),
        typeof(global::Client.Glossary.ModuleIdConverter),
        typeof(global::Client.Glossary.ModuleVersionConverter),
        typeof(global::Client.Glossary.NavAppElementIdConverter),
        typeof(global::Client.Glossary.OrganizationIdConverter),
        typeof(global::Client.Glossary.QueuedExecutionIdConverter),
        typeof(global::Client.Glossary.StepIdConverter),
        typeof(global::Client.Glossary.StepInstanceIdConverter),
        typeof(global::Client.Glossary.SystemVariableIdConverter),
        typeof(global::Client.Glossary.TreasureIdConverter),
        typeof(global::Client.Glossary.UserIdConverter),
        typeof(global::Client.Glossary.PreloadResourceIdConverter),
        typeof(global::Client.Glossary.LibraryItemIdConverter),
        typeof(global::Client.Glossary.LibraryItemVersionConverter)
        },
        PropertyNameCaseInsensitive = true)]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(ClientState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Execution.JobStates))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Storage.RemoteCachedState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.UserDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.EnvironmentClientResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.BlobDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.ResponseContainerDto<Client.Core.Contract.AppPackageDto>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.NavAppDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<Client.Core.Contract.VariableDto>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.ErrorsContainerDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Session.SessionState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.ModuleDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.DiagnosticSessionDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Logging.ScriptLog))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Logging.ScriptHttpTraceLog))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.TraceLogs))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.HttpLog))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Glossary.PreloadResourceId))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Storage.QueuedExecutionGroupEntity))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.LanguageResponseDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Glossary.AppContentKey))]
    public partial class ClientCoreJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] DiagnosticSessionDtoPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[11];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Guid>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).Id,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Guid), global::System.Type.EmptyTypes, null)
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);

            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Guid>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).OrganizationId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "OrganizationId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("OrganizationId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Guid), global::System.Type.EmptyTypes, null)
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Guid>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).VersionId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "VersionId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("VersionId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Guid), global::System.Type.EmptyTypes, null)
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info2);

            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Guid>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).PackageId,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PackageId",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("PackageId", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Guid), global::System.Type.EmptyTypes, null)
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info3);

            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.Dictionary<global::System.Guid, global::Client.Core.Contract.AssetVersionInfoDto>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).AssetVersions,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "AssetVersions",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("AssetVersions", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.Dictionary<global::System.Guid, global::Client.Core.Contract.AssetVersionInfoDto>), global::System.Type.EmptyTypes, null)
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info4);
            properties[4].IsGetNullable = false;
            properties[4].IsSetNullable = false;

            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).StartParameterExpression,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "StartParameterExpression",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("StartParameterExpression", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Type.EmptyTypes, null)
            };
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info5);
            properties[5].IsGetNullable = false;
            properties[5].IsSetNullable = false;

            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).IsInbox,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsInbox",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("IsInbox", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Type.EmptyTypes, null)
            };
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info6);

            var info7 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).IsComponent,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsComponent",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("IsComponent", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Type.EmptyTypes, null)
            };
            properties[7] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info7);

            var info8 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).HasSuitcases,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "HasSuitcases",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("HasSuitcases", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Type.EmptyTypes, null)
            };
            properties[8] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info8);

            var info9 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Client.Core.Contract.DiagnosticSessionPresentationDto>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).Presentation,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Presentation",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("Presentation", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto), global::System.Type.EmptyTypes, null)
            };
            properties[9] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info9);
            properties[9].IsGetNullable = false;
            properties[9].IsSetNullable = false;

            var info10 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<global::Client.Core.Contract.StepInfoDto>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Client.Core.Contract.DiagnosticSessionDto),
                Converter = null,
                Getter = static obj => ((global::Client.Core.Contract.DiagnosticSessionDto)obj).Breakpoints,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Breakpoints",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Client.Core.Contract.DiagnosticSessionDto).GetProperty("Breakpoints", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<global::Client.Core.Contract.StepInfoDto>), global::System.Type.EmptyTypes, null)
            };
            properties[10] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info10);
            properties[10].IsGetNullable = false;
            properties[10].IsSetNullable = false;

            return properties;
        }

        private void DiagnosticSessionDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Client.Core.Contract.DiagnosticSessionDto value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteString(PropName_Id, value.Id);
            writer.WriteString(PropName_OrganizationId, value.OrganizationId);
            writer.WriteString(PropName_VersionId, value.VersionId);
            writer.WriteString(PropName_PackageId, value.PackageId);
            writer.WritePropertyName(PropName_AssetVersions);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.AssetVersions, DictionaryGuidAssetVersionInfoDto);
            writer.WriteString(PropName_StartParameterExpression, value.StartParameterExpression);
            writer.WriteBoolean(PropName_IsInbox, value.IsInbox);
            writer.WriteBoolean(PropName_IsComponent, value.IsComponent);
            writer.WriteBoolean(PropName_HasSuitcases, value.HasSuitcases);
            writer.WritePropertyName(PropName_Presentation);
            DiagnosticSessionPresentationDtoSerializeHandler(writer, value.Presentation);
            writer.WritePropertyName(PropName_Breakpoints);
            ListStepInfoDtoSerializeHandler(writer, value.Breakpoints);
            writer.WriteEndObject();
        }

        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] DiagnosticSessionDtoCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new()
            {
                Name = "Id",
                ParameterType = typeof(global::System.Guid),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "OrganizationId",
                ParameterType = typeof(global::System.Guid),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "VersionId",
                ParameterType = typeof(global::System.Guid),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "PackageId",
                ParameterType = typeof(global::System.Guid),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "AssetVersions",
                ParameterType = typeof(global::System.Collections.Generic.Dictionary<global::System.Guid, global::Client.Core.Contract.AssetVersionInfoDto>),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "StartParameterExpression",
                ParameterType = typeof(string),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "IsInbox",
                ParameterType = typeof(bool),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "IsComponent",
                ParameterType = typeof(bool),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "HasSuitcases",
                ParameterType = typeof(bool),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "Presentation",
                ParameterType = typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto),
                Position = 9,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new()
            {
                Name = "Breakpoints",
                ParameterType = typeof(global::System.Collections.Generic.List<global::Client.Core.Contract.StepInfoDto>),
                Position = 10,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            }
        };

        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.DiagnosticSessionPresentationDto> DiagnosticSessionPresentationDto => _DiagnosticSessionPresentationDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Client.Core.Contract.DiagnosticSessionPresentationDto>)Options.GetTypeInfo(typeof(global::Client.Core.Contract.DiagnosticSessionPresentationDto));
    }
}
