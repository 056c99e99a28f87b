/*
 * Reads an inbox configuration from JSON and checks that NestedEnvironmentProcessor calls a
 * callback for each record of a sequence. The callback receives the row, an environment in which
 * the outer variables resolve, and the row's index. The callback joins the resolved key, title,
 * priority and timestamp with bars, so each row's results are compared as one string.
 */
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Tests;

public sealed class InboxItemTests
{
    private static readonly ValueFactory F = ValueFactory.Instance;

    [Fact]
    public async Task MakesTaskFieldsFromEachResultRowOverTheOuterVariables()
    {
        // In the title, the triple braces leave literal braces around the resolved id, which
        // yields {a} in the expected text.
        var inbox = (await Fixture.Read("""
            { "inbox": { "itemKey": "order.id", "title": "{{{order.id}}} for {customer}", "isPriority": "{order.count > 1}", "timestamp": "{when}" } }
            """)).InboxItemConfiguration!;
        var when = new DateTimeOffset(2024, 3, 1, 10, 0, 0, TimeSpan.FromHours(1));
        var processor = new NestedEnvironmentProcessor<string>(async (row, environment, index) =>
            string.Join("|", index, inbox.ItemKey.TryResolveValue(row).Select(key => key.IsText(out var text) ? text : "").Otherwise("none"),
                await inbox.TitleTemplate.ResolveToString(environment, environment.Modules, environment.Options),
                await inbox.IsPriorityTemplate.IsTruthy(environment),
                await inbox.TimestampTemplate.ResolveToString(environment, environment.Modules, environment.Options, true)));

        // The third row has no order.id, so its key falls back to none and the title's id resolves
        // empty; its count of 0 makes it no priority.
        var tasks = await processor.ProcessSequenceOfRecords(F.Sequence([Row("a", 1), Row("b", 2), F.Record(new Dictionary<string, Value> { ["order"] = F.Record(new Dictionary<string, Value> { ["count"] = F.Number(0) }) })]),
            new DictionaryEnvironment<Value>(new Dictionary<string, Value> { ["customer"] = F.Text("Ann"), ["when"] = F.DateTime(when) }), [], new RuntimeOptions());

        Assert.Equal(
            ["0|a|{a} for Ann|False|2024-03-01T10:00:00.0000000+01:00", "1|b|{b} for Ann|True|2024-03-01T10:00:00.0000000+01:00", "2|none|{} for Ann|False|2024-03-01T10:00:00.0000000+01:00"],
            tasks);
    }

    private static Value Row(string id, decimal count) =>
        F.Record(new Dictionary<string, Value> { ["order"] = F.Record(new Dictionary<string, Value> { ["id"] = F.Text(id), ["count"] = F.Number(count) }) });
}
