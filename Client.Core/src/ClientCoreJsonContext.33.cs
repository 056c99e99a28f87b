/*
 * Supplies System.Text.Json metadata, as part of the ClientCoreJsonContext resolver, for seven
 * read-only list types and for a pair of a string key and a list of strings. Each public property
 * reads its type info from the context's Options once and caches it in a backing field. Each
 * Create_ method first lets TryGetTypeInfoForRuntimeCustomConverter provide an info for the given
 * options, and otherwise describes the type through JsonMetadataServices. The list infos carry a
 * writing routine that emits JSON null or an array, delegating each element to that element type's
 * handler in this same context. Whichever path produced an info, it is stamped with this context
 * as its originating resolver before it is returned.
 */
#pragma warning disable CS0162 // Unreachable code
#pragma warning disable CS0219 // Variable assigned but never used
#pragma warning disable IDE0059 // Value assigned is not used in any execution path
#pragma warning disable SYSLIB1223 // Type and/or member will be trimmed or AOT compiled

namespace Client.Core
{
    public partial class ClientCoreJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Builds the metadata for a read-only list of ExtensionProperty under the given options.
        /// The return type is nullable, but both branches assign jsonTypeInfo, so the shown paths
        /// never return null.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>>? Create_IReadOnlyListExtensionProperty(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When the helper returns true, its out value is used as it is and only gets the
            // resolver stamp below. When it returns false, the list is described from scratch
            // inside this block.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>> jsonTypeInfo))
            {
                // No ObjectCreator is supplied for the interface type. The SerializeHandler hands
                // the library a direct routine for writing a list value.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListExtensionPropertySerializeHandler,
                };

