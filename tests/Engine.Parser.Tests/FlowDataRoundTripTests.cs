/*
 * Round-trips flow data through the parser's writers and readers for each EngineParserVersion.
 * Write serializes a dictionary to a UTF-8 JSON string through WriterFactory. Read parses the
 * bytes with the Utf8ReaderFactory reader, and ReadThroughTextReader parses through a Newtonsoft
 * JsonTextReader. Tests compare values after the trip, and one also compares the JSON of a second
 * write with the first. Refusal of malformed table headers and the version names in content types
 * are checked separately.
 */
using System.Text;
using System.Text.Json;
using Engine.Parser.Readers;

namespace Engine.Parser.Tests;

public sealed class FlowDataRoundTripTests
{
    /// <summary>
    /// One shared converter set is handed to the writer and to both readers.
    /// </summary>
    private static readonly ObjectConverters Converters = new();

    private static async Task<string> Write(EngineParserVersion version, IEnumerable<KeyValuePair<string, object?>> data)
    {
        var writer = WriterFactory.CreateWriter(Converters, version);
        using var stream = new MemoryStream();
        // The Utf8JsonWriter is disposed, and so flushed, before ToArray reads the stream;
        // otherwise buffered output could be missing.
        await using (var json = new Utf8JsonWriter(stream))
            await writer.WriteAsync(json, data);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    private static Dictionary<string, object?> Read(EngineParserVersion version, string json) =>
        Utf8ReaderFactory.CreateReader(DefaultDataDictionaryConverterFactory.Create<object?>(), Converters, version)
            .Read(Encoding.UTF8.GetBytes(json));

    /// <summary>
    /// Wraps the text in a StringReader so the JsonTextReader path can be compared with the
    /// byte-based one.
    /// </summary>
    private static Task<Dictionary<string, object?>> ReadThroughTextReader(EngineParserVersion version, string json) =>
        ReaderFactory.CreateReader(DefaultDataDictionaryConverterFactory.Create<object?>(), Converters, version)
            .ReadAsync(new Newtonsoft.Json.JsonTextReader(new StringReader(json)));

    [Theory]
    [InlineData(EngineParserVersion.V0)]
    [InlineData(EngineParserVersion.V1)]
    public async Task Every_field_type_written_reads_back_as_it_was(EngineParserVersion version)
    {
        var date = new DateTime(2024, 5, 6, 7, 8, 9);
        // One value for each column type, in column order, including a nested sequence, record and
        // table; the second row is all nulls, so every column also carries null.
        var row = new object?[] { "text", 1.5m, true, date, null, new BinaryReference("ref"),
            new List<object?> { 2m }, new List<KeyValuePair<string, object?>> { new("inner", "x") },
            new Table([("n", FieldType.Numeric)], [[3m]]) };
        var table = new Table([("s", FieldType.String), ("d", FieldType.Numeric), ("b", FieldType.Boolean),
            ("t", FieldType.DateTime), ("z", FieldType.Null), ("f", FieldType.Binary), ("q", FieldType.Sequence),
            ("r", FieldType.Record), ("x", FieldType.Table)], [row, [null, null, null, null, null, null, null, null, null]]);
        var data = new Dictionary<string, object?>
        {
            ["null"] = null, ["string"] = "hello", ["number"] = -12.25m, ["date"] = date, ["boolean"] = false,
            ["binary"] = new BinaryReference("blob-1", new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero)),
            ["sequence"] = new List<object?> { "a", 1m, null },
            ["record"] = new List<KeyValuePair<string, object?>> { new("name", "Ann"), new("age", 41m) },
            ["table"] = table,
        };

        var json = await Write(version, data);
        var read = Read(version, json);

        // Writing the read data again must reproduce the exact JSON, which catches any value whose
        // type or precision changed on the way back.
        Assert.Equal(json, await Write(version, read));
        // Key order must survive the trip, not just the set of keys.
        Assert.Equal(data.Keys, read.Keys);
        Assert.Equal("hello", read["string"]);
        Assert.Equal(-12.25m, read["number"]);
        Assert.Equal(new object?[] { "a", 1m, null }, (List<object?>)read["sequence"]!);
        var readTable = (Table)read["table"]!;
        Assert.Equal(table.Columns, readTable.Columns);
        Assert.Equal(new object?[] { "text", 1.5m, true }, readTable.Rows[0][..3]);
        // Index 8 is the table column, so this reaches into the nested table's first cell.
        Assert.Equal(3m, ((Table)readTable.Rows[0][8]!).Rows[0][0]);
    }

