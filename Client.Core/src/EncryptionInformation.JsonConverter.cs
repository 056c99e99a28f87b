/*
 * Maps EncryptionInformation to and from its DTO, so its JSON has the DTO's shape and is handled
 * by the source-generated context rather than by the class itself.
 */
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Flow.Engine;
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Core;

partial class EncryptionInformation
{
    [JsonConverter(typeof(JsonConverter))]
    private class JsonConverter : JsonConverter<EncryptionInformation>
    {
        /// <summary>
        /// A null DTO becomes an instance with an empty key collection and a null seed, so Read
        /// returns an object rather than null.
        /// </summary>
        public static EncryptionInformation FromDTO(EncryptionInformation.DTO? dto) => dto == null
            ? new EncryptionInformation([], null)
            : new EncryptionInformation(
                dto.ApplicationKeys,
                dto.Seed);

        /// <summary>
        /// The keys are copied into a new dictionary; a null value or null keys give an empty
        /// dictionary and a null seed.
        /// </summary>
        public static EncryptionInformation.DTO ToDTO(EncryptionInformation value) => new EncryptionInformation.DTO()
        {
            ApplicationKeys = value?.ApplicationKeys?.ToDictionary() ?? [],
            Seed = value?.Seed,
        };

        public override EncryptionInformation? Read(
            ref Utf8JsonReader reader,
            Type typeToConvert,
            JsonSerializerOptions options)
        {
            // Deserialize consumes the whole DTO object, leaving the reader on its closing token
            // as a converter's Read must.
            var dto = JsonSerializer.Deserialize(ref reader, ClientCoreJsonContext.Default.DTO);
            return FromDTO(dto);
        }

        public override void Write(
            Utf8JsonWriter writer,
            EncryptionInformation value,
            JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, ToDTO(value), ClientCoreJsonContext.Default.DTO);
    }
}