                // The second type argument names the element type, so the library resolves
                // ExtensionProperty metadata from the same options when it handles the elements.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>, global::Client.Core.Contract.ExtensionProperty>(options, objectInfo);
                // Null means this type sets no number-handling override of its own, so whatever
                // the options specify applies.
                jsonTypeInfo.NumberHandling = null;
            }

            // Set after the if block so that an info from either branch, including one supplied by
            // the helper, records this context as the resolver that produced it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes a whole list: a null list becomes the JSON literal null, and otherwise the output
        /// is an array whose elements keep the list's order. An empty list gives [].
        /// </summary>
        private void IReadOnlyListExtensionPropertySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.ExtensionProperty>? value)
        {
            if (value is null)
            {
                // The early return keeps the array markers below from being written after the null
                // token, which would produce malformed JSON.
                writer.WriteNullValue();
                return;
            }

            // The start and end markers bracket the loop, so a list of two items comes out as
            // [item1,item2], with the writer inserting the comma.
            writer.WriteStartArray();

            foreach (global::Client.Core.Contract.ExtensionProperty item in value)
            {
                // Each element goes through the ExtensionProperty handler on this context, which
                // writes to the same writer in turn.
                ExtensionPropertySerializeHandler(writer, item);
            }

            // Closes the array opened above; without it the writer's depth would stay unbalanced
            // for whatever is written next.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Typed accessor for string lists. The first read asks Options.GetTypeInfo and caches the
        /// result in _IReadOnlyListString.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<string>> IReadOnlyListString
        {
            // Later reads return the cached field without consulting Options again. The cast
            // requires the info returned for this type to be exactly
            // JsonTypeInfo<IReadOnlyList<string>>, or it throws InvalidCastException.
            get => _IReadOnlyListString ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<string>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<string>));
        }

        /// <summary>
        /// Same construction as the ExtensionProperty list, with string as the element type.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<string>>? Create_IReadOnlyListString(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result from the helper skips the metadata built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<string>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<string>> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<string>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListStringSerializeHandler,
                };

                // The element type argument is string, so string metadata from these options
                // serves the elements.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<string>, string>(options, objectInfo);
                // No per-type number handling; the options decide.
                jsonTypeInfo.NumberHandling = null;
            }

            // Stamped whether the info came from the helper or from the block above.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes strings directly with the writer instead of calling another handler. A null list
        /// writes null, and an empty list writes [].
        /// </summary>
        private void IReadOnlyListStringSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<string>? value)
        {
            if (value is null)
            {
                // Returns right after the null token so that no array is opened.
                writer.WriteNullValue();
                return;
            }

            // Opens the array that the loop fills.
            writer.WriteStartArray();

            foreach (string item in value)
            {
                // Utf8JsonWriter writes a null string element as JSON null, so a list holding "a"
                // and null becomes ["a",null].
                writer.WriteStringValue(item);
            }

            // Balances the WriteStartArray above.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Metadata for a read-only list of HttpLog, built the same way as the other list types.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>>? Create_IReadOnlyListHttpLog(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When the helper succeeds, its info is kept as it is apart from the resolver stamp.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>> jsonTypeInfo))
            {
                // Pairs a null ObjectCreator with the HttpLog list writing routine.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListHttpLogSerializeHandler,
                };

                // HttpLog is passed as the element type, so its metadata comes from the same
                // options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>, global::Client.Core.Contract.HttpLog>(options, objectInfo);
                // Leaves number handling to the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // Applies to both branches.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached accessor for HttpLog lists, filled on first read from Options.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>> IReadOnlyListHttpLog
        {
            // The cast only succeeds when the returned info has exactly this generic type.
            get => _IReadOnlyListHttpLog ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>));
        }

        /// <summary>
        /// Emits null for a null list, otherwise an array of HttpLog entries in list order.
        /// </summary>
        private void IReadOnlyListHttpLogSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.HttpLog>? value)
        {
            if (value is null)
            {
                // Ends the method before any array marker is written.
                writer.WriteNullValue();
                return;
            }

            // Start of the array. An empty list writes just [].
            writer.WriteStartArray();

            foreach (global::Client.Core.Contract.HttpLog item in value)
            {
                // Each entry is delegated to HttpLogSerializeHandler on the same writer.
                HttpLogSerializeHandler(writer, item);
            }

            // Closes the array.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Metadata for read-only lists of NavAppLayoutElementExpressionsDto, using the same
        /// pattern as the other list types.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>>? Create_IReadOnlyListNavAppLayoutElementExpressionsDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The helper's info, if any, replaces the block below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>> jsonTypeInfo))
            {
                // The writing routine for this list is
                // IReadOnlyListNavAppLayoutElementExpressionsDtoSerializeHandler.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListNavAppLayoutElementExpressionsDtoSerializeHandler,
                };

                // The element type argument makes the library look up
                // NavAppLayoutElementExpressionsDto metadata from these options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>, global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>(options, objectInfo);
                // No type-level number handling override.
                jsonTypeInfo.NumberHandling = null;
            }

            // Stamped on both paths.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached accessor for this list type, filled from Options on first read.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>> IReadOnlyListNavAppLayoutElementExpressionsDto
        {
            // Options.GetTypeInfo is called only while the field is null.
            get => _IReadOnlyListNavAppLayoutElementExpressionsDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>));
        }

        /// <summary>
        /// Null list becomes null; otherwise the elements are written inside an array in their list
        /// order.
        /// </summary>
        private void IReadOnlyListNavAppLayoutElementExpressionsDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppLayoutElementExpressionsDto>? value)
        {
            if (value is null)
            {
                // Ends the method immediately after the null token.
                writer.WriteNullValue();
                return;
            }

            // Begins the array.
            writer.WriteStartArray();

            foreach (global::Client.Core.Contract.NavAppLayoutElementExpressionsDto item in value)
            {
                // Each element is written by NavAppLayoutElementExpressionsDtoSerializeHandler.
                NavAppLayoutElementExpressionsDtoSerializeHandler(writer, item);
            }

            // Closes the array.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Metadata for read-only lists of NavAppStepDto.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>>? Create_IReadOnlyListNavAppStepDto(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result from the helper skips building metadata here.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>> jsonTypeInfo))
            {
                // NavAppStepDto lists are written by IReadOnlyListNavAppStepDtoSerializeHandler.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListNavAppStepDtoSerializeHandler,
                };

                // NavAppStepDto is the element type resolved from the same options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>, global::Client.Core.Contract.NavAppStepDto>(options, objectInfo);
                // Number handling comes from the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // Stamped on both paths.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached accessor for NavAppStepDto lists.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>> IReadOnlyListNavAppStepDto
        {
            // The field keeps the first info obtained; later reads skip Options.
            get => _IReadOnlyListNavAppStepDto ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>));
        }

        /// <summary>
        /// Writes null, or an array of NavAppStepDto elements in list order, so three steps give
        /// three array entries.
        /// </summary>
        private void IReadOnlyListNavAppStepDtoSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.NavAppStepDto>? value)
        {
            if (value is null)
            {
                // Ends the method so that no array follows the null.
                writer.WriteNullValue();
                return;
            }

            // Begins the array.
            writer.WriteStartArray();

            foreach (global::Client.Core.Contract.NavAppStepDto item in value)
            {
                // Each step is passed to NavAppStepDtoSerializeHandler.
                NavAppStepDtoSerializeHandler(writer, item);
            }

            // Closes the array.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Metadata for read-only lists of UserLogs.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>>? Create_IReadOnlyListUserLogs(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The helper's info takes precedence when it returns true.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>> jsonTypeInfo))
            {
                // UserLogs lists are written by IReadOnlyListUserLogsSerializeHandler.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListUserLogsSerializeHandler,
                };

                // UserLogs is the element type resolved from these options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>, global::Client.Core.Contract.UserLogs>(options, objectInfo);
                // No type-level number handling override.
                jsonTypeInfo.NumberHandling = null;
            }

            // Stamped on both paths.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached accessor for UserLogs lists.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>> IReadOnlyListUserLogs
        {
            // Filled on first read, then returned from the field.
            get => _IReadOnlyListUserLogs ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>));
        }

        /// <summary>
        /// Writes null, or an array of UserLogs entries, with [] for an empty list.
        /// </summary>
        private void IReadOnlyListUserLogsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::Client.Core.Contract.UserLogs>? value)
        {
            if (value is null)
            {
                // Ends the method after the null token.
                writer.WriteNullValue();
                return;
            }

            // Begins the array.
            writer.WriteStartArray();

            foreach (global::Client.Core.Contract.UserLogs item in value)
            {
                // Each entry goes to UserLogsSerializeHandler.
                UserLogsSerializeHandler(writer, item);
            }

            // Closes the array.
            writer.WriteEndArray();
        }

        /// <summary>
        /// The list element type lives in ElbeRix.Flow.Engine.Model, and this context still
        /// resolves it through the same Options instance.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>> IReadOnlyListModuleProvider
        {
            // Same lazy pattern as the other accessors: the field is filled on first read and the
            // cast requires the exact generic info type.
            get => _IReadOnlyListModuleProvider ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>));
        }

        /// <summary>
        /// Builds the ModuleProvider list metadata the same way as the lists of Client.Core
        /// contract types.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>>? Create_IReadOnlyListModuleProvider(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The helper's info, if any, is used in place of the block below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>> jsonTypeInfo))
            {
                // ModuleProvider lists are written by IReadOnlyListModuleProviderSerializeHandler.
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = IReadOnlyListModuleProviderSerializeHandler,
                };

                // ModuleProvider is passed as the element type, so its metadata also comes from
                // these options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateIEnumerableInfo<global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>, global::ElbeRix.Flow.Engine.Model.ModuleProvider>(options, objectInfo);
                // Number handling is left to the options.
                jsonTypeInfo.NumberHandling = null;
            }

            // Stamped on both paths.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Writes null, or an array whose elements go through ModuleProviderSerializeHandler in
        /// list order.
        /// </summary>
        private void IReadOnlyListModuleProviderSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::System.Collections.Generic.IReadOnlyList<global::ElbeRix.Flow.Engine.Model.ModuleProvider>? value)
        {
            if (value is null)
            {
                // Ends the method after the null token.
                writer.WriteNullValue();
                return;
            }

            // Begins the array.
            writer.WriteStartArray();

            foreach (global::ElbeRix.Flow.Engine.Model.ModuleProvider item in value)
            {
                // Each provider is written to the same writer by its element handler.
                ModuleProviderSerializeHandler(writer, item);
            }

            // Closes the array.
            writer.WriteEndArray();
        }

        /// <summary>
        /// Cached accessor for the pair of a string key and a list of strings.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>> KeyValuePairStringListString
        {
            // As with the list accessors, Options is consulted only while the field is null.
            get => _KeyValuePairStringListString ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>>)Options.GetTypeInfo(typeof(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>));
        }

        /// <summary>
        /// Describes the pair as a JSON object with two properties instead of as a collection, so
        /// it is built with CreateObjectInfo rather than CreateIEnumerableInfo.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>>? Create_KeyValuePairStringListString(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A true result from the helper skips the object description below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>> jsonTypeInfo))
            {
                // The object values tell the library how to construct the pair, where to find its
                // properties and how to write it.
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>>
                {
                    // With no parameterless creator, instances can only come from the two-argument
                    // creator, which casts args[0] to the key and args[1] to the value. Those
                    // positions must match the parameter order from
                    // KeyValuePairStringListStringCtorParamInit. Property metadata is built lazily
                    // by a lambda that ignores its argument and captures options. The constructor
                    // lookup by reflection runs only when the factory is invoked.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>((string)args[0], (global::System.Collections.Generic.List<string>)args[1]),
                    PropertyMetadataInitializer = _ => KeyValuePairStringListStringPropInit(options),
                    ConstructorParameterMetadataInitializer = KeyValuePairStringListStringCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(string), typeof(global::System.Collections.Generic.List<string>)}, null),
                    SerializeHandler = KeyValuePairStringListStringSerializeHandler
                };

                // The library combines the creators, the initializers and the writing routine into
                // one object info for these options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>>(options, objectInfo);
                // No type-level number handling override.
                jsonTypeInfo.NumberHandling = null;
            }

            // Stamped on both paths.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Returns the metadata for the pair's two properties, with Key at index 0 and Value at
        /// index 1.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] KeyValuePairStringListStringPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The fixed length of two holds exactly Key and Value.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

            // Metadata for Key: a public, non-virtual property read from the boxed pair.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string>
            {
                // Setter is null, so Key cannot be assigned after construction. On reading JSON it
                // is supplied through the constructor. JsonPropertyName is null, so the name comes
                // from PropertyName and any naming policy in the options; with default options the
                // output looks like {"Key":"k","Value":["a","b"]}.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>),
                Converter = null,
                Getter = static obj => ((global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>)obj).Key,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Key",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>).GetProperty("Key", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Turns the Key description into a JsonPropertyInfo bound to these options.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
            // Metadata for Value, built the same way as Key but typed as List<string>.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.List<string>>
            {
                // Value is also read-only: it has a getter but no setter, so it is filled only
                // through the constructor's second argument. The attribute lookup searches for a
                // property named Value that returns List<string> and takes no index parameters.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>),
                Converter = null,
                Getter = static obj => ((global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>)obj).Value,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Value",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::System.Collections.Generic.KeyValuePair<string, global::System.Collections.Generic.List<string>>).GetProperty("Value", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.List<string>), global::System.Array.Empty<global::System.Type>(), null)
            };
            // Stores the Value property info in the second slot.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.List<string>>(options, info1);

            // Returns both property infos in Key, Value order.
            return properties;
        }
    }
}
#pragma warning restore CS0162 // Unreachable code
#pragma warning restore CS0219 // Variable assigned but never used
#pragma warning restore IDE0059 // Value assigned is not used in any execution path
#pragma warning restore SYSLIB1223 // Type and/or member will be trimmed or AOT compiled