    [Fact]
    public async Task A_V1_table_written_by_the_writer_reads_back_through_the_JsonTextReader_path()
    {
        // A non-UTC offset and mixed column types give the JsonTextReader path more than plain
        // strings to parse.
        var when = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.FromHours(2));
        var table = new Table([("r", FieldType.Record), ("n", FieldType.Numeric), ("s", FieldType.String),
            ("b", FieldType.Boolean), ("t", FieldType.DateTime)],
            [[new List<KeyValuePair<string, object?>> { new("name", "Ann") }, 12.50m, "first", true, when],
             [new List<KeyValuePair<string, object?>> { new("name", "Bo") }, -3m, "second", false, when.AddDays(1)]]);
        var json = await Write(EngineParserVersion.V1, new Dictionary<string, object?> { ["table"] = table });

        var read = await ReadThroughTextReader(EngineParserVersion.V1, json);

        var readTable = (Table)read["table"]!;
        Assert.Equal(table.Columns, readTable.Columns);
        Assert.Equal(2, readTable.Rows.Length);
        for (var row = 0; row < 2; row++)
        {
            // The record cell is cast to a list of name/value pairs so it is compared pair by
            // pair; the remaining cells are compared as a slice.
            Assert.Equal(table.Rows[row][0], (List<KeyValuePair<string, object?>>)readTable.Rows[row][0]!);
            Assert.Equal(table.Rows[row][1..], readTable.Rows[row][1..]);
        }
    }

    [Theory]
    [InlineData(EngineParserVersion.V0)]
    [InlineData(EngineParserVersion.V1)]
    public async Task A_table_cell_after_a_sequence_cell_reads_back_through_the_JsonTextReader_path(EngineParserVersion version)
    {
        // The sequence in row 0 has two items and the one in row 1 is empty; the string cell after
        // each must still read correctly, so the reader has to resume at the right token.
        var table = new Table([("q", FieldType.Sequence), ("s", FieldType.String)],
            [[new List<object?> { "a", 1m }, "first"], [new List<object?>(), "second"]]);
        var json = await Write(version, new Dictionary<string, object?> { ["table"] = table });

        var read = await ReadThroughTextReader(version, json);

        var readTable = (Table)read["table"]!;
        Assert.Equal(new object?[] { "a", 1m }, (List<object?>)readTable.Rows[0][0]!);
        Assert.Equal(new object?[] { "first", "second" }, readTable.Rows.Select(row => row[1]));
    }

    [Theory]
    [InlineData(EngineParserVersion.V0)]
    [InlineData(EngineParserVersion.V1)]
    public void A_table_whose_headers_are_not_name_and_type_objects_is_refused(EngineParserVersion version)
    {
        // Headers are bare strings here instead of objects with a name and type.
        const string json = """[{"name":"t","type":"table","value":{"headers":["a"],"rows":[["x"]]}}]""";

        // ThrowsAny accepts any exception type, since the test only requires that the read fails.
        Assert.ThrowsAny<Exception>(() => Read(version, json));
    }

    [Fact]
    public void The_writer_names_its_version_and_the_callers_names_join_the_parser_versions()
    {
        // Writers of the StringTemplateAdded version label their output as version 1.
        Assert.Equal("application/vnd.flowdata;version=1", WriterFactory.CreateWriter(Converters, EngineParserVersion.StringTemplateAdded).ContentType);
        Assert.Equal(EngineParserVersion.V0, EngineParserVersion.Initial);
        // Parsing a version 0 content type must yield the same value as the InitialVersion name.
        Assert.True(VersionParser.Instance.TryParse("application/vnd.flowdata;version=0", out var parsed));
        Assert.Equal(EngineParserVersion.InitialVersion, parsed);
    }
}
